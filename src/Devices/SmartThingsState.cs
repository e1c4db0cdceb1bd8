/*
 * Holds a hub device's parsed status behind one lock, so several views can read it from different
 * threads. parse builds fresh shared data from the device JSON. view makes further instances over
 * the same data that differ only in component and Id. take copies a newly parsed state into
 * existing shared data, so every view sees the refresh. Attribute data is keyed by component,
 * R.doubleColon and attribute name, compared without regard to case, and the getters turn the raw
 * text into numbers, temperatures, lists, units and times.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace SOLNOTEC.Devices
{
	/// <summary>
	/// SmartThings information about a device, or about one of its
	///  components; all views of the same device share its data.
	/// </summary>
	public class SmartThingsState
	{
		public const string cMain = "main";

		/// <summary>
		/// Being readonly, this reference stays fixed, so views made by view keep seeing the same
		/// data even after take replaces the collections inside it.
		/// </summary>
		private readonly SyncedInstance synced;
		/// <summary>
		/// Id, DeviceId and Component belong to this view alone, unlike everything held in synced.
		/// </summary>
		private string id = string.Empty;
		private string deviceId = string.Empty;
		private string component = R.main;

		/// <summary>
		/// A <c>SmartThingsState</c> over the given shared data with its own
		///  properties empty or default.
		/// </summary>
		private SmartThingsState(SyncedInstance shared)
		{
			synced = shared;
		}

		/// <summary>
		/// This <c>SmartThingsState</c>'s ID, which is its device's ID if this
		///  <c>SmartThingsState</c>'s <c>Component</c> is "main" or that ID
		///  joined with this <c>SmartThingsState</c>'s component otherwise.
		/// </summary>
		public string Id
		{
			get { return id; }
		}

		private void setId(string value)
		{
			id = value;
		}

		/// <summary>
		/// The ID of this <c>SmartThingsState</c>'s device.
		/// </summary>
		public string DeviceId
		{
			get { return deviceId; }
		}

		private void setDeviceId(string value)
		{
			deviceId = value;
		}

		/// <summary>
		/// The name of the component of its device that this
		///  <c>SmartThingsState</c> describes, "main" by default.
		/// </summary>
		public string Component
		{
			get { return component; }
		}

		private void setComponent(string value)
		{
			component = value;
		}

		/// <summary>
		/// The name of this <c>SmartThingsState</c>'s device, which may be
		///  empty.
		/// </summary>
		public string Name
		{
			get { return synced.name; }
		}

		/// <summary>
		/// The label of this <c>SmartThingsState</c>'s device, which may be
		///  empty.
		/// </summary>
		public string Label
		{
			get { return synced.label; }
		}

		/// <summary>
		/// This <c>SmartThingsState</c>'s device type, which may be empty.
		/// </summary>
		public string Type
		{
			get { return synced.type; }
		}

		/// <summary>
		/// The name of the first category of the device's "main" component,
		///  which may be empty.
		/// </summary>
		public string Category
		{
			get { return synced.category; }
		}

		/// <summary>
		/// The ID of this <c>SmartThingsState</c>'s location, which may be
		///  empty.
		/// </summary>
		public string LocationId
		{
			get { return synced.locationId; }
		}

		/// <summary>
		/// The ID of this <c>SmartThingsState</c>'s room (within its location),
		///  which may be empty.
		/// </summary>
		public string RoomId
		{
			get { return synced.roomId; }
		}

		/// <summary>
		/// False if the latest report on the device's health or a call to
		///  <c>setOnline</c> said that it is offline, and true otherwise.
		/// </summary>
		public bool Online
		{
			get { return synced.online; }
		}

		/// <summary>
		/// This <c>SmartThingsState</c>'s <c>Id</c>, <c>DisplayName</c>,
		///  <c>Category</c> and <c>Type</c>.
		/// </summary>
		public override string ToString()
		{
			return Id + R.space + DisplayName + R.rightCurlyBracket + Category +
				R.dashSeparator + Type;
		}

		/// <summary>
		/// This <c>SmartThingsState</c>'s device's <c>Label</c> when nonempty
		///  and <c>Name</c> otherwise, followed by
		///  <c>SmartThingsDevice.label</c> of this state's component when that
		///  is not "main".
		/// </summary>
		public string DisplayName
		{
			get
			{
				// An empty label falls back to the name, and a non-main view appends its
				// component's label, so each component of one device shows its own name. Both are
				// read under the lock, so a take in between cannot mix old and new.
				string name;
				lock (synced.sync)
					name = string.IsNullOrEmpty(synced.label) ? synced.name : synced.label;
				if (Component == R.main)
					return name;
				return name + R.dashSeparator + SmartThingsDevice.label(Component);
			}
		}

		/// <summary>
		/// The time of the most recent change to any attribute of the device,
		///  or the smallest date and time if none is known.
		/// </summary>
		public DateTime Date
		{
			get
			{
				lock (synced.sync)
				{
					// This is the latest change over all components and attributes; with nothing
					// timed yet the smallest date is returned, because Max would throw on an empty
					// sequence.
					return synced.times.Count == 0 ? DateTime.MinValue
						: synced.times.Values.Max();
				}
			}
		}

		/// <summary>
		/// All of the names of the device's components.
		/// </summary>
		public List<string> Components
		{
			get
			{
				lock (synced.sync)
					return synced.components.ToList();
			}
		}

		/// <summary>
		/// The latest received value of the given attribute of the given
		///  component, or <c>otherwise</c> if there is none.
		/// </summary>
		public string get(string component, string name, string otherwise)
		{
			lock (synced.sync)
			{
				// A stored null counts as missing, so both an absent key and a JSON null yield
				// otherwise.
				return synced.values.TryGetValue(component + R.doubleColon + name,
					out var value) && value != null ? value : otherwise;
			}
		}

		/// <summary>
		/// The latest received value of the given attribute of this
		///  <c>SmartThingsState</c>'s component as an invariant-culture
		///  floating-point number, or null if there is none or it is not a
		///  number.
		/// </summary>
		public double? getDouble(string name)
		{
			string raw = get(name);
			// Parsing uses the invariant culture with the float style, so "21.5" gives 21.5 under
			// any system locale, while "1,000" gives null.
			return raw != null && double.TryParse(raw, NumberStyles.Float,
				CultureInfo.InvariantCulture, out var value) ? value : (double?)null;
		}

		/// <summary>
		/// The latest received value of the given attribute of this
		///  <c>SmartThingsState</c>'s component as a temperature converted
		///  from its unit to centigrade or Fahrenheit as given, or null if
		///  there is no numeric value.
		/// </summary>
		public double? getTemperature(string name, bool centigrade)
		{
			double? value = getDouble(name);
			// A missing number gives null before any conversion; otherwise the recorded unit and
			// the wanted scale are passed to SmartThingsDevice.convert.
			return value == null ? (double?)null : SmartThingsDevice.convert(
				(double)value, unit(name), centigrade);
		}

		/// <summary>
		/// The elements, as text, of the latest received value of the given
		///  attribute of this <c>SmartThingsState</c>'s component when that
		///  value is a JSON array, or an empty list otherwise.
		/// </summary>
		public List<string> getList(string name)
		{
			var result = new List<string>();
			string raw = get(name);
			// Only texts that start with R.leftSquareBracket after leading white space are parsed,
			// so a scalar value yields an empty list without an exception.
			if (string.IsNullOrEmpty(raw) || !raw.TrimStart().StartsWith(R.leftSquareBracket))
				return result;
			try
			{
				// JArray.Parse reads the whole text before the loop begins, so malformed JSON
				// throws before anything is added and the catch leaves the list empty; null
				// elements become empty strings.
				foreach (var element in JArray.Parse(raw))
					result.Add(text(element) ?? string.Empty);
			}
			catch (Exception) { }
			return result;
		}

		/// <summary>
		/// The unit of the latest received value of the given attribute of
		///  this <c>SmartThingsState</c>'s component, or the empty string if
		///  none is known.
		/// </summary>
		public string unit(string name)
		{
			lock (synced.sync)
				return synced.units.TryGetValue(Component + R.doubleColon + name, out var value) ? value : string.Empty;
		}

		/// <summary>
		/// The time of the latest change of the value of the given attribute
		///  of this <c>SmartThingsState</c>'s component as a local time, or the
		///  smallest valid date and time if there is no information about it.
		/// </summary>
		public DateTime time(string name)
		{
			lock (synced.sync)
			{
				// Stored times are local, as produced by date and by set.
				return synced.times.TryGetValue(Component + R.doubleColon + name, out var value)
					? value : DateTime.MinValue;
			}
		}

		/// <summary>
		/// Creates a <c>SmartThingsState</c> from a device object in
		///  SmartThings's JSON format, including the capabilities and
		///  attribute values of its components when given, returning null if
		///  there is no device ID.
		/// </summary>
		public static SmartThingsState parse(JObject o)
		{
			if (o == null)
				return null;
			// A device without a deviceId cannot be keyed, so null is returned.
			string id = text(o[R.deviceId]);
			if (string.IsNullOrEmpty(id))
				return null;
			// The new shared data is still private to this method, so it is filled without taking
			// the lock.
			var result = new SmartThingsState(new SyncedInstance());
			result.setId(id);
			result.setDeviceId(id);
			result.synced.name = text(o[R.name]) ?? string.Empty;
			result.synced.label = text(o[R.label]) ?? string.Empty;
			result.synced.type = text(o[R.type]) ?? string.Empty;
			result.synced.locationId = text(o[R.locationId]) ?? string.Empty;
			result.synced.roomId = text(o[R.roomId]) ?? string.Empty;
			// Online changes only when a healthState object is present: it becomes false exactly
			// when its presence text equals R.not and otherwise stays true.
			if (o[R.healthState] is JObject presence)
				result.synced.online = text(presence[R.presence]) != R.not;
			var components = o[R.status] as JArray;
			if (components == null)
				return result;
			foreach (var component in components.OfType<JObject>())
			{
				string name = text(component[R.id]);
				// A component with no id is skipped entirely, so it adds no capabilities or
				// values.
				if (string.IsNullOrEmpty(name))
					continue;
				result.synced.components.Add(name);
				if (name == R.main)
				{
					// The category comes only from the main component, taking the first object in
					// its categories array and ignoring later ones.
					var cCategories = component[R.categories] as JArray;
					var category = cCategories == null ? null
						: cCategories.OfType<JObject>().FirstOrDefault();
					if (category != null)
						result.synced.category = text(category[R.name]) ?? string.Empty;
				}
				var capabilities = component[R.capabilities] as JArray;
				if (capabilities == null)
					continue;
				foreach (var capability in capabilities.OfType<JObject>())
				{
					string capabilityId = text(capability[R.id]);
					if (string.IsNullOrEmpty(capabilityId))
						continue;
					// The capability key joins component and capability with R.doubleColon, the
					// same form that has looks up.
					result.synced.capabilities.Add(name + R.doubleColon + capabilityId);
					var attributes = capability[R.attributes] as JObject;
					if (attributes == null)
						continue;
					foreach (var property in attributes.Properties())
					{
						// Only attributes whose JSON value is an object are stored. Their value,
						// unit and timestamp are read from that object, and a missing timestamp
						// becomes the smallest date, which store does not record.
						var attribute = property.Value as JObject;
						if (attribute != null)
						{
							result.store(name, property.Name, text(attribute[R.value]),
								text(attribute[R.unit]), date(text(attribute[R.timestamp])));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A <c>SmartThingsState</c> with the given ID, label, type and
		///  location but no components, capabilities or attribute values.
		/// </summary>
		public static SmartThingsState make(string id, string label, string type,
			string locationId)
		{
			// Such a state has no components or values, so every get returns its fallback and has
			// returns false until take fills it.
			var result = new SmartThingsState(new SyncedInstance());
			result.setId(id);
			result.setDeviceId(id);
			result.synced.label = label ?? string.Empty;
			result.synced.type = type ?? string.Empty;
			result.synced.locationId = locationId ?? string.Empty;
			return result;
		}

		/// <summary>
		/// A new <c>SmartThingsState</c> sharing the receiver's data that
		///  refers to the given component of the receiver's device, not
		///  validated to exist.
		/// </summary>
		public SmartThingsState view(string component)
		{
			// The view shares the data but has its own identity; building it from DeviceId rather
			// than Id keeps a view of a view from nesting component names.
			var result = new SmartThingsState(synced);
			result.setDeviceId(DeviceId);
			result.setComponent(component ?? R.main);
			// For a device X and a component c, the Id is X, then R.idSeparator, then c; the main
			// view keeps the bare device ID.
			result.setId(result.Component == R.main ? DeviceId : DeviceId +
				R.idSeparator + result.Component);
			return result;
		}

		/// <summary>
		/// The text representing the given JSON value, which is null for a
		///  missing, null or undefined value, fixed text for booleans,
		///  invariant-culture text for other plain values and compact JSON for
		///  objects and arrays.
		/// </summary>
		public static string text(JToken t)
		{
			// Null, undefined and absent tokens all map to null, which get later treats as a
			// missing value.
			if (t == null || t.Type == JTokenType.Null ||
				t.Type == JTokenType.Undefined)
			{
				return null;
			}
			var value = t as JValue;
			// Objects and arrays become compact JSON, which getList parses again when asked.
			if (value == null)
				return t.ToString(Formatting.None);
			if (value.Value == null)
				return null;
			// Booleans get the fixed R.@true and R.@false texts rather than bool's own formatting.
			if (value.Value is bool)
				return (bool)value.Value ? R.@true : R.@false;
			// Values that are not IFormattable, such as strings, use ToString; numbers and dates
			// use the invariant culture, so 1.5 always becomes 1.5 with a point.
			if (!(value.Value is IFormattable formattable))
				return value.Value.ToString();
			return formattable.ToString(null, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The date and time for the given ISO 8601 representation with a time
		///  zone (which SmartThings supports), or the smallest date and time if
		///  the given value is empty or not a date.
		/// </summary>
		public static DateTime date(string value)
		{
			// AssumeUniversal treats a text without an offset as UTC, and the result is converted
			// to local time to match the DateTime.Now that set uses.
			return string.IsNullOrEmpty(value) || !DateTimeOffset.TryParse(value,
				CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal,
				out var result) ? DateTime.MinValue : result.LocalDateTime;
		}

		/// <summary>
		/// Records the given value of the given attribute of the given
		///  component, along with its unit when that is nonempty and its time
		///  when that is not the smallest date and time.
		/// </summary>
		private void store(string component, string attribute,
			string value, string unit, DateTime when)
		{
			// This method takes no lock, so its callers either hold the shared lock, as set does,
			// or own data not yet shared, as parse does.
			var name = component + R.doubleColon + attribute;
			// The value is replaced even when null, which get then reports as missing. Unit and
			// time are overwritten only by meaningful values, so an earlier unit or time survives
			// an update that lacks them.
			synced.values[name] = value;
			if (!string.IsNullOrEmpty(unit))
				synced.units[name] = unit;
			if (when != DateTime.MinValue)
				synced.times[name] = when;
		}

		/// <summary>
		/// True if this instance's component has the given capability.
		/// </summary>
		public bool has(string capability)
		{
			return has(Component, capability);
		}

		/// <summary>
		/// True iff the given component of this instance's device has the given
		///  capability.
		/// </summary>
		public bool has(string component, string capability)
		{
			lock (synced.sync)
				return synced.capabilities.Contains(component + R.doubleColon + capability);
		}

		/// <summary>
		/// The names of the device's components that have the given
		///  capability.
		/// </summary>
		public List<string> componentsWith(string capability)
		{
			lock (synced.sync)
				return synced.components.Where(s => has(s, capability)).ToList();
		}

		/// <summary>
		/// The latest received value of the given attribute of this
		///  component; <c>otherwise</c> otherwise.
		/// </summary>
		public string get(string name, string otherwise = null)
		{
			return get(Component, name, otherwise);
		}

		/// <summary>
		/// Records the given value of the given attribute of the given
		///  component ("main" if null), at the current time if the given time
		///  is the smallest date and time.
		/// </summary>
		public void set(string component, string name, string value, string unit,
			DateTime when)
		{
			lock (synced.sync)
			{
				// A null component means main, and a missing time is replaced by the current local
				// time, so Date and time reflect this change.
				store(component ?? R.main, name, value, unit,
					when == DateTime.MinValue ? DateTime.Now : when);
			}
		}

		/// <summary>
		/// Sets whether the device is online.
		/// </summary>
		public void setOnline(bool online)
		{
			lock (synced.sync)
				synced.online = online;
		}

		/// <summary>
		/// Replaces the device's properties, components, capabilities and
		///  values with those of the given state, and adds its units and times
		///  to the known ones, unless it is null or shares this one's data.
		/// </summary>
		public void take(SmartThingsState other)
		{
			// A null source, or one sharing this data, leaves everything as it is.
			if (other == null || other.synced == synced)
				return;
			lock (synced.sync)
			{
				synced.name = other.synced.name;
				synced.label = other.synced.label;
				synced.type = other.synced.type;
				synced.category = other.synced.category;
				synced.locationId = other.synced.locationId;
				synced.roomId = other.synced.roomId;
				synced.online = other.synced.online;
				// Components, capabilities and values are replaced by fresh copies, so keys the
				// new state lacks disappear and later changes to the other state do not reach this
				// one; the copies keep the case-insensitive comparer explicitly.
				synced.components = other.synced.components.ToList();
				synced.capabilities = new HashSet<string>(other.synced.capabilities,
					StringComparer.OrdinalIgnoreCase);
				synced.values = new Dictionary<string, string>(other.synced.values,
					StringComparer.OrdinalIgnoreCase);
				// Units and times are merged instead, so keys absent from the other state keep
				// their older unit and time.
				foreach (var unit in other.synced.units)
					synced.units[unit.Key] = unit.Value;
				foreach (var time in other.synced.times)
					synced.times[time.Key] = time.Value;
			}
		}

		/// <summary>
		/// The data of a device that all <c>SmartThingsState</c>s of it share.
		/// </summary>
		private class SyncedInstance
		{
			/// <summary>
			/// The object to lock for thread-safe access to the fields.
			/// </summary>
			public readonly object sync = new object();

			/// <summary>
			/// The latest device name received, which may be empty.
			/// </summary>
			public string name = string.Empty;

			/// <summary>
			/// The latest device label received, which may be empty.
			/// </summary>
			public string label = string.Empty;

			/// <summary>
			/// The latest device type received, which may be empty.
			/// </summary>
			public string type = string.Empty;

			/// <summary>
			/// The name of the first category of the "main" component, which
			///  may be empty.
			/// </summary>
			public string category = string.Empty;

			/// <summary>
			/// The ID of the latest location received, which may be empty.
			/// </summary>
			public string locationId = string.Empty;

			/// <summary>
			/// The ID of the latest room received, which may be empty.
			/// </summary>
			public string roomId = string.Empty;

			/// <summary>
			/// False if the device was last reported offline, which is true
			///  before such a report arrives.
			/// </summary>
			public bool online = true;

			/// <summary>
			/// The names of the device's components.
			/// </summary>
			public List<string> components = new List<string>();

			/// <summary>
			/// The key of each capability that a component of the device has.
			/// </summary>
			public HashSet<string> capabilities = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			/// <summary>
			/// The latest value of each attribute by its key.
			/// </summary>
			public Dictionary<string, string> values = new Dictionary<string, string>(
				StringComparer.OrdinalIgnoreCase);

			/// <summary>
			/// The latest known unit of each attribute by its key.
			/// </summary>
			public Dictionary<string, string> units = new Dictionary<string, string>(
				StringComparer.OrdinalIgnoreCase);

			/// <summary>
			/// The latest known time of change of each attribute by its key.
			/// </summary>
			public Dictionary<string, DateTime> times = new Dictionary<string, DateTime>(
				StringComparer.OrdinalIgnoreCase);
		}
	}
}
