/*
 * Paired extension of a list device (buttons, modes, scenes). It holds a device button list with
 * itself as the list's owner; a device that keeps a current option (modes) gets an interlock list.
 * New items and presses made at the device reach the UI list, and a press from the host ("setPress"
 * with the index) reaches the device with the values of that button.
 */
using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedButtonList : CPLLCSDKPairedDevice<SOLNOTECListButtonsDevice>
    {
        private readonly CPLLCSDKDeviceButtonList list;
        /// <summary>
        /// The device button list, whose UI list is what the host shows.
        /// </summary>
        public CPLLCSDKDeviceButtonList ButtonList { get { return this.list; } }
        /// <summary>
        /// The platform passes null as the fourth and fifth arguments; they are not used.
        /// </summary>
        public CPLLCSDKPairedButtonList(CPLLCSDKPlatform owner, SOLNOTECListButtonsDevice device, string item,
            object fourth, object fifth, int number, bool testing, List<string[]> items) : base(owner, device, testing, DeviceUxCategory.ButtonList)
        {
            this.list = device.hasCurrent ? new CPLLCSDKDeviceListInterlock(this, device, item, number) : new CPLLCSDKDeviceButtonList(this, device, item, number);
            this.list.onConsole = this.onConsole;
            this.list.setItems(items);
        }
        public void setItems(List<string[]> items)
        {
            this.list.setItems(items);
        }
        public void pressedAtDevice(int index)
        {
            this.list.pressedAtDevice(index);
        }
        public override void updateDevice(SOLNOTECBaseDevice device)
        {
            base.updateDevice(device);
            this.list.Device = this.Device;
        }
        public override void DoCommand(string command, string[] parameters)
        {
            if (command == "setPress")
                this.list.setPress((int)number(parameters));
            else
                base.DoCommand(command, parameters);
        }
    }
}
