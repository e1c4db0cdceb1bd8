/*
 * The primary kind of a measure device: none (0, readings only), contact, motion or water.
 */
namespace SOLNOTEC.Devices
{
	public enum SmartThingsMeasureKind { none = 0, contact, motion, water }
}
