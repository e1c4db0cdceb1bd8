/*
 * Base of the driver's SDK objects, the platform and its extensions. It keeps the controller ID, the
 * settings the host reads, the theme used in log lines, and the licence, enabled and testing flags.
 * Console text goes to onConsole when set; exceptions are printed on the host console. A subclass
 * that polls keeps its polling here, so that stopPolling and Dispose end it. Host commands reach an
 * extension through DoCommand; the base knows none and only logs them.
 */
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.SimplSharp;
using SOLNOTEC.Support;
using System;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Extension
{
    public class CPLLCSDKExtensionBase : ICPLLCOwner
    {
        public Action<string> onConsole;
        /// <summary>
        /// Set by a subclass that polls; stopPolling disposes it.
        /// </summary>
        protected SOLNOTECPolling polling;
        /// <summary>
        /// The ID is the controller ID, and the name and code of the theme until a subclass sets
        /// its own. The args and resources are kept by the platform, which hands them on.
        /// </summary>
        public CPLLCSDKExtensionBase(DriverControllerCreationArgs args, DriverImplementationResources resources, string id)
        {
            this.ControllerId = id;
            this.Theme = new ExtensionTheme(id, id);
            this.Settings = new ExtensionSettings();
        }
        public ExtensionSettings Settings { get; }
        public ExtensionTheme Theme { get; protected set; }
        public string ControllerId { get; }
        public bool isLicensed { get; set; }
        public bool isEnabled { get; set; }
        public bool isTesting { get; set; }
        public virtual object pollingScope { get { return this; } }

        /// <summary>
        /// The single entry through which the host's commands reach an extension.
        /// </summary>
        public virtual void DoCommand(string command, string[] parameters)
        {
            this.onConsole?.Invoke(Theme.Name + " DoCommand() unknown command " + command);
        }
        public virtual void onException(string area, Exception ex)
        {
            CrestronConsole.PrintLine(Theme.Name + " " + area + ": " + ex.Message);
        }
        public virtual void Dispose()
        {
            this.stopPolling();
        }
        public void stopPolling()
        {
            this.polling?.Dispose();
            this.polling = null;
        }
        /// <summary>
        /// Called when the extension's device has changed; the host reads the new state from the
        /// extension.
        /// </summary>
        public void onUpdate()
        {
            this.onConsole?.Invoke(Theme.Name + " onUpdate() " + this.ControllerId);
        }
        /// <summary>
        /// An extension whose licence has expired is disabled and stops polling.
        /// </summary>
        public virtual void onLicenseExpired()
        {
            this.isEnabled = false;
            this.stopPolling();
        }
        public virtual void onIsLicensed()
        {
            this.isEnabled = true;
        }
        /// <summary>
        /// The base has nothing to apply and finds no errors.
        /// </summary>
        protected virtual ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            return null;
        }
    }
}
