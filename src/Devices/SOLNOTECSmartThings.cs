/*
 * Connects the control system to the SmartThings cloud: it registers an OAuth app, exchanges codes
 * and refresh tokens, and then discovers locations, devices, modes and scenes and publishes them
 * as typed devices. Link is the entry point. It resets any previous link, chooses the refresh
 * token, builds three HTTP clients and two worker queues, and runs discover, which refreshes
 * tokens, reads the service, applies the results and opens the event stream. Stream events, timer
 * ticks and reread requests all pass through one event queue, so they are handled one at a time.
 * Commands pass through a separate queue and client. Shared state is guarded by objBusy, objTokens
 * and locks on the Devices, states and published collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.Devices
{
    /*-------------------------------------------------------------------------------------------
     * SmartThings cloud link: app registration, OAuth sign-in, discovery, commands and the
     * event stream. Pushes device updates to the control system on every change.
     */
    public class SOLNOTECSmartThings : SOLNOTECBaseActions
    {
#region Definitions.
/*-------------------------------------------------------------------------------------------
 * Definitions.
 */
        public const string cRedirect = "https://redirect.example/smartthings/";
        /// <summary>
        /// Sent as the client identity string; it is not used directly in the shown methods.
        /// </summary>
        public const string cUserAgent = "SOLNOTEC Crestron Home";
        /// <summary>
        /// Fallback used by baseUrl whenever apiBase is null or empty.
        /// </summary>
        public const string cDefaultApi = "https://api.smartthings.com";

        //SmartThings scopes to request.
        public static readonly string[] Scopes = new string[]
        {
            al.mb(-1642786483),
            al.mb(-1642786465),
            al.mb(-1642786447),
            al.mb(-1642786429),
            al.mb(-1642786409),
            al.mb(-1642786389),
            al.mb(-1642786369),
            al.mb(-1642786352),
            al.mb(-1642786335),
        };
        /// <summary>
        /// With a start of 60 the reconnect delays run 60, 120, 240, 300, 300 seconds;
        /// scheduleReconnect resets nothing, only Link puts the delay back to this start.
        /// </summary>
        public const int retrySeconds = 60;     //Initial delay before reconnecting, doubles to retryMaximum.
        /// <summary>
        /// Upper bound shared by the reconnect delay and the stream reopen delay.
        /// </summary>
        public const int retryMaximum = 300;
        /// <summary>
        /// With a start of 10 the reopen delays run 10, 20, 40, 80, 160, 300; a successful
        /// openStream resets the delay to this start.
        /// </summary>
        public const int reopenSeconds = 10;    //Initial delay after stream close before reopening, doubles to retryMaximum.
        /// <summary>
        /// Passed to the stream client as its idle limit when the stream is opened.
        /// </summary>
        public const int silentSeconds = 120;   //Seconds of silence before dropping an idle event stream.
        /// <summary>
        /// 43,200 seconds, so keepAlive runs twice a day once discovery has succeeded.
        /// </summary>
        public const int renewSeconds = 12 * 60 * 60;   //Periodic token refresh interval.
        /// <summary>
        /// Pending rereads are replaced on each request, so a burst of events becomes one reread
        /// this many seconds after the last one.
        /// </summary>
        public const int rereadSeconds = 5;     //Delay before re-reading state after a lifecycle event.
        /// <summary>
        /// openStream subscribes to at most this many locations; any extra are dropped, and onError
        /// reports it.
        /// </summary>
        public const int maxLocations = 10;
        /// <summary>
        /// Timeout in seconds for the command client and for the registration client.
        /// </summary>
        public const int checkSeconds = 15;
        /// <summary>
        /// Timeout in seconds for the client built for each token-endpoint exchange.
        /// </summary>
        public const int tokenSeconds = 60;

        /// <summary>
        /// Raised with a message when credentials or tokens are missing or rejected; it is not
        /// raised when the server is only unreachable.
        /// </summary>
        public Action<string> onInvalidToken;
        /// <summary>
        /// Raised with every new refresh token so the host can persist it and hand it back to Link
        /// later.
        /// </summary>
        public Action<string> onToken;

        //Threading and runtime variables. Protected by objBusy unless marked volatile.
        private volatile bool disposed;
        /// <summary>
        /// Held by Link and retryDiscovery so a fresh link and a scheduled discovery pass never run
        /// together.
        /// </summary>
        private readonly object objBusy = new object();
        /// <summary>
        /// Serialises every token exchange; Dispose also takes it briefly to wait out an exchange
        /// that is running.
        /// </summary>
        private readonly object objTokens = new object();
        /// <summary>
        /// Carries discovery, rereads, subscription calls and stream-event reads; the event queue
        /// handler captures it when the link is built.
        /// </summary>
        private SOLNOTECHttp apiClient;
        /// <summary>
        /// Used only by the command queue, so slow commands do not hold up discovery requests that
        /// lock apiClient.
        /// </summary>
        private SOLNOTECHttp commandClient;
        /// <summary>
        /// Holds the long-lived event stream connection.
        /// </summary>
        private SOLNOTECHttp streamClient;
        /// <summary>
        /// Every item is a pair of event type and data; an empty type marks an internal reopen or
        /// reread request.
        /// </summary>
        private PCQueue<string[]> eventQueue;
        /// <summary>
        /// Device, mode and scene commands waiting to be sent, one at a time, by sendCommand.
        /// </summary>
        private PCQueue<SmartThingsCommand> commandQueue;
        /// <summary>
        /// Shared by scheduleReconnect and keepAlive retries; replacing it disposes any pending
        /// tick.
        /// </summary>
        private SOLNOTECTimer retryTimer;
        private SOLNOTECTimer reopenTimer;
        private SOLNOTECTimer rereadTimer;
        private SOLNOTECTimer renewTimer;
        /// <summary>
        /// Set when discovery succeeds or a stream opens; cleared by markOffline and resetClient.
        /// </summary>
        private volatile bool online;
        /// <summary>
        /// Lets keepAlive and retryDiscovery tell whether this link has completed a discovery pass.
        /// </summary>
        private volatile bool discovered;

        //Established-state variables.
        private readonly HashSet<string> published = new HashSet<string>();
        /// <summary>
        /// One state object per source device; apply merges new reads into it, so every typed
        /// device that holds the same object sees the change.
        /// </summary>
        private readonly Dictionary<string, SmartThingsState> states = new Dictionary<string, SmartThingsState>();
        private List<Location> locations = new List<Location>();
        /// <summary>
        /// Refresh tokens that authorize replaced; Link will not restore one of these over a newer
        /// token it already holds.
        /// </summary>
        private readonly HashSet<string> rotatedTokens = new HashSet<string>();
        private string refreshToken = String.Empty;     //Current refresh token.
        private string accessToken = String.Empty;      //Cached Bearer access token.
        private string subscriptionId = String.Empty;   //Event stream subscription ID.
        private int retryDelay = retrySeconds;          //Current reconnect delay, seconds.
        private int reopenDelay = reopenSeconds;        //Current stream reopen delay, seconds.

        //Public properties are defined here instead of in the region because Visual Studio doesn't expand them.
        private string apiBaseValue = cDefaultApi;
        /// <summary>SmartThings API base URL.</summary>
        public string apiBase { get { return this.apiBaseValue; } set { this.apiBaseValue = value; } }
        /// <summary>
        /// Backing field for clientId; it stays empty until registerApp succeeds or the host
        /// assigns it.
        /// </summary>
        private string clientIdValue = String.Empty;
        /// <summary>OAuth client ID, written by registerApp.</summary>
        public string clientId { get { return this.clientIdValue; } set { this.clientIdValue = value; } }
        /// <summary>
        /// Backing field for clientSecret; the token endpoint needs it together with clientId for
        /// Basic authentication.
        /// </summary>
        private string clientSecretValue = String.Empty;
        /// <summary>OAuth client secret, used for authorization-code and refresh exchanges.</summary>
        public string clientSecret { get { return this.clientSecretValue; } set { this.clientSecretValue = value; } }
        /// <summary>
        /// Backing field for appId, taken from the registration answer.
        /// </summary>
        private string appIdValue = String.Empty;
        /// <summary>App ID returned by SmartThings.</summary>
        public string appId { get { return this.appIdValue; } set { this.appIdValue = value; } }
        /// <summary>
        /// Keyed by each typed device's own DeviceId; every read or write of the map locks on the
        /// map itself.
        /// </summary>
        private Dictionary<string, ISmartThingsDevice> devices = new Dictionary<string, ISmartThingsDevice>();
        /// <summary>
        /// Replaces the whole map without taking the lock that other methods use on the current
        /// map.
        /// </summary>
        private void SetDevices(Dictionary<string, ISmartThingsDevice> value) { this.devices = value; }
        /// <summary>Map of typed SmartThings devices by DeviceId.</summary>
        public Dictionary<string, ISmartThingsDevice> Devices { get { return this.devices; } }

        /// <summary>True when discovery completed and the event stream is open.</summary>
        public override bool isOnline { get { return this.online; } }

        /// <summary>True when a refresh token is stored.</summary>
        public bool isSignedIn { get { return !String.IsNullOrEmpty(this.refreshToken); } }
        /// <summary>
        /// Summarises the base URL, IDs, device count and link flags for diagnostics.
        /// </summary>
        public override string ToString()
        {
            return String.Format(al.mb(-1642786325), baseUrl(), appId, clientId, Devices.Count, isOnline, isSignedIn);
        }

        //Base URL without a trailing slash, the default when none was set.
        private string baseUrl()
        {
            // Only a value that was set is trimmed. Trailing slashes are then removed, so a value
            // with spaces and a closing slash comes back as the bare host part, ready for paths to
            // be appended.
            return (String.IsNullOrEmpty(this.apiBase) ? SOLNOTECSmartThings.cDefaultApi : this.apiBase.Trim()).TrimEnd(new char[] { '/' });
        }
#endregion
#region Destruction.
/*-------------------------------------------------------------------------------------------
 * Destructor.
 */
        public override void Dispose()
        {
            // Every later step is wrapped in a try block, so a failing teardown is reported
            // through onException and is never thrown to the host.
            onConsole?.Invoke(al.mb(-1642783194));

            try
            {
                // Set first, so token exchanges, queued handlers and timer ticks that are already
                // running see it and stop early.
                this.disposed = true;
                // The empty lock blocks until any token exchange holding objTokens finishes, so
                // that exchange cannot push a token onto clients that are being released.
                lock (this.objTokens) { }   //Wait for a running token exchange.
                // Tears down the clients, queues, timers and event subscription before the base
                // class is disposed.
                resetClient();
                base.Dispose();
            }
            catch (Exception e)
            {
                onException?.Invoke(al.mb(-1642783194), e);
            }
        }

        //Release the clients, queues, timers, and event subscription.
        private void resetClient()
        {
            // Each field is copied to a local and then nulled before anything is disposed, so code
            // running on another thread reads null and returns instead of using a half-disposed
            // object.
            onConsole?.Invoke(al.mb(-1642783163));

            // The locals keep the old objects reachable for the disposal steps below, after the
            // fields have been cleared.
            SOLNOTECTimer t1 = this.retryTimer;
            SOLNOTECTimer t2 = this.reopenTimer;
            SOLNOTECTimer t3 = this.rereadTimer;
            SOLNOTECTimer t4 = this.renewTimer;
            PCQueue<string[]> q1 = this.eventQueue;
            PCQueue<SmartThingsCommand> q2 = this.commandQueue;
            SOLNOTECHttp c1 = this.apiClient;
            SOLNOTECHttp c2 = this.commandClient;
            SOLNOTECHttp c3 = this.streamClient;
            string s = this.subscriptionId;

            this.retryTimer = null;
            this.reopenTimer = null;
            this.rereadTimer = null;
            this.renewTimer = null;
            this.eventQueue = null;
            this.commandQueue = null;
            this.apiClient = null;
            this.commandClient = null;
            this.streamClient = null;
            // Cleared before deletion, so openStream, if called again, does not try to delete the
            // same subscription a second time.
            this.subscriptionId = String.Empty;
            this.online = false;
            this.discovered = false;

            // Timers go first, so no tick can enqueue a reopen or reread into a queue that is
            // about to stop.
            t1?.Dispose();
            t2?.Dispose();
            t3?.Dispose();
            t4?.Dispose();
            // The stream client is closed before the queues stop, which ends the stream's event
            // and done callbacks.
            c3?.Dispose();
            q1?.Stop(false);
            q2?.Stop(false);
            // deleteSubscription builds its own short-lived client from the current access token,
            // so it still works after the fields are cleared and before the API clients are
            // disposed.
            if (s != String.Empty) deleteSubscription(s);
            c1?.Dispose();
            c2?.Dispose();
        }

        //Assign the outbound console for this object and active child transports.
        public void setConsole(Action<string> console)
        {
            // The new console also goes to the live clients and to every cached device, so logging
            // follows whichever link is current.
            this.onConsole = console;
            this.onConsole?.Invoke(String.Format(al.mb(-1642783135), console != null));

            SOLNOTECHttp c1 = this.apiClient;
            if (c1 != null) c1.onConsole = console;
            SOLNOTECHttp c2 = this.commandClient;
            if (c2 != null) c2.onConsole = console;
            SOLNOTECHttp c3 = this.streamClient;
            if (c3 != null) c3.onConsole = console;

            // Works on a snapshot, so the Devices lock is not held while each device is updated.
            foreach (ISmartThingsDevice d in allDevices())
            {
                d.Device.onConsole = console;
            }
        }
#endregion
#region Transport.
/*-------------------------------------------------------------------------------------------
 * HTTP plumbing.
 */
        //Build an API client with the bearer header pre-attached. Timeout is seconds.
        private SOLNOTECHttp newApi(int timeout)
        {
            // A new client starts with the access token cached at this moment; authorize later
            // pushes new tokens onto the clients held in the fields.
            this.onConsole?.Invoke(String.Format(al.mb(-1642783097), baseUrl(), timeout));

            SOLNOTECHttp c = new SOLNOTECHttp(false, true) { onConsole = this.onConsole, onException = this.onException };
            // The client is rooted at the base URL plus an API prefix, so request paths are
            // relative to it.
            c.Link(baseUrl() + al.mb(-1642783059), timeout, al.mb(-1642783051));
            c.AddDefaultHeader(al.mb(-1642783028), al.mb(-1642783011));

            // Right after Link the access token is empty, so the bearer header is only added once
            // discover has refreshed it.
            if (this.accessToken != String.Empty)
            {
                c.AddBearerAuthentication(this.accessToken);
            }
            return c;
        }

        //Send a request through an API client, retrying once after a token exchange on 401.
        private SendStatus request(SOLNOTECHttp h, string method, string path, string body)
        {
            // Returns an empty status, with no answer, when the client is null, which is the case
            // after resetClient.
            this.onConsole?.Invoke(al.mb(-1642782985) + method + al.mb(-1642784993) + path);

            SendStatus s = new SendStatus();
            if (h == null)
            {
                return s;
            }

            // One request at a time per client; a concurrent caller waits here rather than
            // interleaving with a refresh and retry.
            lock (h)
            {
                // The token is captured before sending, so refreshIfCurrent can see whether
                // another thread has already rotated it after this request failed.
                string token = this.accessToken;
                s = send(h, method, path, body);
                // Only a 401 leads to a token exchange, and the request is retried just once; a
                // second 401 is returned as it is.
                if (s.StatusCode() == 401)
                {
                    if (refreshIfCurrent(token) == true)
                    {
                        s = send(h, method, path, body);
                    }
                }
            }
            return s;
        }

        //Send one API request and return the response. Body is JSON or null.
        private SendStatus send(SOLNOTECHttp h, string method, string path, string body)
        {
            // Always builds a new status from whatever the client recorded, with no retry and no
            // token handling.
            this.onConsole?.Invoke(al.mb(-1642782956) + method + al.mb(-1642784993) + path);

            string answer = h.sendString(method, path, body, null, al.mb(-1642783051));
            SendStatus s = new SendStatus();
            s.Set(answer ?? String.Empty);
            // The status code is 0 when the server never answered, which Success and Unanswered
            // rely on.
            s.Set(h.Answered ? h.Status : 0);
            s.SetNoAnswerReason(h.NoAnswerReason);
            return s;
        }

        //Fetch a paged list from the API and return its objects, following the next links. Null on failure.
        private List<JObject> getPaged(SOLNOTECHttp h, string path, out SendStatus reason)
        {
            // Follows next links until one is empty. For example, three pages of 200 items each
            // cost three requests and return 600 objects.
            this.onConsole?.Invoke(al.mb(-1642782927) + path);

            List<JObject> all = new List<JObject>();
            string page = path;
            // The loop stops after 50 pages and returns whatever was collected, so a next link
            // that points back on itself cannot loop forever.
            int guard = 0;
            reason = new SendStatus();
            while (!String.IsNullOrEmpty(page) && guard++ < 50)
            {
                // Every page goes through request, so a 401 partway through still gets one token
                // exchange.
                reason = request(h, al.mb(-1642782897), page, null);
                // A failure on any page discards the pages already read; reason keeps that page's
                // status for the caller.
                if (!reason.Success())
                {
                    return null;
                }
                try
                {
                    // Pages without an items array add nothing but do not fail the read.
                    JObject o = JObject.Parse(reason.StringValue());
                    JArray items = o[al.mb(-1642782887)] as JArray;
                    if (items != null)
                    {
                        all.AddRange(items.OfType<JObject>());
                    }
                    // The next link sits two objects deep; a missing object at either level yields
                    // null, which ends the loop.
                    page = SmartThingsState.text(((o[al.mb(-1642782875)] as JObject)?[al.mb(-1642782862)] as JObject)?[al.mb(-1642782851)]);
                }
                catch (Exception e)
                {
                    // A page that cannot be parsed is reported and returns null, the same as a
                    // failed request.
                    onException?.Invoke(al.mb(-1642782927) + path, e);
                    return null;
                }
            }
            return all;
        }
#endregion
#region App registration.
/*-------------------------------------------------------------------------------------------
 * One-off app registration, call before Link.
 */
        /// <summary>Create a SmartThings app from a personal access token and store the client credentials.</summary>
        /// <returns>True when client credentials were stored, false for a missing or rejected token, null on failure.</returns>
        public bool? registerApp(string pat)
        {
            // Uses the personal access token only for this one call and never stores it; Link can
            // run only after the client ID and secret exist.
            this.onConsole?.Invoke(al.mb(-1642782840));
            try
            {
                // Null or blank input returns false straight away with no request made.
                pat = (pat ?? String.Empty).Trim();
                if (pat == String.Empty)
                {
                    this.onInvalidToken?.Invoke(al.mb(-1642782804));
                    return false;
                }

                //Unique per registration.
                string suffix = System.Guid.NewGuid().ToString(al.mb(-1642782756)).Substring(0, 8);
                // The display name ends with the first eight characters of a new GUID, so repeated
                // registrations do not collide on name. The scopes and redirect target match the
                // ones signInAddress sends.
                string payload = new JObject
                {
                    [al.mb(-1642782748)] = al.mb(-1642782734) + suffix,
                    [al.mb(-1642783736)] = al.mb(-1642783011),
                    [al.mb(-1642783718)] = al.mb(-1642783700),
                    [al.mb(-1642783663)] = al.mb(-1642783649),
                    [al.mb(-1642783634)] = new JArray(al.mb(-1642783612)),
                    [al.mb(-1642783588)] = new JObject(),
                    [al.mb(-1642783574)] = new JObject
                    {
                        [al.mb(-1642783562)] = al.mb(-1642783011),
                        [al.mb(-1642783545)] = new JArray(Scopes),
                        [al.mb(-1642783533)] = new JArray(al.mb(-1642783514)),
                    },
                }.ToString(Formatting.None);

                // Uses its own short-lived client authorized with the personal token instead of
                // the link clients, which may not exist yet.
                using (SOLNOTECHttp h = new SOLNOTECHttp(false, true) { onConsole = this.onConsole, onException = this.onException })
                {
                    // The timeout is checkSeconds, the same short limit the command client uses.
                    h.Link(baseUrl() + al.mb(-1642783059), SOLNOTECSmartThings.checkSeconds, al.mb(-1642783051));
                    h.AddDefaultHeader(al.mb(-1642783028), al.mb(-1642783011));
                    h.AddBearerAuthentication(pat);

                    SendStatus s = null;
                    // The candidate paths are tried in order, moving on only when the answer is
                    // 404.
                    string[] paths = new string[] { al.mb(-1642783477), al.mb(-1642783461), al.mb(-1642783447) };
                    foreach (string path in paths)
                    {
                        s = send(h, al.mb(-1642783428), path, payload);
                        // Any other status stops the loop. If all three paths answer 404, s keeps
                        // the last 404 and the method returns null below.
                        if (s.StatusCode() != 404) break;
                    }

                    // An unauthorized or forbidden answer means the personal token is at fault, so
                    // it returns false rather than null.
                    if (s.StatusCode() == 401 || s.StatusCode() == 403)
                    {
                        this.onInvalidToken?.Invoke(String.Format(al.mb(-1642783417), s.StatusCode()));
                        return false;
                    }

                    // Network failures and other errors return null, meaning the caller may try
                    // again later.
                    if (!s.Success())
                    {
                        this.onError?.Invoke(al.mb(-1642783283) + s.NoAnswerReason() + al.mb(-1642783242) + s.StringValue());
                        return null;
                    }

                    RegisterResponse r = JsonConvert.DeserializeObject<RegisterResponse>(s.StringValue());
                    // An answer without both credentials counts as a failure and leaves the stored
                    // credentials unchanged.
                    if (r == null || String.IsNullOrEmpty(r.clientId) || String.IsNullOrEmpty(r.clientSecret))
                    {
                        this.onError?.Invoke(al.mb(-1642784256) + s.StringValue());
                        return null;
                    }

                    // Success overwrites the credentials; it does not touch existing tokens.
                    this.clientId = r.clientId;
                    this.clientSecret = r.clientSecret;
                    // When the answer has no nested OAuth client the app ID becomes empty, not
                    // null.
                    this.appId = r.oauthClient?.clientId ?? String.Empty;
                    this.onConsole?.Invoke(al.mb(-1642782840) + this.appId + al.mb(-1642784993) + this.clientId);
                    return true;
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642784201), e);
            }
            // Only reached after an exception, since every other path returns inside the try
            // block.
            this.onError?.Invoke(al.mb(-1642784166));
            return null;
        }
