using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using Xunit;

namespace SOLNOTEC.Tests
{
    // The typed devices made from a device's state as the service reports it, and the commands
    // their set methods send. The cloud's part is played by the device JSON that
    // SmartThingsState.parse reads; a command shows on the link's console as Command() spells it.
    public class DeviceTests
    {
        // A capability of a component, with its attributes as JSON members.
        static string Cap(string id, string attributes = "") => "{id:'" + id + "',attributes:{" + attributes + "}}";

        // A capability with one attribute of the same name.
        static string V(string id, object value) => Cap(id, id + ":{value:" + JToken.FromObject(value).ToString(Formatting.None) + "}");

        static string Comp(string id, params string[] caps) => "{id:'" + id + "',capabilities:[" + string.Join(",", caps) + "]}";

        static string MainWith(params string[] caps) => Comp("main", caps);

        // Device d1 labelled Hall with the given components.
        static SmartThingsState State(params string[] components) =>
            SmartThingsState.parse(JObject.Parse("{deviceId:'d1',label:'Hall',status:[" + string.Join(",", components) + "]}"));

        static SOLNOTECSmartThings Owner(ConcurrentQueue<string> console, bool centigrade = false) =>
            new SOLNOTECSmartThings { onConsole = console.Enqueue, isCentigrade = centigrade };

        // The console line of SOLNOTECSmartThings.command for one device command.
        static string Command(string capability, string command) =>
            al.mb(-1642790619) + "d1" + al.mb(-1642784993) + capability + al.mb(-1642790587) + command;

        // create picks the type by the capabilities (the link's own capability IDs are
        // hidden strings, so the data names them through al), and the device reads its values
        // from the state. The link is in Fahrenheit.
        public static TheoryData<string, Type, Func<ISmartThingsDevice, object>, object> Typed = new()
        {
            // A 20 C reading shows as 68 on the Fahrenheit link.
            { MainWith(Cap(al.mb(-1642790178), "temperature:{value:20,unit:'C'}")),
                typeof(SmartThingsThermostat), d => ((SmartThingsThermostat)d).currentTemp, 68.0 },
            { MainWith(Cap(al.mb(-1642790093)), V("lock", "locked")), typeof(SmartThingsLock), d => ((SmartThingsLock)d).state, SOLNOTECMoveState.closed },
            { MainWith(Cap(al.mb(-1642790082)), V("windowShade", "partially open"), V("windowShadeLevel", 30)),
                typeof(SmartThingsCover), d => ((SmartThingsCover)d).position, 0.3 },
            { MainWith(Cap(al.mb(-1642789999)), V("fanSpeed", 2)), typeof(SmartThingsFan), d => ((SmartThingsFan)d).speed.value, 2.0 },
            { MainWith(Cap(al.mb(-1642789962)), V("switch", "on")), typeof(SmartThingsRelay), d => ((SmartThingsRelay)d).isOn, true },
            { MainWith(Cap(al.mb(-1642789950)), V("switchLevel", 40), Cap("playbackStatus", "playbackStatus:{value:'playing'},trackData:{value:{title:'Song'}}")),
                typeof(SmartThingsMedia), d => ((SmartThingsMedia)d).title, "Song" },
            { MainWith(Cap(al.mb(-1642789950)), V("switch", "on"), V("switchLevel", 40)), typeof(SmartThingsLight), d => ((SmartThingsLight)d).I, 0.4 },
            { MainWith(V("contact", "open")), typeof(SmartThingsMeasure), d => ((SmartThingsMeasure)d).state, SOLNOTECMoveState.opened },
            // A contact sensor as the service reports it: capability contactSensor, attribute contact.
            { MainWith(Cap("contactSensor", "contact:{value:'open'}")), typeof(SmartThingsSensor), d => ((SmartThingsSensor)d).isOn, true },
            { MainWith() + "," + Comp("button1", Cap(al.mb(-1642790889)), Cap("button")) + "," + Comp("button2", Cap(al.mb(-1642790889)), Cap("button")),
                typeof(SmartThingsButtons), d => ((SmartThingsButtons)d).Count, 2 },
            { MainWith(V("temperature", 21.5)), typeof(SmartThingsMeasure), d => ((SmartThingsMeasure)d).temperature, 21.5 },
        };

        [Theory, MemberData(nameof(Typed))]
        public void CreatePicksTheTypeWhichReadsTheState(string components, Type type, Func<ISmartThingsDevice, object> read, object expected)
        {
            var device = Owner(new ConcurrentQueue<string>()).create(State(components));
            Assert.IsType(type, device);
            Assert.Equal(expected, read(device));
        }

