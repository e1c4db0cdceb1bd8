/*
 * Exposes a device's button components as a numbered list of buttons and forwards cloud button
 * events to onPressed as zero-based indexes. The constructor sets identity from the shared helper
 * first, then appends the suffix to ID and Name when the buttons belong to another device, and
 * finally sets availability. The owner calls pushed with a component name, which is matched
 * against the current button component list.
 */
using SOLNOTEC.BaseClass;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.Devices
{
	// https://developer.smartthings.com/docs/devices/capabilities#button

	public class SmartThingsButtons : SOLNOTECListButtonsDevice, ISmartThingsDevice
	{
		/// <summary>
		/// Appended to ID and Name when the buttons hang off another device; pushed also accepts it
		/// as the component when no button components exist.
		/// </summary>
		public new const string cSuffix = ":buttons";

		private SOLNOTECSmartThings _owner;
		private SmartThingsState _state;
		private ISmartThingsDevice _of;

		public Action<SmartThingsButtons, int> onPressed;

		public SmartThingsButtons(SOLNOTECSmartThings owner, SmartThingsState state, ISmartThingsDevice of = null)
		{
			_owner = owner;
			_state = state;
			_of = of;

			usePress = true;

			SmartThingsDevice.establish(this, owner, state);

			// root button overrides ID/name

			if (of != null)
			{
				// Must come after establish, which has just set ID and Name from the state.
				ID = state.DeviceId + cSuffix;
				Name = state.DisplayName + cSuffix;

			}

			update();
			isInitialized = true;
		}

		public string DeviceId { get { return ID; } }
		public SOLNOTECSmartThings Owner { get { return _owner; } }
		public SmartThingsState State { get { return _state; } }
		public SOLNOTECBaseDevice Device { get { return this; } }
		public ISmartThingsDevice Of { get { return _of; } }

		public int Count
		{
			get
			{
				var list = buttonsComponentList();
				// Never below 1, so a device with no button components still offers a single
				// button named "1".
				return Math.Max(1, list.Count);
			}
		}

		public override string ToString()
		{
			return string.Format("{0}|{1}:count {2}, available {3}", ID, Name, Count, isAvailable);
		}

		List<string> buttonsComponentList()
		{
			// Lists the components that have the button capability, dropping any for which isAux
			// returns true.
			return State.componentsWith(SmartThingsValue.cButton).Where(comp => !isAux(comp)).ToList();
		}

		public List<string> Names()
		{
			onConsole?.Invoke(string.Format("Buttons.Names {0}:{1}", ID, Count));
			return Enumerable.Range(1, Count).Select(num => num.ToString()).ToList();
		}


		public void update()
		{
			onConsole?.Invoke("SmartThingsButtons.update " + ID);
			SmartThingsDevice.available(this, Owner, State);
		}

		// called by owner

		public void pushed(string component)
		{
			onConsole?.Invoke("SmartThingsButtons.pushed " + ID + " " + component);
			var list = buttonsComponentList();
			// For example, with components ["button1","button2"], "button2" gives index 1. With no
			// components, only cSuffix maps to 0. Anything unmatched gives -1 and no event fires.
			int index = (list.Count == 0) ? (component == cSuffix ? 0 : -1) : list.IndexOf(component);
			if (index >= 0) onPressed?.Invoke(this, index);
		}

		public override void setPress(int index, string[] values)
		{
			onConsole?.Invoke(string.Format("Buttons.setPress {0}:{1}", ID, index));
		}
	}
}
