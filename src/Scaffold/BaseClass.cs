// SCAFFOLD: placeholder shapes from the design skeleton; to be replaced by real classes, one per file.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
namespace SOLNOTEC.BaseClass
{
    public enum SOLNOTECMoveState { unknown, opened, opening, closed, closing }
    public enum SOLNOTECMediaPlayerState { stopped, playing, paused, buffering }
    public enum SOLNOTECMediaKind { none, audio, broadcast }
    public enum SOLNOTECCoverCat { drapery, garagedoor }
    public enum SOLNOTECSwitchCat { switcher, pump, outlet }
    public enum SOLNOTECLightMode { cct }
    public enum SOLNOTECSensorKind { none, contactClosure, occupancy, water }

    public class SOLNOTECRange
    {
        public double min, max, step, value;
    }

    /// Type of positionScale / IScale / HScale / SScale (name not in the code).
    public class UnnamedScale
    {
        public double deviceMin, deviceMax;
        public double fromDevice(double value) { throw null; }
        public double toDevice(double value) { throw null; }
    }

    /// Type of SOLNOTECSensorDevice.powerMeter (name not in the code).
    public class UnnamedPowerMeter
    {
        public bool hasPower, hasEnergy, hasVoltage, hasAmperage, canResetEnergy;
        public double power, energy, voltage;
    }

    /// Type of SOLNOTECSensorDevice.airQuality (name not in the code).
    public class UnnamedAirQuality
    {
        public bool hasCarbonDioxide, hasIndex;
        public long carbonDioxide;
    }

    public class SOLNOTECBaseDevice
    {
        // reached through SOLNOTECBaseDevice-typed expressions (must be here)
        public string ID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string URL { get; set; }
        public bool hasPolling { get; set; }
        public bool isAvailable { get; set; }
        public Action<string> onConsole;
        public Action<string, Exception> onException;
        // used by several device families (could live on each family base instead)
        public bool isInitialized { get; set; }
        public bool isOn { get; set; }
        public bool hasTransition { get; set; }
        public bool isReadOnly { get; set; }
        public bool hasBatteryLevel { get; set; }
        public long batteryLevel { get; set; }
        public DateTime lastSeen { get; set; }
        public virtual void setOpen() { }
        public virtual void setClose() { }
    }

    public class SOLNOTECLockDevice : SOLNOTECBaseDevice
    {
        public SOLNOTECMoveState state { get; set; }
        public virtual void setLock() { }
        public virtual void setUnlock() { }
    }

    public class SOLNOTECRelayDevice : SOLNOTECBaseDevice
    {
        public SOLNOTECMoveState state { get; set; }
    }

    public class SOLNOTECFanDevice : SOLNOTECBaseDevice
    {
        public SOLNOTECMoveState state { get; set; }
        public bool hasSetSpeed { get; set; }
        public bool hasDirection { get; set; }
        public bool hasPresets { get; set; }
        public SOLNOTECRange speed { get; set; }
        public List<string> presets { get; set; }
        public virtual void setFanSpeed(long value) { }
        public virtual void setFanDirection(bool reverse) { }
        public virtual void setFanPreset(string name) { }
    }

    public class SOLNOTECCoverDevice : SOLNOTECBaseDevice
    {
        public SOLNOTECMoveState state { get; set; }
        public SOLNOTECCoverCat Category { get; set; }
        public bool hasStop { get; set; }
        public bool hasPosition { get; set; }
        public bool hasTilt { get; set; }
        public double position { get; set; }
        public UnnamedScale positionScale { get; }
        public virtual void setStop() { }
        public virtual void setPosition(double value) { }
        public virtual void setTiltPosition(double value) { }
    }

    public class SOLNOTECSensorDevice : SOLNOTECBaseDevice
    {
        public SOLNOTECMoveState state { get; set; }
        public bool isCelsius { get; set; }
        public bool hasTemperature { get; set; }
        public bool hasHumidity { get; set; }
        public bool hasLightLevel { get; set; }
        public bool hasPressure { get; set; }
        public double temperature { get; set; }
        public long humidity { get; set; }
        public long lightLevel { get; set; }
        public UnnamedPowerMeter powerMeter { get; }
        public UnnamedAirQuality airQuality { get; }
        public virtual void setResetEnergy() { }
    }

