/*
 * The power-meter part of a sensor: which readings it offers and their latest values.
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECPowerMeter
	{
		public bool hasPower { get; set; }
		public bool hasEnergy { get; set; }
		public bool hasVoltage { get; set; }
		public bool hasAmperage { get; set; }
		public bool canResetEnergy { get; set; }
		public double power { get; set; }
		public double energy { get; set; }
		public double voltage { get; set; }
	}
}
