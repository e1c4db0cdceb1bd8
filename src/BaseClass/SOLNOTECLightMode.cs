/*
 * How a light's colour is controlled; cct is by colour temperature.
 */
namespace SOLNOTEC.BaseClass
{
	public enum SOLNOTECLightMode { cct }
}
