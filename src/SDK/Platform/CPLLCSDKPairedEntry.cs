/*
 * Paired extension of a garage door: the host opens, closes and stops it.
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// Pairs a cover device as a garage door; unlike the cover pairing, it takes no position or
    /// tilt commands, and it passes unknown commands to the base.
    /// </summary>
    public class CPLLCSDKPairedEntry : CPLLCSDKPairedDevice<SOLNOTECCoverDevice>
    {
        public CPLLCSDKPairedEntry(CPLLCSDKPlatform owner, SOLNOTECCoverDevice device, bool testing) : base(owner, device, testing, DeviceUxCategory.GarageDoor)
        {
        }
        public override void DoCommand(string command, string[] parameters)
        {
            // openOrClose handles only setOpen and setClose, so setStop is tested first.
            if (command == "setStop")
                this.Device.setStop();
            else if (!this.openOrClose(command))
                base.DoCommand(command, parameters);
        }
    }
}
