/*
 * Swaps the button list built by the base device for an interlock list, then reads its current
 * option and forwards mode changes to it through casts on _list.
 */
using Crestron.SimplSharp;                          	// For Basic SIMPL# Classes
using Newtonsoft.Json;                              	// For JsonConvert
using Newtonsoft.Json.Linq;                         	// For JArray, JObject

using SOLNOTEC.SDK.UI;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
  public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
  {
    public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, BaseClass.SOLNOTECListButtonsDevice device, string item, int number = 10) : base(owner, device, item, number) {}

    /// <summary>
    /// Returning the interlock type here is what lets the casts in Current and setMode succeed.
    /// </summary>
    protected override CPLLCSDKExtensionUIButtonList newList(string item, int number)
    {
      onConsole?.Invoke(string.Format("Creating new CPLLCSDKExtensionUIListInterlock for {0}:{1}[{2}]", Device.Name, item, number));
      return new CPLLCSDKExtensionUIListInterlock(Owner, cLIST.coverType, 100 , item, number);
    }

    /// <summary>
    /// Empty string, never null, when _list is not an interlock list or reports no current option.
    /// </summary>
    public string Current => (_list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty;

    /// <summary>
    /// If _list is not an interlock list, only the console message happens.
    /// </summary>
    public void setMode(string mode)
    {
      onConsole?.Invoke("setMode for " + Device.Name + " with " + mode);
       (_list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
    }

  }
}
