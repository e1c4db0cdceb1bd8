/*
 * The air-quality part of a sensor: whether it offers carbon dioxide or an index, and the latest
 * carbon dioxide reading.
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECAirQuality
	{
		public bool hasCarbonDioxide { get; set; }
		public bool hasIndex { get; set; }
		public long carbonDioxide { get; set; }
	}
}
