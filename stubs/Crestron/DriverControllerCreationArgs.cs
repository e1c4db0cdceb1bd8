// Stand-in for the host's controller creation arguments (Crestron.DeviceDrivers.SDK): the host hands
// them to the driver it creates; the driver only passes them on, so they carry nothing here.
namespace Crestron.DeviceDrivers.SDK
{
    public class DriverControllerCreationArgs
    {
    }
}
