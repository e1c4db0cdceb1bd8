/*
 * Presents a light as a light device with intensity, colour temperature and hue/saturation. Which
 * of these it supports is fixed at construction from the switchLevel, colorTemperature and color
 * capabilities. update converts cloud attributes into I, T, H and S, keeping the last non-zero
 * brightness in _lastOn so that switching on restores it. The setters turn driver values back into
 * switch, switchLevel, colour-temperature and color commands through Owner.command, adding a ramp
 * duration when TT is 500 or more.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;
using System;

using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
	// colorTemperature = {"colorTemperature":2700}

	public class SmartThingsLight : SOLNOTECLightDevice, ISmartThingsDevice
	{
		/// <summary>
		/// Bounds of the cct range that TT2K clamps requested temperatures into.
		/// </summary>
		public const int defaultWarm = 2000; // used if no color temperature range specified
		public const int defaultCool = 6500;

		private SOLNOTECSmartThings _owner;
		private SmartThingsState _state;
		private double _lastOn = 1; // keep brightness between off/on

		public SmartThingsLight(SOLNOTECSmartThings owner, SmartThingsState state)
		{
			_owner = owner;
			_state = state;

			SmartThingsDevice.establish(this, owner, state);

			IScale.deviceMin = 0;
			IScale.deviceMax = 100;
			HScale.deviceMin = 0;
			HScale.deviceMax = 100;
			SScale.deviceMin = 0;
			SScale.deviceMax = 100;

			TTunitMs = 1000L;

			isDimmable = state.has(SmartThingsValue.cSwitchLevel);
			isCCT = state.has(SmartThingsValue.cColorTemperature);
			isColor = state.has(SmartThingsValue.cColor);

			hasIntRamp = false;
			hasCCTRamp = false;

			cct = new SOLNOTECRange() { min = defaultWarm, max = defaultCool };

			// Lights without colour stay in cct mode permanently.
			if (!isColor) Mode = SOLNOTECLightMode.cct;

			update();
			isInitialized = true;
		}

		public string DeviceId { get { return ID; } }
		public SOLNOTECSmartThings Owner { get { return _owner; } }
		public SmartThingsState State { get { return _state; } }
		public SOLNOTECBaseDevice Device { get { return this; } }

		public override string ToString()
		{
			return string.Format("{0}|{1}:, kind {2}, isOn {3}, I {4}, H {5} S {6} T {7} available {8}",
			  ID, Name,
			  LightCategory,
			  isOn, I, H, S, T, isAvailable);
		}

		/// get SmartThings attributes according to capabilities and convert to driver values

		public void update()
		{
			onConsole?.Invoke("SmartThingsLight.update " + ID);

			try
			{
				SmartThingsDevice.available(this, Owner, State);

				double? level = State.getDouble(SmartThingsValue.cSwitchLevel);

				// Without a switch capability, on simply means level above 0.
				isOn = State.has(SmartThingsValue.cSwitch) ? State.get(SmartThingsValue.cSwitch) == SmartThingsValue.cOn : ((level ?? 0) > 0);

				// A level of 0 with the switch on keeps the previous _lastOn for dimmable lights;
				// non-dimmable lights are forced to full.
				if ((level ?? 0) > 0)
				{
					// remember last switch level for on
					_lastOn = IScale.fromDevice(level.Value);
				}
				else if (isOn && !this.isDimmable)
				{
					// remember only if on an not dimmable
					_lastOn = 1;
				}

				I = isOn ? _lastOn : 0;

				// get latest of various ramping sources

				double? temperature = State.getDouble(SmartThingsValue.cColorTemperature);
				double? hue = State.getDouble(SmartThingsValue.cHue);
				double? saturation = State.getDouble(SmartThingsValue.cSaturation);

				// Colour wins when the light has no CCT, or when hue or saturation has a later
				// time than colorTemperature; otherwise T comes from the temperature attribute.
				var latest = State.time(SmartThingsValue.cColorTemperature);

				// use or ignore colortemp source, if some other source is later
				bool colorIsLatest = (!isCCT || (State.time(SmartThingsValue.cHue) > latest) || (State.time(SmartThingsValue.cSaturation) > latest));

				if (isColor && colorIsLatest && hue.HasValue && saturation.HasValue)
				{
					H = HScale.fromDevice(hue.Value);
					S = SScale.fromDevice(saturation.Value);
				}
				else if (isCCT && temperature.HasValue)
				{
					// Rounded to an integer; it is applied only when the colour branch was not
					// taken.
					T = (int)Math.Round(temperature.Value);
				}

			}
			catch (Exception ex)
			{
				onException?.Invoke("SmartThingsLight.update " + ID, ex);
			}
		}

		private object[] ParameterSetLevel(double value)
		{
			onConsole?.Invoke(string.Format("SmartThingsLight.ParameterSetLevel {0}:{1}, TT {2}", ID, value, TT));
			int ilevel = (int)Math.Min(100, Math.Max(0, IScale.toDevice(value)));
			// Below 500 only the level is sent; otherwise a second argument of round(TT/1000), at
			// least 1, is added. TT 2400 gives 2, and TT 500 rounds to 0 and is raised to 1.
			if (TT < 500) // no ramping
				return new object[] { ilevel };
			return new object[] { ilevel, (int)Math.Max(1, Math.Round(TT / 1000.0)) };
		}

		public override void setOn()
		{
			onConsole?.Invoke("SmartThingsLight.setOn " + ID);
			if (State.has(SmartThingsValue.cSwitch))
				Owner.command(this, SmartThingsValue.cSwitch, SmartThingsValue.cOn);
			else
				Owner.command(this, SmartThingsValue.cSwitchLevel, "setLevel", ParameterSetLevel(_lastOn));
		}

		public override void setOff()
		{
			onConsole?.Invoke("SmartThingsLight.setOff " + ID);
			// A dimmable light with a transition fades to level 0 instead of switching off, so the
			// ramp applies.
			if (this.isDimmable && TT >= 500)
			{
				Owner.command(this, SmartThingsValue.cSwitchLevel, "setLevel", ParameterSetLevel(0));
			}
			else if (State.has(SmartThingsValue.cSwitch))
			{
				Owner.command(this, SmartThingsValue.cSwitch, SmartThingsValue.cOff);
			}
			else
			{
				Owner.command(this, SmartThingsValue.cSwitchLevel, "setLevel", ParameterSetLevel(0));
			}
		}

		public override void setI()
		{
			onConsole?.Invoke(string.Format("SmartThingsLight.setI {0}:{1}", ID, I));
			// Zero or negative intensity switches off; non-dimmable lights can only switch on.
			if (I <= 0)
			{
				this.setOff();
			}
			else if (!isDimmable)
			{
				setOn();
			}
			else
			{
				Owner.command(this, SmartThingsValue.cSwitchLevel, "setLevel", ParameterSetLevel(this.I));
			}
		}

		public override void setIntUp()
		{
			onConsole?.Invoke("SmartThingsLight.setIntUp " + ID + "  not implemented");
		}

		public override void setIntDown()
		{
			onConsole?.Invoke("SmartThingsLight.setIntDown " + ID + "  not implemented");
		}

		public override void setIntStop()
		{
			onConsole?.Invoke("SmartThingsLight.setIntStop " + ID + "  not implemented");
		}

		public override void setT()
		{
			onConsole?.Invoke(string.Format("SmartThingsLight.setT {0}:{1}", ID, T));
			if (isCCT)
			{
				// The temperature is clamped by TT2K into the cct range before sending.
				Owner.command(this, SmartThingsValue.cColorTemperature, "setColorTemperature", new object[]{ TT2K() });
			}
		}

		public override void setTV()
		{
			onConsole?.Invoke(string.Format("SmartThingsLight.setTV {0}:{1},I:{2}", ID, T, I));
			if (isCCT)
			{
				if (I <= 0)
				{
					this.setOff();
				}
				else
				{
					// set cct first then brightness

					Owner.command(this, SmartThingsValue.cColorTemperature, "setColorTemperature", new object[]{ TT2K() });

					if (isDimmable)
					{
						Owner.command(this, SmartThingsValue.cSwitchLevel, "setLevel", ParameterSetLevel(this.I));
					}
					else
					{
						// if brightness not independently available then use binary switch level
						this.setOn();
					}
				}
			}
			else
			{
				this.setI();
			}

		}

		public override void setH()
		{
			onConsole?.Invoke("SmartThingsLight.setH " + ID);
			UpdateHS(false);
		}

		public override void setS()
		{
			onConsole?.Invoke("SmartThingsLight.setS " + ID);
			UpdateHS(false);
		}

		public override void setHSV()
		{
			onConsole?.Invoke("SmartThingsLight.setHSV " + ID);
			UpdateHS(true);
		}

		public override void setRGB()
		{
			onConsole?.Invoke(string.Format("SmartThingsLight.setRGB {0}:{1},{2},{3}", ID, R, G, B));
			if (!this.isColor)
				return;

			// After the base-class conversion from R, G and B, the result is sent as for setHSV.
			SOLNOTECLightDevice.RGBtoHSV(this);

			UpdateHS(true);
		}

		private void UpdateHS(bool includeLevel)
		{
			onConsole?.Invoke(string.Format("SmartThingsLight.UpdateHS {0}:{1}:{2}:{3}:{4}:{5}", ID, H, S, I, includeLevel, isOn));

			if (!isColor)
				return;

			if (includeLevel && I <= 0 && !isOn)
				return; // avoids some turning on and off apps like googleHome if asking for hs set

			var data = new JObject();
			// H and S are multiplied by 100 and rounded, so H 0.5 is sent as 50.
			data[SmartThingsValue.cHue] = (int)Math.Round(H * 100);
			data[SmartThingsValue.cSaturation] = (int)Math.Round(S * 100);

			Owner.command(this, SmartThingsValue.cColor, "setColor", new object[] { data });

			if (includeLevel && (I > 0) && isDimmable)
			{
				Owner.command(this, SmartThingsValue.cSwitchLevel, "setLevel", ParameterSetLevel(this.I));
			}
		}

		private int TT2K()
		{
			onConsole?.Invoke(string.Format("SmartThingsLight.TT2K {0}:{1}", ID, T));
			// With the default range, T 1800 sends 2000 and T 7000 sends 6500.
			return (int)Math.Min(Math.Max(T, cct.min), cct.max);
		}


	}


}
