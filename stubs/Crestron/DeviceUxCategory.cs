// Stand-in for the host's device UX categories (Crestron.DeviceDrivers.EntityModel): how the host
// shows a paired device.
namespace Crestron.DeviceDrivers.EntityModel
{
    public enum DeviceUxCategory { Unknown, Light, Lock, GarageDoor, Shade, Cover, Fan, Thermostat, ButtonList, Sensor, MediaPlayer, BinarySensor, Switch, Outlet, Siren, Valve }
}