#endregion
#region Authentication.
/*-------------------------------------------------------------------------------------------
 * OAuth authorization-URL builder and token exchange.
 */
        //Authorization URL, point a browser here to sign in.
        public string signInAddress()
        {
            // Returns an empty string until registerApp has produced a client ID.
            this.onConsole?.Invoke(al.mb(-1642784127) + this.clientId);
            if (String.IsNullOrEmpty(this.clientId))
            {
                return String.Empty;
            }
            // The scopes are joined with a separator and escaped as one query value.
            string scope = System.Uri.EscapeDataString(String.Join(al.mb(-1642784993), SOLNOTECSmartThings.Scopes));
            // The client ID and redirect target are escaped separately, so reserved characters in
            // them cannot break the query.
            return baseUrl() + al.mb(-1642784089)
                + System.Uri.EscapeDataString(this.clientId) + al.mb(-1642784055) + scope + al.mb(-1642784041)
                + System.Uri.EscapeDataString(al.mb(-1642783514));
        }

        /// <summary>Exchange an authorization code for the first access and refresh tokens.</summary>
        public bool? signIn(string code)
        {
            // Needs the single-use code the browser received after signing in at signInAddress.
            this.onConsole?.Invoke(al.mb(-1642784001));
            code = (code ?? String.Empty).Trim();
            // A missing code and missing credentials each raise their own message, chosen by
            // whether the code is empty.
            if (code == String.Empty || String.IsNullOrEmpty(this.clientId) || String.IsNullOrEmpty(this.clientSecret))
            {
                this.onInvalidToken?.Invoke(code == String.Empty ? al.mb(-1642783933) : al.mb(-1642783970));
                return false;
            }
            // Shares objTokens with refresh, so a sign-in and a background refresh never write
            // tokens at the same time.
            lock (this.objTokens)
            {
                // The form pairs come as alternating names and values; this grant sends the code,
                // client ID and redirect target.
                bool? s = authorize(SOLNOTECHttp.form(new string[]
                {
                    al.mb(-1642783893), al.mb(-1642783876),
                    al.mb(-1642783851), code,
                    al.mb(-1642783840), this.clientId,
                    al.mb(-1642783824), al.mb(-1642783514)
                }));
                // Only an outright rejection is reported as an invalid token; null means the token
                // endpoint was unreachable.
                if (s == false)
                {
                    this.onInvalidToken?.Invoke(al.mb(-1642783805));
                }
                return s;
            }
        }

        //Exchange the stored refresh token for a new access token.
        private bool? refresh()
        {
            // Called by discover, keepAlive and refreshIfCurrent; the lock makes it the only token
            // writer at any moment.
            this.onConsole?.Invoke(al.mb(-1642784742));
            lock (this.objTokens)
            {
                // Without a stored refresh token there is nothing to exchange, so it returns false
                // and never contacts the server.
                if (this.refreshToken == String.Empty)
                {
                    this.onInvalidToken?.Invoke(al.mb(-1642784710));
                    return false;
                }
                // Sends the stored refresh token; a new refresh token in the answer replaces it
                // inside authorize.
                bool? s = authorize(SOLNOTECHttp.form(new string[]
                {
                    al.mb(-1642783893), al.mb(-1642784660),
                    al.mb(-1642784660), this.refreshToken,
                    al.mb(-1642783840), this.clientId
                }));
                if (s == false)
                {
                    this.onInvalidToken?.Invoke(al.mb(-1642784640));
                }
                return s;
            }
        }

        //Serialise a token exchange and skip it when an overlapping request already rotated the cached token.
        private bool? refreshIfCurrent(string token)
        {
            // The lock is re-entrant, so the nested lock inside refresh does not block here.
            this.onConsole?.Invoke(al.mb(-1642784564));
            lock (this.objTokens)
            {
                // Two requests that both get a 401 on token T: the first refreshes to T2; the
                // second then sees T2, which differs from T, and returns true so it retries
                // without a second exchange.
                if (this.accessToken != String.Empty && this.accessToken != token)
                {
                    return true;
                }
                return refresh();
            }
        }

        //POST a form to the token endpoint, store the returned tokens on success. True on tokens, false on rejection, null on unreachable.
        private bool? authorize(string form)
        {
            // True stores new tokens, false means rejection, null means the endpoint is
            // unreachable or its answer unusable.
            this.onConsole?.Invoke(al.mb(-1642784535));

            // After Dispose it returns null, so no new tokens are written during teardown.
            if (this.disposed)
            {
                return null;
            }

            try
            {
                // A fresh client is built for each exchange, so token traffic never waits on the
                // locks of the API clients.
                using (SOLNOTECHttp h = new SOLNOTECHttp(false, true) { onConsole = this.onConsole, onException = this.onException })
                {
                    h.Link(baseUrl() + al.mb(-1642783059), SOLNOTECSmartThings.tokenSeconds, al.mb(-1642783051));
                    h.AddDefaultHeader(al.mb(-1642783028), al.mb(-1642783011));

                    // The Basic credential is the client ID and secret joined by a separator and
                    // Base64 encoded from UTF-8.
                    string basic = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(this.clientId + al.mb(-1642784505) + this.clientSecret));
                    string answer = h.postString(al.mb(-1642784497), form, new Dictionary<string, string> { { al.mb(-1642784479), al.mb(-1642784459) + basic } }, al.mb(-1642784446));
                    // The status is 0 when nothing answered, so the check below treats it like a
                    // server-side failure.
                    int status = h.Answered ? h.Status : 0;
                    // No answer, 429 and 5xx are transient and return null, so callers schedule a
                    // retry instead of asking the user to sign in again.
                    if (status == 0 || status == 429 || status >= 500)
                    {
                        this.onError?.Invoke(al.mb(-1642784406) + (status == 0 ? h.NoAnswerReason : String.Format(al.mb(-1642784904), status)) + al.mb(-1642784366));
                        return null;
                    }
                    // Any other failure status is a real rejection of the code or refresh token.
                    if (!h.Succeeded)
                    {
                        this.onConsole?.Invoke(String.Format(al.mb(-1642784358), status, answer));
                        return false;
                    }

                    TokenResponse t = JsonConvert.DeserializeObject<TokenResponse>(answer);
                    // A success without an access token is treated as unreachable (null), not as a
                    // rejection.
                    if (t == null || String.IsNullOrEmpty(t.accessToken))
                    {
                        this.onError?.Invoke(al.mb(-1642784313) + answer);
                        return null;
                    }

                    // The new token goes onto every live client so their next requests use it;
                    // fields that are null are skipped.
                    this.accessToken = t.accessToken;
                    foreach (SOLNOTECHttp a in new SOLNOTECHttp[] { this.apiClient, this.commandClient, this.streamClient })
                    {
                        a?.AddBearerAuthentication(this.accessToken);
                    }

                    // When the answer carries no refresh token, the stored one is kept.
                    if (!String.IsNullOrEmpty(t.refreshToken))
                    {
                        // A differing replacement remembers the old token, so Link can refuse to
                        // restore it later.
                        if (this.refreshToken != String.Empty && this.refreshToken != t.refreshToken)
                        {
                            this.rotatedTokens.Add(this.refreshToken);   //Rotated: remember the old token.
                        }
                        this.refreshToken = t.refreshToken;

                        // The host is told of every new refresh token so it can persist the latest
                        // one.
                        this.onToken?.Invoke(this.refreshToken);
                    }
                    // The token itself is masked in the log, and only the expiry is shown.
                    this.onConsole?.Invoke(String.Format(al.mb(-1642784260), "***", t.expiresIn));
                    return true;
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642789333), e);
            }
            return null;
        }

        //Periodically refresh the tokens, retry sooner when the server was unreachable.
        private void keepAlive()
        {
            // Driven by renewTimer every renewSeconds, and by a one-shot retry after an
            // unreachable refresh.
            this.onConsole?.Invoke(al.mb(-1642789304));
            try
            {
                // Does nothing before a discovery pass has succeeded or after Dispose.
                if (this.disposed || !this.discovered)
                {
                    return;
                }
                // Only null schedules a retry; false has already raised onInvalidToken, and true
                // waits for the next periodic tick.
                if (!refresh().HasValue)
                {
                    this.retryTimer?.Dispose();
                    // Retries after 600 seconds, which replaces any tick still pending on
                    // retryTimer.
                    this.retryTimer = new SOLNOTECTimer(keepAlive, 600, false, false);
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642789304), e);
            }
        }
