/*
 * Platform driver for the smart-home service. It builds a two-step configuration, credentials then
 * device selections, and on each evaluation or save it registers the application, signs in and
 * links the underlying driver with an access token under one lock. Registration results, the token
 * and sign-in state are kept as saved values, so later passes can reuse them instead of
 * registering again. The driver calls back with tokens, errors and devices: tokens are stored
 * through a background queue, and each added device is mapped by its type to a paired extension.
 * Button, mode and scene lists are cached so their paired lists are resent only when they change.
 */
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.License;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.Platform.Interfaces;
using SOLNOTEC.Support;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SOLNOTEC.SDK.SmartThings.Platform
{
    public class Platform : CPLLCSDKPlatform
    {
        /// <summary>
        /// Names of the fields the user sees; the Saved* names below are hidden values kept across
        /// passes.
        /// </summary>
        private const string FieldAppKey = "appKey";
        private const string FieldSignIn = "signIn";
        private const string FieldCredentials = "credentials";
        private const string FieldRelogin = "relogin";
        private const string FieldApiBase = "apiBase";
        private const string FieldStatus = "status";
        private const string SavedAppId = "savedAppId";
        private const string SavedClientId = "savedClientId";
        private const string SavedClientSecret = "savedClientSecret";
        private const string SavedApiBase = "savedApiBase";
        private const string SavedAppKey = "savedAppKey";
        private const string SavedToken = "savedToken";
        private const string SavedCredentials = "savedCredentials";
        private const string SavedLoginMode = "savedLoginMode";
        /// <summary>
        /// Stored in SavedLoginMode to remember whether the last applied pass had Sign In Again
        /// ticked.
        /// </summary>
        private const string ModeRelogin = "true";
        private const string ModeNormal = "false";
        /// <summary>
        /// Shown as the sign-in address whenever the driver offers none.
        /// </summary>
        private const string NoSignInAddress = "about:blank";
        /// <summary>
        /// Used whenever the API address field is absent or empty, which outside development builds
        /// is always.
        /// </summary>
        private const string DefaultApiBase = "https://api.smartthings.com";
        private const string NamesJoin = ",";

        //Core driver reference
        private SOLNOTECSmartThings _driver;

        /// <summary>
        /// Tokens handed to this queue by _onToken are stored by _saveToken when dequeued.
        /// </summary>
        private PCQueue<string> _queue;
        /// <summary>
        /// Serialises _completeLinking, so only one register, sign-in and link sequence runs at a
        /// time.
        /// </summary>
        private readonly object oneLink = new object();

        private volatile string _token;     // Most recent token from driver thread
        private volatile bool _isLinked;    // Connected allows for api calls
        private volatile bool _authenticating;  // while registering or signing in, invalid token reports are not echoed
        private volatile bool _isDisposing;

        private readonly Dictionary<string, int> _buttons = new Dictionary<string, int>();		// to resend list buttons only on list change
        private readonly Dictionary<string, string> _switches = new Dictionary<string, string>();		// for paired buttons on some sets and modes
        private volatile int _linkingThreadId = -1;                               // thread running Link, its errors go to the credentials option
        //Construct the plugin
        public Platform(DriverControllerCreationArgs args, DriverImplementationResources resources) : base(args, resources, Device, "SmartThings.Platform", "SMT")
        {
            try
            {
                // Errors are reported, not thrown, so the controller is still created with
                // whatever configuration was built.
                this.Configure();
            }
            catch (Exception ex)
            {
                this.onException(Theme.Code + ".new", ex);
            }
        }
        /// <summary>
        /// Static descriptor passed to the base constructor; as a static initializer it is set
        /// before any instance constructor reads it.
        /// </summary>
        static private SOLNOTECBaseDevice Device = new SOLNOTECBaseDevice()
        {
            Name = "SmartThings.Platform",
            URL = "https://www.smartthings.com"
        };
        //Clean up resources
        public override void Dispose()
        {
            this.onConsole?.Invoke(Theme.Name + " Dispose()");
            // Set first, so a linking pass waiting on the lock returns at once and a link
            // finishing now is not recorded as linked.
            this._isDisposing = true;
            this._driver?.Dispose();
            this._queue?.Stop(true);
            base.Dispose();
        }

        protected override void handleDebug()
        {
            this.onConsole?.Invoke(Theme.Name + " Platform.handleDebug");
            base.handleDebug();
            // The driver is handed the console delegate again, after the base has changed debug
            // state.
            this._driver?.setConsole(this.onConsole);
        }

        #region "Platform Function implementation"

        private void Configure()
        {
            this.onConsole?.Invoke(Theme.Name + " Configure()");
            // Every field and saved value declared below lives on this IO object.
            this.setIO(new CPLLCIO(this.configValues(), this.configDefinition()));
            if (this.isDebugging())
                this.getIO().onConsole = this.toConsole;
            this.getIO().onException = this.onException;

            // Step one: application key, sign-in link, credentials returned by signing in, and a
            // flag to sign in again.
            this.getIO().addStep(stepCredentials);
            this.getIO().addString(FieldAppKey, "Application Key", "Key used to register the application with the service", string.Empty, true, false);
            this.getIO().addURL(FieldSignIn, "Sign In", "Open this address to sign in to the service", NoSignInAddress, "Sign In", true);
            this.getIO().addString(FieldCredentials, "Credentials", "Credentials received after signing in", string.Empty, true, false);
            this.getIO().addBoolean(FieldRelogin, "Sign In Again", "Discard the stored token and sign in again", false, false, false);
            // The API address field exists only in development builds; _completeLinking checks for
            // it before reading.
            if (SOLNOTECLicenseFiles.isDevelopment())
                this.getIO().addString(FieldApiBase, "API Address", "Address of the service API", string.Empty, true, false);
            this.getIO().errorsOn(FieldStatus, new string[] { FieldAppKey });
            // Hidden saved values: the registration, the API base it was made for, the key used,
            // the token, the last credentials tried and the login mode.
            this.getIO().addSaved<string>(SavedAppId, string.Empty);
            this.getIO().addSaved<string>(SavedClientId, string.Empty);
            this.getIO().addSaved<string>(SavedClientSecret, string.Empty);
            this.getIO().addSaved<string>(SavedApiBase, string.Empty);
            this.getIO().addSaved<string>(SavedAppKey, string.Empty);
            this.getIO().addSaved<string>(SavedToken, string.Empty);
            this.getIO().addSaved<string>(SavedCredentials, string.Empty);
            this.getIO().addSaved<string>(SavedLoginMode, string.Empty);

            // Step two: options that decide how devices are paired, such as native shades.
            this.getIO().addStep(stepSelections);
            this.getIO().addLM(Device.URL);
            this.getIO().addAsLights();
            this.getIO().addNativeShades();
            this.getIO().addNativeFans();
            this.getIO().addNativeSensors();
            this.getIO().addTempScale(true, null);
            CPLLCIO.fillIn(this.getIO().Args.Definition.Items);

            // Built after all items are declared; its apply calls come back to
            // ApplyConfigurationItems below.
            this.ConfigurationController = new DelegateDataDrivenConfigurationController(this.getIO().Args, this.ApplyConfigurationItems, null, null);
            this.getIO().ConfigurationController = this.ConfigurationController;
        }

        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            this.onConsole?.Invoke(String.Format("{0} ApplyConfigurationItems({1},,,,{2})", Theme.Name, action, stepId));
            try
            {
                // The raw step changes nothing here, so applying it never starts linking.
                if (stepId == stepRaw)
                    return null;

                base.ApplyConfigurationItems(action, stepId, values);
                bool isForEvaluation = action == DataDrivenConfigurationController.ApplyConfigurationAction.Evaluate;
                bool isForSaving = action == DataDrivenConfigurationController.ApplyConfigurationAction.Save;
                // && binds tighter than ||, so the step check applies only to saves. Example: an
                // Evaluate of any step links; a Save of stepCredentials or stepSelections links;
                // either needs the base to have found no errors.
                if ((isForEvaluation || isForSaving && (stepId == stepCredentials || stepId == stepSelections)) && this.configErrors().Count == 0)
                {
                    this._completeLinking();
                    // Refreshed after linking, so the address reflects the client set up by
                    // _setClient.
                    this._updateSignInAddress();
                }
            }
            catch (Exception ex)
            {
                this.onException(Theme.Code + ".configure", ex);
            }
            // Returned even after an exception, so the caller always gets a result.
            return base.handleApplyConfigurationItemsReturn();
        }

        /// <summary>
        /// Picks the API base, registers or restores the client, honours Sign In Again, signs in
        /// with new credentials, then links with the token. Each failing step returns early with
        /// its error set on a field.
        /// </summary>
        private void _completeLinking()
        {
            this.onConsole?.Invoke(Theme.Name + " _completeLinking()");
            try
            {
                lock (this.oneLink)
                {
                    if (this._isDisposing) return;
                    this._ensureDriver();
                    string apiBase = SOLNOTECLicenseFiles.isDevelopment() && this.configValues().ContainsKey(FieldApiBase)
                        ? (this.getIO().getString(FieldApiBase) ?? string.Empty).Trim().TrimEnd('/')
                        : string.Empty;
                    // Example: outside development builds apiBase is empty here and becomes
                    // DefaultApiBase. In development a trailing slash is trimmed, so the
                    // comparison with the driver's and saved base still matches.
                    apiBase = apiBase == string.Empty ? DefaultApiBase : apiBase;
                    // A changed API base forces a fresh link even if the driver was linked.
                    if (apiBase != this._driver.apiBase)
                        this._isLinked = false;
                    this._driver.apiBase = apiBase;
                    if (!this._setClient(apiBase)) return;
                    // True only on the first pass after Sign In Again is ticked. Clearing the
                    // token makes the check below fail unless new credentials bring a token.
                    if (this._removeConnection())
                    {
                        this._onToken(string.Empty);
                        this._isLinked = false;
                    }
                    if (!this._checkSignInCredentials()) return;
                    string token = this._tokenToUse();
                    if (token == string.Empty)
                    {
                        this.configErrors()[FieldCredentials] = "api token missing or expired";
                        return;
                    }
                    // Already linked and no step above asked for a relink, so nothing more to do.
                    if (this._isLinked) return;
                    // Marks this thread so an invalid-token report raised inside Link lands on the
                    // credentials field instead of becoming a general error.
                    this._linkingThreadId = Thread.CurrentThread.ManagedThreadId;
                    bool linked;
                    try
                    {
                        linked = this._driver.Link(token, true);
                    }
                    finally
                    {
                        // Cleared even if Link throws, so later reports on this thread are not
                        // treated as linking errors.
                        this._linkingThreadId = -1;
                    }
                    // A dispose that started during Link leaves the platform unlinked.
                    this._isLinked = linked && !this._isDisposing;
                }
            }
            catch (Exception ex)
            {
                this.onException(Theme.Name + " _completeLinking()", ex);
            }
        }

        /// <summary>
        /// Creates the queue and driver once, on the first linking pass, and wires the callbacks
        /// before _setClient or Link use the driver; later calls reuse both.
        /// </summary>
        private void _ensureDriver()
        {
            this.onConsole?.Invoke(Theme.Name + " _ensureDriver()");
            if (this._driver != null) return;
            this._queue = new PCQueue<string>("_ensureDriver", ThreadPriority.Normal, 100);
            this._queue.onException = this.onException;
            this._queue.onDequeued = this._saveToken;

            this._driver = new SOLNOTECSmartThings();
            this._driver.onException = this.onException;
            this._driver.onError = this._onError;
            this._driver.onInvalidToken = this._onInvalidToken;
            this._driver.onToken = this._onToken;

            this._driver.onAdd = this._onAdd;
            this._driver.onUpdate = this._onUpdate;
            this._driver.onEnd = this.onEnd;

            this._driver.setConsole(this.onConsole);
        }
        /// <summary>
        /// Gives the driver a registered client. It registers again when the key is new or changed,
        /// or when the saved registration was made for another API base; otherwise it restores the
        /// saved client. Returns false with an error on the key field when no client can be had.
        /// </summary>
        private bool _setClient(string apiBase)
        {
            this.onConsole?.Invoke(Theme.Name + " _setClient() " + apiBase);
            string key = (this.getIO().getString(FieldAppKey) ?? string.Empty).Trim();
            // A saved registration counts only for the same API base. Example: saved for
            // DefaultApiBase, now a development address is set, so hasLoginState is false and the
            // key must register again.
            bool hasLoginState = this.getSavedValue(SavedClientId) != string.Empty && this.getSavedValue(SavedApiBase) == apiBase;
            if (key != string.Empty)
            {
                // Example: the saved key differs from the field's key, so it registers again even
                // though the base matches.
                if (!hasLoginState || key != this.getSavedValue(SavedAppKey))
                {
                    // Read before the saves below overwrite the client id.
                    bool wasRegistered = this.getSavedValue(SavedClientId) != string.Empty;
                    this._authenticating = true;
                    bool? registered;
                    try
                    {
                        registered = this._driver.registerApp(key);
                    }
                    finally
                    {
                        this._authenticating = false;
                    }
                    // registerApp answers true, false for rejected, or null for no response. Both
                    // failures return before saving, so the old registration stays.
                    if (registered == false)
                    {
                        this.invalidOption(FieldAppKey, "Your solution pin is invalid, please use integers and commas");
                        return false;
                    }
                    if (!registered.HasValue)
                    {
                        this.invalidOption(FieldAppKey, "The application could not be registered, the service did not respond");
                        return false;
                    }
                    this.setSavedValue(SavedAppId, this._driver.appId);
                    this.setSavedValue(SavedClientId, this._driver.clientId);
                    this.setSavedValue(SavedClientSecret, this._driver.clientSecret);
                    this.setSavedValue(SavedApiBase, apiBase);
                    this.setSavedValue(SavedAppKey, key);
                    // A new registration clears the token, so linking waits for a new sign-in.
                    this._onToken(string.Empty);
                    // After re-registering, the current credentials are marked as already tried,
                    // so _checkSignInCredentials will not send them to the new client. After a
                    // first registration they are left to be sent.
                    if (wasRegistered)
                        this.setSavedValue(SavedCredentials, (this.getIO().getString(FieldCredentials) ?? string.Empty).Trim());
                    this._isLinked = false;
                    return true;
                }
            }
            // An empty key is an error only when no saved registration fits; otherwise the saved
            // one is reused.
            if (!hasLoginState)
            {
                this.invalidOption(FieldAppKey, "An application key is required");
                return false;
            }
            this._driver.appId = this.getSavedValue(SavedAppId);
            this._driver.clientId = this.getSavedValue(SavedClientId);
            this._driver.clientSecret = this.getSavedValue(SavedClientSecret);
            return true;
        }

        /// <summary>
        /// Signs in only when the credentials field holds something new; empty or already-tried
        /// credentials pass without a call.
        /// </summary>
        private bool _checkSignInCredentials()
        {
            this.onConsole?.Invoke(Theme.Name + " _checkSignInCredentials()");
            string credentials = (this.getIO().getString(FieldCredentials) ?? string.Empty).Trim();
            if (credentials == string.Empty || credentials == this.getSavedValue(SavedCredentials))
                return true;
            // Saved before the call, so a rejected value is not retried on the next pass; only a
            // non-answer clears it again to allow a retry.
            this.setSavedValue(SavedCredentials, credentials);
            this._authenticating = true;
            bool? signedIn;
            try
            {
                signedIn = this._driver.signIn(credentials);
            }
            finally
            {
                this._authenticating = false;
            }
            if (signedIn == false)
            {
                this.invalidOption(FieldCredentials, "The credentials are wrong or the service did not authenticate for " + Theme.Code);
                return false;
            }
            if (!signedIn.HasValue)
            {
                this.setSavedValue(SavedCredentials, string.Empty);
                this.invalidOption(FieldCredentials, "The service did not respond to the sign in");
                return false;
            }
            // A successful sign-in forces a fresh link.
            this._isLinked = false;
            return true;
        }

        /// <summary>
        /// Returns true once each time Sign In Again is ticked. Example: saved mode "false" and the
        /// flag now ticked give mode "true", hasRelogged false, result true, and "true" is saved.
        /// The next pass with the flag still ticked sees the saved "true" and returns false.
        /// </summary>
        private bool _removeConnection()
        {
            this.onConsole?.Invoke(Theme.Name + " _removeConnection()");
            bool relogin = this.configValues().ContainsKey(FieldRelogin) && this.getIO().getBool(FieldRelogin);
            string savedMode = this.getSavedValue(SavedLoginMode);
            string mode = relogin ? ModeRelogin : ModeNormal;
            // An empty saved mode means none was ever stored. In that case an existing token
            // counts as already relogged, so ticking the flag then does not discard the token.
            bool hasRelogged = savedMode == ModeRelogin || savedMode == string.Empty && this._tokenToUse() != string.Empty;
            if (mode != savedMode)
                this.setSavedValue(SavedLoginMode, mode);
            return relogin && !hasRelogged;
        }

        private void _updateSignInAddress()
        {
            this.onConsole?.Invoke(Theme.Name + " _updateSignInAddress()");
            try
            {
                // Before the driver exists, the field shows the blank address.
                string address = this._driver != null ? this._driver.signInAddress() : string.Empty;
                this.getIO().setLive(FieldSignIn, address == string.Empty ? NoSignInAddress : address);
            }
            catch (Exception ex)
            {
                this.onException(Theme.Name + " _updateSignInAddress()", ex);
            }
        }

        /// <summary>
        /// Clears the token and link state. The message goes to the credentials field when raised
        /// inside Link on the linking thread, and out as a general error otherwise. Reports during
        /// registration or sign-in are ignored.
        /// </summary>
        private void _onInvalidToken(string message)
        {
            this.onConsole?.Invoke(Theme.Name + " _onInvalidToken() " + message);
            if (this._authenticating) return;
            this._onToken(string.Empty);
            this._isLinked = false;
            if (Thread.CurrentThread.ManagedThreadId == this._linkingThreadId)
            {
                this.invalidOption(FieldCredentials, message);
                return;
            }
            this.onError(message);
        }

        /// <summary>
        /// Keeps the token in memory at once and leaves storing to the queue. Before the queue
        /// exists, or when it refuses the item, the token is stored on this thread. Null becomes
        /// empty.
        /// </summary>
        private void _onToken(string content)
        {
            this.onConsole?.Invoke(Theme.Name + " _onToken()");
            this._token = content ?? string.Empty;
            if (this._queue == null || !this._queue.TryEnqueue(this._token))
                this.setSavedValue(SavedToken, this._token);
        }

        /// <summary>
        /// The saved token is used only until _onToken first runs; after that the in-memory value
        /// wins, even when it is empty.
        /// </summary>
        private string _tokenToUse()
        {
            return this._token ?? this.getSavedValue(SavedToken);
        }

        /// <summary>
        /// Missing or null saved values read as empty, so callers compare only against
        /// string.Empty.
        /// </summary>
        private string getSavedValue(string key)
        {
            return this.getIO().getSaved<string>(key, string.Empty) ?? string.Empty;
        }

        /// <summary>
        /// Store failures are reported and swallowed, so the calling step carries on with its
        /// in-memory state.
        /// </summary>
        private void setSavedValue(string key, string value)
        {
            this.onConsole?.Invoke(Theme.Name + " setSavedValue() " + key);
            try
            {
                this.getIO().storeSaved<string>(key, value ?? string.Empty, this.ConfigurationController);
            }
            catch (Exception ex)
            {
                this.onException(Theme.Name + " setSavedValue() " + key, ex);
            }
        }

        /// <summary>
        /// Resends a paired button list when a buttons device's count changes, or when a mode or
        /// scene device's names change, then passes the update to the base. A device with no cache
        /// entry gets one stored here, with no resend.
        /// </summary>
        private void _onUpdate(SOLNOTECBaseDevice device)
        {
            this.onConsole?.Invoke(Theme.Name + " _onUpdate(), id=" + device.ID);
            SmartThingsButtons buttonsDevice = device as SmartThingsButtons;
            if (buttonsDevice != null)
            {
                bool hasChanged;
                int count = buttonsDevice.Count;
                lock (this._buttons)
                {
                    int oldCount;
                    // Example: cached 4, now 5, so hasChanged is true and the list is resent.
                    // Buttons are compared by count only, so a rename alone does not resend.
                    hasChanged = this._buttons.TryGetValue(buttonsDevice.ID, out oldCount) && oldCount != count;
                    this._buttons[buttonsDevice.ID] = count;
                }
                if (hasChanged)
                    (this.pairedDevice(buttonsDevice) as CPLLCSDKPairedButtonList)?.setItems(_serializeButtonNames(buttonsDevice.Names()));
            }
            SmartThingsModes modesDevice = device as SmartThingsModes;
            SmartThingsScenes scenesDevice = device as SmartThingsScenes;
            // Modes and scenes are compared by their names joined with commas, so a rename or a
            // reorder resends the list.
            if (modesDevice != null || scenesDevice != null)
            {
                List<string> names = modesDevice != null ? modesDevice.Names() : scenesDevice.Names();
                string joinedNames = string.Join(NamesJoin, names);
                bool hasChanged;
                lock (this._switches)
                {
                    string oldNames;
                    hasChanged = this._switches.TryGetValue(device.ID, out oldNames) && oldNames != joinedNames;
                    this._switches[device.ID] = joinedNames;
                }
                if (hasChanged)
                    (this.pairedDevice(device) as CPLLCSDKPairedButtonList)?.setItems(_serializeButtonNames(names));
            }
            base.onUpdate(device);
        }

        /// <summary>
        /// Devices the base filters out, and types with no pairing, are skipped. Errors are
        /// reported instead of reaching the driver callback.
        /// </summary>
        private void _onAdd(SOLNOTECBaseDevice device)
        {
            this.onConsole?.Invoke(Theme.Name + " _onAdd(), id=" + device.ID + ", name=" + device.Name + ", type=" + device.GetType().Name);
            try
            {
                if (this.filterPairedDevice(device)) return;
                IPlatformExtension pair = this._pairResources(device);
                if (pair == null) return;
                this.establishPairedDevice(pair, device, pair.UxCategory);
            }
            catch (Exception ex)
            {
                this.onException(Theme.Code + ".addPairedDevice", ex);
            }
        }

        /// <summary>
        /// Maps a device to its paired extension by testing its runtime type in a fixed order. The
        /// first match wins, and an unknown type gives null. Button, mode and scene lists also seed
        /// the caches that _onUpdate compares against.
        /// </summary>
        private IPlatformExtension _pairResources(SOLNOTECBaseDevice device)
        {
            this.onConsole?.Invoke(Theme.Name + " _pairResources(), id=" + device.ID);
            SmartThingsLight light = device as SmartThingsLight;
            if (light != null)
                return new CPLLCSDKPairedLight(this, light, this.isDebugging(), null);
            SmartThingsLock door = device as SmartThingsLock;
            if (door != null)
                return new CPLLCSDKPairedLock(this, door, this.isDebugging());
            SmartThingsCover cover = device as SmartThingsCover;
            if (cover != null)
            {
                // Garage doors always pair as entries; other covers become shades when native
                // shades are selected, and generic covers otherwise.
                if (cover.Category == SOLNOTECCoverCat.garagedoor)
                    return new CPLLCSDKPairedEntry(this, cover, this.isDebugging());
                if (this.useNativeShades)
                    return new CPLLCSDKPairedShade(this, cover, this.isDebugging(), true, cover.hasPosition);
                return new CPLLCSDKPairedCover(this, cover, this.isDebugging());
            }
            SmartThingsFan fan = device as SmartThingsFan;
            if (fan != null)
                return new CPLLCSDKPairedFan(this, fan, this.isDebugging());
            SmartThingsThermostat hvac = device as SmartThingsThermostat;
            if (hvac != null)
                return new CPLLCSDKPairedHVAC(this, hvac, this.isDebugging());
            SmartThingsButtons buttons = device as SmartThingsButtons;
            if (buttons != null)
            {
                lock (this._buttons)
                {
                    this._buttons[buttons.ID] = buttons.Count;
                }
                var pair = new CPLLCSDKPairedButtonList(this, buttons, Theme.Code + "_raw", null, null, 20, this.isDebugging(), _serializeButtonNames(buttons.Names()))
                {
                    Settings = { useSaveState = false, uiTitle = buttons.Name }
                };
                // Presses reported by the device reach the paired list through _onButtonPressed.
                buttons.onPressed = this._onButtonPressed;
                return pair;
            }
            SmartThingsModes modes = device as SmartThingsModes;
            if (modes != null)
            {
                lock (this._switches)
                {
                    this._switches[modes.ID] = string.Join(NamesJoin, modes.Names());
                }
                var pair = new CPLLCSDKPairedButtonList(this, modes, Theme.Code + "_mode", null, null, 20, this.isDebugging(), _serializeButtonNames(modes.Names()))
                {
                    Settings = { useSaveState = false, uiTitle = modes.Name }
                };
                modes.onPressed = this._onButtonPressed;
                return pair;
            }
            SmartThingsScenes scene = device as SmartThingsScenes;
            if (scene != null)
            {
                lock (this._switches)
                {
                    this._switches[scene.ID] = string.Join(NamesJoin, scene.Names());
                }
                var pair = new CPLLCSDKPairedButtonList(this, scene, Theme.Code + "_scene", null, null, 20, this.isDebugging(), _serializeButtonNames(scene.Names()))
                {
                    Settings = { useSaveState = false, uiTitle = scene.Name }
                };
                // Scene lists are returned without a press callback.
                return pair;
            }
            SmartThingsMeasure measure = device as SmartThingsMeasure;
            // The sensor icon follows the measure kind, as mapped by _keyUxIcon.
            if (measure != null)
                return new CPLLCSDKPairedSensor(this, measure, this.isDebugging(), _keyUxIcon(measure.Kind));
            SmartThingsMedia media = device as SmartThingsMedia;
            if (media != null)
                return new CPLLCSDKPairedMediaPlayer(this, media, this.isDebugging());
            SmartThingsSensor sensor = device as SmartThingsSensor;
            if (sensor != null)
                return new CPLLCSDKPairedBinarySensor(this, sensor, this.isDebugging(), sensor.TextOn, sensor.TextOff);
            SmartThingsRelay relay = device as SmartThingsRelay;
            if (relay != null)
            {
                // Sirens and valves are checked before the outlet category, so a siren in the
                // outlet category pairs as a siren switch.
                if (relay.isSiren)
                    return new CPLLCSDKPairedSwitch(this, relay, this.isDebugging(), MCSirens, null, null, null, null, null, true);
                if (relay.isValve)
                    return new CPLLCSDKPairedSwitch(this, relay, this.isDebugging(), MCValves, null, null, null, null, null, true);
                if (relay.Category == SOLNOTECSwitchCat.outlet)
                    return new CPLLCSDKPairedOutlet(this, relay, this.isDebugging());
                return new CPLLCSDKPairedSwitch(this, relay, this.isDebugging(), null, null, null, null, null, null, false);
            }
            return null;
        }
        // convert device names to button string arrays
        private static List<string[]> _serializeButtonNames(List<string> raws)
        {
            // Each name becomes a one-item array. Example: ["Home", "Away"] becomes [["Home"],
            // ["Away"]].
            return raws.Select(raw => new[] { raw }).ToList();
        }

        private static SOLNOTECSensorKind _keyUxIcon(SmartThingsMeasureKind key)
        {
            // Kinds without a case map to none.
            switch (key)
            {
                case SmartThingsMeasureKind.contact:
                    return SOLNOTECSensorKind.contactClosure;
                case SmartThingsMeasureKind.motion:
                    return SOLNOTECSensorKind.occupancy;
                case SmartThingsMeasureKind.water:
                    return SOLNOTECSensorKind.water;
                default:
                    return SOLNOTECSensorKind.none;
            }
        }
        #endregion

        #region "Driver implementation"
        protected override IPlatformExtension pairAgain(IPlatformExtension old, SOLNOTECBaseDevice device)
        {
            this.onConsole?.Invoke(Theme.Name + " pairAgain(), id=" + device.ID);
            // Builds a fresh extension from the device, ignoring the old one, and refreshes the
            // list caches just as first pairing does.
            return this._pairResources(device);
        }

        private void _saveToken(string content)
        {
            // Called by the queue for each token handed over by _onToken.
            this.setSavedValue(SavedToken, content);
        }

        private void _onError(string message)
        {
            this.onError(message);
        }

        private void _onButtonPressed(SmartThingsButtons device, int index)
        {
            // One overload each for buttons and mode devices. Both forward the pressed index to
            // the paired list, and do nothing when the device has none.
            var pair = this.pairedDevice(device) as CPLLCSDKPairedButtonList;
            pair?.pressedAtDevice(index);
        }
        private void _onButtonPressed(SmartThingsModes device, int index)
        {
            var pair = this.pairedDevice(device) as CPLLCSDKPairedButtonList;
            pair?.pressedAtDevice(index);
        }
        #endregion       
    }
}
