/*
 * The attribute names of a measure's numeric readings.
 */
namespace SOLNOTEC.Devices
{
	public static class Measurement
	{
		public const string Temperatue = "temperature", Humidity = "humidity", Illuminance = "illuminance",
			Power = "power", Energe = "energy", Voltage = "voltage", Carbon = "carbon";
	}
}
