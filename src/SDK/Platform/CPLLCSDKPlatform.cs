/*
 * Base of a platform driver. It keeps the host's args and resources for its extensions, the applied
 * configuration values and definition with the IO that builds them, and the errors of a pass, which
 * it hands back to the host once. It owns a debug switch: while debugging, console text goes out
 * through the switch, and every paired extension follows the switch's state. It keeps one paired
 * extension per device ID and tells the host of each; a device's update reaches its extension.
 * The step-two options, applied on a Save, decide which devices are paired and whether covers pair
 * as shades; when they change, every pairing is made again. Dispose disposes every extension.
 */
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.SimplSharp;
using SOLNOTEC.BaseClass;
using SOLNOTEC.License;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Platform.Interfaces;
using System;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPlatform : CPLLCSDKExtensionBase
    {
        protected static readonly string stepCredentials = "credentials", stepSelections = "selections", stepRaw = "raw";
        /// <summary>
        /// Categories handed to the paired switches of sirens and valves.
        /// </summary>
        protected DeviceUxCategory? MCSirens = DeviceUxCategory.Siren, MCValves = DeviceUxCategory.Valve;

        private readonly DriverControllerCreationArgs args;
        private readonly DriverImplementationResources resources;
        private readonly IDictionary<string, DriverEntityValue?> values = new Dictionary<string, DriverEntityValue?>();
        private readonly ConfigurationDefinition definition = new ConfigurationDefinition();
        private CPLLCIO io;
        private readonly SOLNOTECDebugSwitch debug;
        /// <summary>
        /// Paired extensions and their devices by device ID, both under the lock of pairs.
        /// </summary>
        private readonly Dictionary<string, IPlatformExtension> pairs = new Dictionary<string, IPlatformExtension>();
        private readonly Dictionary<string, SOLNOTECBaseDevice> devices = new Dictionary<string, SOLNOTECBaseDevice>();
        /// <summary>
        /// Step-two options as last saved; each starts as its item's default.
        /// </summary>
        private bool pairLights = true, nativeFans = true, nativeSensors = true;

        /// <summary>
        /// device describes the driver; its name is the module name of the debug switch's lines.
        /// </summary>
        public CPLLCSDKPlatform(DriverControllerCreationArgs args, DriverImplementationResources resources,
            SOLNOTECBaseDevice device, string name, string code) : base(args, resources, code)
        {
            this.args = args;
            this.resources = resources;
            this.Theme = new ExtensionTheme(name, code);
            this.debug = new SOLNOTECDebugSwitch(this.GetType().Assembly, device.Name, false);
            this.debug.onException = this.onException;
            this.debug.onChanged = state => this.handleDebug();
            this.debug.Start();
        }
        /// <summary>
        /// Covers other than garage doors pair as shades; a step-two option, on by default.
        /// </summary>
        public bool useNativeShades { get; set; } = true;
        public DataDrivenConfigurationController ConfigurationController { get; set; }
        public DriverControllerCreationArgs getArgs()
        {
            return this.args;
        }
        public DriverImplementationResources getResources()
        {
            return this.resources;
        }
        public void setIO(CPLLCIO io)
        {
            this.io = io;
        }
        public CPLLCIO getIO()
        {
            return this.io;
        }
        public IDictionary<string, DriverEntityValue?> configValues()
        {
            return this.values;
        }
        public ConfigurationDefinition configDefinition()
        {
            return this.definition;
        }
        public Dictionary<string, string> configErrors()
        {
            return this.io.Errors;
        }
        public void invalidOption(string key, string message)
        {
            this.configErrors()[key] = message;
        }
        protected ConfigurationItemErrors handleApplyConfigurationItemsReturn()
        {
            return this.io.takeErrors();
        }

        /// <summary>
        /// Keeps the applied values for the IO to read. A Save also applies the step-two options,
        /// and pairs every device again when they changed.
        /// </summary>
        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            foreach (KeyValuePair<string, DriverEntityValue?> value in values)
                this.values[value.Key] = value.Value;
            if (action == DataDrivenConfigurationController.ApplyConfigurationAction.Save && this.applyOptions())
                this.pairEveryDevice();
            return base.ApplyConfigurationItems(action, stepId, values);
        }

        /// <summary>
        /// Returns true when an option changed. An option with no applied value keeps its state.
        /// </summary>
        private bool applyOptions()
        {
            bool lights = this.option(CPLLCIO.AsLights, this.pairLights);
            bool shades = this.option(CPLLCIO.NativeShades, this.useNativeShades);
            bool fans = this.option(CPLLCIO.NativeFans, this.nativeFans);
            bool sensors = this.option(CPLLCIO.NativeSensors, this.nativeSensors);
            bool changed = lights != this.pairLights || shades != this.useNativeShades || fans != this.nativeFans || sensors != this.nativeSensors;
            this.pairLights = lights;
            this.useNativeShades = shades;
            this.nativeFans = fans;
            this.nativeSensors = sensors;
            return changed;
        }
        private bool option(string key, bool current)
        {
            return this.values.ContainsKey(key) ? this.io.getBool(key) : current;
        }

        public bool isDebugging()
        {
            return this.debug.isOn;
        }
        /// <summary>
        /// Writes through the debug switch's logger, which shows it on the console while on.
        /// </summary>
        public void toConsole(string message)
        {
            this.debug.Log(message);
        }
        /// <summary>
        /// Follows the debug switch: console text goes out only while debugging, and every paired
        /// extension is told the state.
        /// </summary>
        protected virtual void handleDebug()
        {
            bool state = this.isDebugging();
            this.onConsole = state ? this.toConsole : null;
            foreach (IPlatformExtension pair in this.allPairs())
                (pair as CPLLCSDKPlatformExtension)?.onDebuggingStateChange(state);
        }
        /// <summary>
        /// A general error of the driver, not of a field: it goes to the host console.
        /// </summary>
        public void onError(string message)
        {
            CrestronConsole.PrintLine(Theme.Name + " " + message);
        }
        /// <summary>
        /// End of a discovery pass that found new devices.
        /// </summary>
        public void onEnd()
        {
            this.onConsole?.Invoke(Theme.Name + " onEnd(), paired " + this.allPairs().Count);
        }
        /// <summary>
        /// Hands a changed device to its extension, if it has one, and has the extension update.
        /// </summary>
        public virtual void onUpdate(SOLNOTECBaseDevice device)
        {
            CPLLCSDKPlatformExtension pair = this.pairedDevice(device) as CPLLCSDKPlatformExtension;
            if (pair == null) return;
            lock (this.pairs)
            {
                this.devices[device.ID] = device;
            }
            pair.updateDevice(device);
            pair.Update();
        }

        public IPlatformExtension pairedDevice(SOLNOTECBaseDevice device)
        {
            IPlatformExtension pair;
            lock (this.pairs)
            {
                return this.pairs.TryGetValue(device.ID, out pair) ? pair : null;
            }
        }
        /// <summary>
        /// True when the options leave the device unpaired: lights, fans and measuring sensors
        /// each while their option is off.
        /// </summary>
        public bool filterPairedDevice(SOLNOTECBaseDevice device)
        {
            if (device is SOLNOTECLightDevice) return !this.pairLights;
            if (device is SOLNOTECFanDevice) return !this.nativeFans;
            if (device is SOLNOTECSensorDevice) return !this.nativeSensors;
            return false;
        }
        /// <summary>
        /// Keeps the extension for its device ID, disposing an older one for the same ID, passes
        /// its console text and exceptions on, and tells the host.
        /// </summary>
        public void establishPairedDevice(IPlatformExtension pair, SOLNOTECBaseDevice device, DeviceUxCategory category)
        {
            IPlatformExtension old;
            lock (this.pairs)
            {
                this.pairs.TryGetValue(device.ID, out old);
                this.pairs[device.ID] = pair;
                this.devices[device.ID] = device;
            }
            if (old != pair)
            {
                CPLLCSDKPlatformExtension extension = pair as CPLLCSDKPlatformExtension;
                if (extension != null)
                {
                    extension.onExtensionConsole += this.extensionConsole;
                    extension.onExtensionException += this.onException;
                }
                (old as IDisposable)?.Dispose();
            }
            this.resources.AddPairedDevice(device.ID, category, pair);
        }
        /// <summary>
        /// A new extension for the device under the current options; the base keeps the old one.
        /// </summary>
        protected virtual IPlatformExtension pairAgain(IPlatformExtension old, SOLNOTECBaseDevice device)
        {
            return old;
        }
        /// <summary>
        /// Pairs every paired device again; one the options now leave out, or that gets no new
        /// extension, is disposed and removed from the host.
        /// </summary>
        private void pairEveryDevice()
        {
            List<string> ids;
            lock (this.pairs)
            {
                ids = new List<string>(this.pairs.Keys);
            }
            foreach (string id in ids)
            {
                IPlatformExtension old;
                SOLNOTECBaseDevice device;
                lock (this.pairs)
                {
                    if (!this.pairs.TryGetValue(id, out old)) continue;
                    device = this.devices[id];
                }
                IPlatformExtension pair = this.filterPairedDevice(device) ? null : this.pairAgain(old, device);
                if (pair != null)
                {
                    this.establishPairedDevice(pair, device, pair.UxCategory);
                    continue;
                }
                lock (this.pairs)
                {
                    this.pairs.Remove(id);
                    this.devices.Remove(id);
                }
                (old as IDisposable)?.Dispose();
                this.resources.RemovePairedDevice(id);
            }
        }
        private List<IPlatformExtension> allPairs()
        {
            lock (this.pairs)
            {
                return new List<IPlatformExtension>(this.pairs.Values);
            }
        }
        private void extensionConsole(string message)
        {
            this.onConsole?.Invoke(message);
        }

        public override void Dispose()
        {
            List<IPlatformExtension> all = this.allPairs();
            lock (this.pairs)
            {
                this.pairs.Clear();
                this.devices.Clear();
            }
            foreach (IPlatformExtension pair in all)
                (pair as IDisposable)?.Dispose();
            this.debug.Dispose();
            base.Dispose();
        }
    }
}
