/*
 * An on/off relay (switch, outlet, pump, valve, siren or binary sensor) shown with a move state.
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECRelayDevice : SOLNOTECBaseDevice
	{
		public SOLNOTECMoveState state { get; set; }
	}
}
