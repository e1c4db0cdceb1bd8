// Stand-in for the host's configuration item types (Crestron.DeviceDrivers.SDK.EntityModel): how the
// host shows an item; a hidden item is kept but never shown.
namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public enum ConfigurationItemKind { Text, Link, Boolean, Option, Hidden }
}
