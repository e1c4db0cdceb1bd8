// SCAFFOLD: placeholder shapes from the design skeleton; to be replaced by real classes, one per file.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
namespace SOLNOTEC
{
    public static class R
    {
        // SmartThingsState.cs
        public const string main = null, doubleColon = null, a0 = null, a3 = null, rightCurlyBracket = null,
            leftSquareBracket = null, deviceId = null, name = null, label = null, type = null, locationId = null,
            roomId = null, healthState = null, presence = null, not = null, status = null, id = null,
            categories = null, capabilities = null, attributes = null, value = null, unit = null,
            timestamp = null, idSeparator = null, @true = null, @false = null;
        // SmartThingsSensor.cs
        public const string ContactSensor = null, Contact = null, ContactOpen = null, ContactTextOn = null,
            ContactTextOff = null, MotionSensor = null, Motion = null, MotionActive = null, MotionTextOn = null,
            MotionTextOff = null, Battery = null, BatteryState = null, detected = null,
            ButtonDimmerAccessory = null, Button = null, ButtonPushed = null, ButtonTextOn = null,
            ButtonTextOff = null, Valve = null, valve = null, closed = null, DoorControl = null, door = null,
            WaterSensor = null, Water = null, WaterTextOn = null, WaterTextOff = null, EnergyMeter = null,
            Energy = null, PowerMeter = null, Power = null, BatteryLevel = null, closing = null,
            updatingAfterCapability = null, problemUpdating = null;
        // SmartThingsThermostat.cs
        public const string thermostatString = null, creatingState = null, supportedThermostatModes = null,
            off = null, onMode = null, autoMode = null, emergencyHeat = null, offLabel = null, onLabel = null,
            autoLabel = null, heat = null, supportedThermostatFanModes = null, updatingThermostat = null,
            thermostatMode = null, thermostatFanMode = null, temperature = null, humidity = null,
            heatingSetpoint = null, coolingSetpoint = null, command_Mode = null, disregard = null,
            setThermostatMode = null, command_Fan = null, setThermostatFanMode = null, command_HeatTemp = null,
            thermostatHeatingSetpoint = null, setHeatingSetpoint = null, command_CoolTemp = null,
            thermostatCoolingSetpoint = null, setCoolingSetpoint = null, limitingByUnitAmount = null,
            C = null, F = null, command_Auto = null;
        // SOLNOTECDebugSwitch.cs
        public const string noVersion = null, SOLNOTECDebugSwitch_Dispose = null, SOLNOTECDebugSwitch_Start = null,
            a2 = null, debug = null, engineering = null, SOLNOTECDebugSwitch_alsoOn = null,
            SOLNOTECDebugSwitch_Process = null, a6 = null, on = null;
    }
}

