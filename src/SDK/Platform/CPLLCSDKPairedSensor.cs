/*
 * Paired extension of a measuring sensor, shown with the icon of its kind. It takes no commands.
 */
using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPairedSensor : CPLLCSDKPairedDevice<SOLNOTECSensorDevice>
    {
        public CPLLCSDKPairedSensor(CPLLCSDKPlatform owner, SOLNOTECSensorDevice device, bool testing, SOLNOTECSensorKind icon) : base(owner, device, testing, DeviceUxCategory.Sensor)
        {
            this.Icon = icon;
        }
        public SOLNOTECSensorKind Icon { get; }
    }
}
