using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Newtonsoft.Json.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.License;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.SmartThings.Platform;
using SOLNOTEC.Support;
using Xunit;
using HostAction = Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController.ApplyConfigurationAction;

namespace SOLNOTEC.Tests
{
    // An extension as the platform pairs it, counting what reaches it. Its cleanup is a
    // disposeWrapper and it polls, so disposing and disconnecting have something to end.
    public class CountingExtension : CPLLCSDKPlatformExtension
    {
        public int Cleanups, Updates;
        public SOLNOTECBaseDevice Device;
        public CountingExtension(CPLLCSDKPlatform owner, string id) : base(owner, id)
        {
            this.disposeWrapper = () => this.Cleanups++;
            this.polling = new SOLNOTECPolling();
            this.polling.Start(60);
        }
        public bool isPolling { get { return this.polling != null; } }
        public override void Update() { this.Updates++; base.Update(); }
        public override void updateDevice(SOLNOTECBaseDevice device) { this.Device = device; }
    }

    public static class PlatformHost
    {
        public static Platform Create(DriverImplementationResources resources = null)
        {
            return new Platform(new DriverControllerCreationArgs(), resources ?? new DriverImplementationResources());
        }

        // Applies a step as the host does; a value given as null is left out.
        public static ConfigurationItemErrors Apply(Platform platform, HostAction action, string step, params (string key, object value)[] values)
        {
            return platform.ConfigurationController.ApplyConfiguration(action, step,
                values.ToDictionary(v => v.key, v => (DriverEntityValue?)new DriverEntityValue(v.value)));
        }

        public static Dictionary<string, string> Errors(ConfigurationItemErrors errors)
        {
            return errors.Errors.ToDictionary(e => e.Key, e => e.Value);
        }

        public static object Kept(Platform platform, string key)
        {
            return platform.ConfigurationController.Args.Definition.Items.Single(i => i.Key == key).Value?.Value;
        }

        public static CountingExtension Pair(Platform platform, SOLNOTECBaseDevice device)
        {
            var pair = new CountingExtension(platform, device.ID) { UxCategory = DeviceUxCategory.Fan };
            platform.establishPairedDevice(pair, device, pair.UxCategory);
            return pair;
        }

        // A device's state as discovery reads it: one main component with the given capability.
        public static SmartThingsState State(string id, string capability)
        {
            return SmartThingsState.parse(JObject.Parse("{'deviceId':'" + id + "','label':'" + id + "','status':[{'id':'main','capabilities':[" + capability + "]}]}"));
        }

        public static bool WaitFor(Func<bool> condition)
        {
            Stopwatch w = Stopwatch.StartNew();
            while (!condition())
            {
                if (w.Elapsed > TimeSpan.FromSeconds(10)) return false;
                Thread.Sleep(10);
            }
            return true;
        }
    }

    public class PlatformTests
    {
        private const string KeyRequired = "An application key is required";
        private const string NoResponse = "The application could not be registered, the service did not respond";

        // The host creates the platform; step one holds the key, the sign-in link showing
        // about:blank, credentials, sign in again, the API address in development builds only and
        // the hidden saved values; step two the options that decide pairing.
        [Fact]
        public void HostCreatesPlatformWithTwoSteps()
        {
            Platform platform = PlatformHost.Create();
            try
            {
                ConfigurationDefinition definition = platform.ConfigurationController.Args.Definition;
                Assert.Equal(new[] { "credentials", "selections" }, definition.Steps);
                var shown = new List<string> { "appKey", "signIn", "credentials", "relogin" };
                if (SOLNOTECLicenseFiles.isDevelopment()) shown.Add("apiBase");
                Func<string, ConfigurationItemKind, string[]> keys = (step, kind) => definition.Items
                    .Where(i => i.StepId == step && (i.Kind == ConfigurationItemKind.Hidden) == (kind == ConfigurationItemKind.Hidden))
                    .Select(i => i.Key).ToArray();
                Assert.Equal(shown, keys("credentials", ConfigurationItemKind.Text));
                Assert.Equal(new[] { "savedAppId", "savedClientId", "savedClientSecret", "savedApiBase", "savedAppKey", "savedToken", "savedCredentials", "savedLoginMode" },
                    keys("credentials", ConfigurationItemKind.Hidden));
                Assert.Equal(new[] { "learnMore", "asLights", "nativeShades", "nativeFans", "nativeSensors", "tempScale" }, keys("selections", ConfigurationItemKind.Text));
                Assert.Equal("about:blank", PlatformHost.Kept(platform, "signIn"));
                Assert.Equal("", PlatformHost.Kept(platform, "appKey"));
                Assert.Equal(true, PlatformHost.Kept(platform, "nativeShades"));
                Assert.True(platform.useNativeShades);
            }
            finally
            {
                platform.Dispose();
            }
        }

