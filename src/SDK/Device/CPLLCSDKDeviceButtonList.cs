/*
 * Binds a list device to a UI button list. The base builds a plain button list; a subclass may
 * build another kind through newList. New items and presses made at the device go to the UI list,
 * and a press from the host marks the button and reaches the device with that button's values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.UI;

namespace SOLNOTEC.SDK.Device
{
    public class CPLLCSDKDeviceButtonList
    {
        public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10)
        {
            // Set before newList, because an override reads them.
            this.Owner = owner;
            this.Device = device;
            this._list = this.newList(item, number);
        }
        public Action<string> onConsole;
        public SOLNOTECListButtonsDevice Device { get; set; }
        public ICPLLCOwner Owner { get; }
        protected CPLLCSDKExtensionUIButtonList _list;
        public CPLLCSDKExtensionUIButtonList UIList { get { return this._list; } }
        protected virtual CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            return new CPLLCSDKExtensionUIButtonList(this.Owner, item, number);
        }
        /// <summary>
        /// A device that keeps a current option has it pressed again in the new list.
        /// </summary>
        public void setItems(List<string[]> items)
        {
            this.onConsole?.Invoke("setItems for " + this.Device.Name + " with " + items.Count);
            this._list.setItems(items);
            if (this.Device.hasCurrent) this._list.setPressed(this.Device.current);
        }
        public void pressedAtDevice(int index)
        {
            this.onConsole?.Invoke("pressedAtDevice for " + this.Device.Name + " at " + index);
            this._list.setPressed(index);
        }
        /// <summary>
        /// An index outside the items reaches the device with null values; the device decides.
        /// </summary>
        public void setPress(int index)
        {
            this.onConsole?.Invoke("setPress for " + this.Device.Name + " at " + index);
            this._list.setPressed(index);
            this.Device.setPress(index, this._list.Items.ElementAtOrDefault(index));
        }
    }
}
