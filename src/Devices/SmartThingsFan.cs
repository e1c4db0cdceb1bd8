/*
 * Presents a fan as a fan device whose speed runs 1..Steps. Speed is read from fanSpeed when
 * present, otherwise derived from a fanLevel percentage, and setFanSpeed converts back the same
 * way. On/off is mapped inversely onto move state: close turns the fan on and open turns it off,
 * using the switch capability if present, else speed 0 or the last speed.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
	public class SmartThingsFan : SOLNOTECFanDevice, ISmartThingsDevice
	{
		private SOLNOTECSmartThings _owner;
		private SmartThingsState _state;
		/// <summary>
		/// Last non-zero speed seen; setClose restores it on fans without a switch, starting at 1.
		/// </summary>
		private long _lastSpeed = 1;

		private int _steps;

		public SmartThingsFan(SOLNOTECSmartThings owner, SmartThingsState state)
		{
			_owner = owner;
			_state = state;

			hasTransition = false;

			SmartThingsDevice.establish(this, owner, state);

			var level = state.getDouble(SmartThingsValue.cFanSpeed) ?? 0;

			// Four steps if the initial fanSpeed is above 3, otherwise three; update may later
			// widen 3 to 4 but never narrows it.
			_steps = (level > 3) ? 4 : 3;
			hasSetSpeed = true;
			speed = new SOLNOTECRange() { min = 1, max = Steps, step = 1 };

			hasDirection = false;
			hasPresets = false;
			presets = new List<string>();
			
			update();
			isInitialized = true;
		}

		public string DeviceId { get { return ID; } }
		public SOLNOTECSmartThings Owner { get { return _owner; } }
		public SmartThingsState State { get { return _state; } }
		public SOLNOTECBaseDevice Device { get { return this; } }

		public int Steps { get { return _steps; } }

		/// <summary>
		/// True when there is no fanSpeed capability, so speed must come from the fanLevel
		/// percentage.
		/// </summary>
		bool levelWithinSpeed()
		{
			return !State.has(SmartThingsValue.cFanSpeed);
		}

		public override string ToString()
		{
			return string.Format("{0}|{1}:isOn {2},level {3}/{4},available {5}",
			  ID, Name, isOn, speed.value, speed.max, isAvailable);
		}

		public void update()
		{
			onConsole?.Invoke("SmartThingsFan.update " + ID);

			try
			{
				SmartThingsDevice.available(this, Owner, State);

				long ispeed;

				if (this.levelWithinSpeed())
				{
					double level = State.getDouble(SmartThingsValue.cFanLevel) ?? 0;
					// With 3 steps: level 50 gives ceil(1.5) = 2, level 1 gives 1, level 100 gives
					// 3, and level 0 or missing gives 0.
					ispeed = (level <= 0) ? 0 : (long)Math.Min(this.Steps, Math.Max(1, Math.Ceiling(level * this.Steps / 100.0)));
				}
				else
				{
					var speedRounded = Math.Round(State.getDouble(SmartThingsValue.cFanSpeed) ?? 0.0);

					// extend scale if new value
					if ((speedRounded > this.Steps) && (this.Steps < 4))
					{
						// A reported speed of 4 or more widens a three-step fan once; values above
						// 4 are then clamped to 4.
						_steps = 4;
						speed.max = Steps;
					}

					// Negative reported speeds clamp to 0.
					ispeed = (long)Math.Min(this.Steps, Math.Max(0, speedRounded));
				}

				// on if switch = on otherwsie on if speed > 0
				isOn = State.has(SmartThingsValue.cSwitch) ? State.get(SmartThingsValue.cSwitch) == SmartThingsValue.cOn : (ispeed > 0);

				// for sliders, can't say if moving until speed/level changes, so avoid overaggressive open/close state e.g. by googleHome
				state = this.isOn ? SOLNOTECMoveState.closed : SOLNOTECMoveState.opened;

				if (ispeed > 0)
					_lastSpeed  = ispeed;

				// When on but reporting zero speed, the previous speed value is kept; it drops to
				// 0 only when off.
				if (ispeed > 0)
					speed.value = ispeed;
				else if (!isOn)
					speed.value = 0;

			}
			catch (Exception ex)
			{
				onException?.Invoke("SmartThingsFan.update " + ID, ex);
			}
		}

		/// <summary>
		/// Close means on for this device, matching the closed state that update sets while
		/// running.
		/// </summary>
		public override void setClose()
		{
			onConsole?.Invoke("SmartThingsFan.setClose " + ID);
			if (State.has(SmartThingsValue.cSwitch))
			{
				Owner.command(this, SmartThingsValue.cSwitch, SmartThingsValue.cOn);
			}
			else
			{
				setFanSpeed(_lastSpeed);
			}
		}

		public override void setOpen()
		{
			onConsole?.Invoke("SmartThingsFan.setOpen " + ID);
			if (State.has(SmartThingsValue.cSwitch))
			{
				Owner.command(this, SmartThingsValue.cSwitch, SmartThingsValue.cOff);
			}
			else
			{
				setFanSpeed(0);
			}
		}

		public override void setFanSpeed(long value)
		{
			onConsole?.Invoke(string.Format("SmartThingsFan.setFanSpeed {0}:{1}", ID, value));
			// Clamped to 0..Steps first; with 3 steps, speed 2 becomes fanLevel round(66.7) = 67.
			var ivalue = Math.Min(Steps, Math.Max(0, value));
			if (this.levelWithinSpeed())
			{
				Owner.command(this, SmartThingsValue.cFanLevel, "setFanLevel", (int)Math.Round(ivalue * 100.0 / this.Steps));
			}
			else
			{
				Owner.command(this, SmartThingsValue.cFanSpeed, "setFanSpeed", (int)ivalue);
			}
		}

		public override void setFanDirection(bool reverse)
		{
			onConsole?.Invoke("SmartThingsFan.setFanDirection " + ID + "  not implemented");
		}

		public override void setFanPreset(string name)
		{
			onConsole?.Invoke("SmartThingsFan.setFanPreset " + ID + "  not implemented");
		}
	}
}
