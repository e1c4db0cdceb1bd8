// Stand-in for the host's data-driven configuration definition (Crestron.DeviceDrivers.SDK.EntityModel):
// the step IDs in order and every item, each item naming its step.
using System.Collections.Generic;

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public class ConfigurationDefinition
    {
        public List<string> Steps { get; } = new List<string>();
        public List<ConfigurationItem> Items { get; } = new List<ConfigurationItem>();
    }
}
