/*
 * Presents a door, garage door or window shade as a cover device. The constructor picks the
 * category from capabilities, then derives stop and position support from it. update maps the door
 * or windowShade attribute, plus an optional level, onto move state, position and isOn. Open,
 * close, stop and position requests become capability commands through Owner.command, with
 * position and open/close standing in for each other when one form is missing.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;
using System;

using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
	public class SmartThingsCover : SOLNOTECCoverDevice, ISmartThingsDevice
	{
		private SOLNOTECSmartThings _owner;
		private SmartThingsState _state;

		public SmartThingsCover(SOLNOTECSmartThings owner, SmartThingsState state)
		{
			_owner = owner;
			_state = state;

			SmartThingsDevice.establish(this, owner, state);

			var caps = state.getList("availableControlCapabilities");

			// Either door capability makes it a garage and anything else is a drapery; this must
			// be set before hasStop and hasPosition, which both read it through isGarage.
			Category = (state.has(SmartThingsValue.cDoor) || state.has(SmartThingsValue.cGarageDoor)) ? SOLNOTECCoverCat.garagedoor : SOLNOTECCoverCat.drapery;

			// Stop needs a non-garage window shade; if the cloud lists no
			// availableControlCapabilities, stop is assumed to be supported.
			hasStop = (!isGarage() && state.has(SmartThingsValue.cWindowShade))
				&& ((caps.Count == 0) || caps.Contains(SmartThingsValue.cStop));

			hasPosition = !isGarage() && (state.has(SmartThingsValue.cWindowShadeLevel) || state.has(SmartThingsValue.cSwitchLevel));
			hasTilt = false;
			hasTransition = true;

			// Device levels run 0 to 100; setPosition clamps outgoing values to this range.
			positionScale.deviceMin = 0;
			positionScale.deviceMax = 100;


			update();
			isInitialized = true;
		}

		public string DeviceId { get { return ID; } }
		public SOLNOTECSmartThings Owner { get { return _owner; } }
		public SmartThingsState State { get { return _state; } }
		public SOLNOTECBaseDevice Device { get { return this; } }

		bool isGarage()
		{
			return Category == SOLNOTECCoverCat.garagedoor;
		}

		string garageCapability()
		{
			// When a device has both capabilities, door is preferred over garageDoor.
			return State.has(SmartThingsValue.cDoor) ? SmartThingsValue.cDoor : SmartThingsValue.cGarageDoor;
		}

		string positionAttribute()
		{
			// shadeLevel is preferred over switchLevel when both exist.
			return State.has(SmartThingsValue.cWindowShadeLevel) ? SmartThingsValue.cWindowShadeLevel : SmartThingsValue.cSwitchLevel;
		}

		public override string ToString()
		{
			return string.Format("{0}|{1}:{2},state {3},pos {4}%,available {5}",
			  ID, Name, Category, state, position, isAvailable);
		}

		public void update()
		{
			onConsole?.Invoke("SmartThingsCover.update " + ID);
			try
			{
				SmartThingsDevice.available(this, Owner, State);

				// door/garage: door=open/closing/closed/opening
				// window shade: windowShade=opened/stopped/closed/partially open
				// window shade level : shadeLevel:partially open = 10..90

				var attribute = State.get(isGarage() ? "door" : SmartThingsValue.cWindowShade) ?? String.Empty;

				// A missing attribute becomes the empty string and falls to unknown; "partially
				// open" counts as opened.
				switch (attribute)
				{
					case "open":
					case "partially open":
						this.state = SOLNOTECMoveState.opened;
						break;
					case "opening":
						this.state = SOLNOTECMoveState.opening;
						break;
					case "closed":
						this.state = SOLNOTECMoveState.closed;
						break;
					case "closing":
						this.state = SOLNOTECMoveState.closing;
						break;
					default:
						this.state = SOLNOTECMoveState.unknown;
						break;
				}

				// position is only a deviceValue
				double? pos = State.getDouble(positionAttribute());

				// With a level, position follows it and an unknown state is inferred from it:
				// level 40 gives opened, level 0 gives closed.
				if (this.hasPosition && pos.HasValue)
				{
					position = positionScale.fromDevice(pos.Value);
					// can't de duce the opening/closing state if none specified
					if (this.state == SOLNOTECMoveState.unknown)
						this.state = (pos.Value > 0) ? SOLNOTECMoveState.opened : SOLNOTECMoveState.closed;
				}
				else if (this.state == SOLNOTECMoveState.opened)
				{
					// Without a level, only opened and closed snap position to 1 or 0; opening,
					// closing and unknown leave the previous position.
					position = 1;
				}
				else if (this.state == SOLNOTECMoveState.closed)
				{
					position = 0;
				}

				// on if closed or even if closing
				isOn = (this.state == SOLNOTECMoveState.closed) || (this.state == SOLNOTECMoveState.closing);

			}
			catch (Exception ex)
			{
				// An exception leaves any fields already assigned in this pass as they are.
				onException?.Invoke("SmartThingsCover.update " + ID, ex);
			}
		}

		public override void setOpen()
		{
			onConsole?.Invoke("SmartThingsCover.setOpen " + ID);
			if (isGarage())
			{
				Owner.command(this, garageCapability(), "open");
			}
			else if (State.has(SmartThingsValue.cWindowShade))
			{
				Owner.command(this, SmartThingsValue.cWindowShade, "open");
			}
			else if (hasPosition)
			{
				// A shade without the windowShade capability opens by moving to the full position;
				// one with no level either has no way to move, so the request is only logged.
				setPosition(1);
			}
		}

		public override void setClose()
		{
			onConsole?.Invoke("SmartThingsCover.setClose " + ID);
			if (isGarage())
			{
				Owner.command(this, garageCapability(), "close");
			}
			else if (State.has(SmartThingsValue.cWindowShade))
			{
				Owner.command(this, SmartThingsValue.cWindowShade, "close");
			}
			else if (hasPosition)
			{
				setPosition(0);
			}
		}

		public override void setStop()
		{
			onConsole?.Invoke(string.Format("SmartThingsCover.setStop {0}:hasStop {1}", ID, hasStop));
			// Requests on covers without stop support are logged and otherwise ignored.
			if (hasStop)
			{
				Owner.command(this, SmartThingsValue.cWindowShade, SmartThingsValue.cStop);
			}
		}

		public override void setPosition(double value)
		{
			onConsole?.Invoke(string.Format("SmartThingsCover.setPosition {0}:{1} (hasPosition {2})", ID, value, hasPosition));
			// Without position support the value becomes a threshold: 0.5 or more opens, anything
			// lower closes.
			if (!hasPosition)
			{
				if (value >= 0.5) setOpen(); else setClose();
				return;
			}
			// The converted device value is clamped to 0..100 and truncated to an int before
			// sending.
			int ipos = (int)Math.Min(100, Math.Max(0, positionScale.toDevice(value)));
			if (State.has(SmartThingsValue.cWindowShadeLevel))
			{
				Owner.command(this, SmartThingsValue.cWindowShadeLevel, "setShadeLevel", ipos);
			}
			else
			{
				Owner.command(this, SmartThingsValue.cSwitchLevel, "setLevel", ipos);
			}
		}

		/// <summary>
		/// hasTilt is false, so tilt requests are only logged.
		/// </summary>
		public override void setTiltPosition(double value)
		{
			onConsole?.Invoke(string.Format("SmartThingsCover.setTiltPosition {0}:{1}", ID, value));
		}
	}
}