        // Linking through configuration. An empty key with no saved registration, or a key
        // whose registration gets no answer (its requests are hidden strings), fails on the key
        // field, and nothing else is reported.
        [Theory]
        [InlineData("", KeyRequired)]
        [InlineData("abc", NoResponse)]
        public void LinkingReportsOnTheKeyField(string key, string message)
        {
            Platform platform = PlatformHost.Create();
            try
            {
                ConfigurationItemErrors errors = PlatformHost.Apply(platform, HostAction.Evaluate, "credentials", ("appKey", key));
                Assert.Equal(new Dictionary<string, string> { ["appKey"] = message }, PlatformHost.Errors(errors));
                Assert.Equal("", PlatformHost.Kept(platform, "savedAppKey"));
            }
            finally
            {
                platform.Dispose();
            }
        }

        // A saved registration (as the host restores it) stands in for an empty key;
        // linking then stops at the missing token. The login mode it stores is kept by the host,
        // and the next pass reads it: ticking Sign In Again stores the new mode.
        [Fact]
        public void SavedValuesAreKeptForTheNextPass()
        {
            Platform platform = PlatformHost.Create();
            try
            {
                ConfigurationItemErrors errors = PlatformHost.Apply(platform, HostAction.Evaluate, "credentials",
                    ("savedClientId", "client"), ("savedApiBase", "https://api.smartthings.com"));
                Assert.Equal(new Dictionary<string, string> { ["credentials"] = "api token missing or expired" }, PlatformHost.Errors(errors));
                Assert.Equal("false", PlatformHost.Kept(platform, "savedLoginMode"));
                errors = PlatformHost.Apply(platform, HostAction.Save, "credentials", ("relogin", true));
                Assert.Equal(new[] { "credentials" }, PlatformHost.Errors(errors).Keys);
                Assert.Equal("true", PlatformHost.Kept(platform, "savedLoginMode"));
                Assert.Equal("client", PlatformHost.Kept(platform, "savedClientId"));
            }
            finally
            {
                platform.Dispose();
            }
        }

        // An Evaluate of any step links, a Save only of the two steps; the raw step is not
        // applied at all (null, not even an empty result).
        [Theory]
        [InlineData(HostAction.Evaluate, "credentials", true)]
        [InlineData(HostAction.Evaluate, "selections", true)]
        [InlineData(HostAction.Evaluate, "other", true)]
        [InlineData(HostAction.Save, "credentials", true)]
        [InlineData(HostAction.Save, "selections", true)]
        [InlineData(HostAction.Save, "other", false)]
        [InlineData(HostAction.Evaluate, "raw", false)]
        [InlineData(HostAction.Save, "raw", false)]
        public void WhichPassesLink(HostAction action, string step, bool links)
        {
            Platform platform = PlatformHost.Create();
            try
            {
                ConfigurationItemErrors errors = PlatformHost.Apply(platform, action, step);
                Assert.Equal(step == "raw", errors == null);
                Assert.Equal(links, errors != null && PlatformHost.Errors(errors).ContainsKey("appKey"));
            }
            finally
            {
                platform.Dispose();
            }
        }

