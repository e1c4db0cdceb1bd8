/*
 * A list of buttons shown in the host's UI for one item code: one entry per button (its first
 * value is the button's name) and the index of the button last pressed, here or at the device,
 * which is -1 while none is.
 */
using System.Collections.Generic;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.UI
{
    public class CPLLCSDKExtensionUIButtonList
    {
        public CPLLCSDKExtensionUIButtonList(ICPLLCOwner owner, string item, int number)
        {
            this.Owner = owner;
            this.Item = item;
            this.Number = number;
        }
        public ICPLLCOwner Owner { get; }
        public string Item { get; }
        public int Number { get; }
        public List<string[]> Items { get; private set; } = new List<string[]>();
        public int Pressed { get; private set; } = -1;
        /// <summary>
        /// The pressed index is kept, so it may now point past the end or at another name.
        /// </summary>
        public void setItems(List<string[]> items)
        {
            this.Items = items;
        }
        public void setPressed(int index)
        {
            this.Pressed = index;
        }
    }
}