#endregion
#region Link.
/*-------------------------------------------------------------------------------------------
 * Establish or tear down the link with SmartThings.
 */
        //Establish the link. Return true if established, or reconnection is scheduled.
        public bool Link(string refreshToken, bool waitForServer = false)
        {
            // The log masks the refresh token, showing only whether one was passed.
            this.onConsole?.Invoke(String.Format(al.mb(-1642789273), baseUrl(), String.IsNullOrEmpty(refreshToken) ? String.Empty : "***", waitForServer));

            try
            {
                // The whole setup runs under objBusy, so retryDiscovery cannot start a pass on a
                // link that is half built.
                lock (this.objBusy)
                {
                    if (this.disposed)
                    {
                        return false;
                    }

                    // Any previous link, with its stream, timers and subscription, is torn down
                    // before the new one is built.
                    resetClient();
                    Address = baseUrl();
                    // Both back-off delays start again at their first values for the new link.
                    this.retryDelay = retrySeconds;
                    this.reopenDelay = reopenSeconds;

                    //Keep the current token when the injected one was already rotated out.
                    lock (this.objTokens)
                    {
                        // The injected token is trimmed. It is stored unless it is a rotated-out
                        // token and a current one already exists. For example, after a rotation
                        // from T1 to T2, Link(T1) keeps T2, while Link(T3) stores T3.
                        string t = (refreshToken ?? String.Empty).Trim();
                        if (!this.rotatedTokens.Contains(t) || this.refreshToken == String.Empty)
                        {
                            this.refreshToken = t;
                        }
                        // The access token is cleared, so discover must refresh before it makes
                        // any request.
                        this.accessToken = String.Empty;
                    }

                    // Registration or host-supplied credentials must come first; without them it
                    // returns false and builds nothing.
                    if (String.IsNullOrEmpty(this.clientId) || String.IsNullOrEmpty(this.clientSecret))
                    {
                        this.onInvalidToken?.Invoke(al.mb(-1642789228));
                        return false;
                    }
                    if (this.refreshToken == String.Empty)
                    {
                        this.onInvalidToken?.Invoke(al.mb(-1642789167));
                        return false;
                    }

                    // Each client is built here with no bearer header, because the access token
                    // was just cleared.
                    SOLNOTECHttp api = newApi(30);
                    SOLNOTECHttp commands = newApi(SOLNOTECSmartThings.checkSeconds);
                    SOLNOTECHttp stream = newApi(30);
                    // Commands go to their own queue so a slow command never holds up event
                    // processing.
                    PCQueue<SmartThingsCommand> cq = new PCQueue<SmartThingsCommand>(al.mb(-1642789090), System.Threading.ThreadPriority.Normal, 100);
                    PCQueue<string[]> sq = new PCQueue<string[]>(al.mb(-1642789069), System.Threading.ThreadPriority.Normal, 500);
                    // The handlers capture this link's client and queue, so reread can later tell
                    // whether a newer link has replaced them.
                    cq.onDequeued = c => sendCommand(c, commands);
                    sq.onDequeued = item => handleStream(item, api, sq);

                    // Fields are published only after every object exists, so other threads never
                    // see a partial set.
                    this.apiClient = api;
                    this.commandClient = commands;
                    this.streamClient = stream;
                    this.commandQueue = cq;
                    this.eventQueue = sq;

                    // Dispose can run during setup because it does not take objBusy; rechecking
                    // here releases what was just built.
                    if (this.disposed)
                    {
                        resetClient();
                        return false;
                    }

                    // Known devices stay unavailable until this link's discovery publishes them
                    // again.
                    foreach (ISmartThingsDevice d in allDevices())
                    {
                        markUnavailable(d);
                    }

                    // True returns true. False is a terminal rejection and returns false. Null
                    // means unreachable: it returns false unless waitForServer is set, in which
                    // case it schedules reconnects and returns true.
                    bool? r = discover();
                    if (r == true)
                    {
                        return true;
                    }
                    if (r == false)
                    {
                        return false;
                    }
                    if (!waitForServer)
                    {
                        return false;
                    }
                    // Unreachable with waitForServer set: the host is told, and retryDiscovery
                    // keeps trying with growing delays.
                    this.onError?.Invoke(al.mb(-1642789048));
                    scheduleReconnect();
                    return true;
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642788996), e);
            }

            return false;
        }

        //Complete one discovery pass. True on success, false on terminal rejection, null on transient retry.
        private bool? discover()
        {
            // Runs from Link and from retryDiscovery, both under objBusy.
            this.onConsole?.Invoke(al.mb(-1642788968));
            SOLNOTECHttp h = this.apiClient;
            // Returns false, a terminal result, when the link has been torn down or disposed, so
            // no retry is scheduled.
            if (h == null || this.disposed)
            {
                return false;
            }

            // A token exchange comes first, because Link cleared the access token; its false or
            // null result passes through unchanged.
            bool? auth = refresh();
            if (auth != true)
            {
                return auth;
            }

            SendStatus reason;
            // Locations are read before devices, and nothing in the cache changes until both reads
            // succeed.
            List<Location> ls = getLocations(h, out reason);
            if (ls == null)
            {
                return discoveryFailed(reason, al.mb(-1642788937));
            }

            List<SmartThingsState> ds = getDevices(h, out reason);
            if (ds == null)
            {
                return discoveryFailed(reason, al.mb(-1642788921));
            }

            // The flags and locations are set before apply and openStream, which read them.
            this.locations = ls;
            this.online = true;
            this.discovered = true;
            this.isLinked = true;
            // apply also reads the modes and scenes of every location, through the same client.
            apply(ds, ls, h);

            // Any previous renew timer is replaced, so there is only ever one periodic keepAlive.
            this.renewTimer?.Dispose();
            this.renewTimer = new SOLNOTECTimer(keepAlive, SOLNOTECSmartThings.renewSeconds, true, false);
            // The stream opens last; if it fails, streamFailed schedules a reopen, and discovery
            // still counts as done.
            openStream();
            return true;
        }

        //No answer: return null to retry. Rejected or failed: return false.
        private bool? discoveryFailed(SendStatus reason, string stage)
        {
            // Maps a failed read into discover's three-way result.
            this.onConsole?.Invoke(al.mb(-1642788907) + stage + al.mb(-1642784993) + reason.NoAnswerReason());
            // No answer at all is transient and returns null, so the caller retries.
            if (reason.Unanswered())
            {
                this.onError?.Invoke(al.mb(-1642788875) + stage + al.mb(-1642789875) + reason.NoAnswerReason() + al.mb(-1642784366));
                return null;
            }
            // Unauthorized or forbidden raises onInvalidToken and stops retrying.
            if (reason.StatusCode() == 401 || reason.StatusCode() == 403)
            {
                this.onInvalidToken?.Invoke(String.Format(al.mb(-1642789848), stage, reason.StatusCode()));
                return false;
            }

            // Other answered failures are also final and are reported with the response body.
            this.onError?.Invoke(al.mb(-1642788875) + stage + al.mb(-1642789875) + reason.NoAnswerReason() + al.mb(-1642789729) + reason.StringValue());
            return false;
        }

        //Read the locations and the temperature scale of the first one. Null on failure.
        private List<Location> getLocations(SOLNOTECHttp h, out SendStatus reason)
        {
            // Locations without an ID are dropped. The temperature scale comes from the first
            // location only.
            this.onConsole?.Invoke(al.mb(-1642789720));

            List<JObject> list = getPaged(h, al.mb(-1642789683), out reason);
            if (list == null)
            {
                return null;
            }
            // Each item is turned into a Location, and any whose id() is empty is filtered out.
            List<Location> ls = list.Select(Location.from).Where(x => !String.IsNullOrEmpty(x.id())).ToList();
            // With no locations there is no profile to read, so the empty list comes straight back
            // and isCentigrade is unchanged.
            if (ls.Count == 0)
            {
                return ls;
            }

            try
            {
                // The profile read is best effort. If it fails, isCentigrade keeps its previous
                // value and the location list is still returned.
                SendStatus profile = request(h, al.mb(-1642782897), al.mb(-1642789664) + System.Uri.EscapeDataString(ls[0].id()), null);
                if (profile.Success())
                {
                    // A missing scale field falls back to a default before the comparison, so a
                    // missing field sets isCentigrade to a known value.
                    this.isCentigrade = (SmartThingsState.text(JObject.Parse(profile.StringValue())[al.mb(-1642789644)]) ?? al.mb(-1642784838)) == al.mb(-1642784830);
                    this.onConsole?.Invoke(String.Format(al.mb(-1642789621), this.isCentigrade));
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642789720), e);
            }
            return ls;
        }

        //Read every device with an ID. Null on failure, empty when there are no devices.
        private List<SmartThingsState> getDevices(SOLNOTECHttp h, out SendStatus reason)
        {
            this.onConsole?.Invoke(al.mb(-1642789578));

            // Uses the same paged read as locations, so device lists longer than one page are
            // merged.
            List<JObject> list = getPaged(h, al.mb(-1642789543), out reason);
            if (list == null)
            {
                return null;
            }
            // Device objects without a deviceId parse to null and are skipped, so an empty list
            // means no usable devices, not a failure.
            return list.Select(SmartThingsState.parse).Where(x => !String.IsNullOrEmpty(x?.DeviceId)).ToList();
        }

        //Read the modes of one location and its current mode. Null on failure.
        private JArray getModes(SOLNOTECHttp h, string locationId, out string current)
        {
            // current stays empty unless the current-mode read succeeds.
            this.onConsole?.Invoke(al.mb(-1642789488) + locationId);
            current = String.Empty;
            try
            {
                string id = System.Uri.EscapeDataString(locationId);
                // A failed mode list returns null, and apply then leaves the modes device without
                // new modes.
                SendStatus first = request(h, al.mb(-1642782897), al.mb(-1642789664) + id + al.mb(-1642789454), null);
                if (!first.Success())
                {
                    return null;
                }
                // A list answer without an items array returns null, just as a failed read does.
                JArray items = JObject.Parse(first.StringValue())[al.mb(-1642782887)] as JArray;
                SendStatus mode = request(h, al.mb(-1642782897), al.mb(-1642789664) + id + al.mb(-1642789441), null);
                // The current-mode read is optional: when it fails, the list is still returned and
                // current is empty.
                if (mode.Success())
                {
                    current = SmartThingsState.text(JObject.Parse(mode.StringValue())[al.mb(-1642789420)]) ?? String.Empty;
                }
                return items;
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642789411), e);
            }
            return null;
        }

        //Read the scenes of one location. Null on failure.
        private List<JObject> getScenes(SOLNOTECHttp h, string locationId)
        {
            // Returns null on failure, which apply uses to keep the previous scenes device.
            this.onConsole?.Invoke(al.mb(-1642789378) + locationId);
            SendStatus reason;
            return getPaged(h, al.mb(-1642790367) + System.Uri.EscapeDataString(locationId), out reason);
        }

        //Schedule another discovery pass, doubling the delay up to the maximum.
        private void scheduleReconnect()
        {
            // Each call schedules one discovery pass and doubles the delay for the next call.
            this.onConsole?.Invoke(String.Format(al.mb(-1642790339), this.retryDelay));

            this.retryTimer?.Dispose();
            this.retryTimer = new SOLNOTECTimer(retryDiscovery, this.retryDelay, false, false);
            // The delay reached is kept for the next attempt. For example, 240 doubles to 480 and
            // is capped at 300.
            this.retryDelay = Math.Min(SOLNOTECSmartThings.retryMaximum, this.retryDelay * 2);
        }

        //Retry discovery until it succeeds or is rejected.
        private void retryDiscovery()
        {
            // Runs from retryTimer on a timer thread.
            this.onConsole?.Invoke(al.mb(-1642790308));
            try
            {
                // objBusy keeps this pass from overlapping a new Link call on another thread.
                lock (this.objBusy)
                {
                    // Stops when a newer Link already discovered, or when resetClient has cleared
                    // the clients.
                    if (this.disposed || this.discovered || this.apiClient == null)
                    {
                        return;
                    }
                    // Only null, meaning unreachable, schedules another attempt; true and false
                    // end the chain.
                    if (!discover().HasValue)
                    {
                        scheduleReconnect();
                    }
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642790308), e);
            }
        }