        // Errors are handed back once: the next pass that does not link returns none. An error
        // put on the status key shows on the key field, and a pass with an error pending does
        // not link.
        [Fact]
        public void ErrorsAreHandedBackOnceAndStatusShowsOnKey()
        {
            Platform platform = PlatformHost.Create();
            try
            {
                Assert.Equal(new[] { "appKey" }, PlatformHost.Errors(PlatformHost.Apply(platform, HostAction.Evaluate, "credentials")).Keys);
                Assert.Empty(PlatformHost.Errors(PlatformHost.Apply(platform, HostAction.Save, "other")));
                platform.invalidOption("status", "stream lost");
                Assert.Equal(new Dictionary<string, string> { ["appKey"] = "stream lost" }, PlatformHost.Errors(PlatformHost.Apply(platform, HostAction.Evaluate, "credentials")));
                Assert.Empty(PlatformHost.Errors(PlatformHost.Apply(platform, HostAction.Save, "other")));
            }
            finally
            {
                platform.Dispose();
            }
        }

        // Pairing: one extension per device ID, the host told of each; a second pairing of the
        // same ID disposes the first; an update reaches the extension with the new device.
        [Fact]
        public void PairingKeepsOneExtensionPerDevice()
        {
            var resources = new DriverImplementationResources();
            Platform platform = PlatformHost.Create(resources);
            try
            {
                var fan = new SOLNOTECFanDevice { ID = "fan" };
                CountingExtension first = PlatformHost.Pair(platform, fan);
                CountingExtension second = PlatformHost.Pair(platform, fan);
                Assert.Equal((1, 0), (first.Cleanups, second.Cleanups));
                Assert.Same(second, platform.pairedDevice(fan));
                Assert.Same(second, resources.PairedDevices["fan"].Extension);
                Assert.Equal(DeviceUxCategory.Fan, resources.PairedDevices["fan"].Category);
                var newer = new SOLNOTECFanDevice { ID = "fan" };
                platform.onUpdate(newer);
                Assert.Equal((1, 0), (second.Updates, first.Updates));
                Assert.Same(newer, second.Device);
                platform.onUpdate(new SOLNOTECLockDevice { ID = "lock" });
                Assert.Null(platform.pairedDevice(new SOLNOTECLockDevice { ID = "lock" }));
            }
            finally
            {
                platform.Dispose();
            }
        }

