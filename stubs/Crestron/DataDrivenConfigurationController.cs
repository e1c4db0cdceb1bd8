// Stand-in for the host's data-driven configuration controller (Crestron.DeviceDrivers.SDK.EntityModel).
// It keeps the configuration's values on the definition's items. The host applies a step by calling
// ApplyConfiguration, which keeps the given values and hands every item's value to the driver; the
// driver changes a kept value (a shown or a hidden one) through SetValue.
using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public abstract class DataDrivenConfigurationController
    {
        public enum ApplyConfigurationAction { Evaluate, Save }

        protected DataDrivenConfigurationController(ConfigurationArgs args)
        {
            this.Args = args;
        }
        public ConfigurationArgs Args { get; }

        /// <summary>
        /// Keeps the values given for declared items, then applies the step with the values of all
        /// items and returns the driver's errors.
        /// </summary>
        public ConfigurationItemErrors ApplyConfiguration(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            foreach (KeyValuePair<string, DriverEntityValue?> value in values)
                this.SetValue(value.Key, value.Value);
            var all = new Dictionary<string, DriverEntityValue?>();
            foreach (ConfigurationItem item in this.Args.Definition.Items)
                all[item.Key] = item.Value;
            return this.ApplyConfigurationItems(action, stepId, all);
        }

        /// <summary>
        /// Changes the kept value of a declared item; a key no item has is not kept.
        /// </summary>
        public void SetValue(string key, DriverEntityValue? value)
        {
            ConfigurationItem item = this.Args.Definition.Items.Find(i => i.Key == key);
            if (item != null)
                item.Value = value;
        }

        protected abstract ConfigurationItemErrors ApplyConfigurationItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);
    }
}