#endregion
#region Devices.
/*-------------------------------------------------------------------------------------------
 * Typed devices and capability mapping.
 */
        //Snapshot of the cached devices.
        private List<ISmartThingsDevice> allDevices()
        {
            onConsole?.Invoke(al.mb(-1642790277));
            // The map itself is the lock, matching every other access to Devices.
            lock (this.Devices)
            {
                return this.Devices.Values.ToList();
            }
        }

        //Every typed device for one source `deviceId`.
        private List<ISmartThingsDevice> devicesFor(string deviceId)
        {
            onConsole?.Invoke(al.mb(-1642790246) + deviceId);
            lock (this.Devices)
            {
                // Compares the source device ID held in each state, so every typed device and
                // child built from the same source device is returned.
                return this.Devices.Values.Where(d => d.State.DeviceId == deviceId).ToList();
            }
        }

        /// <summary>Create the typed device from its state. Null when nothing matches.</summary>
        public ISmartThingsDevice create(SmartThingsState s)
        {
            // The first matching rule wins, so the order of the checks below decides the type of a
            // device with several capabilities.
            this.onConsole?.Invoke(String.Format(al.mb(-1642790212), s));

            // Thermostat capabilities are checked first, so a thermostat that also switches never
            // becomes a relay or a light.
            if (s.has(al.mb(-1642790178)) || s.has(al.mb(-1642790157)) || s.has(al.mb(-1642790125))) return new SmartThingsThermostat(this, s);
            if (s.has(al.mb(-1642790093))) return new SmartThingsLock(this, s);
            if (s.has(al.mb(-1642790082)) || s.has(al.mb(-1642790058))) return new SmartThingsCover(this, s);
            if (s.has(al.mb(-1642790040)) || s.has(al.mb(-1642790022))) return new SmartThingsCover(this, s);
            if (s.has(al.mb(-1642789999)) || s.has(al.mb(-1642789984))) return new SmartThingsFan(this, s);
            if (s.has(al.mb(-1642789962))) return new SmartThingsRelay(this, s);
            // Media detection is delegated to SmartThingsMedia and comes before the light and
            // relay checks.
            if (SmartThingsMedia.isMedia(s)) return new SmartThingsMedia(this, s);
            if (s.has(al.mb(-1642789950)) || s.has(al.mb(-1642789931)) || s.has(al.mb(-1642789908)) && s.has(al.mb(-1642789890))) return new SmartThingsLight(this, s);

            // Devices that matched no richer type but still have a relay capability become a plain
            // relay.
            if (s.has(al.mb(-1642790901)) || s.has(al.mb(-1642789890))) return new SmartThingsRelay(this, s);

            // A kind of 0 means no primary measurement, so only a non-zero kind makes a measure
            // device here.
            if (SmartThingsMeasure.kindOf(s) != SmartThingsMeasureKind.none) return new SmartThingsMeasure(this, s, null);
            if (SmartThingsSensor.kindOf(s) != null) return new SmartThingsSensor(this, s);
            // Button components are checked after sensors, so a device with both becomes a sensor
            // and gets button children in apply.
            if (s.componentsWith(al.mb(-1642790889)).Count > 0) return new SmartThingsButtons(this, s, null);
            // Finally, any measurement at all, in the lenient form with true, is enough for a
            // measure device; otherwise the state gets no typed device.
            if (SmartThingsMeasure.measures(s, true)) return new SmartThingsMeasure(this, s, null);
            return null;
        }

        //The parent of a derived measure or button device, null for others.
        private ISmartThingsDevice parentOf(ISmartThingsDevice d)
        {
            // The parent of a measure or button device is its Of value; every other type has none.
            onConsole?.Invoke(al.mb(-1642790876) + (d != null ? d.DeviceId : null));
            SmartThingsMeasure m = d as SmartThingsMeasure;
            if (m != null) return m.Of;
            return (d as SmartThingsButtons)?.Of;
        }

        //Add or update `d`, announcing it the first time its DeviceId appears; `addition` becomes true then.
        private ISmartThingsDevice store(ISmartThingsDevice d, HashSet<string> live, ref bool addition)
        {
            onConsole?.Invoke(al.mb(-1642790847) + (d != null ? d.DeviceId : null));
            // A null device leaves live untouched, so a source device with no typed match drops
            // out of live unless a child adds its ID.
            if (d == null) return null;
            string id = d.DeviceId;
            // Every stored ID is marked live for this pass, including in-place updates.
            live.Add(id);
            ISmartThingsDevice old;
            lock (this.Devices)
            {
                this.Devices.TryGetValue(id, out old);
            }

            //Update in place when both the type and the parent match.
            if (old != null && old.GetType() == d.GetType() && parentOf(old) == parentOf(d))
            {
                // Updating in place keeps the same object, so command() identity checks and
                // references held by the host stay valid.
                old.Device.Address = Address;
                old.update();
                onUpdate?.Invoke(old.Device);
                return old;
            }

            // A type or parent change replaces the old device. It is taken out of published so the
            // new one is announced, and it is marked unavailable.
            if (old != null)
            {
                onConsole?.Invoke(al.mb(-1642790847) + id + al.mb(-1642790817));
                lock (this.published) this.published.Remove(id);
                markUnavailable(old);
            }

            // New devices inherit the current console and exception handlers.
            d.Device.onConsole = onConsole;
            d.Device.onException = onException;
            lock (this.Devices)
            {
                // Indexing overwrites any old entry under the same ID.
                this.Devices[id] = d;
            }
            bool first;
            // onAdd fires at most once per ID while that ID stays published, even when several
            // passes store it.
            lock (this.published) first = this.published.Add(id);
            if (first)
            {
                onAdd?.Invoke(d.Device);
                addition = true;
            }
            return d;
        }

        //Apply device states, modes and scenes, then mark devices absent from the pass unavailable.
        private void apply(List<SmartThingsState> sts, List<Location> locs, SOLNOTECHttp h)
        {
            // Each state, then each location, is stored and marked live. Every cached device whose
            // ID was not seen this pass is marked unavailable at the end.
            this.onConsole?.Invoke(String.Format(al.mb(-1642790782), sts.Count, locs.Count));
            bool added = false;
            // Collects every DeviceId stored in this pass, including children and location
            // devices.
            HashSet<string> live = new HashSet<string>();

            foreach (SmartThingsState s in sts)
            {
                SmartThingsState hit;
                // An existing state takes over the new values in place, so typed devices that
                // already hold it see the changes without being rebuilt.
                lock (this.states)
                {
                    if (this.states.TryGetValue(s.DeviceId, out hit))
                    {
                        hit.take(s);
                    }
                    else
                    {
                        hit = s;
                        this.states[s.DeviceId] = s;
                    }
                }

                // create runs on the merged state, so a device gaining a capability can change
                // type here and be replaced.
                ISmartThingsDevice d = store(create(hit), live, ref added);
                if (d == null)
                {
                    this.onConsole?.Invoke(String.Format(al.mb(-1642790745), hit));
                }

                //Add child relays irrespective of types.
                foreach (string id in hit.componentsWith(al.mb(-1642789890)))
                {
                    // Each matching component gets its own relay child from a view of that
                    // component, even when the parent became another type.
                    store(new SmartThingsRelay(this, hit.view(id)), live, ref added);
                }

                //Button projections are child detail, not parent replacements.
                if (d != null && !(d is SmartThingsButtons) && hit.componentsWith(al.mb(-1642790889)).Any())
                {
                    // A buttons child is added only when the parent is not itself a buttons
                    // device.
                    store(new SmartThingsButtons(this, hit, d), live, ref added);
                }

                //Add secondary measurements for relevant capabilities.
                if (d != null && !(d is SmartThingsMeasure) && !(d is SmartThingsThermostat) && SmartThingsMeasure.measures(hit, false))
                {
                    // Measure children are not added under measure devices or thermostats.
                    store(new SmartThingsMeasure(this, hit, d), live, ref added);
                }
            }

            foreach (Location l in locs)
            {
                string current;
                // Modes are read for each location through the client passed in, and a failed read
                // leaves modes null.
                JArray modes = getModes(h, l.id(), out current);
                // A fresh modes device is offered to store, and the device stored for this ID is
                // what comes back.
                SmartThingsModes m = store(new SmartThingsModes(this, l.id(), l.name()), live, ref added) as SmartThingsModes;
                // The mode list is applied only when it was read, then the device is updated and
                // pushed.
                if (m != null && modes != null)
                {
                    m.take(modes, current);
                    m.update();
                    onUpdate?.Invoke(m);
                }

                // Scenes are optional per location: null keeps the old device, and an empty list
                // creates none.
                List<JObject> scenes = getScenes(h, l.id());
                if (scenes == null)
                {
                    ISmartThingsDevice last;
                    // The previous scenes device is looked up by the location ID and kept live, so
                    // a failed read does not mark it unavailable.
                    lock (this.Devices) last = this.Devices.Values.FirstOrDefault(x => (x as SmartThingsScenes)?.LocationId == l.id());
                    if (last != null) live.Add(last.DeviceId);  //Keep the previous scenes when reading fails.
                }
                else if (scenes.Count != 0)
                {
                    // Scenes are loaded before store, so a first-time device is announced with its
                    // scenes already in place.
                    SmartThingsScenes t = new SmartThingsScenes(this, l.id(), l.name());
                    t.take(scenes);
                    SmartThingsScenes u = store(t, live, ref added) as SmartThingsScenes;
                    // When store returned the existing device, that device takes the scenes and is
                    // pushed again.
                    if (u != null && !ReferenceEquals(u, t))
                    {
                        u.take(scenes);
                        onUpdate?.Invoke(u);
                    }
                }
            }

            // Runs on a snapshot, so devices absent from this pass are marked without holding the
            // Devices lock.
            List<ISmartThingsDevice> snapshot = allDevices();
            foreach (ISmartThingsDevice d in snapshot.Where(x => !live.Contains(x.DeviceId)))
            {
                markUnavailable(d);
            }
            // onEnd fires only when at least one device was newly announced in this pass.
            if (added) onEnd?.Invoke();
        }

        //Mark a device unavailable and push the change.
        private void markUnavailable(ISmartThingsDevice d)
        {
            this.onConsole?.Invoke(String.Format(al.mb(-1642790696), d.DeviceId, d.Device.isAvailable));
            // Devices that are already unavailable are skipped, so repeated teardown does not push
            // the same change again.
            if (!d.Device.isAvailable) return;
            d.Device.isAvailable = false;
            onUpdate?.Invoke(d.Device);
        }

        //Update and push every device of one source, parents first.
        private void republish(string deviceId)
        {
            // Called after every device or lifecycle event for the source device it names.
            this.onConsole?.Invoke(al.mb(-1642790657) + deviceId);
            // OrderBy sorts parents (0) before derived devices (1), so children update after the
            // parent they read from.
            foreach (ISmartThingsDevice d in devicesFor(deviceId).OrderBy(x => publishOrder(x)))
            {
                d.update();
                onUpdate?.Invoke(d.Device);
            }
        }

        //0 for parents, 1 for derived devices.
        private int publishOrder(ISmartThingsDevice d)
        {
            return parentOf(d) != null ? 1 : 0;
        }
