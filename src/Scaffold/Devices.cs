// SCAFFOLD: placeholder shapes from the design skeleton; to be replaced by real classes, one per file.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
namespace SOLNOTEC.Devices
{
    using SOLNOTEC.BaseClass;

    public interface ISmartThingsDevice
    {
        string DeviceId { get; }
        SmartThingsState State { get; }
        SOLNOTECBaseDevice Device { get; }
        void update();
    }

    public enum SmartThingsMeasureKind { none = 0, contact, motion, water }

    public static class SmartThingsValue
    {
        public const string cTempUnitF = null, cTempUnitC = null, cLock = null, cButton = null,
            cFanSpeed = null, cFanLevel = null, cSwitch = null, cOn = null, cOff = null, cDoor = null,
            cGarageDoor = null, cWindowShade = null, cStop = null, cWindowShadeLevel = null,
            cSwitchLevel = null, cColorTemperature = null, cColor = null, cHue = null, cSaturation = null;
    }

    // Must be in SOLNOTEC.Devices (or SOLNOTEC / global): files that use it also import System,
    // and System.Attribute would otherwise make the name ambiguous.
    public static class Attribute
    {
        public const string Scenes = null, Mode = null, ValveValue = null, ShadeValue = null,
            SwitchValue = null, SupportedPlaybackCommands = null, SupportedTrackControlCommands = null,
            TrackData = null, PlaybackStatus = null, Temperatue = null, Humidity = null,
            Illuminance = null, Power = null, Energy = null, Voltage = null, CarbonDioxide = null,
            Battery = null, Contact = null, Motion = null, Water = null;
    }

    public static class Value
    {
        public const string Off = null, On = null, Close = null, Closed = null, Opened = null, Open = null,
            Play = null, Pause = null, Stop = null, Next = null, Previous = null, Unknown = null,
            FastForwarding = null, Active = null, Wet = null;
    }

    public static class Measurement
    {
        public const string Temperatue = null, Humidity = null, Illuminance = null, Power = null,
            Energe = null, Voltage = null, Carbon = null;
    }

    public class Location
    {
        public static Location from(JObject o) { throw null; }
        public string id() { throw null; }
        public string name() { throw null; }
    }

    public class RegisterResponse
    {
        public string clientId { get; set; }
        public string clientSecret { get; set; }
        public UnnamedOAuthClient oauthClient { get; set; }
    }

    /// Type of RegisterResponse.oauthClient (name not in the code).
    public class UnnamedOAuthClient
    {
        public string clientId { get; set; }
    }

    public class TokenResponse
    {
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public long expiresIn { get; set; }
    }
}

