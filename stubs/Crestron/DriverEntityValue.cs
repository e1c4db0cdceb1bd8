// Stand-in for the host's entity value (Crestron.DeviceDrivers.EntityModel.Data): one configuration
// value, a string or a boolean here.
namespace Crestron.DeviceDrivers.EntityModel.Data
{
    public struct DriverEntityValue
    {
        public DriverEntityValue(object value)
        {
            this.Value = value;
        }
        public object Value { get; }
    }
}
