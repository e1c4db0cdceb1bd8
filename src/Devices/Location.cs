/*
 * One location from the service's list of locations: its ID and its name.
 */
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.Devices
{
	public class Location
	{
		private JObject o;

		public static Location from(JObject o)
		{
			return new Location { o = o };
		}

		/// <summary>
		/// The location's ID, empty when it has none.
		/// </summary>
		public string id()
		{
			return SmartThingsState.text(o[R.locationId]) ?? string.Empty;
		}

		/// <summary>
		/// The location's name, empty when it has none.
		/// </summary>
		public string name()
		{
			return SmartThingsState.text(o[R.name]) ?? string.Empty;
		}
	}
}
