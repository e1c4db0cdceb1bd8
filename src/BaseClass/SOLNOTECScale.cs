/*
 * Converts linearly between a device's units (deviceMin..deviceMax) and the driver's units 0..1.
 * With deviceMin 0 and deviceMax 100, fromDevice(40) gives 0.4 and toDevice(0.4) gives 40.
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECScale
	{
		public double deviceMin { get; set; }
		public double deviceMax { get; set; }

		/// <summary>
		/// The driver value (0..1) for the given device value.
		/// </summary>
		public double fromDevice(double value)
		{
			return (value - deviceMin) / (deviceMax - deviceMin);
		}

		/// <summary>
		/// The device value for the given driver value (0..1).
		/// </summary>
		public double toDevice(double value)
		{
			return deviceMin + value * (deviceMax - deviceMin);
		}
	}
}
