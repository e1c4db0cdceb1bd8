using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.SDK;
using Newtonsoft.Json.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.SmartThings.Platform;
using Xunit;
using HostAction = Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController.ApplyConfigurationAction;

namespace SOLNOTEC.Tests
{
    // Devices the cloud announces through the driver's onAdd, paired by the platform; and the
    // updates the driver sends on for them through onUpdate.
    public class PairingTests
    {
        private readonly DriverImplementationResources host = new DriverImplementationResources();
        private readonly Platform platform;
        private readonly SOLNOTECSmartThings driver;

        public PairingTests()
        {
            this.platform = PlatformHost.Create(this.host);
            // The first linking pass creates the driver, whose callbacks the cloud would call.
            PlatformHost.Apply(this.platform, HostAction.Evaluate, "credentials");
            this.driver = (SOLNOTECSmartThings)typeof(Platform).GetField("_driver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.platform);
        }

        // A device as discovery reads it, with its components' capabilities (JSON objects).
        private static SmartThingsState State(string id, params string[] components)
        {
            return SmartThingsState.parse(JObject.Parse("{deviceId:'" + id + "',label:'" + id + "',status:[" + string.Join(",", components) + "]}"));
        }

        private static string MainComponent(params string[] capabilities)
        {
            return "{id:'main',capabilities:[" + string.Join(",", capabilities) + "]}";
        }

        // A capability; the link's own capability IDs are hidden strings, so those come through al.
        private static string Cap(string id, string attributes = "")
        {
            return "{id:'" + id + "',attributes:{" + attributes + "}}";
        }

        private static string Buttons(int count)
        {
            return string.Join(",", Enumerable.Range(1, count).Select(i => "{id:'button" + i + "',capabilities:[" + Cap(al.mb(-1642790889)) + "," + Cap("button") + "]}"));
        }

        private PairedDevice Announce(SOLNOTECBaseDevice device)
        {
            this.driver.onAdd(device);
            return this.host.PairedDevices[device.ID];
        }

        private SmartThingsModes Modes(string names)
        {
            var modes = new SmartThingsModes(this.driver, "loc", "Home");
            modes.take(JArray.Parse(names), "m2");
            return modes;
        }

        // Each kind is paired with the extension it needs, in the category the host shows.
        public static TheoryData<string, System.Type, DeviceUxCategory> Kinds = new()
        {
            { MainComponent(Cap(al.mb(-1642789950)), Cap("switch", "switch:{value:'on'}")), typeof(CPLLCSDKPairedLight), DeviceUxCategory.Light },
            { MainComponent(Cap(al.mb(-1642790093))), typeof(CPLLCSDKPairedLock), DeviceUxCategory.Lock },
            { MainComponent(Cap(al.mb(-1642790082)), Cap("door")), typeof(CPLLCSDKPairedEntry), DeviceUxCategory.GarageDoor },
            { MainComponent(Cap(al.mb(-1642790082)), Cap("windowShade")), typeof(CPLLCSDKPairedShade), DeviceUxCategory.Shade },
            { MainComponent(Cap(al.mb(-1642789999))), typeof(CPLLCSDKPairedFan), DeviceUxCategory.Fan },
            { MainComponent(Cap(al.mb(-1642790178))), typeof(CPLLCSDKPairedHVAC), DeviceUxCategory.Thermostat },
            { MainComponent() + "," + Buttons(2), typeof(CPLLCSDKPairedButtonList), DeviceUxCategory.ButtonList },
            { MainComponent(Cap("playbackStatus")), typeof(CPLLCSDKPairedMediaPlayer), DeviceUxCategory.MediaPlayer },
            { MainComponent(Cap("contactSensor", "contact:{value:'open'}")), typeof(CPLLCSDKPairedBinarySensor), DeviceUxCategory.BinarySensor },
            { MainComponent(Cap(al.mb(-1642789962)), Cap("valve")), typeof(CPLLCSDKPairedSwitch), DeviceUxCategory.Siren },
            { MainComponent(Cap(al.mb(-1642789962)), Cap("shade")), typeof(CPLLCSDKPairedSwitch), DeviceUxCategory.Valve },
            { MainComponent(Cap(al.mb(-1642789962))), typeof(CPLLCSDKPairedSwitch), DeviceUxCategory.Switch },
        };

        [Theory, MemberData(nameof(Kinds))]
        public void EachKindPairsWithItsExtension(string components, System.Type extension, DeviceUxCategory category)
        {
            try
            {
                PairedDevice paired = this.Announce(this.driver.create(State("d1", components)).Device);
                Assert.IsType(extension, paired.Extension);
                Assert.Equal(category, paired.Category);
            }
            finally
            {
                this.platform.Dispose();
            }
        }

        // A measure sensor pairs with the icon of its kind; modes and scenes of a location pair as
        // button lists, showing the names of the modes and scenes.
        [Fact]
        public void SensorsTakeTheirIconAndLocationsTheirLists()
        {
            try
            {
                var sensor = (CPLLCSDKPairedSensor)this.Announce(this.driver.create(State("m1", MainComponent(Cap("motion", "motion:{value:'active'}")))).Device).Extension;
                Assert.Equal(SOLNOTECSensorKind.occupancy, sensor.Icon);
                var modes = (CPLLCSDKPairedButtonList)this.Announce(this.Modes("[{name:'Home',id:'m1'},{name:'Away',id:'m2'}]")).Extension;
                var scenes = new SmartThingsScenes(this.driver, "loc", "Home");
                scenes.take(new List<JObject> { JObject.Parse("{sceneId:'s1',sceneName:'Movie'}"), JObject.Parse("{sceneId:'s2',sceneName:'Bed'}") });
                var scene = (CPLLCSDKPairedButtonList)this.Announce(scenes).Extension;
                Assert.Equal(new[] { "Home", "Away" }, modes.ButtonList.UIList.Items.Select(i => i[0]));
                Assert.Equal(new[] { "Movie", "Bed" }, scene.ButtonList.UIList.Items.Select(i => i[0]));
            }
            finally
            {
                this.platform.Dispose();
            }
        }

        // A mode list is resent only when its names change, a mode changed elsewhere reaches
        // the list while the echo of the host's own press within five seconds does not.
        [Fact]
        public void ModeListFollowsNamesAndChangesElsewhere()
        {
            try
            {
                SmartThingsModes modes = this.Modes("[{name:'Home',id:'m1'},{name:'Away',id:'m2'},{name:'Night',id:'m3'}]");
                var pair = (CPLLCSDKPairedButtonList)this.Announce(modes).Extension;
                var list = pair.ButtonList.UIList;
                int raised = 0;
                var toPlatform = modes.onPressed;
                modes.onPressed = (d, i) => { raised++; toPlatform(d, i); };
                pair.DoCommand("setPress", new[] { "2" });
                modes.changed("m3");
                Assert.Equal((0, 2), (raised, list.Pressed));
                modes.changed("m1");
                Assert.Equal((1, 0), (raised, list.Pressed));

                List<string[]> shown = list.Items;
                modes.take(JArray.Parse("[{name:'Home',id:'x1'},{name:'Away',id:'x2'},{name:'Night',id:'x3'}]"), null);
                this.driver.onUpdate(modes);
                Assert.Same(shown, list.Items);
                modes.take(JArray.Parse("[{name:'Home',id:'x1'},{name:'Party',id:'x2'}]"), null);
                this.driver.onUpdate(modes);
                Assert.Equal(new[] { "Home", "Party" }, list.Items.Select(i => i[0]));
            }
            finally
            {
                this.platform.Dispose();
            }
        }

        // A button pushed at the device reaches its list; the list is resent when the count
        // of buttons changes, not when an update keeps it.
        [Fact]
        public void ButtonListFollowsPushesAndCount()
        {
            try
            {
                var buttons = (SmartThingsButtons)this.driver.create(State("b1", MainComponent(), Buttons(2)));
                var list = ((CPLLCSDKPairedButtonList)this.Announce(buttons).Extension).ButtonList.UIList;
                buttons.pushed("button2");
                Assert.Equal(1, list.Pressed);
                List<string[]> shown = list.Items;
                this.driver.onUpdate(this.driver.create(State("b1", MainComponent(), Buttons(2))).Device);
                Assert.Same(shown, list.Items);
                this.driver.onUpdate(this.driver.create(State("b1", MainComponent(), Buttons(3))).Device);
                Assert.Equal(new[] { "1", "2", "3" }, list.Items.Select(i => i[0]));
            }
            finally
            {
                this.platform.Dispose();
            }
        }
    }
}
