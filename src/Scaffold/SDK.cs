// SCAFFOLD: placeholder shapes from the design skeleton; to be replaced by real classes, one per file.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
namespace SOLNOTEC.SDK.Definitions
{
    public delegate void sendString(string message);
    public delegate void sendException(string area, Exception ex);
}

namespace SOLNOTEC.SDK.Platform.Interfaces
{
    using Crestron.DeviceDrivers.EntityModel;

    public interface IPlatformDevice { }

    public interface IPlatformExtension
    {
        DeviceUxCategory UxCategory { get; }
    }
}

namespace SOLNOTEC.SDK.Extension
{
    using Crestron.DeviceDrivers.SDK;
    using Crestron.DeviceDrivers.SDK.EntityModel;
    using Crestron.DeviceDrivers.EntityModel.Data;

    public interface ICPLLCOwner { }

    /// Type of CPLLCSDKExtensionBase.Settings (name not in the code).
    public class UnnamedSettings
    {
        public bool isExtension { get; set; }
        public bool isTesting { get; set; }
        public bool useSaveState { get; set; }
        public string uiTitle { get; set; }
    }

    /// Type of CPLLCSDKExtensionBase.Theme (name not in the code).
    public class UnnamedTheme
    {
        public string Name { get; }
        public string Code { get; }
    }

    public class CPLLCSDKExtensionBase : ICPLLCOwner
    {
        /// The single entry through which the host's commands reach an extension.
        public virtual void DoCommand(string command, string[] parameters) { }
        public CPLLCSDKExtensionBase(DriverControllerCreationArgs args, DriverImplementationResources resources, string id) { }
        public Action<string> onConsole;
        public UnnamedSettings Settings { get; }
        public UnnamedTheme Theme { get; }
        public string ControllerId { get; }
        public bool isLicensed { get; set; }
        public bool isEnabled { get; set; }
        public bool isTesting { get; set; }
        public virtual object pollingScope { get { throw null; } }
        public virtual void onException(string area, Exception ex) { }
        public virtual void Dispose() { }
        public void stopPolling() { }
        public void onUpdate() { }
        public virtual void onLicenseExpired() { }
        public virtual void onIsLicensed() { }
        protected virtual ConfigurationItemErrors ApplyConfigurationItems(
            DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId,
            IDictionary<string, DriverEntityValue?> values) { throw null; }
    }
}

namespace SOLNOTEC.SDK.Platform
{
    using Crestron.DeviceDrivers.SDK;
    using Crestron.DeviceDrivers.SDK.EntityModel;
    using Crestron.DeviceDrivers.EntityModel;
    using Crestron.DeviceDrivers.EntityModel.Data;
    using SOLNOTEC.BaseClass;
    using SOLNOTEC.SDK.Extension;
    using SOLNOTEC.SDK.Platform.Interfaces;


    public class CPLLCIO
    {
        public CPLLCIO(IDictionary<string, DriverEntityValue?> values, ConfigurationDefinition definition) { }
        public static void fillIn(object items) { }
        public Action<string> onConsole;
        public Action<string, Exception> onException;
        public ConfigurationArgs Args { get; }
        public DataDrivenConfigurationController ConfigurationController { get; set; }
        public void addStep(string stepId) { }
        public void addString(string key, string label, string description, string defaultValue, bool fifth, bool sixth) { }
        public void addURL(string key, string label, string description, string defaultValue, string buttonText, bool sixth) { }
        public void addBoolean(string key, string label, string description, bool defaultValue, bool fifth, bool sixth) { }
        public void errorsOn(string key, string[] keys) { }
        public void addSaved<T>(string key, T defaultValue) { }
        public void addLM(string url) { }
        public void addAsLights() { }
        public void addNativeShades() { }
        public void addNativeFans() { }
        public void addNativeSensors() { }
        public void addTempScale(bool first, object second) { }
        public string getString(string key) { throw null; }
        public bool getBool(string key) { throw null; }
        public void setLive(string key, string value) { }
        public T getSaved<T>(string key, T defaultValue) { throw null; }
        public void storeSaved<T>(string key, T value, DataDrivenConfigurationController controller) { }
    }

    public class CPLLCSDKPlatform : CPLLCSDKExtensionBase
    {
        public CPLLCSDKPlatform(DriverControllerCreationArgs args, DriverImplementationResources resources,
            SOLNOTECBaseDevice device, string name, string code) : base(args, resources, code) { }
        public DriverControllerCreationArgs getArgs() { throw null; }
        public DriverImplementationResources getResources() { throw null; }
        protected static readonly string stepCredentials = null, stepSelections = null, stepRaw = null;
        /// Categories handed to the paired switches of sirens and valves.
        protected DeviceUxCategory? MCSirens = DeviceUxCategory.Siren, MCValves = DeviceUxCategory.Valve;
        public bool useNativeShades { get; set; }
        public DataDrivenConfigurationController ConfigurationController { get; set; }
        protected virtual void handleDebug() { }
        public void setIO(CPLLCIO io) { }
        public CPLLCIO getIO() { throw null; }
        public IDictionary<string, DriverEntityValue?> configValues() { throw null; }
        public ConfigurationDefinition configDefinition() { throw null; }
        public Dictionary<string, string> configErrors() { throw null; }
        protected ConfigurationItemErrors handleApplyConfigurationItemsReturn() { throw null; }
        public bool isDebugging() { throw null; }
        public void toConsole(string message) { }
        public void invalidOption(string key, string message) { }
        public void onError(string message) { }
        public void onEnd() { }
        public virtual void onUpdate(SOLNOTECBaseDevice device) { }
        public IPlatformExtension pairedDevice(SOLNOTECBaseDevice device) { throw null; }
        public bool filterPairedDevice(SOLNOTECBaseDevice device) { throw null; }
        public void establishPairedDevice(IPlatformExtension pair, SOLNOTECBaseDevice device, DeviceUxCategory category) { }
        protected virtual IPlatformExtension pairAgain(IPlatformExtension old, SOLNOTECBaseDevice device) { throw null; }
    }

}
