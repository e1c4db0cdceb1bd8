/*
 * Presents a service device that reports a playback status as a media player. The constructor
 * works out which transport buttons to show from the supported-command lists, then calls update.
 * update maps the playback status to a player state and, unless the player is stopped, fills
 * title, artist and album from the track data. The set overrides forward each button to
 * Owner.command as an attribute and value pair. The displayed state changes only when a later
 * update brings the new status.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Crestron.SimplSharp;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
    public class SmartThingsMedia : SOLNOTECMediaPlayerDevice, ISmartThingsDevice
    {
        #region 屬性
        public string DeviceId { get { return ID; } }

        public SOLNOTECSmartThings Owner { get; private set; }

        private void setOwner(SOLNOTECSmartThings owner) { Owner = owner; }

        public SmartThingsState State { get; private set; }

        private void setState(SmartThingsState state) { State = state; }

        public SOLNOTECBaseDevice Device { get { return this; } }
        #endregion

        #region 方法
        public SmartThingsMedia(SOLNOTECSmartThings owner, SmartThingsState state)
        {
            setOwner(owner);
            setState(state);

            SmartThingsDevice.establish(this, owner, state);

            // An empty list is treated as supporting every command. Otherwise a button is offered
            // only if its value is in the list.
            var supportedPlaybackCommands   = state.getList(Attribute.SupportedPlaybackCommands);
            var supportedTrackControls      = state.getList(Attribute.SupportedTrackControlCommands);

            canControl      = true;
            hasPlay         = (supportedPlaybackCommands.Count == 0) || supportedPlaybackCommands.Contains(Value.Play);
            hasPause        = (supportedPlaybackCommands.Count == 0) || supportedPlaybackCommands.Contains(Value.Pause);
            hasStop         = (supportedPlaybackCommands.Count == 0) || supportedPlaybackCommands.Contains(Value.Stop);
            // Next and previous also require the track-data attribute, because those commands are
            // sent against it.
            hasNext         = state.has(Attribute.TrackData) && ((supportedTrackControls.Count == 0) || supportedTrackControls.Contains(Value.Next));
            hasPrevious     = state.has(Attribute.TrackData) && ((supportedTrackControls.Count == 0) || supportedTrackControls.Contains(Value.Previous));

            update();
            isInitialized = true;
        }

        /// <summary>
        /// Any device with a playback status attribute qualifies.
        /// </summary>
        public static bool isMedia(SmartThingsState state)
        {
            return state.has(Attribute.PlaybackStatus);
        }

        public void update()
        {
            onConsole?.Invoke("SmartThingsMedia.update(" + ID);

            try
            {
                SmartThingsDevice.available(this, Owner, State);
                lastSeen = State.Date;

                // playbackStatus
                {
                    // A missing status becomes Value.Unknown. The text is lowercased and matched
                    // by prefix, so anything not starting with the play, pause or fast-forwarding
                    // values, including unknown, maps to stopped.
                    string value = (State.get(Attribute.PlaybackStatus) ?? Value.Unknown).ToLowerInvariant();

                    if (value.StartsWith(Value.Play))
                    {
                        state = SOLNOTECMediaPlayerState.playing;
                    }
                    else if (value.StartsWith(Value.Pause))
                    {
                        state = SOLNOTECMediaPlayerState.paused;
                    }
                    else if (value.StartsWith(Value.FastForwarding))
                    {
                        state = SOLNOTECMediaPlayerState.buffering;
                    }
                    else
                    {
                        state = SOLNOTECMediaPlayerState.stopped;
                    }
                }

                // trackData - JSON字符串
                {
                    string track            = State.get(Attribute.TrackData);
                    string title            = string.Empty;
                    string show             = string.Empty;
                    string album            = string.Empty;
                    
                    // Track data is parsed only when it looks like a JSON object. Malformed text
                    // is caught and leaves all three fields empty.
                    if ((!(string.IsNullOrEmpty(track))) && track.TrimStart().StartsWith("{"))
                    {
                        try
                        {
                            var jobj        = JObject.Parse(track);
                            title           = SmartThingsState.text(jobj["title"]) ?? string.Empty;
                            show            = SmartThingsState.text(jobj["artist"]) ?? string.Empty;
                            album           = SmartThingsState.text(jobj["album"]) ?? string.Empty;
                        }
                        catch (Exception) { /* use defaults */ }
                    }

                    // This relies on state having been set by the block above. When stopped, the
                    // metadata is cleared and kind is none; otherwise a non-empty title gives
                    // audio and an empty one gives broadcast.
                    this.title = (state == SOLNOTECMediaPlayerState.stopped) ? String.Empty : title;
                    this.show = (state == SOLNOTECMediaPlayerState.stopped) ? String.Empty : show;
                    this.album = (state == SOLNOTECMediaPlayerState.stopped) ? String.Empty : album;
                    this.kind = (state == SOLNOTECMediaPlayerState.stopped) ? SOLNOTECMediaKind.none : (title != String.Empty ? SOLNOTECMediaKind.audio : SOLNOTECMediaKind.broadcast);
                }
            }
            catch (Exception e)
            {
                onException?.Invoke("SmartThingsMedia.update(" + ID, e);
            }
        }

        public override void setPlay()
        {
            onConsole?.Invoke("SmartThingsMedia.setPlay(" + ID);

            // Sends the command only; no local state changes until the next update.
            Owner.command(this, Attribute.PlaybackStatus, Value.Play);
        }

        public override void setPause()
        {
            onConsole?.Invoke("SmartThingsMedia.setPause(" + ID);

            Owner.command(this, Attribute.PlaybackStatus, Value.Pause);
        }

        public override void setStop()
        {
            onConsole?.Invoke("SmartThingsMedia.setStop(" + ID);

            Owner.command(this, Attribute.PlaybackStatus, Value.Stop);
        }

        public override void setNext()
        {
            onConsole?.Invoke("SmartThingsMedia.setNext(" + ID);

            // Track skips are sent against the track-data attribute, not the playback status.
            Owner.command(this, Attribute.TrackData, Value.Next);
        }

        public override void setPrevious()
        {
            onConsole?.Invoke("SmartThingsMedia.setPrevious(" + ID);

            Owner.command(this, Attribute.TrackData, Value.Previous);
        }
        #endregion
    }
}
