/*
 * A shade or door with a move state and a position from 0 (closed) to 1 (open); positionScale
 * converts the position to and from the device's levels.
 */
namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECCoverDevice : SOLNOTECBaseDevice
	{
		public SOLNOTECMoveState state { get; set; }
		public SOLNOTECCoverCat Category { get; set; }
		public bool hasStop { get; set; }
		public bool hasPosition { get; set; }
		public bool hasTilt { get; set; }
		public double position { get; set; }
		public SOLNOTECScale positionScale { get; } = new SOLNOTECScale();

		public virtual void setStop() { }
		public virtual void setPosition(double value) { }
		public virtual void setTiltPosition(double value) { }
	}
}
