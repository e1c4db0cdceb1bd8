/*
 * Presents a hub thermostat as a heating and cooling device with separate heat and cool set points
 * and an auto point between them. The constructor fixes the scale from the owner, sizes the three
 * ranges for it, builds label-to-value tables for modes and fan modes and then reads the first
 * status. update repeats that reading from the shared state, converting temperatures into the
 * driver's scale. Commands turn labels back into device values, and set points into the unit the
 * device reports, before passing them to the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;
namespace SOLNOTEC.Devices
{
	/// <summary>
	/// A SmartThings thermostat or air conditioner as a
	///  <c>CPLLCHVACDevice</c>, which reports its mode, fan mode, temperature,
	///  humidity and set points and accepts mode, fan mode and set point
	///  commands.
	/// </summary>
	public class SmartThingsThermostat : CPLLCHVACDevice, ISmartThingsDevice
	{
		/// <summary>
		/// The object to which this <c>SmartThingsDevice</c> belongs.
		/// </summary>
		private SOLNOTECSmartThings owner;

		/// <summary>
		/// The object that determines this <c>SmartThingsDevice</c>'s roles.
		/// </summary>
		private SmartThingsState state;

		/// <summary>
		/// The given device as a thermostat with two set points, whose ranges
		///  depend on whether its owner uses centigrade.
		/// </summary>
		public SmartThingsThermostat(SOLNOTECSmartThings owner, SmartThingsState state)
		{
			setOwner(owner);
			setState(state);
			SmartThingsDevice.establish(this, owner, state);
			// isCentigrade must be set before the ranges below, which depend on it, and before
			// update converts temperatures.
			isCentigrade = owner.isCentigrade;
			useSingleSetPoint = false;
			hasThermostat = true;
			hasSync = false;
			// Ranges run from 7 to 35 in steps of 0.5 when centigrade and from 45 to 95 in steps
			// of 1 when Fahrenheit, and all three set points share them.
			int min = isCentigrade ? 7 : 45, max = isCentigrade ? 35 : 95;
			var step = isCentigrade ? 0.5 : 1;
			heat = new SOLNOTECRange { min = min, max = max, step = step };
			cool = new SOLNOTECRange { min = min, max = max, step = step };
			auto = new SOLNOTECRange { min = min, max = max, step = step };
			// The mode tables must exist before update runs, because keyOf searches them.
			initialize();
			update();
			isInitialized = true;
		}

		/// <summary>
		/// The ID of this device, which is its <c>ID</c>.
		/// </summary>
		public string DeviceId
		{
			get { return ID; }
		}

		/// <summary>
		/// The object to which this <c>SmartThingsDevice</c> belongs.
		/// </summary>
		public SOLNOTECSmartThings Owner
		{
			get { return owner; }
		}

		private void setOwner(SOLNOTECSmartThings value)
		{
			owner = value;
		}

		/// <summary>
		/// The object that determines this <c>SmartThingsDevice</c>'s roles.
		/// </summary>
		public SmartThingsState State
		{
			get { return state; }
		}

		private void setState(SmartThingsState value)
		{
			state = value;
		}

		/// <summary>
		/// This device itself.
		/// </summary>
		public SOLNOTECBaseDevice Device
		{
			get { return this; }
		}

		/// <summary>
		/// This <c>SmartThingsThermostat</c>'s ID, name, mode, temperature,
		///  set points, fan mode and availability.
		/// </summary>
		public override string ToString()
		{
			return string.Format(R.thermostatString, new object[]
			{
				ID, Name,
				currentMode, currentTemp,
				heat.value, cool.value,
				currentFanMode, isAvailable
			});
		}

		/// <summary>
		/// Fills the tables of modes and fan modes from those that the device
		///  supports, using a default set of modes when it names none.
		/// </summary>
		private void initialize()
		{
			onConsole?.Invoke(R.creatingState + ID);
			var smodes = State.getList(R.supportedThermostatModes);
			// When the device reports no supported modes, a default list of off, on, auto and
			// emergency heat is used.
			if (smodes.Count == 0)
			{
				smodes = new List<string>
				{
					R.off, R.onMode, R.autoMode, R.emergencyHeat
				};
			}
			modes = new Dictionary<string, string>();
			foreach (var mode in smodes)
			{
				// Known device values map to fixed labels, with emergency heat shown as R.heat.
				// Assignment by index means a later mode whose label is already used replaces the
				// earlier one.
				if (mode == R.off)
					modes[R.offLabel] = mode;
				else if (mode == R.onMode)
					modes[R.onLabel] = mode;
				else if (mode == R.autoMode)
					modes[R.autoLabel] = mode;
				else if (mode == R.emergencyHeat)
					modes[R.heat] = mode;
				else
					modes[SmartThingsDevice.label(mode)] = mode;
			}
			fanModes = new Dictionary<string, string>();
			foreach (var fan in State.getList(R.supportedThermostatFanModes))
			{
				string label = SmartThingsDevice.label(fan);
				// For fan modes the first value with a given label is kept and later duplicates
				// are skipped.
				if (!fanModes.ContainsKey(label))
					fanModes.Add(label, fan);
			}
		}

		/// <summary>
		/// The key in the given table whose value the given one is, the label
		///  of the given value if not found, and the empty string if the value
		///  is null or empty.
		/// </summary>
		private static string keyOf(Dictionary<string, string> table, string value)
		{
			// When no entry holds the value, FirstOrDefault returns a default pair with a null
			// key, so an unlisted mode still shows its own label.
			return string.IsNullOrEmpty(value) ? string.Empty : table.FirstOrDefault(
				e => e.Value == value).Key ?? SmartThingsDevice.label(value);
		}

		/// <summary>
		/// Refreshes this device's values from its state.
		/// </summary>
		public void update()
		{
			onConsole?.Invoke(R.updatingThermostat + ID);
			try
			{
				SmartThingsDevice.available(this, Owner, State);
				// A missing mode counts as off, so isOn stays false until a mode arrives.
				string mode = State.get(R.thermostatMode) ?? R.off;
				isOn = mode != R.off;
				currentMode = keyOf(modes, mode);
				currentFanMode = keyOf(fanModes, State.get(R.thermostatFanMode));
				var cTemp = State.getTemperature(R.temperature, isCentigrade);
				// The has flags follow each reading, but the last known temperature and humidity
				// are kept when a reading disappears.
				hasCurrentTemp = cTemp != null;
				if (cTemp != null)
					currentTemp = (double)cTemp;
				var cHumidity = State.getDouble(R.humidity);
				hasHumidity = cHumidity != null;
				if (cHumidity != null)
					humidity = (double)cHumidity;
				var tHeat = State.getTemperature(R.heatingSetpoint, isCentigrade);
				var tCool = State.getTemperature(R.coolingSetpoint, isCentigrade);
				if (tHeat != null)
					heat.value = (double)tHeat;
				if (tCool != null)
					cool.value = (double)tCool;
				// Auto is the midpoint rounded to one decimal, and it is set only when both points
				// are known; heat 20 and cool 25 give 22.5.
				if (tHeat != null && tCool != null)
					auto.value = Math.Round(((double)tHeat + (double)tCool) / 2.0, 1);
			}
			catch (Exception e)
			{
				onException?.Invoke(R.updatingThermostat + ID, e);
			}
		}

		/// <summary>
		/// Commands the mode that the given label stands for, if it is a known
		///  one.
		/// </summary>
		public override void sendModeCommand(string mode)
		{
			onConsole?.Invoke(R.command_Mode + ID + R.space + mode + R.disregard);
			// A null label is replaced by the empty string, because Dictionary lookups throw on a
			// null key; a label not in the table sends nothing.
			if (modes.TryGetValue(mode ?? string.Empty, out var value))
			{
				Owner.command(this, R.thermostatMode, R.setThermostatMode,
					value);
			}
		}

		/// <summary>
		/// Commands the fan mode that the given label stands for, if it is a
		///  known one.
		/// </summary>
		public override void sendFanCommand(string command)
		{
			onConsole?.Invoke(R.command_Fan + ID + R.space + command + R.disregard);
			if (fanModes.TryGetValue(command ?? string.Empty, out var value))
			{
				Owner.command(this, R.thermostatFanMode, R.setThermostatFanMode,
					value);
			}
		}

		/// <summary>
		/// Commands the heating set point, converted to the unit of the
		///  device's heating set point.
		/// </summary>
		public override void setHeatTemp(double temp)
		{
			onConsole?.Invoke(string.Format(R.command_HeatTemp, ID, temp));
			// The local value changes before the command and stays in the driver's scale; limit
			// converts only the value that is sent.
			heat.value = temp;
			Owner.command(this, R.thermostatHeatingSetpoint, R.setHeatingSetpoint,
				this.limit(temp, R.heatingSetpoint));
		}

		/// <summary>
		/// As for <c>setHeatTemp</c> but with cooling.
		/// </summary>
		public override void setCoolTemp(double temp)
		{
			onConsole?.Invoke(string.Format(R.command_CoolTemp, ID, temp));
			cool.value = temp;
			Owner.command(this, R.thermostatCoolingSetpoint, R.setCoolingSetpoint,
				this.limit(temp, R.coolingSetpoint));
		}

		/// <summary>
		/// Converts the given temperature in this driver's unit to the unit of
		///  the given attribute when that differs: to centigrade rounded to
		///  halves or to Fahrenheit rounded to whole degrees.
		/// </summary>
		private double limit(double value, string attribute)
		{
			onConsole?.Invoke(string.Format(R.limitingByUnitAmount, ID,
				value, attribute));
			string unit = State.unit(attribute);
			// With a Fahrenheit driver and a centigrade attribute, 71 gives 21.67, doubled to
			// 43.33, rounded to 43 and halved to 21.5. With a centigrade driver and a Fahrenheit
			// attribute, 21.5 gives 70.7, which rounds to 71. An unknown or matching unit passes
			// the value through unchanged.
			return unit == R.C && !isCentigrade ? Math.Round((value - 32) * 5 /
				9 * 2, MidpointRounding.AwayFromZero) / 2 : unit == R.F &&
				isCentigrade ? Math.Round(value * 9 / 5 + 32) : value;
		}

		/// <summary>
		/// Sets the heating and cooling set points around the given
		///  temperature, keeping their current distance but at least two steps
		///  apart.
		/// </summary>
		public override void setAutoTemp(double temp)
		{
			onConsole?.Invoke(string.Format(R.command_Auto, ID, temp));
			auto.value = temp;
			// The gap is measured before setHeatTemp changes heat.value. With step 0.5 and points
			// 20 and 20.5 it is raised to 1, so a target of 22 sends 21.5 and 22.5.
			double adjust = Math.Max(cool.value - heat.value, auto.step * 2.0) / 2.0;
			setHeatTemp(temp - adjust);
			setCoolTemp(temp + adjust);
		}
	}
}
