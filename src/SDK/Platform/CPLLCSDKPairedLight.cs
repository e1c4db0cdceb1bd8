/*
 * Paired extension of a light. A host command names the light's set method; its values, in the
 * order the method's name gives them, are stored on the light before the method is called.
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedLight : CPLLCSDKPairedDevice<SOLNOTECLightDevice>
    {
        /// <summary>
        /// The platform passes null as the fourth argument; it is not used.
        /// </summary>
        public CPLLCSDKPairedLight(CPLLCSDKPlatform owner, SOLNOTECLightDevice device, bool testing, object fourth) : base(owner, device, testing, DeviceUxCategory.Light)
        {
        }
        public override void DoCommand(string command, string[] parameters)
        {
            var light = this.Device;
            switch (command)
            {
                case "setOn": light.setOn(); break;
                case "setOff": light.setOff(); break;
                case "setIntUp": light.setIntUp(); break;
                case "setIntDown": light.setIntDown(); break;
                case "setIntStop": light.setIntStop(); break;
                case "setI": light.I = number(parameters); light.setI(); break;
                case "setT": light.T = (int)number(parameters); light.setT(); break;
                case "setTV": light.T = (int)number(parameters); light.I = number(parameters, 1); light.setTV(); break;
                case "setH": light.H = number(parameters); light.setH(); break;
                case "setS": light.S = number(parameters); light.setS(); break;
                case "setHSV": light.H = number(parameters); light.S = number(parameters, 1); light.I = number(parameters, 2); light.setHSV(); break;
                case "setRGB": light.R = number(parameters); light.G = number(parameters, 1); light.B = number(parameters, 2); light.setRGB(); break;
                default: base.DoCommand(command, parameters); break;
            }
        }
    }
}
