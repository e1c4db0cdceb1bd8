/*
 * A button list in which one option at a time is current: the pressed one. It reports the current
 * option's name and selects an option by its name.
 */
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.UI
{
    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        /// <summary>
        /// The list type and the setting are taken as the caller gives them (cLIST.coverType and
        /// 100); nothing here reads them.
        /// </summary>
        public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, cLIST listType, int setting, string item, int number) : base(owner, item, number)
        {
        }
        /// <summary>
        /// Null when nothing is pressed or the pressed index is outside the items.
        /// </summary>
        public string Current
        {
            get
            {
                var items = this.Items;
                int index = this.Pressed;
                return (index >= 0 && index < items.Count) ? items[index][0] : null;
            }
        }
        /// <summary>
        /// A name that no option has leaves none current.
        /// </summary>
        public void setMode(string mode)
        {
            this.setPressed(this.Items.FindIndex(item => item[0] == mode));
        }
    }
}
