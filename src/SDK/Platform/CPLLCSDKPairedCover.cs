/*
 * Paired extension of a cover: the host opens, closes and stops it and moves it, or its tilt, to a
 * position given as a fraction (1 is open).
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedCover : CPLLCSDKPairedDevice<SOLNOTECCoverDevice>
    {
        public CPLLCSDKPairedCover(CPLLCSDKPlatform owner, SOLNOTECCoverDevice device, bool testing) : base(owner, device, testing, DeviceUxCategory.Cover)
        {
        }
        public override void DoCommand(string command, string[] parameters)
        {
            switch (command)
            {
                case "setStop": this.Device.setStop(); break;
                case "setPosition": this.Device.setPosition(number(parameters)); break;
                case "setTiltPosition": this.Device.setTiltPosition(number(parameters)); break;
                default:
                    if (!this.openOrClose(command)) base.DoCommand(command, parameters);
                    break;
            }
        }
    }
}
