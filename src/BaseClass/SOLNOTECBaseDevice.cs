/*
 * What every device shows the control system: its identity (ID, name, address, maker, model, web
 * address), whether it is polled, available and initialized, where its console and exception
 * messages go, and the on, read-only, transition, battery and last-seen state that several device
 * families share. Open and close requests do nothing here; the families that take them override
 * setOpen and setClose.
 */
using System;

namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECBaseDevice
	{
		public string ID { get; set; }
		public string Name { get; set; }
		public string Address { get; set; }
		public string Manufacturer { get; set; }
		public string Model { get; set; }
		public string URL { get; set; }
		public bool hasPolling { get; set; }
		public bool isAvailable { get; set; }
		public bool isInitialized { get; set; }

		public Action<string> onConsole;
		public Action<string, Exception> onException;

		public bool isOn { get; set; }
		public bool hasTransition { get; set; }
		public bool isReadOnly { get; set; }
		public bool hasBatteryLevel { get; set; }
		public long batteryLevel { get; set; }
		public DateTime lastSeen { get; set; }

		public virtual void setOpen() { }
		public virtual void setClose() { }
	}
}
