// Stand-in for the host's configuration item (Crestron.DeviceDrivers.SDK.EntityModel): one field of a
// step, with its default and the value the host keeps and shows.
using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public class ConfigurationItem
    {
        public string Key { get; set; }
        public string StepId { get; set; }
        public ConfigurationItemKind Kind { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Text of a link's button.
        /// </summary>
        public string ButtonText { get; set; }
        /// <summary>
        /// The values an option item offers.
        /// </summary>
        public List<string> Options { get; set; }
        /// <summary>
        /// A change of this item asks for an Evaluate of its step.
        /// </summary>
        public bool EvaluateOnChange { get; set; }
        public bool ReadOnly { get; set; }
        public DriverEntityValue? Default { get; set; }
        public DriverEntityValue? Value { get; set; }
    }
}
