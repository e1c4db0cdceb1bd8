/*
 * A light in driver units: intensity I, hue H and saturation S from 0 to 1, colour temperature T
 * in kelvin within cct, red, green and blue R, G and B from 0 to 1, and a transition time TT.
 * IScale, HScale and SScale convert I, H and S to and from the device's levels. RGBtoHSV turns a
 * light's R, G and B into its H, S and I. The set methods are the host's requests to apply the
 * matching values; the typed light overrides them.
 */
using System;

namespace SOLNOTEC.BaseClass
{
	public class SOLNOTECLightDevice : SOLNOTECBaseDevice
	{
		public SOLNOTECScale IScale { get; } = new SOLNOTECScale();
		public SOLNOTECScale HScale { get; } = new SOLNOTECScale();
		public SOLNOTECScale SScale { get; } = new SOLNOTECScale();

		public long TTunitMs { get; set; }
		public long TT { get; set; }

		public bool isDimmable { get; set; }
		public bool isCCT { get; set; }
		public bool isColor { get; set; }
		public bool hasIntRamp { get; set; }
		public bool hasCCTRamp { get; set; }

		public SOLNOTECRange cct { get; set; }
		public SOLNOTECLightMode Mode { get; set; }
		public object LightCategory { get; }

		public double I { get; set; }
		public double H { get; set; }
		public double S { get; set; }
		public int T { get; set; }
		public double R { get; set; }
		public double G { get; set; }
		public double B { get; set; }

		/// <summary>
		/// Sets the light's H, S and I from its R, G and B: pure red gives H 0, green 1/3 and
		/// blue 2/3; S is the colour's share of the brightest component and I that component.
		/// </summary>
		public static void RGBtoHSV(SOLNOTECLightDevice device)
		{
			double max = Math.Max(device.R, Math.Max(device.G, device.B));
			double delta = max - Math.Min(device.R, Math.Min(device.G, device.B));
			double h = 0;
			// Grey has no hue, so H stays 0 when all three are equal.
			if (delta > 0)
			{
				if (max == device.R)
					h = (device.G - device.B) / delta;
				else if (max == device.G)
					h = (device.B - device.R) / delta + 2;
				else
					h = (device.R - device.G) / delta + 4;
				h = h / 6;
				if (h < 0)
					h += 1;
			}
			device.H = h;
			device.S = max > 0 ? delta / max : 0;
			device.I = max;
		}

		public virtual void setOn() { }
		public virtual void setOff() { }
		public virtual void setI() { }
		public virtual void setIntUp() { }
		public virtual void setIntDown() { }
		public virtual void setIntStop() { }
		public virtual void setT() { }
		public virtual void setTV() { }
		public virtual void setH() { }
		public virtual void setS() { }
		public virtual void setHSV() { }
		public virtual void setRGB() { }
	}
}
