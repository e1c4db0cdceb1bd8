/*
 * A lock: closed while locked and opened while unlocked, taking lock and unlock requests.
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECLockDevice : SOLNOTECBaseDevice
	{
		public SOLNOTECMoveState state { get; set; }

		public virtual void setLock() { }
		public virtual void setUnlock() { }
	}
}
