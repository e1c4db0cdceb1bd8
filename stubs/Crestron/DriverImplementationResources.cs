// Stand-in for the host's driver resources (Crestron.DeviceDrivers.SDK): here they keep the devices
// a platform driver has paired, by device ID, as the host would list them.
using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel;

namespace Crestron.DeviceDrivers.SDK
{
    public class DriverImplementationResources
    {
        private readonly Dictionary<string, PairedDevice> paired = new Dictionary<string, PairedDevice>();

        /// <summary>
        /// A copy of the paired devices, by device ID.
        /// </summary>
        public Dictionary<string, PairedDevice> PairedDevices
        {
            get { lock (this.paired) return new Dictionary<string, PairedDevice>(this.paired); }
        }

        /// <summary>
        /// Adds a paired device, or replaces the one with the same ID.
        /// </summary>
        public void AddPairedDevice(string id, DeviceUxCategory category, object extension)
        {
            lock (this.paired) this.paired[id] = new PairedDevice(id, category, extension);
        }

        public void RemovePairedDevice(string id)
        {
            lock (this.paired) this.paired.Remove(id);
        }
    }
}
