/*
 * Paired extension of an outlet: the host switches it with setClose (on) and setOpen (off).
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedOutlet : CPLLCSDKPairedDevice<SOLNOTECRelayDevice>
    {
        public CPLLCSDKPairedOutlet(CPLLCSDKPlatform owner, SOLNOTECRelayDevice device, bool testing) : base(owner, device, testing, DeviceUxCategory.Outlet)
        {
        }
        public override void DoCommand(string command, string[] parameters)
        {
            if (!this.openOrClose(command)) base.DoCommand(command, parameters);
        }
    }
}
