/*
 * Paired extension of an on/off sensor, shown with the texts for its two states. It takes no
 * commands.
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedBinarySensor : CPLLCSDKPairedDevice<SOLNOTECRelayDevice>
    {
        public CPLLCSDKPairedBinarySensor(CPLLCSDKPlatform owner, SOLNOTECRelayDevice device, bool testing, string textOn, string textOff) : base(owner, device, testing, DeviceUxCategory.BinarySensor)
        {
            this.TextOn = textOn;
            this.TextOff = textOff;
        }
        public string TextOn { get; }
        public string TextOff { get; }
    }
}
