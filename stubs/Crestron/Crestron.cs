// SCAFFOLD: placeholder shapes from the design skeleton; to be replaced by real classes, one per file.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        public static void PrintLine(string message) { }
    }
}
namespace Crestron.DeviceDrivers.SDK
{
    public class DriverControllerCreationArgs { }
    public class DriverImplementationResources { }
}
namespace Crestron.DeviceDrivers.EntityModel
{
    public enum DeviceUxCategory { Unknown, Light, Lock, GarageDoor, Shade, Cover, Fan, Thermostat, ButtonList, Sensor, MediaPlayer, BinarySensor, Switch, Outlet, Siren, Valve }
}
namespace Crestron.DeviceDrivers.EntityModel.Data
{
    public struct DriverEntityValue { }
}
namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    using Crestron.DeviceDrivers.EntityModel.Data;

    public class ConfigurationItemErrors { }
    public class ConfigurationArgs { public ConfigurationDefinition Definition { get; } }
    public class ConfigurationDefinition { public List<object> Items { get; } }

    public class DataDrivenConfigurationController
    {
        public enum ApplyConfigurationAction { Evaluate, Save }
    }

    public class DelegateDataDrivenConfigurationController : DataDrivenConfigurationController
    {
        public DelegateDataDrivenConfigurationController(
            ConfigurationArgs args,
            Func<ApplyConfigurationAction, string, IDictionary<string, DriverEntityValue?>, ConfigurationItemErrors> apply,
            object third, object fourth) { }
    }
}