    public class SOLNOTECMediaPlayerDevice : SOLNOTECBaseDevice
    {
        public SOLNOTECMediaPlayerState state { get; set; }
        public SOLNOTECMediaKind kind { get; set; }
        public bool canControl { get; set; }
        public bool hasPlay { get; set; }
        public bool hasPause { get; set; }
        public bool hasStop { get; set; }
        public bool hasNext { get; set; }
        public bool hasPrevious { get; set; }
        public string title { get; set; }
        public string show { get; set; }
        public string album { get; set; }
        public virtual void setPlay() { }
        public virtual void setPause() { }
        public virtual void setStop() { }
        public virtual void setNext() { }
        public virtual void setPrevious() { }
    }

    public class SOLNOTECLightDevice : SOLNOTECBaseDevice
    {
        public UnnamedScale IScale { get; }
        public UnnamedScale HScale { get; }
        public UnnamedScale SScale { get; }
        public long TTunitMs { get; set; }
        public long TT { get; set; }
        public bool isDimmable { get; set; }
        public bool isCCT { get; set; }
        public bool isColor { get; set; }
        public bool hasIntRamp { get; set; }
        public bool hasCCTRamp { get; set; }
        public SOLNOTECRange cct { get; set; }
        public SOLNOTECLightMode Mode { get; set; }
        public object LightCategory { get; }
        public double I { get; set; }
        public double H { get; set; }
        public double S { get; set; }
        public int T { get; set; }
        public double R { get; set; }
        public double G { get; set; }
        public double B { get; set; }
        public static void RGBtoHSV(SOLNOTECLightDevice device) { }
        public virtual void setOn() { }
        public virtual void setOff() { }
        public virtual void setI() { }
        public virtual void setIntUp() { }
        public virtual void setIntDown() { }
        public virtual void setIntStop() { }
        public virtual void setT() { }
        public virtual void setTV() { }
        public virtual void setH() { }
        public virtual void setS() { }
        public virtual void setHSV() { }
        public virtual void setRGB() { }
    }

    public class SOLNOTECListButtonsDevice : SOLNOTECBaseDevice
    {
        public const string cSuffix = null;   // implied by "public new const string cSuffix" in SmartThingsButtons
        public bool usePress { get; set; }
        public bool hasCurrent { get; set; }
        public int current { get; set; }
        public bool isAux(string component) { throw null; }
        public virtual void setPress(int index, string[] values) { }
    }

    public class CPLLCHVACDevice : SOLNOTECBaseDevice
    {
        public bool isCentigrade { get; set; }
        public bool useSingleSetPoint { get; set; }
        public bool hasThermostat { get; set; }
        public bool hasSync { get; set; }
        public bool hasCurrentTemp { get; set; }
        public bool hasHumidity { get; set; }
        public SOLNOTECRange heat { get; set; }
        public SOLNOTECRange cool { get; set; }
        public SOLNOTECRange auto { get; set; }
        public Dictionary<string, string> modes { get; set; }
        public Dictionary<string, string> fanModes { get; set; }
        public string currentMode { get; set; }
        public string currentFanMode { get; set; }
        public double currentTemp { get; set; }
        public double humidity { get; set; }
        public virtual void sendModeCommand(string mode) { }
        public virtual void sendFanCommand(string command) { }
        public virtual void setHeatTemp(double temp) { }
        public virtual void setCoolTemp(double temp) { }
        public virtual void setAutoTemp(double temp) { }
    }

    /// Base of SOLNOTECSmartThings (the cloud link "actions" object).
    public class SOLNOTECBaseActions
    {
        public Action<string> onConsole;
        public Action<string, Exception> onException;
        public Action<string> onError;
        public Action<SOLNOTECBaseDevice> onAdd;
        public Action<SOLNOTECBaseDevice> onUpdate;
        public Action onEnd;
        public string Address { get; set; }
        public bool isLinked { get; set; }
        public bool isCentigrade { get; set; }
        public virtual bool isOnline { get { throw null; } }
        public virtual void Dispose() { }
    }
}

