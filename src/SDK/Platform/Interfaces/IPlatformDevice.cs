/*
 * Marks a device that a platform driver exposes to the host.
 */
namespace SOLNOTEC.SDK.Platform.Interfaces
{
    public interface IPlatformDevice
    {
    }
}
