/*
 * A numeric range with its current value: lower and upper bound, step, and value (a fan's speed,
 * a thermostat's set point, a light's colour temperature bounds).
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECRange
	{
		public double min { get; set; }
		public double max { get; set; }
		public double step { get; set; }
		public double value { get; set; }
	}
}
