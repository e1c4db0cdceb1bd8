// Stand-in for the host's configuration errors (Crestron.DeviceDrivers.SDK.EntityModel): one message
// per item key, as a driver hands them back after applying a step.
using System.Collections.Generic;

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public class ConfigurationItemErrors
    {
        public ConfigurationItemErrors(IDictionary<string, string> errors)
        {
            this.Errors = new Dictionary<string, string>(errors);
        }
        public IReadOnlyDictionary<string, string> Errors { get; }
    }
}