#endregion
#region Commands.
/*-------------------------------------------------------------------------------------------
 * Commands.
 */
        //Send a `capability` `command` with optional `arguments` to one device. Async.
        public void command(ISmartThingsDevice device, string capability, string command, params object[] arguments)
        {
            // Does nothing when there is no live link or the device is null.
            this.onConsole?.Invoke(al.mb(-1642790619) + (device != null ? device.DeviceId : null) + al.mb(-1642784993) + capability + al.mb(-1642790587) + command);
            // The queue is read once into a local, so a concurrent resetClient cannot null it
            // between the check and the enqueue.
            PCQueue<SmartThingsCommand> q = this.commandQueue;
            if (q == null || device == null)
            {
                return;
            }
            ISmartThingsDevice live;
            lock (this.Devices)
            {
                // Only the device currently in the map for this ID may send.
                this.Devices.TryGetValue(device.DeviceId, out live);
            }
            // A stale object replaced by store is ignored, so commands from outdated objects never
            // reach the service.
            if (live != device) return;   //An older typed device after replacement.

            // The source device ID and component come from the state, so child relays send to
            // their own component.
            q.TryEnqueue(new SmartThingsCommand
            {
                deviceId = device.State.DeviceId,
                component = device.State.Component,
                capability = capability,
                command = command,
                arguments = arguments ?? new object[0],
            });
        }

        //Ask SmartThings to activate a mode. Async.
        public void setMode(string locationId, string modeId)
        {
            this.onConsole?.Invoke(al.mb(-1642790579) + locationId + al.mb(-1642784993) + modeId);
            PCQueue<SmartThingsCommand> q = this.commandQueue;
            // An empty location or mode ID queues nothing.
            if (q == null || String.IsNullOrEmpty(locationId) || String.IsNullOrEmpty(modeId))
            {
                return;
            }
            // The body carries only the mode ID; the path points at the location's current mode.
            string body = new JObject { [al.mb(-1642790547)] = modeId }.ToString(Formatting.None);
            // Setting a path makes sendCommand send this as a raw request instead of building a
            // device command.
            q.TryEnqueue(new SmartThingsCommand
            {
                method = al.mb(-1642790534),
                path = al.mb(-1642789664) + System.Uri.EscapeDataString(locationId) + al.mb(-1642789441),
                body = body,
            });
        }

        //Execute a SmartThings scene by ID. Async.
        public void executeScene(string sceneId)
        {
            // The scene ID is escaped into the path, and the request body is a fixed string.
            this.onConsole?.Invoke(al.mb(-1642790524) + sceneId);
            PCQueue<SmartThingsCommand> q = this.commandQueue;
            if (q == null || String.IsNullOrEmpty(sceneId))
            {
                return;
            }
            q.TryEnqueue(new SmartThingsCommand
            {
                method = al.mb(-1642783428),
                path = al.mb(-1642790487) + System.Uri.EscapeDataString(sceneId) + al.mb(-1642790470),
                body = al.mb(-1642790455),
            });
        }

        //Execute a queued command.
        private void sendCommand(SmartThingsCommand c, SOLNOTECHttp h)
        {
            // Runs on the command queue thread with the command client captured by Link.
            this.onConsole?.Invoke(String.Format(al.mb(-1642790446), c));
            try
            {
                // Commands still queued after Dispose are dropped.
                if (this.disposed)
                {
                    return;
                }

                SendStatus s;
                // Mode and scene requests carry a path; device commands have none and are wrapped
                // into a command array below.
                if (c.path != null)
                {
                    s = request(h, c.method, c.path, c.body);
                }
                else
                {
                    // One command object holds the component, capability, command name and
                    // arguments array.
                    JObject command = new JObject
                    {
                        [al.mb(-1642790414)] = c.component,
                        [al.mb(-1642787326)] = c.capability,
                        [al.mb(-1642787309)] = c.command,
                        [al.mb(-1642787295)] = new JArray(c.arguments),
                    };
                    // The command is sent as a single-item array in the body.
                    string body = new JObject { [al.mb(-1642787279)] = new JArray(command) }.ToString(Formatting.None);
                    s = request(h, al.mb(-1642783428),
                        al.mb(-1642787264) + System.Uri.EscapeDataString(c.deviceId) + al.mb(-1642787246),
                        body);
                }

                // A successful status can still carry an error marker in its body, which is
                // reported without a retry.
                if (s.Success())
                {
                    if (s.StringValue().Contains(al.mb(-1642787230)))
                    {
                        this.onError?.Invoke(String.Format(al.mb(-1642787215), c, s.StringValue()));
                    }
                    return;
                }
                // 429 gets its own message; every other failure reports the no-answer reason.
                string reason = s.StatusCode() == 429 ? al.mb(-1642787175) : s.NoAnswerReason();
                this.onError?.Invoke(String.Format(al.mb(-1642787215), c, reason));
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642787132), e);
            }
        }
