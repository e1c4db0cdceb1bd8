/*
 * Holds one request for the cloud API, either a capability command addressed to a device component
 * with arguments, or a raw request given by method, path and body; ToString chooses the form by
 * whether path is null.
 */
using Newtonsoft.Json.Linq;
using System.Linq;

namespace SOLNOTEC.Devices
{
	// HTTP command to SmartThigs API

	public class SmartThingsCommand
	{
		public string deviceId { get; set; }
		public string component { get; set; }
		public string capability { get; set; }
		public string command { get; set; }
		public object[] arguments { get; set; }
		public string method { get; set; }
		public string path { get; set; }
		public string body { get; set; }

		public SmartThingsCommand() { }

		public override string ToString()
		{
			if (path == null)
				return deviceId + "|" + component + "|" + capability + "." + command + "(" + string.Join(",", (arguments ?? new object[] { }).Select(arg => arg.ToString())) + ")";
			else
				return method + "|" + path + "|" + body;

		}

	}

}
