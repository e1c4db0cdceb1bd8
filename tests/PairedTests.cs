/*
 * Checks the extensions that pair typed SmartThings devices with the host. One test drives
 * CPLLCSDKDeviceListInterlock over a modes device. The other builds, for each kind, a typed device
 * from the shared StateJson and its extension on a Platform backed by the host's resources. It
 * then sends a host command through the extension's DoCommand and looks for the device's console
 * line. Kinds that cannot act on a command must leave no line naming it.
 */
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.SDK;
using Newtonsoft.Json.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.SmartThings.Platform;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class PairedTests
    {
        // A device as discovery reads it: one main component with a contact sensor (the binary
        // sensor needs a kind) and a window shade (a cover without one loops between setPosition
        // and setClose).
        private const string StateJson = "{'deviceId':'d1','label':'Dev','status':[{'id':'main','capabilities':[{'id':'contactSensor','attributes':{'contact':{'value':'closed'}}},{'id':'windowShade'}]}]}";

        /// <summary>
        /// Three modes with m2 current, so Current is Away at index 1. The location ID loc1 appears
        /// in the press line as modes:loc1.
        /// </summary>
        private static SmartThingsModes Modes(SOLNOTECSmartThings driver)
        {
            var modes = new SmartThingsModes(driver, "loc1", "Home");
            modes.take(JArray.Parse("[{'name':'Home','id':'m1'},{'name':'Away','id':'m2'},{'name':'Night','id':'m3'}]"), "m2");
            return modes;
        }

        // The interlock list of a list device shows the device's current option, and
        // follows a mode set on it and a press made at the device.
        [Fact]
        public void InterlockListReportsAndSetsCurrentOption()
        {
            var modes = Modes(new SOLNOTECSmartThings());
            var list = new CPLLCSDKDeviceListInterlock(null, modes, "SMT_mode");
            // With no items yet, Current is empty even though the modes device has Away current.
            Assert.Equal(string.Empty, list.Current);
            // Items are one-element rows of the mode names. Once they are set, Current picks up
            // the device's current mode, Away.
            list.setItems(modes.Names().Select(n => new[] { n }).ToList());
            Assert.Equal("Away", list.Current);
            list.setMode("Night");
            Assert.Equal("Night", list.Current);
            // Row 0 is Home, so a press at the device moves Current there.
            list.pressedAtDevice(0);
            Assert.Equal("Home", list.Current);
            // A name not in the list clears Current instead of leaving Night.
            list.setMode("Gone");
            Assert.Equal(string.Empty, list.Current);
        }

        // A host command on each kind's extension reaches its typed device's set method (seen in
        // the device's own console line); read-only kinds pass nothing on.
        [Theory]
        [InlineData("light", "setI", "0.5", "SmartThingsLight.setI d1:0.5")]
        [InlineData("lock", "setUnlock", null, "SmartThingsLock.setUnlock d1")]
        [InlineData("entry", "setStop", null, "SmartThingsCover.setStop d1")]
        [InlineData("shade", "setPosition", "0.25", "SmartThingsCover.setPosition d1:0.25")]
        [InlineData("cover", "setTiltPosition", "0.75", "SmartThingsCover.setTiltPosition d1:0.75")]
        [InlineData("fan", "setClose", null, "SmartThingsFan.setClose d1")]
        [InlineData("hvac", "setHeatTemp", "21.5", "Heat set point of d1 to 21.5")]
        [InlineData("media", "setNext", null, "SmartThingsMedia.setNext(d1")]
        [InlineData("switch", "setClose", null, "SmartThingsRelay.setClose(d1)")]
        [InlineData("outlet", "setOpen", null, "SmartThingsRelay.setOpen(d1)")]
        [InlineData("modes", "setPress", "2", "SmartThingsModes.setPress(modes:loc1, index=2)")]
        [InlineData("sensor", "setOpen", null, null)]
        [InlineData("binary", "setClose", null, null)]
        [InlineData("light", "setLock", null, null)]
        public void HostCommandReachesDevice(string kind, string command, string parameter, string expected)
        {
            // Each case gets its own platform, driver and parsed state, so no case sees another's
            // devices or console lines.
            var platform = new Platform(new DriverControllerCreationArgs(), new DriverImplementationResources());
            var driver = new SOLNOTECSmartThings();
            // One state serves every kind, and each typed device reads what it recognises from it.
            // The modes kind ignores it and uses Modes instead.
            var state = SmartThingsState.parse(JObject.Parse(StateJson));
            // The default arm builds a SmartThingsSensor, which here serves the binary kind.
            SOLNOTECBaseDevice device = kind switch
            {
                "light" => new SmartThingsLight(driver, state),
                "lock" => new SmartThingsLock(driver, state),
                "entry" or "shade" or "cover" => new SmartThingsCover(driver, state),
                "fan" => new SmartThingsFan(driver, state),
                "hvac" => new SmartThingsThermostat(driver, state),
                "media" => new SmartThingsMedia(driver, state),
                "switch" or "outlet" => new SmartThingsRelay(driver, state),
                "modes" => Modes(driver),
                "sensor" => new SmartThingsMeasure(driver, state),
                _ => new SmartThingsSensor(driver, state),
            };
            // Each extension wraps the device cast to the type its kind produced above. The
            // default arm pairs the binary sensor with the texts Open and Closed.
            CPLLCSDKPlatformExtension extension = kind switch
            {
                "light" => new CPLLCSDKPairedLight(platform, (SmartThingsLight)device, false, null),
                "lock" => new CPLLCSDKPairedLock(platform, (SmartThingsLock)device, false),
                "entry" => new CPLLCSDKPairedEntry(platform, (SmartThingsCover)device, false),
                "shade" => new CPLLCSDKPairedShade(platform, (SmartThingsCover)device, false, true, false),
                "cover" => new CPLLCSDKPairedCover(platform, (SmartThingsCover)device, false),
                "fan" => new CPLLCSDKPairedFan(platform, (SmartThingsFan)device, false),
                "hvac" => new CPLLCSDKPairedHVAC(platform, (SmartThingsThermostat)device, false),
                "media" => new CPLLCSDKPairedMediaPlayer(platform, (SmartThingsMedia)device, false),
                "switch" => new CPLLCSDKPairedSwitch(platform, (SmartThingsRelay)device, false, null, null, null, null, null, null, false),
                "outlet" => new CPLLCSDKPairedOutlet(platform, (SmartThingsRelay)device, false),
                "modes" => new CPLLCSDKPairedButtonList(platform, (SmartThingsModes)device, "SMT_mode", null, null, 20, false,
                    ((SmartThingsModes)device).Names().Select(n => new[] { n }).ToList()),
                "sensor" => new CPLLCSDKPairedSensor(platform, (SmartThingsMeasure)device, false, SOLNOTECSensorKind.none),
                _ => new CPLLCSDKPairedBinarySensor(platform, (SmartThingsSensor)device, false, "Open", "Closed"),
            };
            try
            {
                var lines = new List<string>();
                // The console is hooked only after the device and extension are built, so the
                // collected lines come from the command alone.
                device.onConsole = lines.Add;
                // A command without a parameter gets an empty array, never null.
                extension.DoCommand(command, parameter == null ? new string[0] : new[] { parameter });
                // Expected text is matched as a prefix because it is only the start of the
                // device's line. In the null cases, read-only kinds and the light given setLock
                // must log no line containing the command name.
                if (expected != null)
                    Assert.Contains(lines, line => line.StartsWith(expected));
                else
                    Assert.DoesNotContain(lines, line => line.Contains(command));
            }
            finally
            {
                // Both are disposed even when an assertion fails, the extension before the
                // platform.
                extension.Dispose();
                platform.Dispose();
            }
        }
    }
}
