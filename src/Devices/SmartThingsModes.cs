/*
 * Shows a location's modes as a list of buttons and tracks which one is current. take replaces the
 * list from the service's mode array. changed reacts to a reported mode change by moving the
 * current index and raising onPressed. setPress asks Owner to switch mode. listLock guards the
 * list, and pressLock guards the record of the last local press, which changed uses to drop the
 * echo of that press within five seconds.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Crestron.SimplSharp;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
    public class SmartThingsModes : SOLNOTECListButtonsDevice, ISmartThingsDevice
    {
        #region 屬性
        public const string cPrefix = "modes:";

        /// <summary>
        /// Raised with the new index when a reported mode change is not treated as the echo of a
        /// local press.
        /// </summary>
        public Action<SmartThingsModes, int> onPressed;

        public string DeviceId { get { return ID; } }

        public SOLNOTECSmartThings Owner { get; private set; }

        private void setOwner(SOLNOTECSmartThings owner) { Owner = owner; }

        public SmartThingsState State { get; private set; }

        private void setState(SmartThingsState state) { State = state; }

        public SOLNOTECBaseDevice Device { get { return this; } }

        public string LocationId { get; private set; }

        private void setLocationId(string locationId) { LocationId = locationId; }

        public string Current { get; private set; } = string.Empty;

        private void setCurrentName(string current) { Current = current; }

        public string CurrentId { get; private set; } = string.Empty;

        private void setCurrentId(string currentId) { CurrentId = currentId; }

        /// <summary>
        /// Pairs of mode name (Key) and mode ID (Value), in the service's order. The whole list is
        /// replaced at once, never edited in place.
        /// </summary>
        private List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

        private readonly object listLock = new object();

        private readonly object pressLock = new object();

        private string pressedModeId;

        /// <summary>
        /// MinValue means no press has been recorded, so the five-second window in changed starts
        /// out closed.
        /// </summary>
        private DateTime pressedTimestamp = DateTime.MinValue;
        #endregion

        #region 方法
        public SmartThingsModes(SOLNOTECSmartThings owner, string locationId, string locationName)
        {
            setOwner(owner);
            setLocationId(locationId);
            // The state is built here rather than received, with an ID made from Attribute.Mode
            // and the location ID.
            setState(SmartThingsState.make(Attribute.Mode + ":" + locationId, locationName + " Mode", Attribute.Mode, locationId));

            usePress        = true;
            hasCurrent      = true;

            SmartThingsDevice.establish(this, owner, State);

            update();
            isInitialized = true;
        }

        public override string ToString()
        {
            string names;

            lock (listLock)
            {
                names = String.Join(", ", list.Select((x) => x.Key));
            }

            return String.Format
            (
                "[{0}, Names={1}, Current={2}, isAvailable={3}",
                ID,
                names,
                Current,
                isAvailable
            );
        }

        public List<string> Names()
        {
            onConsole?.Invoke("SmartThingsModes.Names(" + ID);

            lock (listLock)
            {
                return list.Select((x) => x.Key).ToList();
            }
        }

        public bool take(JArray list, string currentId)
        {
            onConsole?.Invoke(String.Format("SmartThingsModes.take({0}, Count={1}, CurrentId={2})", ID, list?.Count, currentId));

            if (list == null)
                return false;

            var newList = new List<KeyValuePair<string, string>>();

            foreach (JObject val in list.OfType<JObject>())
            {
                var name = (SmartThingsState.text(val["name"]) ?? string.Empty);
                // The ID is read from id, falling back to modeId. Entries missing a name or an ID
                // are skipped.
                var modeId = (SmartThingsState.text(val["id"]) ?? SmartThingsState.text(val["modeId"]) ?? string.Empty);

                if ((name == string.Empty) || (modeId == string.Empty))
                    continue;

                newList.Add(new KeyValuePair<string, string>(name, modeId));
            }

            bool changed;

            lock (listLock)
            {
                // Only the names are compared, in order. A reordered list reports a change, but
                // the same names with different IDs do not.
                changed = !newList.Select((x) => x.Key).SequenceEqual(this.list.Select((x) => x.Key));

                this.list = newList;
            }

            // An empty currentId re-resolves the previous CurrentId against the new list, so a
            // mode that has vanished drops current to -1.
            setCurrent(string.IsNullOrEmpty(currentId) ? CurrentId : currentId);
            return changed;
        }

        private int setCurrent(string modeId)
        {
            onConsole?.Invoke("SmartThingsModes.setCurrent(" + ID + ", ModeId=" + modeId);

            lock (listLock)
            {
                // Looks the ID up by Value; e.g. with [(Home, a), (Away, b)] and modeId b, the
                // index is 1. When the ID is not found, current becomes -1 but CurrentId keeps its
                // old value.
                var index = (string.IsNullOrEmpty(modeId)) ? -1 : list.FindIndex((x) => x.Value == modeId);

                if (index < 0)
                {
                    current   = -1;
                    return -1;
                }

                setCurrentId(modeId);
                setCurrentName(list[index].Key);
                current     = index;
                return index;
            }
        }

        public void update()
        {
            onConsole?.Invoke("SmartThingsModes.update(" + ID);

            // Availability follows only the owner's online flag.
            isAvailable = Owner.isOnline;
        }

        public void changed(string modeId)
        {
            onConsole?.Invoke("SmartThingsModes.Changed(" + ID + ", ModeId=" + modeId);

            if (string.IsNullOrEmpty(modeId))
                return;

            int index = setCurrent(modeId);

            if (index < 0)
                return;

            bool isEcho;

            lock (pressLock)
            {
                // A change counts as an echo only when the ID equals the recorded pressedModeId
                // and less than five seconds have passed. Clearing the record means at most one
                // notification per press is dropped. E.g. a press at t followed by a report at
                // t+2s raises nothing, while a report at t+6s raises onPressed.
                isEcho = ((modeId == pressedModeId) && (DateTime.UtcNow - pressedTimestamp).TotalSeconds < 5);

                if (isEcho)
                {
                    pressedModeId = null;
                }
            }

            if (!isEcho)
            {
                onPressed?.Invoke(this, index);
            }
        }

        public override void setPress(int index, string[] values)
        {
            onConsole?.Invoke("SmartThingsModes.setPress(" + ID + ", index=" + index + ")");

            // throttle against echo
            KeyValuePair<string, string> value;

            lock (listLock)
            {
                // Out-of-range indexes are ignored, and nothing is sent.
                if ((index < 0)||(index >= list.Count))
                    return;

                value       = list[index];
            }

            // The press is recorded before the request is sent, so a notification that arrives
            // while setMode runs already finds it. The call itself is made outside both locks.
            lock (pressLock)
            {
                pressedModeId  = value.Value;
                pressedTimestamp = DateTime.UtcNow;
            }

            Owner.setMode(LocationId, value.Value);
        }
        #endregion
    }
}
