/*
 * Paired extension of a switch, or of a siren or valve under the category the platform gives:
 * the host switches it with setClose (on) and setOpen (off).
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedSwitch : CPLLCSDKPairedDevice<SOLNOTECRelayDevice>
    {
        /// <summary>
        /// A null category means a plain switch. The platform passes null for the fifth to ninth
        /// arguments, and true for the tenth with a category; none of them is used.
        /// </summary>
        public CPLLCSDKPairedSwitch(CPLLCSDKPlatform owner, SOLNOTECRelayDevice device, bool testing, DeviceUxCategory? category, object fifth, object sixth, object seventh, object eighth, object ninth, bool tenth) : base(owner, device, testing, category ?? DeviceUxCategory.Switch)
        {
        }
        public override void DoCommand(string command, string[] parameters)
        {
            if (!this.openOrClose(command)) base.DoCommand(command, parameters);
        }
    }
}
