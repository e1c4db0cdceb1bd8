/*
 * The kind of load a switch drives: a plain switch, a pump or an outlet.
 */
namespace SOLNOTEC.BaseClass
{
	public enum SOLNOTECSwitchCat { switcher, pump, outlet }
}
