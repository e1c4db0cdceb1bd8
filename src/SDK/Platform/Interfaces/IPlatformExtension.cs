/*
 * A paired extension as the platform sees it: it tells the UX category the host shows it with.
 */
using Crestron.DeviceDrivers.EntityModel;

namespace SOLNOTEC.SDK.Platform.Interfaces
{
    public interface IPlatformExtension
    {
        DeviceUxCategory UxCategory { get; }
    }
}
