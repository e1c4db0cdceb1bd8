/*
 * Base of the paired extensions: keeps the typed device the extension stands for (updateDevice
 * swaps it), sets the extension's UX category and its testing state, and offers what several
 * kinds' commands share: open and close, and the numbers the host passes as text.
 */
using System.Globalization;
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedDevice<T> : CPLLCSDKPlatformExtension where T : SOLNOTECBaseDevice
    {
        protected CPLLCSDKPairedDevice(CPLLCSDKPlatform owner, T device, bool testing, DeviceUxCategory category) : base(owner, device.ID)
        {
            this.Device = device;
            this.UxCategory = category;
            this.onDebuggingStateChange(testing);
        }
        public T Device { get; private set; }
        public override void updateDevice(SOLNOTECBaseDevice device)
        {
            this.Device = (T)device;
        }
        /// <summary>
        /// True when the command was setOpen or setClose and went to the device.
        /// </summary>
        protected bool openOrClose(string command)
        {
            switch (command)
            {
                case "setOpen": this.Device.setOpen(); return true;
                case "setClose": this.Device.setClose(); return true;
            }
            return false;
        }
        protected static double number(string[] parameters, int index = 0)
        {
            return double.Parse(parameters[index], CultureInfo.InvariantCulture);
        }
    }
}
