/*
 * How a device that opens and closes stands: opened, opening, closed, closing, or unknown.
 */
namespace SOLNOTEC.BaseClass
{
	public enum SOLNOTECMoveState { unknown, opened, opening, closed, closing }
}