        // The step-two options take effect on a Save only. A Save that changes them pairs every
        // device the driver announced again: without native shades a shade pairs as a cover, and
        // without native fans a fan is dropped, also at the host. A Save that changes nothing
        // pairs nothing again.
        [Theory]
        [InlineData(HostAction.Evaluate, DeviceUxCategory.Shade, true)]
        [InlineData(HostAction.Save, DeviceUxCategory.Cover, false)]
        public void OptionsChangedOnSavePairAgain(HostAction action, DeviceUxCategory category, bool hasFan)
        {
            var resources = new DriverImplementationResources();
            Platform platform = PlatformHost.Create(resources);
            try
            {
                // The first linking pass creates the driver, whose callbacks the cloud would call.
                PlatformHost.Apply(platform, HostAction.Evaluate, "credentials");
                var driver = (SOLNOTECSmartThings)typeof(Platform).GetField("_driver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(platform);
                var shade = new SmartThingsCover(driver, PlatformHost.State("c1", "{'id':'windowShade'}"));
                var fan = new SmartThingsFan(driver, PlatformHost.State("f1", "{'id':'fanSpeed','attributes':{'fanSpeed':{'value':2}}}"));
                driver.onAdd(shade);
                driver.onAdd(fan);
                object first = resources.PairedDevices[shade.ID].Extension;
                Assert.Equal(DeviceUxCategory.Shade, resources.PairedDevices[shade.ID].Category);
                PlatformHost.Apply(platform, HostAction.Save, "selections", ("nativeShades", true));
                Assert.Same(first, platform.pairedDevice(shade));
                PlatformHost.Apply(platform, action, "selections", ("nativeShades", false), ("nativeFans", false));
                Assert.Equal(category, resources.PairedDevices[shade.ID].Category);
                Assert.Same(resources.PairedDevices[shade.ID].Extension, platform.pairedDevice(shade));
                Assert.Equal(hasFan, resources.PairedDevices.ContainsKey(fan.ID));
                Assert.Equal(hasFan, platform.pairedDevice(fan) != null);
            }
            finally
            {
                platform.Dispose();
            }
        }

        // Licence state, debugging state and disconnect reach the extension base; dispose
        // runs its cleanup once however often it is called.
        [Fact]
        public void ExtensionBaseFollowsItsPlatform()
        {
            Platform platform = PlatformHost.Create();
            try
            {
                var pair = new CountingExtension(platform, "x");
                Assert.True(pair.isLicensed && pair.isEnabled && pair.isPolling);
                pair.onLicenseStateChanged(false);
                Assert.False(pair.isLicensed || pair.isEnabled);
                pair.onLicenseStateChanged(true);
                Assert.True(pair.isLicensed && pair.isEnabled);
                pair.onDebuggingStateChange(true);
                Assert.True(pair.isTesting && pair.Settings.isTesting);
                Assert.Same(platform, pair.pollingScope);
                pair.onPlatformDisconnect();
                Assert.False(pair.isPolling);
                pair.Dispose();
                pair.Dispose();
                Assert.Equal(1, pair.Cleanups);
            }
            finally
            {
                platform.Dispose();
            }
        }

        // PlatformPair holds a key and an object name, and builds the paired extension a
        // domain names, or null for an unknown domain.
        [Fact]
        public void PlatformPairBuildsTheNamedExtension()
        {
            Platform platform = PlatformHost.Create();
            try
            {
                var pair = new PlatformPair("door", "CPLLCSDKPairedLock");
                Assert.Equal(("door", "CPLLCSDKPairedLock"), (pair.Key, pair.Object));
                var door = new SOLNOTECLockDevice { ID = "door" };
                var paired = Assert.IsType<CPLLCSDKPairedLock>(PlatformPair.CreatePairedObject(pair.Object, platform, door, true));
                Assert.Same(door, paired.Device);
                Assert.True(paired.isTesting);
                Assert.Null(PlatformPair.CreatePairedObject("CPLLCSDKPairedNone", platform, door));
            }
            finally
            {
                platform.Dispose();
            }
        }

        // Disposing the platform disposes its extensions once, and a pass after it no
        // longer links.
        [Fact]
        public void DisposeEndsExtensionsAndLinking()
        {
            Platform platform = PlatformHost.Create();
            PlatformHost.Apply(platform, HostAction.Evaluate, "credentials");
            CountingExtension pair = PlatformHost.Pair(platform, new SOLNOTECFanDevice { ID = "fan" });
            platform.Dispose();
            Assert.Equal(1, pair.Cleanups);
            Assert.False(pair.isPolling);
            Assert.Empty(PlatformHost.Errors(PlatformHost.Apply(platform, HostAction.Evaluate, "credentials")));
        }
    }

    // The driver's debug flag is seen by every platform in the process, so this runs with the
    // other flag tests, alone.
    [Collection("debug flags")]
    public class PlatformDebugTests
    {
        // The platform's debugging follows its switch: console text goes out while on, and every
        // paired extension follows.
        [Fact]
        public void DebuggingFollowsTheSwitch()
        {
            string flag = Path.Combine(AppContext.BaseDirectory, R.debug, typeof(Platform).Assembly.GetName().Name);
            Platform platform = PlatformHost.Create();
            try
            {
                CountingExtension pair = PlatformHost.Pair(platform, new SOLNOTECFanDevice { ID = "fan" });
                Assert.False(platform.isDebugging() || platform.onConsole != null || pair.isTesting);
                File.WriteAllText(flag, string.Empty);
                Assert.True(PlatformHost.WaitFor(() => platform.isDebugging() && pair.isTesting));
                Assert.NotNull(platform.onConsole);
                File.Delete(flag);
                Assert.True(PlatformHost.WaitFor(() => !platform.isDebugging() && !pair.isTesting));
                Assert.Null(platform.onConsole);
            }
            finally
            {
                File.Delete(flag);
                platform.Dispose();
            }
        }
    }
}
