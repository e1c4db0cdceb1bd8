// Stand-in for the host's configuration arguments (Crestron.DeviceDrivers.SDK.EntityModel): they carry
// the definition a driver declares and the host shows.
namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public class ConfigurationArgs
    {
        public ConfigurationArgs(ConfigurationDefinition definition)
        {
            this.Definition = definition;
        }
        public ConfigurationDefinition Definition { get; }
    }
}
