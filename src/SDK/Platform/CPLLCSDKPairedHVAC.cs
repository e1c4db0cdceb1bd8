/*
 * Paired extension of a thermostat: the host picks its mode and fan mode by label and sets its
 * heating, cooling and auto set points.
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedHVAC : CPLLCSDKPairedDevice<CPLLCHVACDevice>
    {
        public CPLLCSDKPairedHVAC(CPLLCSDKPlatform owner, CPLLCHVACDevice device, bool testing) : base(owner, device, testing, DeviceUxCategory.Thermostat)
        {
        }
        public override void DoCommand(string command, string[] parameters)
        {
            switch (command)
            {
                case "sendModeCommand": this.Device.sendModeCommand(parameters[0]); break;
                case "sendFanCommand": this.Device.sendFanCommand(parameters[0]); break;
                case "setHeatTemp": this.Device.setHeatTemp(number(parameters)); break;
                case "setCoolTemp": this.Device.setCoolTemp(number(parameters)); break;
                case "setAutoTemp": this.Device.setAutoTemp(number(parameters)); break;
                default: base.DoCommand(command, parameters); break;
            }
        }
    }
}
