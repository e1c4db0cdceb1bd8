/*
 * The icon a sensor is shown with: none, contact closure, occupancy or water.
 */
namespace SOLNOTEC.BaseClass
{
	public enum SOLNOTECSensorKind { none, contactClosure, occupancy, water }
}