#endregion
#region Stream.
/*-------------------------------------------------------------------------------------------
 * Event stream lifecycle.
 */
        //Replace the subscription and open the event stream.
        private void openStream()
        {
            // Called after discovery and from the event queue when a reopen is due.
            this.onConsole?.Invoke(al.mb(-1642787104) + this.subscriptionId);
            try
            {
                // Both clients are read into locals first, and it does nothing if either is gone.
                SOLNOTECHttp h = this.apiClient;
                SOLNOTECHttp st = this.streamClient;
                if (this.disposed || h == null || st == null)
                {
                    return;
                }

                // The current stream is closed before its subscription is replaced.
                st.closeStream();
                // The previous subscription is deleted before a new one is created, and the ID is
                // cleared whatever the result.
                if (this.subscriptionId != String.Empty)
                {
                    request(h, al.mb(-1642787070), al.mb(-1642787057) + System.Uri.EscapeDataString(this.subscriptionId), null);
                    this.subscriptionId = String.Empty;
                }

                // Location IDs come from the last discovery or reread.
                List<string> ids = this.locations.Select(l => l.id()).ToList();
                // Only the first maxLocations IDs are subscribed. For example, 12 locations keep
                // 10 and report the other 2 as an error.
                if (ids.Count > maxLocations)
                {
                    this.onError?.Invoke(String.Format(al.mb(-1642787029), maxLocations, ids.Count));
                    ids = ids.Take(maxLocations).ToList();
                }

                // One subscription item covers all kept locations and lists four event types.
                JObject sub = new JObject();
                sub[al.mb(-1642786959)] = al.mb(-1642786948);
                sub[al.mb(-1642786930)] = new JArray(ids);
                sub[al.mb(-1642786918)] = new JArray(al.mb(-1642786902), al.mb(-1642786883), al.mb(-1642786857), al.mb(-1642786828));
                string payload = new JObject
                {
                    [al.mb(-1642786542)] = al.mb(-1642787835),
                    [al.mb(-1642787823)] = new JArray(sub),
                }.ToString(Formatting.None);
                SendStatus s = request(h, al.mb(-1642783428), al.mb(-1642787797), payload);
                // A failed create marks devices offline and schedules a reopen with back-off.
                if (!s.Success())
                {
                    this.onError?.Invoke(al.mb(-1642787770) + s.NoAnswerReason() + al.mb(-1642789729) + s.StringValue());
                    streamFailed();
                    return;
                }

                // A pattern match over the raw answer gives a first subscription ID from its first
                // group.
                Match m = Regex.Match(s.StringValue() ?? String.Empty, al.mb(-1642787727));
                this.subscriptionId = m.Success ? m.Groups[1].Value : String.Empty;
                JObject answer = JObject.Parse(s.StringValue());
                // An ID field in the parsed answer, when present, replaces the matched one.
                string id = SmartThingsState.text(answer[al.mb(-1642787688)]);
                if (!String.IsNullOrEmpty(id))
                {
                    this.subscriptionId = id;
                }
                string url = SmartThingsState.text(answer[al.mb(-1642787667)]) ?? String.Empty;
                // Without a stream address there is nothing to open, so it goes into back-off.
                if (url == String.Empty)
                {
                    this.onError?.Invoke(al.mb(-1642787645) + s.StringValue());
                    streamFailed();
                    return;
                }

                // The token is captured before opening, so refreshIfCurrent can tell whether
                // another thread already rotated it.
                string token = this.accessToken;
                bool opened = st.openStream(url, streamEvent, streamDone, silentSeconds, null);
                // A 401 on open gets one token exchange and one more attempt.
                if (!opened && st.Answered && st.Status == 401)
                {
                    if (refreshIfCurrent(token) == true)
                    {
                        opened = st.openStream(url, streamEvent, streamDone, silentSeconds, null);
                    }
                }
                // Any other failure, or a failed retry, marks devices offline and schedules a
                // reopen.
                if (!opened)
                {
                    this.onError?.Invoke(al.mb(-1642787586) + (st.Answered ? String.Format(al.mb(-1642784904), st.Status) : st.NoAnswerReason) + al.mb(-1642784366));
                    streamFailed();
                    return;
                }

                // A successful open resets the back-off and sets the link online again.
                this.reopenDelay = reopenSeconds;
                this.online = true;
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642787535), e);
                streamFailed();
            }
        }

        //Mark devices offline and schedule a reopen, doubling the delay up to the maximum.
        private void streamFailed()
        {
            // Called on stream failures and when the stream closes, except after Dispose.
            this.onConsole?.Invoke(String.Format(al.mb(-1642787502), this.reopenDelay));
            if (this.disposed)
            {
                return;
            }
            // Devices go unavailable at once; they come back through reread after a reopen that
            // succeeds.
            markOffline();
            // The current delay is used now and the doubled one kept. For example, 10 runs now and
            // 20 is next, capped at 300.
            int seconds = this.reopenDelay;
            this.reopenDelay = Math.Min(SOLNOTECSmartThings.retryMaximum, this.reopenDelay * 2);
            this.reopenTimer?.Dispose();
            // The tick only enqueues a reopen, so the reopen runs on the event queue in order with
            // other events.
            this.reopenTimer = new SOLNOTECTimer(reopenTick, seconds, false, false);
        }

        //Mark all cached devices unavailable.
        private void markOffline()
        {
            this.onConsole?.Invoke(al.mb(-1642787463));
            // Only the flag changes here; the clients and subscription stay in place for the
            // reopen.
            this.online = false;
            foreach (ISmartThingsDevice d in allDevices())
            {
                markUnavailable(d);
            }
        }

        //Queue one stream event.
        private void streamEvent(string eventType, string data, string id)
        {
            // Runs on the stream's own thread, so it only queues the event and leaves the work to
            // the event queue.
            this.onConsole?.Invoke(al.mb(-1642787433) + eventType + al.mb(-1642784993) + data);
            // Null type or data becomes empty. An empty type is reserved for internal requests,
            // which an event with no type would therefore match.
            this.eventQueue?.TryEnqueue(new string[] { eventType ?? String.Empty, data ?? String.Empty });
        }

        //The stream closed.
        private void streamDone(string endpoint)
        {
            // Any close not caused by Dispose counts as a failure and starts the reopen back-off.
            this.onConsole?.Invoke(al.mb(-1642787397) + endpoint);
            if (!this.disposed)
            {
                streamFailed();
            }
        }

        //Handle one queued stream event or internal request.
        private void handleStream(string[] item, SOLNOTECHttp h, PCQueue<string[]> q)
        {
            // Processes one item at a time on the event queue thread, using the client and queue
            // captured when Link built the link.
            this.onConsole?.Invoke(al.mb(-1642787361) + item[0] + al.mb(-1642784993) + item[1]);
            try
            {
                if (this.disposed)
                {
                    return;
                }

                // Every item carries exactly two entries, as streamEvent and the timer ticks build
                // them.
                string type = item[0];
                string data = item[1];

                //Internal requests carry no event type.
                if (type == String.Empty)
                {
                    // A reopen request reopens the stream and then rereads, because events may
                    // have been missed while it was closed.
                    if (data == al.mb(-1642788352))
                    {
                        openStream();
                        // The reread runs only when the reopen succeeded; otherwise streamFailed
                        // has already scheduled the next try.
                        if (this.online) reread(h, q);
                    }
                    else if (data == al.mb(-1642788339))
                    {
                        // A reread request refreshes locations and devices without touching the
                        // stream.
                        reread(h, q);
                    }
                    return;
                }
                // Items of this one event type are never applied; they are only logged when their
                // data carries a marker.
                if (type == al.mb(-1642788326))
                {
                    if (data.Contains(al.mb(-1642788306)))
                    {
                        this.onConsole?.Invoke(al.mb(-1642788292));
                    }
                    return;
                }
                // Data that does not start with the expected prefix is dropped before parsing.
                if (!data.TrimStart().StartsWith(al.mb(-1642788225)))
                {
                    return;
                }

                // A parse failure falls through to the catch below, so one malformed event does
                // not stop the queue.
                JObject o = JObject.Parse(data);
                // The type inside the payload wins, and the stream's own event type is the
                // fallback.
                string eventType = SmartThingsState.text(o[al.mb(-1642786918)]) ?? type;
                // The published time is passed to device state updates.
                DateTime published = SmartThingsState.date(SmartThingsState.text(o[al.mb(-1642788217)]));
                // Device, lifecycle and mode events update the cache directly; the fourth
                // subscribed type only schedules a reread.
                if (eventType == al.mb(-1642786902))
                {
                    deviceEvent(o[al.mb(-1642788201)] as JObject, published);
                }
                else if (eventType == al.mb(-1642786883))
                {
                    lifecycleEvent(o[al.mb(-1642788183)] as JObject);
                }
                else if (eventType == al.mb(-1642786828))
                {
                    modeEvent(o[al.mb(-1642788159)] as JObject);
                }
                else if (eventType == al.mb(-1642786857))
                {
                    requestReread();
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642788143), e);
            }
        }

        //Apply one device event to the cached state and republish.
        private void deviceEvent(JObject d, DateTime published)
        {
            // Events for devices not in the state cache, or with no attribute, are ignored.
            this.onConsole?.Invoke(al.mb(-1642788111) + d?.ToString(Formatting.None));
            if (d == null)
            {
                return;
            }
            string deviceId = SmartThingsState.text(d[al.mb(-1642788075)]) ?? String.Empty;
            // A missing component falls back to a fixed default.
            string component = SmartThingsState.text(d[al.mb(-1642788060)]) ?? al.mb(-1642784778);
            string attribute = SmartThingsState.text(d[al.mb(-1642788042)]) ?? String.Empty;
            string value = SmartThingsState.text(d[al.mb(-1642786930)]);
            SmartThingsState s;
            // Only the states cache is consulted, so an event for a device that discovery has not
            // yet seen does nothing.
            lock (this.states) this.states.TryGetValue(deviceId, out s);
            if (s == null || attribute == String.Empty) return;
            // The unit and published time are stored alongside the value.
            s.set(component, attribute, value, SmartThingsState.text(d[al.mb(-1642788026)]), published);
            // Button events with one particular value are also passed to the button devices of
            // that source as presses of the component.
            if (attribute == al.mb(-1642790889) && value == al.mb(-1642788015))
            {
                foreach (SmartThingsButtons b in devicesFor(deviceId).OfType<SmartThingsButtons>()) b.pushed(component);
            }

            // Parents and children are republished in order after the state change.
            republish(deviceId);
        }

        //Apply one device lifecycle event to the online state.
        private void lifecycleEvent(JObject l)
        {
            // Events without a payload, or for devices not in the states cache, are ignored.
            this.onConsole?.Invoke(al.mb(-1642788002) + l?.ToString(Formatting.None));
            if (l == null)
            {
                return;
            }

            string deviceId = SmartThingsState.text(l[al.mb(-1642788075)]) ?? String.Empty;
            SmartThingsState s;
            lock (this.states) this.states.TryGetValue(deviceId, out s);
            if (s == null) return;
            // The device is online unless the lifecycle state field equals one particular value.
            s.setOnline(SmartThingsState.text(l[al.mb(-1642787966)]) != al.mb(-1642787953));
            republish(deviceId);
        }

        //Apply one mode event to the location's modes device.
        private void modeEvent(JObject m)
        {
            // Mode devices are keyed by a fixed prefix plus the location ID.
            this.onConsole?.Invoke(al.mb(-1642787939) + m?.ToString(Formatting.None));
            if (m == null)
            {
                return;
            }
            string id = SmartThingsState.text(m[al.mb(-1642786559)]) ?? String.Empty;
            ISmartThingsDevice x;
            // The same prefixed key is used for the lookup, so a missing or mismatched ID finds no
            // device.
            lock (this.Devices) this.Devices.TryGetValue(al.mb(-1642787905) + id, out x);
            SmartThingsModes d = x as SmartThingsModes;
            if (d == null) return;
            // The mode device records the new mode ID and is pushed; it is not rebuilt.
            d.changed(SmartThingsState.text(m[al.mb(-1642790547)]));
            onUpdate?.Invoke(d);
        }

        //Schedule one fresh read of locations and devices.
        private void requestReread()
        {
            // Used for the event type that only asks for a fresh read.
            this.onConsole?.Invoke(al.mb(-1642787892));
            this.rereadTimer?.Dispose();
            // Replacing the timer cancels any earlier pending reread, so only the last request in
            // a burst runs.
            this.rereadTimer = new SOLNOTECTimer(rereadTick, SOLNOTECSmartThings.rereadSeconds, false, false);
        }

        //Read locations and devices again and apply them, retrying later on failure.
        private void reread(SOLNOTECHttp h, PCQueue<string[]> q)
        {
            // Runs on the event queue with that queue's client and the queue itself as arguments.
            this.onConsole?.Invoke(al.mb(-1642787858));
            // A reread queued by an older link stops here, so its results cannot overwrite the
            // current link's devices.
            if (this.disposed || this.eventQueue != q) return;     //A newer link owns the event queue now.
            SendStatus reason;
            List<Location> ls = getLocations(h, out reason);
            // Devices are read only after the locations read succeeds; either failure leaves ds
            // null and reason set.
            List<SmartThingsState> ds = ls != null ? getDevices(h, out reason) : null;
            if (ds == null)
            {
                this.onError?.Invoke(al.mb(-1642788852) + reason.NoAnswerReason() + al.mb(-1642784366));
                this.rereadTimer?.Dispose();
                // A failed reread tries again after retrySeconds, with no doubling.
                this.rereadTimer = new SOLNOTECTimer(rereadRetryTick, SOLNOTECSmartThings.retrySeconds, false, false);
                return;
            }
            // Checked again after the slow reads, since Link may have replaced the link while they
            // ran.
            if (this.eventQueue != q) return;  //A newer link owns the event queue now.
            // apply then marks unavailable any device missing from this read.
            this.locations = ls;
            apply(ds, ls, h);
        }

        //Delete an event subscription.
        private void deleteSubscription(string id)
        {
            // Called from resetClient after the fields are cleared, so it uses its own client.
            this.onConsole?.Invoke(al.mb(-1642788795) + id);
            try
            {
                // Without an access token the delete is skipped, and the server keeps the
                // subscription.
                if (this.accessToken == String.Empty) return;
                // The five-second client is disposed right after this one attempt; a failure is
                // only reported.
                using (SOLNOTECHttp h = newApi(5))
                {
                    // The answer is ignored, so a failed delete does not block teardown.
                    h.sendString(al.mb(-1642787070), al.mb(-1642787057) + System.Uri.EscapeDataString(id), null, null, al.mb(-1642788764));
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke(al.mb(-1642788749), e);
            }
        }
#endregion
#region Timers.
/*-------------------------------------------------------------------------------------------
 * Timer callbacks, handed to the event queue.
 */
        //Reopen the stream.
        private void reopenTick()
        {
            // Timer callbacks only enqueue, so the reopen runs on the event queue thread in order
            // with stream events.
            if (!this.disposed) this.eventQueue?.TryEnqueue(new string[] { String.Empty, al.mb(-1642788352) });
        }
        //Re-read after a lifecycle event.
        private void rereadTick()
        {
            // Queued like a stream event, so the reread never runs at the same time as event
            // handling.
            if (!this.disposed) this.eventQueue?.TryEnqueue(new string[] { String.Empty, al.mb(-1642788339) });
        }
        //Re-read after a failed re-read.
        private void rereadRetryTick()
        {
            // Queues the same reread request as rereadTick, on the timer set after a failed
            // reread.
            if (!this.disposed) this.eventQueue?.TryEnqueue(new string[] { String.Empty, al.mb(-1642788339) });
        }
#endregion
    }
}
