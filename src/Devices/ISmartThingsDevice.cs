/*
 * The common view of a typed device made from a service device: its ID (the key of the link's
 * device map), the shared state it reads, itself as a device for the control system, and update,
 * which reads the state into the device again.
 */
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
	public interface ISmartThingsDevice
	{
		string DeviceId { get; }
		SmartThingsState State { get; }
		SOLNOTECBaseDevice Device { get; }
		void update();
	}
}
