/*
 * The service's attribute values and command names that the relays, media players and measures
 * compare with or send.
 */
namespace SOLNOTEC.Devices
{
	public static class Value
	{
		public const string On = "on", Off = "off";
		public const string Open = "open", Opened = "opened", Close = "close", Closed = "closed";
		public const string Play = "play", Pause = "pause", Stop = "stop", Next = "next",
			Previous = "previous", FastForwarding = "fast forwarding", Unknown = "unknown";
		public const string Active = "active", Wet = "wet";
	}
}
