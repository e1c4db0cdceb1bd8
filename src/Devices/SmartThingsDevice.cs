/*
 * Helpers shared by every device wrapper: establish copies identity from the state and the owner,
 * available recomputes reachability, label turns component names into display text, and convert
 * switches temperatures between units.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;

using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
	public static class SmartThingsDevice
	{
		/// <summary>
		/// Device classes call this first; anything that changes ID or Name must do so afterwards.
		/// Model falls back to Type when Category is empty.
		/// </summary>
		public static void establish(SOLNOTECBaseDevice device, SOLNOTECSmartThings owner, SmartThingsState state)
		{
			device.ID = state.Id;
			device.Name = state.DisplayName;
			device.Address = owner.Address;
			device.Manufacturer = "Samsung";
			device.Model = String.IsNullOrEmpty(state.Category) ? state.Type : state.Category;
			device.hasPolling = false; // use subscriptions instead
		}

		public static void available(SOLNOTECBaseDevice device, SOLNOTECSmartThings owner, SmartThingsState state)
		{
			// Available only while both the owner connection and the device itself report online.
			device.isAvailable = owner.isOnline && state.Online;
		}


		public static string label(string value)
		{
			// add a space before trailing numbers
			// button1 => "Button 1"

			if (String.IsNullOrEmpty(value)) return String.Empty;

			string text = value.Replace('_', ' ').Replace('-', ' ');

			// Steps back over trailing digits. "button12" stops at 6, gains a space and becomes
			// "Button 12". An all-digit string or one already spaced is left unsplit.
			int off = text.Length;
			while (off>0 && Char.IsDigit(text[off - 1])) off--;

			if ((off > 0) && (off < text.Length) && text[off - 1] != ' ')
			{
				text = (text.Substring(0, off) + ' ' + text.Substring(off));
			}

			return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLowerInvariant());
		}

		public static double convert(double value, string unit, bool centigrade)
		{
			// The unit names the source: cTempUnitC with centigrade false turns 20 into 68.0;
			// results are rounded to one decimal, and any other pairing is returned unchanged.
			if ((unit == SmartThingsValue.cTempUnitC) && !centigrade) return Math.Round(value * 9.0 / 5.0 + 32.0, 1); // c=>f
			if ((unit == SmartThingsValue.cTempUnitF) &&  centigrade) return Math.Round((value-32.0) * 5.0 / 9.0, 1); // f=>c

			return value;
		}

	}
}
