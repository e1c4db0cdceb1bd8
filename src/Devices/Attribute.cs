/*
 * The service's capability IDs and attribute names that the measures, relays and media players
 * use (one name serves as both), and the types of the location devices: Mode and Scenes, which
 * also begin their IDs, so those equal SmartThingsModes.cPrefix and SmartThingsScenes.cPrefix.
 */
namespace SOLNOTEC.Devices
{
	public static class Attribute
	{
		public const string Mode = "modes", Scenes = "scenes";
		public const string SwitchValue = "switch", ValveValue = "valve", ShadeValue = "shade";
		public const string PlaybackStatus = "playbackStatus", TrackData = "trackData",
			SupportedPlaybackCommands = "supportedPlaybackCommands",
			SupportedTrackControlCommands = "supportedTrackControlCommands";
		public const string Temperatue = "temperature", Humidity = "humidity", Illuminance = "illuminance",
			Power = "power", Energy = "energy", Voltage = "voltage", CarbonDioxide = "carbonDioxide",
			Battery = "battery";
		public const string Contact = "contact", Motion = "motion", Water = "water";
	}
}
