/*
 * The service's capability IDs, attribute names and values that the lights, covers, fans, locks
 * and buttons use, and the two temperature units. Where one name is used both as a capability and
 * as an attribute, it holds the service's ID that the name spells.
 */
namespace SOLNOTEC.Devices
{
	public static class SmartThingsValue
	{
		public const string cTempUnitC = "C", cTempUnitF = "F";
		public const string cSwitch = "switch", cOn = "on", cOff = "off";
		public const string cSwitchLevel = "switchLevel", cColorTemperature = "colorTemperature",
			cColor = "color", cHue = "hue", cSaturation = "saturation";
		public const string cDoor = "door", cGarageDoor = "garageDoor", cWindowShade = "windowShade",
			cWindowShadeLevel = "windowShadeLevel", cStop = "stop";
		public const string cFanSpeed = "fanSpeed", cFanLevel = "fanLevel";
		public const string cLock = "lock", cButton = "button";
	}
}
