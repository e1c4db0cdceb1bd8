// Stand-in for the host's delegate configuration controller (Crestron.DeviceDrivers.SDK.EntityModel):
// a data-driven controller whose steps are applied by the driver's delegate.
using System;
using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public class DelegateDataDrivenConfigurationController : DataDrivenConfigurationController
    {
        private readonly Func<ApplyConfigurationAction, string, IDictionary<string, DriverEntityValue?>, ConfigurationItemErrors> apply;

        /// <summary>
        /// The driver passes null for options and state; the stand-in has no use for them.
        /// </summary>
        public DelegateDataDrivenConfigurationController(
            ConfigurationArgs args,
            Func<ApplyConfigurationAction, string, IDictionary<string, DriverEntityValue?>, ConfigurationItemErrors> apply,
            object options, object state) : base(args)
        {
            this.apply = apply;
        }

        protected override ConfigurationItemErrors ApplyConfigurationItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            return this.apply(action, stepId, values);
        }
    }
}
