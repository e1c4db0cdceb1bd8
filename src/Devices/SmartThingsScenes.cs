/*
 * Shows a location's scenes as a list of buttons. take replaces the list from the service's scene
 * objects and reports whether the scene IDs changed. setPress runs the scene at the pressed index
 * through Owner. Scenes have no current selection, and one lock guards every read and replacement
 * of the list.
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
    public class SmartThingsScenes : SOLNOTECListButtonsDevice, ISmartThingsDevice
    {
        #region 屬性
        public const string cPrefix = "scenes:";

        public string DeviceId { get { return ID; } }

        public SOLNOTECSmartThings Owner { get; private set; }

        private void setOwner(SOLNOTECSmartThings owner) { Owner = owner; }

        public SmartThingsState State { get; private set; }

        private void setState(SmartThingsState state) { State = state; }

        public SOLNOTECBaseDevice Device { get { return this; } }

        public string LocationId { get; private set; }

        private void setLocationId(string locationId) { LocationId = locationId; }

        /// <summary>
        /// Pairs of scene ID (Key) and scene name (Value), the reverse of the mode list's order.
        /// Names and ToString return the Values.
        /// </summary>
        private List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();

        private readonly object locker = new object();
        #endregion

        #region 方法
        public SmartThingsScenes(SOLNOTECSmartThings owner, string locationId, string locationName)
        {
            setOwner(owner);
            setLocationId(locationId);
            // The state is built here, with an ID made from Attribute.Scenes and the location ID.
            setState(SmartThingsState.make(Attribute.Scenes + ":" + locationId, locationName + " Scenes", Attribute.Scenes, locationId));

            usePress        = true;

            SmartThingsDevice.establish(this, owner, State);

            update();
            isInitialized = true;
        }

        public override string ToString()
        {
            string names;

            lock (locker)
            {
                names = String.Join(", ", list.Select((x) => x.Value));
            }

            return String.Format
            (
                "[{0}, Names={1}, isAvailable={2}",
                ID,
                names,
                isAvailable
            );
        }

        public List<string> Names()
        {
            onConsole?.Invoke("SmartThingsScenes.Names(" + ID);

            lock (locker)
            {
                return list.Select((x) => x.Value).ToList();
            }
        }

        public bool take(List<JObject> list)
        {
            onConsole?.Invoke(String.Format("SmartThingsScenes.take({0}, Count={1})", ID, list?.Count));

            if (list == null)
                return false;

            var newList = new List<KeyValuePair<string, string>>();

            foreach (var val in list)
            {
                var sceneId = (SmartThingsState.text(val["sceneId"]) ?? string.Empty);
                var sceneName = (SmartThingsState.text(val["sceneName"]) ?? string.Empty);

                // Entries missing either an ID or a name are skipped, so button indexes count only
                // the scenes that were kept.
                if ((sceneId == string.Empty) || (sceneName == string.Empty))
                    continue;

                newList.Add(new KeyValuePair<string, string>(sceneId, sceneName));
            }

            lock (locker)
            {
                // IDs are compared in order, so renaming a scene reports no change while
                // reordering does. The comparison and the swap happen under one lock.
                bool changed    = (!newList.Select((x) => x.Key).SequenceEqual(this.list.Select((x) => x.Key)));
                this.list       = newList;
                return changed;
            }
        }

        public void update()
        {
            onConsole?.Invoke("SmartThingsScenes.update(" + ID);

            // Availability follows only the owner's online flag.
            isAvailable = Owner.isOnline;
        }

        public override void setPress(int index, string[] values)
        {
            onConsole?.Invoke("SmartThingsScenes.setPress(" + ID + ", index=" + index + ")");
            string sceneId;

            lock (locker)
            {
                // Out-of-range indexes do nothing. The ID is copied under the lock, and
                // executeScene is called after the lock is released, so a slow call cannot block
                // take or Names.
                if ((index < 0) || (index >= list.Count))
                    return;

                sceneId     = list[index].Key;
            }

            Owner.executeScene(sceneId);
        }
        #endregion
    }
}
