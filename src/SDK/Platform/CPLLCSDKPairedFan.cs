/*
 * Paired extension of a fan: the host switches it (setClose runs it, setOpen stops it) and sets
 * its speed, direction ("true" for reverse) and preset.
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedFan : CPLLCSDKPairedDevice<SOLNOTECFanDevice>
    {
        public CPLLCSDKPairedFan(CPLLCSDKPlatform owner, SOLNOTECFanDevice device, bool testing) : base(owner, device, testing, DeviceUxCategory.Fan)
        {
        }
        public override void DoCommand(string command, string[] parameters)
        {
            switch (command)
            {
                case "setFanSpeed": this.Device.setFanSpeed((long)number(parameters)); break;
                case "setFanDirection": this.Device.setFanDirection(bool.Parse(parameters[0])); break;
                case "setFanPreset": this.Device.setFanPreset(parameters[0]); break;
                default:
                    if (!this.openOrClose(command)) base.DoCommand(command, parameters);
                    break;
            }
        }
    }
}
