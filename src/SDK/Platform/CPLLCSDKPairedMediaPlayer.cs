/*
 * Paired extension of a media player: the host plays, pauses, stops and skips.
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// Maps five transport commands one to one onto the media player device; none reads its
    /// parameters, so no number is parsed, and any other command goes to the base's DoCommand.
    /// </summary>
    public class CPLLCSDKPairedMediaPlayer : CPLLCSDKPairedDevice<SOLNOTECMediaPlayerDevice>
    {
        public CPLLCSDKPairedMediaPlayer(CPLLCSDKPlatform owner, SOLNOTECMediaPlayerDevice device, bool testing) : base(owner, device, testing, DeviceUxCategory.MediaPlayer)
        {
        }
        public override void DoCommand(string command, string[] parameters)
        {
            switch (command)
            {
                case "setPlay": this.Device.setPlay(); break;
                case "setPause": this.Device.setPause(); break;
                // setStop here stops playback; this pairing has no open or close, so openOrClose
                // is not called.
                case "setStop": this.Device.setStop(); break;
                case "setNext": this.Device.setNext(); break;
                case "setPrevious": this.Device.setPrevious(); break;
                default: base.DoCommand(command, parameters); break;
            }
        }
    }
}
