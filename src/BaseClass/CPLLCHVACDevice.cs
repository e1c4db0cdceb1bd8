/*
 * A heating and cooling device: its scale, heat, cool and auto set-point ranges with their values,
 * tables of mode and fan-mode labels to device values, the current mode, fan mode, temperature and
 * humidity, and the requests that change them.
 */
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
	public class CPLLCHVACDevice : SOLNOTECBaseDevice
	{
		public bool isCentigrade { get; set; }
		public bool useSingleSetPoint { get; set; }
		public bool hasThermostat { get; set; }
		public bool hasSync { get; set; }
		public bool hasCurrentTemp { get; set; }
		public bool hasHumidity { get; set; }

		public SOLNOTECRange heat { get; set; }
		public SOLNOTECRange cool { get; set; }
		public SOLNOTECRange auto { get; set; }

		public Dictionary<string, string> modes { get; set; }
		public Dictionary<string, string> fanModes { get; set; }

		public string currentMode { get; set; }
		public string currentFanMode { get; set; }
		public double currentTemp { get; set; }
		public double humidity { get; set; }

		public virtual void sendModeCommand(string mode) { }
		public virtual void sendFanCommand(string command) { }
		public virtual void setHeatTemp(double temp) { }
		public virtual void setCoolTemp(double temp) { }
		public virtual void setAutoTemp(double temp) { }
	}
}
