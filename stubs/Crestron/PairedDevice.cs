// Stand-in for the host's record of a paired device (Crestron.DeviceDrivers.SDK): its ID, its UX
// category and the extension the host sends its commands to.
using Crestron.DeviceDrivers.EntityModel;

namespace Crestron.DeviceDrivers.SDK
{
    public class PairedDevice
    {
        public PairedDevice(string id, DeviceUxCategory category, object extension)
        {
            this.Id = id;
            this.Category = category;
            this.Extension = extension;
        }
        public string Id { get; }
        public DeviceUxCategory Category { get; }
        public object Extension { get; }
    }
}
