/*
 * Presents a lock as a lock device. update maps the lock attribute to isOn and move state,
 * treating "locked" as on and closed and any value starting with "unlocked" as off and opened.
 * Lock and unlock requests become lock capability commands, and setClose and setOpen are aliases,
 * so close/open controls also lock and unlock.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;
using System;

using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
	public class SmartThingsLock : SOLNOTECLockDevice, ISmartThingsDevice
	{
		private SOLNOTECSmartThings _owner;
		private SmartThingsState _state;

		public SmartThingsLock(SOLNOTECSmartThings owner, SmartThingsState state)
		{
			_owner = owner;
			_state = state;

			hasTransition = false;

			SmartThingsDevice.establish(this, owner, state);

			update();
			isInitialized = true;
		}

		public string DeviceId { get { return ID; } }
		public SOLNOTECSmartThings Owner { get { return _owner; } }
		public SmartThingsState State { get { return _state; } }
		public SOLNOTECBaseDevice Device { get { return this; } }

		public override string ToString()
		{
			return string.Format("{0}|{1}:isOn {2},available {3}",
			  ID, Name, isOn, isAvailable);
		}

		public void update()
		{
			onConsole?.Invoke("SmartThingsLock.update " + ID);

			try
			{
				SmartThingsDevice.available(this, Owner, State);

				var lockstate = State.get(SmartThingsValue.cLock) ?? string.Empty;

				// Any other value, including a missing attribute read as empty, leaves isOn and
				// state as they were.
				if (lockstate == "locked")
				{
					isOn = true;
					state = SOLNOTECMoveState.closed;
				}
				else if (lockstate.StartsWith("unlocked"))
				{
					isOn = false;
					state = SOLNOTECMoveState.opened;
				}
			}
			catch (Exception ex)
			{
				onException?.Invoke("SmartThingsLock.update " + ID, ex);
			}
		}

		public override void setLock()
		{
			onConsole?.Invoke("SmartThingsLock.setLock " + ID);
			// Capability "lock", command "lock", with no arguments.
			Owner.command(this, "lock", "lock");
		}

		public override void setUnlock()
		{
			onConsole?.Invoke("SmartThingsLock.setUnlock " + ID);
			Owner.command(this, "lock", "unlock");
		}

		public override void setClose()
		{
			this.setLock();
		}

		public override void setOpen()
		{
			this.setUnlock();
		}
	}
}
