/*
 * A fan with a stepped speed range, and optionally a direction and named presets.
 */
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECFanDevice : SOLNOTECBaseDevice
	{
		public SOLNOTECMoveState state { get; set; }
		public bool hasSetSpeed { get; set; }
		public bool hasDirection { get; set; }
		public bool hasPresets { get; set; }
		public SOLNOTECRange speed { get; set; }
		public List<string> presets { get; set; }

		public virtual void setFanSpeed(long value) { }
		public virtual void setFanDirection(bool reverse) { }
		public virtual void setFanPreset(string name) { }
	}
}
