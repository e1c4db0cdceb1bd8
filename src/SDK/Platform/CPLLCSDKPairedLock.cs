/*
 * Paired extension of a lock: the host locks and unlocks it.
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    /// <summary>
    /// Maps setLock and setUnlock one to one onto the lock device; neither reads parameters, and
    /// every other command goes to the base.
    /// </summary>
    public class CPLLCSDKPairedLock : CPLLCSDKPairedDevice<SOLNOTECLockDevice>
    {
        /// <summary>
        /// Device is typed as the lock device through the generic base, so commands call it without
        /// a cast.
        /// </summary>
        public CPLLCSDKPairedLock(CPLLCSDKPlatform owner, SOLNOTECLockDevice device, bool testing) : base(owner, device, testing, DeviceUxCategory.Lock)
        {
        }
        public override void DoCommand(string command, string[] parameters)
        {
            switch (command)
            {
                case "setLock": this.Device.setLock(); break;
                case "setUnlock": this.Device.setUnlock(); break;
                default: base.DoCommand(command, parameters); break;
            }
        }
    }
}
