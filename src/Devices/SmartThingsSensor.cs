/*
 * Presents a hub device that matches one row of Kinds as a read-only relay whose on state comes
 * from a single attribute value, with an optional battery level. The constructor copies the
 * matched row into the attribute, on value and on and off texts, decides whether a battery level
 * applies and then calls update. update refreshes through the base class first and then reads and
 * clamps the battery level. onState turns the attribute's latest value into on, off or unknown.
 */
using System;
using System.Linq;
using SOLNOTEC.BaseClass;
namespace SOLNOTEC.Devices
{
	/// <summary>
	/// A <c>SmartThingsRelay</c> with a cached <c>State</c> that accepts no
	///  commands.
	/// </summary>
	public class SmartThingsSensor : SmartThingsRelay
	{
		/// <summary>
		/// Each row holds, in order, a capability name, an attribute name, the value that means on,
		/// and the on and off texts, which are null in several rows; the constructor reads the
		/// entries by these positions.
		/// </summary>
		public static readonly string[][] Kinds = new string[][]
		{
			new string[] { R.ContactSensor, R.Contact, R.ContactOpen,
				R.ContactTextOn, R.ContactTextOff },
			new string[] { R.MotionSensor, R.Motion, R.MotionActive,
				R.MotionTextOn, R.MotionTextOff },
			new string[] { R.Battery, R.BatteryState, R.detected, null, null },
			new string[]
			{
				R.ButtonDimmerAccessory, R.Button, R.ButtonPushed,
				R.ButtonTextOn, R.ButtonTextOff
			},
			new string[] { R.Valve, R.valve, R.closed, null, null },
			new string[] { R.DoorControl, R.door, R.closed, null, null },
			new string[]
			{
				R.WaterSensor, R.Water, R.detected, R.WaterTextOn,
				R.WaterTextOff
			},
			new string[] { R.EnergyMeter, R.Energy, R.closed, null, null },
			new string[] { R.PowerMeter, R.Power, R.closed, null, null }
		};

		private string attribute;
		private string onValue;
		private string textOn;
		private string textOff;

		/// <summary>
		/// Returns an instance wrapping the given state, which truly is expected
		///  to be of a sensor.
		/// </summary>
		public SmartThingsSensor(SOLNOTECSmartThings owner, SmartThingsState state)
			: base(owner, state)
		{
			isReadOnly = true;
			// The state must match some row, because the result is indexed without a check for
			// null.
			string[] kind = kindOf(state);
			setAttribute(kind[1]);
			setOnValue(kind[2]);
			setTextOn(kind[3]);
			setTextOff(kind[4]);
			// A battery level applies only when the state's own component has the battery level
			// capability and SmartThingsMeasure.measures(state, false) is false.
			hasBatteryLevel = state.has(R.BatteryLevel) &&
				!SmartThingsMeasure.measures(state, false);
			update();
		}

		/// <summary>
		/// The name of this <c>SmartThingsSensor</c>'s attribute, which is
		///  null for several valueless kinds even though this class handles
		///  them.
		/// </summary>
		public string Attribute
		{
			get { return attribute; }
		}

		private void setAttribute(string value)
		{
			attribute = value;
		}

		/// <summary>
		/// The attribute value corresponding to this <c>SmartThingsSensor</c>
		///  being on, which is null for several valueless kinds even though
		///  this class handles them.
		/// </summary>
		public string OnValue
		{
			get { return onValue; }
		}

		private void setOnValue(string value)
		{
			onValue = value;
		}

		/// <summary>
		/// The text corresponding to this <c>SmartThingsSensor</c> being on,
		///  which is null for most kinds.
		/// </summary>
		public string TextOn
		{
			get { return textOn; }
		}

		private void setTextOn(string value)
		{
			textOn = value;
		}

		/// <summary>
		/// The text corresponding to this <c>SmartThingsSensor</c> being off,
		///  which is null for most kinds.
		/// </summary>
		public string TextOff
		{
			get { return textOff; }
		}

		private void setTextOff(string value)
		{
			textOff = value;
		}

		/// <summary>
		/// The first member of <c>Kinds</c> that matches the given state, or
		///  null if none does.
		/// </summary>
		public static string[] kindOf(SmartThingsState state)
		{
			// Rows are tried in declaration order, and a row matches when the state's component
			// has the row's capability, so an earlier row wins when several match.
			return Kinds.FirstOrDefault(s => state.has(s[0]));
		}

		// ! SOLNOTECBaseDevice ! //

		public override void update()
		{
			onConsole?.Invoke(string.Format(R.updatingAfterCapability,
				ID, hasBatteryLevel));
			base.update();
			if (!hasBatteryLevel)
				return;
			try
			{
				double? level = State.getDouble(R.BatteryLevel);
				if (level != null)
				{
					// The level is rounded to even at midpoints and then clamped to 0 through 100,
					// so 99.5 gives 100, 98.5 gives 98 and 101.6 gives 100.
					batteryLevel = (long)Math.Min(100.0, Math.Max(0.0,
						Math.Round((double)level)));
				}
			}
			catch (Exception e)
			{
				onException?.Invoke(R.problemUpdating + ID, e);
			}
		}

		// ! SmartThingsRelay ! //

		protected override bool? onState()
		{
			// Null means unknown, and it is returned when there is no attribute name or no value
			// has been received yet.
			if (Attribute == null)
				return null;
			string value = State.get(Attribute);
			if (value == null)
				return null;
			// Valves and doors count as on while closed or closing; every other kind is on only
			// when the value equals OnValue exactly, case included.
			if (Attribute == R.valve || Attribute == R.door)
				return value == R.closed || value == R.closing;
			return value == OnValue;
		}
	}
}