        // A set method sends a command through Owner.command into the command queue, whose
        // worker sends it (sendCommand's line) and reports that the hidden request failed. Link
        // builds the queue; its sign-in cannot succeed, so it returns false and keeps the queue.
        [Fact]
        public void ASetMethodQueuesACloudCommand()
        {
            var console = new ConcurrentQueue<string>();
            var errors = new ConcurrentQueue<string>();
            var owner = Owner(console);
            owner.apiBase = "http://localhost:1/x";
            owner.clientId = "client";
            owner.clientSecret = "secret";
            owner.onError = errors.Enqueue;
            try
            {
                Assert.False(owner.Link("token"));
                var light = (SmartThingsLight)owner.create(State(MainWith(Cap(al.mb(-1642789950)), V("switchLevel", 40))));
                owner.Devices[light.DeviceId] = light;
                light.I = 0.5;
                light.setI();
                Assert.Contains(Command("switchLevel", "setLevel"), console);
                Assert.True(PlatformHost.WaitFor(() => console.Contains(al.mb(-1642790446)) && errors.Contains(al.mb(-1642787215))));
            }
            finally
            {
                owner.Dispose();
            }
        }

        // The command each family's set method sends (capability, command).
        public static TheoryData<string, Action<ISmartThingsDevice>, string, string> Commands = new()
        {
            { MainWith(Cap(al.mb(-1642789950)), Cap("colorTemperature")),
                d => { ((SmartThingsLight)d).T = 3000; ((SmartThingsLight)d).setT(); }, "colorTemperature", "setColorTemperature" },
            { MainWith(Cap(al.mb(-1642790093))), d => d.Device.setOpen(), "lock", "unlock" },
            { MainWith(Cap(al.mb(-1642790082)), V("door", "closed")), d => d.Device.setOpen(), "door", "open" },
            { MainWith(Cap(al.mb(-1642790082)), V("windowShadeLevel", 0)), d => ((SmartThingsCover)d).setPosition(0.5), "windowShadeLevel", "setShadeLevel" },
            { MainWith(Cap(al.mb(-1642789999)), V("fanLevel", 0)), d => d.Device.setClose(), "fanLevel", "setFanLevel" },
            { MainWith(Cap(al.mb(-1642790178))), d => ((SmartThingsThermostat)d).sendModeCommand("Auto"), "thermostatMode", "setThermostatMode" },
            { MainWith(Cap(al.mb(-1642790178))), d => ((SmartThingsThermostat)d).setHeatTemp(70), "thermostatHeatingSetpoint", "setHeatingSetpoint" },
            { MainWith(Cap(al.mb(-1642789962)), V("switch", "off")), d => d.Device.setClose(), "switch", "on" },
            { MainWith(Cap("playbackStatus"), Cap("trackData")), d => ((SmartThingsMedia)d).setNext(), "trackData", "next" },
        };

        [Theory, MemberData(nameof(Commands))]
        public void SetMethodsSendTheirCommand(string components, Action<ISmartThingsDevice> set, string capability, string command)
        {
            var console = new ConcurrentQueue<string>();
            set(Owner(console).create(State(components)));
            Assert.Contains(Command(capability, command), console);
        }

        // Pressing a mode asks for that mode's ID; the service's report of it (the echo of
        // the press) shows the mode's name as current and raises no press. A scene runs its ID.
        [Fact]
        public void PressingAModeSwitchesToItsIdAndShowsItsNameAndASceneRunsItsId()
        {
            var console = new ConcurrentQueue<string>();
            var owner = Owner(console);
            var modes = new SmartThingsModes(owner, "loc", "Home");
            var scenes = new SmartThingsScenes(owner, "loc", "Home");
            Assert.Equal((SmartThingsModes.cPrefix + "loc", SmartThingsScenes.cPrefix + "loc"), (modes.DeviceId, scenes.DeviceId));
            int pressed = 0;
            modes.onPressed = (m, i) => pressed++;
            modes.take(JArray.Parse("[{name:'Home',id:'m1'},{name:'Away',id:'m2'}]"), "m1");
            Assert.Equal("Home", modes.Current);

            modes.setPress(1, null);
            Assert.Contains(al.mb(-1642790579) + "loc" + al.mb(-1642784993) + "m2", console);
            modes.changed("m2");
            Assert.Equal(("Away", 1, 0), (modes.Current, modes.current, pressed));

            scenes.take(new List<JObject> { JObject.Parse("{sceneId:'s1',sceneName:'Morning'}") });
            scenes.setPress(0, null);
            Assert.Contains(al.mb(-1642790524) + "s1", console);
        }

        // Light intensity and colour from the state: intensity follows the level while on; the
        // colour shown is whichever of hue/saturation and colour temperature changed last.
        public static TheoryData<string, double, double, double, int> Lights = new()
        {
            { MainWith(V("switch", "on"), V("switchLevel", 40)), 0.4, 0, 0, 0 },
            { MainWith(V("switch", "off"), V("switchLevel", 40)), 0, 0, 0, 0 },
            { MainWith(Cap("color", "hue:{value:50},saturation:{value:100}")), 0, 0.5, 1, 0 },
            { MainWith(Cap("color", "hue:{value:50,timestamp:'2024-01-01T00:00:01Z'},saturation:{value:100}"),
                Cap("colorTemperature", "colorTemperature:{value:2700,timestamp:'2024-01-01T00:00:02Z'}")), 0, 0, 0, 2700 },
        };

        [Theory, MemberData(nameof(Lights))]
        public void LightReadsIntensityAndColour(string components, double i, double h, double s, int t)
        {
            var light = new SmartThingsLight(Owner(new ConcurrentQueue<string>()), State(components));
            Assert.Equal((i, h, s, t), (light.I, light.H, light.S, light.T));
        }

