/*
 * Base class for devices that a platform driver exposes as paired extensions. Each one is built
 * from its owning platform's args and resources, sends its console text and exceptions out through
 * its own events, and records whether configuration has been applied. The platform creates it and
 * may swap its owner with setPlatform. It also relays debugging, license and disconnect changes to
 * it, and finally disposes it, which stops polling and runs any disposeWrapper action once.
 */
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.License;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Platform.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SOLNOTEC.SDK.Platform
{
    public class CPLLCSDKPlatformExtension : CPLLCSDKExtensionBase, IPlatformDevice, IPlatformExtension, IDisposable
    {
        public event sendString onExtensionConsole;
        public event sendException onExtensionException;
        private CPLLCSDKPlatform platform;
        protected internal Func<bool, IPlatformExtension> remake;
        public DeviceUxCategory UxCategory { get; set; }
        /// <summary>
        /// Protected, so instances come only from subclasses. The base constructor reads args and
        /// resources from the owner before this body runs, so a null owner throws there and not
        /// inside the try below.
        /// </summary>
        protected CPLLCSDKPlatformExtension(CPLLCSDKPlatform owner, string id) : base(owner.getArgs(), owner.getResources(), id)
        {
            try
            {
                this.platform = owner;
                // Console output goes to onExtensionConsole subscribers, so the owner decides
                // where it appears.
                this.onConsole = this.toExtensionConsole;
                this.Settings.isExtension = false;
                // Starts licensed and enabled; onLicenseStateChanged can later clear isLicensed.
                this.isLicensed = true;
                this.isEnabled = true;
            }
            catch (Exception ex)
            {
                this.onException(Theme.Name, ex);
            }
        }
        /// <summary>
        /// Optional cleanup a subclass sets; Dispose calls it at most once, after polling stops.
        /// </summary>
        protected Action disposeWrapper;
        internal CPLLCSDKPlatform getPlatform()
        {
            return this.platform;
        }
        internal void setPlatform(CPLLCSDKPlatform platform)
        {
            this.platform = platform;
        }
        /// <summary>
        /// Set true by ApplyConfigurationItems and never cleared in this class; exposed read-only
        /// through hasApplied.
        /// </summary>
        private bool _hasApplied;
        public bool hasApplied
        {
            get
            {
                return this._hasApplied;
            }
        }
        internal void setApplied(bool state)
        {
            this._hasApplied = state;
        }

        public override void onException(string area, Exception ex)
        {
            // Exceptions are forwarded, not logged; with no subscriber they are dropped.
            if (this.onExtensionException != null) this.onExtensionException(area, ex);
        }
        private int _disposed = 0;              // Dispose may be called a second time.
        public override void Dispose()
        {
            this.onConsole?.Invoke(Theme.Name + " Dispose() " + this.ControllerId);
            // Only the first caller gets 0 back and runs the cleanup, even when two threads
            // dispose at once; the console line above is still written on every call.
            if (Interlocked.Exchange(ref this._disposed, 1) != 0) return;
            try
            {
                this.stopPolling();
                if (this.disposeWrapper != null) this.disposeWrapper();
            }
            catch (Exception ex)
            {
                this.onException(Theme.Code + ".dispose", ex);
            }

            // Reached only by the first call, and even when stopPolling or disposeWrapper threw,
            // because the catch swallows the error.
            base.Dispose();
        }
        public virtual void Update()
        {
            this.onUpdate();
        }
        public virtual void Link()
        {
        }
        public virtual void Trigger(string user)
        {
        }
        public virtual void updateDevice(SOLNOTECBaseDevice device)
        {
        }
        public virtual void onDebuggingStateChange(bool state)
        {
            this.isTesting = state;
            this.Settings.isTesting = state;
        }
        public virtual void onPlatformDisconnect()
        {
            this.stopPolling();
        }
        /// <summary>
        /// Reports the owning platform as the polling scope instead of this object.
        /// </summary>
        public override object pollingScope { get { return this.getPlatform(); } }
        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            // Marked before the base call, so hasApplied is true even if applying then fails.
            this.setApplied(true);
            return base.ApplyConfigurationItems(action, stepId, values); 
        }
        public void onLicenseStateChanged(bool state)
        {
            this.onConsole?.Invoke(String.Format(Theme.Name + " onLicenseStateChanged({0})", state));
            // Updated first, so the expired or licensed hook sees the new state.
            this.isLicensed = state;
            if (!this.isLicensed)
                this.onLicenseExpired();
            else
                this.onIsLicensed();
        }
        private void toExtensionConsole(string message)
        {
            this.onExtensionConsole?.Invoke(message);
        }

    }
}
