/*
 * Configuration input and output of a platform. It declares the steps and their items (text, link,
 * check box, option and hidden saved values) on the host's configuration definition; fillIn then
 * shows each item's default. It reads the values the host applied, changes a shown value live, and
 * keeps hidden values through the configuration controller, so the next pass reads them. Errors are
 * kept by field key; errorsOn shows the errors of one key on other fields, and takeErrors hands them
 * all to the host once.
 */
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using System;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCIO
    {
        /// <summary>
        /// Keys of the step-two items, the options that decide pairing.
        /// </summary>
        internal const string LearnMore = "learnMore";
        internal const string AsLights = "asLights";
        internal const string NativeShades = "nativeShades";
        internal const string NativeFans = "nativeFans";
        internal const string NativeSensors = "nativeSensors";
        internal const string TempScale = "tempScale";
        internal const string Fahrenheit = "F";
        internal const string Centigrade = "C";

        private readonly IDictionary<string, DriverEntityValue?> values;
        private readonly Dictionary<string, string[]> shownOn = new Dictionary<string, string[]>();
        private string step;

        /// <summary>
        /// values is the platform's dictionary of applied values, which the IO reads and writes.
        /// </summary>
        public CPLLCIO(IDictionary<string, DriverEntityValue?> values, ConfigurationDefinition definition)
        {
            this.values = values;
            this.Args = new ConfigurationArgs(definition);
        }
        public Action<string> onConsole;
        /// <summary>
        /// Set by the platform; the IO catches no exception of its own, so its callers report them.
        /// </summary>
        public Action<string, Exception> onException;
        public ConfigurationArgs Args { get; }
        public DataDrivenConfigurationController ConfigurationController { get; set; }
        /// <summary>
        /// Messages by field key, for the pass under way.
        /// </summary>
        public Dictionary<string, string> Errors { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Shows each item's default as its value, unless it has a value already.
        /// </summary>
        public static void fillIn(IEnumerable<ConfigurationItem> items)
        {
            foreach (ConfigurationItem item in items)
                if (!item.Value.HasValue)
                    item.Value = item.Default;
        }

        /// <summary>
        /// Items added after this belong to the step.
        /// </summary>
        public void addStep(string stepId)
        {
            this.Args.Definition.Steps.Add(stepId);
            this.step = stepId;
        }
        public void addString(string key, string label, string description, string defaultValue, bool evaluateOnChange, bool readOnly)
        {
            ConfigurationItem item = this.add(key, ConfigurationItemKind.Text, label, description, defaultValue);
            item.EvaluateOnChange = evaluateOnChange;
            item.ReadOnly = readOnly;
        }
        public void addURL(string key, string label, string description, string defaultValue, string buttonText, bool readOnly)
        {
            ConfigurationItem item = this.add(key, ConfigurationItemKind.Link, label, description, defaultValue);
            item.ButtonText = buttonText;
            item.ReadOnly = readOnly;
        }
        public void addBoolean(string key, string label, string description, bool defaultValue, bool evaluateOnChange, bool readOnly)
        {
            ConfigurationItem item = this.add(key, ConfigurationItemKind.Boolean, label, description, defaultValue);
            item.EvaluateOnChange = evaluateOnChange;
            item.ReadOnly = readOnly;
        }
        /// <summary>
        /// Errors put on key are shown on each of keys instead. Example: errorsOn("status", new[] {
        /// "appKey" }) shows an error put on "status" on the application key field.
        /// </summary>
        public void errorsOn(string key, string[] keys)
        {
            this.shownOn[key] = keys;
        }
        /// <summary>
        /// A value the host keeps but never shows.
        /// </summary>
        public void addSaved<T>(string key, T defaultValue)
        {
            this.add(key, ConfigurationItemKind.Hidden, null, null, defaultValue);
        }
        /// <summary>
        /// A link to learn more about the service at url.
        /// </summary>
        public void addLM(string url)
        {
            this.addURL(LearnMore, "Learn More", "About the service", url, "Open", true);
        }
        public void addAsLights()
        {
            this.addBoolean(AsLights, "Lights", "Pair lights as lights", true, false, false);
        }
        public void addNativeShades()
        {
            this.addBoolean(NativeShades, "Native Shades", "Pair shades as shades, not as covers", true, false, false);
        }
        public void addNativeFans()
        {
            this.addBoolean(NativeFans, "Native Fans", "Pair fans as fans", true, false, false);
        }
        public void addNativeSensors()
        {
            this.addBoolean(NativeSensors, "Native Sensors", "Pair measuring sensors as sensors", true, false, false);
        }
        /// <summary>
        /// An option of Fahrenheit or centigrade, Fahrenheit first when fahrenheit is true.
        /// </summary>
        public void addTempScale(bool fahrenheit, string description)
        {
            this.add(TempScale, ConfigurationItemKind.Option, "Temperature Scale", description, fahrenheit ? Fahrenheit : Centigrade).Options = new List<string> { Fahrenheit, Centigrade };
        }
        /// <summary>
        /// Null when the host applied no text for the key.
        /// </summary>
        public string getString(string key)
        {
            DriverEntityValue? value;
            return this.values.TryGetValue(key, out value) && value.HasValue ? value.Value.Value as string : null;
        }
        public bool getBool(string key)
        {
            DriverEntityValue? value;
            return this.values.TryGetValue(key, out value) && value.HasValue && value.Value.Value is bool && (bool)value.Value.Value;
        }
        /// <summary>
        /// Changes the value the host shows for key, and the value this pass reads.
        /// </summary>
        public void setLive(string key, string value)
        {
            this.onConsole?.Invoke("setLive " + key + " " + value);
            this.values[key] = new DriverEntityValue(value);
            this.ConfigurationController.SetValue(key, this.values[key]);
        }
        public T getSaved<T>(string key, T defaultValue)
        {
            DriverEntityValue? value;
            return this.values.TryGetValue(key, out value) && value.HasValue && value.Value.Value is T ? (T)value.Value.Value : defaultValue;
        }
        /// <summary>
        /// Keeps a hidden value with the host, so the next pass reads it, and for this pass.
        /// </summary>
        public void storeSaved<T>(string key, T value, DataDrivenConfigurationController controller)
        {
            this.onConsole?.Invoke("storeSaved " + key);
            this.values[key] = new DriverEntityValue(value);
            controller.SetValue(key, this.values[key]);
        }
        /// <summary>
        /// Hands the errors to the host, each on its field or on the fields errorsOn named, and
        /// clears them for the next pass.
        /// </summary>
        public ConfigurationItemErrors takeErrors()
        {
            var shown = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> error in this.Errors)
            {
                string[] keys;
                foreach (string key in this.shownOn.TryGetValue(error.Key, out keys) ? keys : new[] { error.Key })
                    shown[key] = error.Value;
            }
            this.Errors.Clear();
            return new ConfigurationItemErrors(shown);
        }
        private ConfigurationItem add(string key, ConfigurationItemKind kind, string label, string description, object defaultValue)
        {
            var item = new ConfigurationItem
            {
                Key = key,
                StepId = this.step,
                Kind = kind,
                Label = label,
                Description = description,
                Default = new DriverEntityValue(defaultValue)
            };
            this.Args.Definition.Items.Add(item);
            return item;
        }
    }
}