        // setRGB converts R, G and B into hue, saturation and intensity and sends the colour.
        [Theory]
        [InlineData(1, 0, 0, 0, 1, 1)]
        [InlineData(0, 1, 0, 1 / 3.0, 1, 1)]
        [InlineData(0, 0, 0.8, 2 / 3.0, 1, 0.8)]
        [InlineData(0.5, 0.25, 0.5, 5 / 6.0, 0.5, 0.5)]
        [InlineData(0.2, 0.2, 0.2, 0, 0, 0.2)]
        public void SetRgbSendsTheColourAsHueAndSaturation(double r, double g, double b, double h, double s, double i)
        {
            var console = new ConcurrentQueue<string>();
            var light = new SmartThingsLight(Owner(console), State(MainWith(Cap("color"))));
            light.R = r;
            light.G = g;
            light.B = b;
            light.setRGB();
            Assert.Equal(h, light.H, 9);
            Assert.Equal(s, light.S, 9);
            Assert.Equal(i, light.I, 9);
            Assert.Contains(Command("color", "setColor"), console);
        }

        // Cover position and state: a level sets the position and, with no reported state, whether
        // it is open; without a level, open and closed snap the position; a garage door follows
        // its door attribute.
        public static TheoryData<string, double, SOLNOTECMoveState> Covers = new()
        {
            { MainWith(V("windowShadeLevel", 0)), 0, SOLNOTECMoveState.closed },
            { MainWith(V("windowShade", "open")), 1, SOLNOTECMoveState.opened },
            { MainWith(V("door", "closing")), 0, SOLNOTECMoveState.closing },
        };

        [Theory, MemberData(nameof(Covers))]
        public void CoverReadsPositionAndState(string components, double position, SOLNOTECMoveState state)
        {
            var cover = new SmartThingsCover(Owner(new ConcurrentQueue<string>()), State(components));
            Assert.Equal((position, state), (cover.position, cover.state));
        }

        // A cover with neither the windowShade capability nor a level has no way to move: open
        // and close send no command and return, instead of handing the request back and forth
        // with setPosition.
        [Fact]
        public void ACoverWithNoWayToMoveSendsNothing()
        {
            var console = new ConcurrentQueue<string>();
            var cover = Owner(console).create(State(MainWith(Cap(al.mb(-1642790082))))).Device;
            cover.setOpen();
            cover.setClose();
            Assert.DoesNotContain(console, line => line.StartsWith(al.mb(-1642790619)));
        }

        // Fan speed: from a fanLevel percentage over three steps, or from fanSpeed, where a speed
        // above 3 gives four steps.
        public static TheoryData<string, double, double> Fans = new()
        {
            { MainWith(V("fanLevel", 50)), 2, 3 },
            { MainWith(V("fanLevel", 0)), 0, 3 },
            { MainWith(V("fanSpeed", 5)), 4, 4 },
        };

        [Theory, MemberData(nameof(Fans))]
        public void FanReadsItsSpeed(string components, double speed, double max)
        {
            var fan = new SmartThingsFan(Owner(new ConcurrentQueue<string>()), State(components));
            Assert.Equal((speed, max), (fan.speed.value, fan.speed.max));
        }

        // Thermostat: the set-point limits follow the link's scale, readings are converted into it,
        // and an auto point puts heat and cool around it at their distance, at least two steps.
        [Theory]
        [InlineData(true, 7, 35, 0.5, 19.5, 24.5)]
        [InlineData(false, 45, 95, 1, 65.5, 74.5)]
        public void ThermostatLimitsAndSetPoints(bool centigrade, double min, double max, double step, double heat, double cool)
        {
            // Set points of 68 F (20 C) and 77 F (25 C).
            var thermostat = new SmartThingsThermostat(Owner(new ConcurrentQueue<string>(), centigrade), State(MainWith(Cap("t",
                "heatingSetpoint:{value:68,unit:'F'},coolingSetpoint:{value:77,unit:'F'}"))));
            Assert.Equal((min, max, step), (thermostat.heat.min, thermostat.heat.max, thermostat.heat.step));
            thermostat.setAutoTemp(centigrade ? 22 : 70);
            Assert.Equal((heat, cool), (thermostat.heat.value, thermostat.cool.value));
        }

        // Measure readings: whole humidity, light and carbon dioxide, battery within 0..100.
        [Fact]
        public void MeasureReadsItsReadings()
        {
            var measure = new SmartThingsMeasure(Owner(new ConcurrentQueue<string>()), State(MainWith(
                V("humidity", 45.6), V("illuminance", 99.4), V("power", 12.5), V("battery", 101), Cap("carbonDioxide", "carbon:{value:411.6}"))));
            Assert.Equal((46L, 99L, 12.5, 100L, 412L, true),
                (measure.humidity, measure.lightLevel, measure.powerMeter.power, measure.batteryLevel, measure.airQuality.carbonDioxide, measure.airQuality.hasCarbonDioxide));
        }
    }
}
