/*
 * Texts shared by the device wrappers and the license classes: the service's JSON keys, capability,
 * attribute and value names, the labels shown to the installer, and the log and format texts.
 */
namespace SOLNOTEC
{
	/// <summary>
	/// Location reads a location's ID and name through locationId and name below, so changing those
	/// texts changes which JSON keys it reads.
	/// </summary>
	public static class R
	{
		// Separators and fixed texts.
		public const string space = " ", started = " started", dashSeparator = " - ", debugState = " debug ", idSeparator = "/";
		public const string doubleColon = "::", rightCurlyBracket = "}", leftSquareBracket = "[";
		/// <summary>
		/// true and false are C# keywords, so the @ prefix is needed to use them as member names;
		/// the texts themselves are the plain lowercase words.
		/// </summary>
		public const string @true = "true", @false = "false", on = "on", off = "off", not = "not";
		/// <summary>
		/// These hold the same texts as SmartThingsValue.cTempUnitC and cTempUnitF.
		/// </summary>
		public const string C = "C", F = "F";

		// JSON keys of a device object.
		public const string deviceId = "deviceId", name = "name", label = "label", type = "type",
			locationId = "locationId", roomId = "roomId", healthState = "healthState", presence = "presence",
			status = "status", id = "id", main = "main", categories = "categories", capabilities = "capabilities",
			attributes = "attributes", value = "value", unit = "unit", timestamp = "timestamp";

		// Sensor kinds: capability, attribute, on value, and the texts shown for on and off.
		public const string ContactSensor = "contactSensor", Contact = "contact", ContactOpen = "open",
			ContactTextOn = "Open", ContactTextOff = "Closed";
		/// <summary>
		/// MotionActive holds the same text as Value.Active.
		/// </summary>
		public const string MotionSensor = "motionSensor", Motion = "motion", MotionActive = "active",
			MotionTextOn = "Motion", MotionTextOff = "No Motion";
		/// <summary>
		/// Battery holds the same text as Attribute.Battery.
		/// </summary>
		public const string Battery = "battery", BatteryState = "batteryState", BatteryLevel = "batteryLevel",
			detected = "detected";
		public const string ButtonDimmerAccessory = "buttonDimmerAccessory", Button = "button",
			ButtonPushed = "pushed", ButtonTextOn = "Pushed", ButtonTextOff = "Released";
		/// <summary>
		/// Valve and valve can both exist because C# names are case-sensitive, and both hold the
		/// same text.
		/// </summary>
		public const string Valve = "valve", valve = "valve", closed = "closed", closing = "closing",
			DoorControl = "doorControl", door = "door";
		/// <summary>
		/// WaterTextOn differs from Value.Wet only in the case of its first letter, so an ordinal
		/// comparison between the two fails.
		/// </summary>
		public const string WaterSensor = "waterSensor", Water = "water", WaterTextOn = "Wet", WaterTextOff = "Dry";
		public const string EnergyMeter = "energyMeter", Energy = "energy", PowerMeter = "powerMeter", Power = "power";
		/// <summary>
		/// These are format texts with numbered placeholders:
		/// string.Format(R.updatingAfterCapability, "Hall", 80) gives "Updating Hall after a
		/// capability change, battery level 80".
		/// </summary>
		public const string updatingAfterCapability = "Updating {0} after a capability change, battery level {1}",
			problemUpdating = "Problem updating ";

		// Thermostat.
		public const string thermostatString = "{0} {1}: mode {2}, temperature {3}, heat {4}, cool {5}, fan {6}, available {7}";
		public const string creatingState = "Creating the thermostat state of ", updatingThermostat = "Updating thermostat ";
		public const string supportedThermostatModes = "supportedThermostatModes",
			supportedThermostatFanModes = "supportedThermostatFanModes", thermostatMode = "thermostatMode",
			thermostatFanMode = "thermostatFanMode", temperature = "temperature", humidity = "humidity",
			heatingSetpoint = "heatingSetpoint", coolingSetpoint = "coolingSetpoint",
			thermostatHeatingSetpoint = "thermostatHeatingSetpoint",
			thermostatCoolingSetpoint = "thermostatCoolingSetpoint", setThermostatMode = "setThermostatMode",
			setThermostatFanMode = "setThermostatFanMode", setHeatingSetpoint = "setHeatingSetpoint",
			setCoolingSetpoint = "setCoolingSetpoint";
		/// <summary>
		/// onMode holds the same text as on; emergencyHeat keeps its inner space.
		/// </summary>
		public const string onMode = "on", autoMode = "auto", emergencyHeat = "emergency heat";
		public const string offLabel = "Off", onLabel = "On", autoLabel = "Auto", heat = "Heat";
		/// <summary>
		/// disregard begins with a space so it can be appended straight after another text.
		/// limitingByUnitAmount needs three arguments, and string.Format with fewer throws a
		/// FormatException.
		/// </summary>
		public const string command_Mode = "Mode command for ", command_Fan = "Fan command for ",
			disregard = " (ignored when unknown)", command_HeatTemp = "Heat set point of {0} to {1}",
			command_CoolTemp = "Cool set point of {0} to {1}", command_Auto = "Auto set point of {0} to {1}",
			limitingByUnitAmount = "Limiting {0} to {1} for {2}";

		// Debug switch.
		public const string noVersion = "no version", debug = "debug", engineering = "engineering";
		/// <summary>
		/// SOLNOTECDebugSwitch_Start ends in a space so that text appended to it stays separated.
		/// </summary>
		public const string SOLNOTECDebugSwitch_Start = "SOLNOTECDebugSwitch.Start ",
			SOLNOTECDebugSwitch_Dispose = "SOLNOTECDebugSwitch.Dispose",
			SOLNOTECDebugSwitch_alsoOn = "SOLNOTECDebugSwitch.alsoOn",
			SOLNOTECDebugSwitch_Process = "SOLNOTECDebugSwitch.process";
	}
}
