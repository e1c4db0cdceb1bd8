/*
 * A read-only sensor: an open/closed state, temperature (in centigrade when isCelsius), whole
 * humidity and light level, and its power-meter and air-quality readings.
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECSensorDevice : SOLNOTECBaseDevice
	{
		public SOLNOTECMoveState state { get; set; }
		public bool isCelsius { get; set; }
		public bool hasTemperature { get; set; }
		public bool hasHumidity { get; set; }
		public bool hasLightLevel { get; set; }
		public bool hasPressure { get; set; }
		public double temperature { get; set; }
		public long humidity { get; set; }
		public long lightLevel { get; set; }
		public SOLNOTECPowerMeter powerMeter { get; } = new SOLNOTECPowerMeter();
		public SOLNOTECAirQuality airQuality { get; } = new SOLNOTECAirQuality();

		public virtual void setResetEnergy() { }
	}
}
