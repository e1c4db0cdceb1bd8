/*
 * Drives a service switch, valve-like shade or siren-like device as an on/off relay. The
 * constructor classifies the device once, from the attributes it has. update reads the matching
 * attribute through onState, which subclasses may override to change how "on" is decided. setOpen
 * and setClose send the matching command through Owner unless the relay is read-only, and the
 * shown state changes only on the next update.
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
    public class SmartThingsRelay : SOLNOTECRelayDevice, ISmartThingsDevice
    {
        #region 屬性
        public string DeviceId { get { return ID; } }

        public SOLNOTECSmartThings Owner { get; private set; }

        private void setOwner(SOLNOTECSmartThings owner) { Owner = owner; }

        public SmartThingsState State { get; private set; }

        private void setState(SmartThingsState state) { State = state; }

        public SOLNOTECBaseDevice Device { get { return this; } }

        public SOLNOTECSwitchCat Category { get; private set; }

        private void setCategory(SOLNOTECSwitchCat category) { Category = category; }

        public bool isValve { get; private set; }

        private void setIsValve(bool flag) { isValve = flag; }

        public bool isSiren { get; private set; }

        private void setIsSiren(bool flag) { isSiren = flag; }
        #endregion

        #region 方法
        public SmartThingsRelay(SOLNOTECSmartThings owner, SmartThingsState state)
        {
            setOwner(owner);
            setState(state);

            hasTransition = false;

            SmartThingsDevice.establish(this, owner, state);

            // A ValveValue attribute marks the device as isSiren. Otherwise it is isValve only
            // when it has ShadeValue and no SwitchValue, so a device with both a shade and a
            // switch is handled as a switch.
            setIsSiren(state.has(Attribute.ValveValue));
            setIsValve(!isSiren && state.has(Attribute.ShadeValue) && (!state.has(Attribute.SwitchValue)));

            // A null category counts as empty, and the match ignores case. E.g. a category
            // containing Pump or Valve gives pump; anything else gives switcher.
            var category = (state.Category ?? string.Empty).ToLowerInvariant();
            setCategory((category.Contains("pump") || category.Contains("valve")) ? SOLNOTECSwitchCat.pump : SOLNOTECSwitchCat.switcher);

            update();
            isInitialized = true;
        }

        public override string ToString()
        {
            return String.Format
            (
                "[{0}: {1} Name={2}, isOn={3}, isAvailable={4}",
                GetType().Name,
                ID,
                Name,
                isOn,
                isAvailable
            );
        }

        public virtual void update()
        {
            onConsole?.Invoke(GetType().Name + ".update(" + ID);

            try
            {
                SmartThingsDevice.available(this, Owner, State);

                var now = onState();

                // When onState has no value, the previous isOn and state are kept.
                if (now == null)
                    return;

                isOn = (bool)now;
                state = (isOn) ? SOLNOTECMoveState.opened : SOLNOTECMoveState.closed;
            }
            catch (Exception e)
            {
                onException?.Invoke(GetType().Name + ".update(" + ID, e);
            }
        }

        protected virtual bool? onState()
        {
            if (isSiren)
            {
                var value = State.get(Attribute.ValveValue);
                // Any value other than Value.Off counts as on.
                return (value == null) ? null : (value != Value.Off);
            }
            else
            {
                var value = (isValve) ? State.get(Attribute.ShadeValue) : State.get(Attribute.SwitchValue);
                // For isValve, on means the shade value equals Value.Closed; for a switch, it
                // means Value.On. Anything else is off.
                return (value == null) ? null : ((isValve) ? (value == Value.Closed) : (value == Value.On));
            }
        }

        public override void setClose()
        {
            onConsole?.Invoke(GetType().Name + ".setClose(" + ID + ") isReadOnly = " + isReadOnly);

            // Read-only relays ignore the request after logging it.
            if (isReadOnly)
                return;

            // In each branch, setClose sends a value that onState reads back as on, and setOpen
            // sends one it reads back as off.
            if (isSiren)
            {
                Owner.command(this, Attribute.ValveValue, Value.Close);
            }
            else if (isValve)
            {
                Owner.command(this, Attribute.ShadeValue, Value.Closed);
            }
            else
            {
                Owner.command(this, Attribute.SwitchValue, Value.On);
            }
        }

        public override void setOpen()
        {
            onConsole?.Invoke(GetType().Name + ".setOpen(" + ID + ") isReadOnly = " + isReadOnly);
            
            if (isReadOnly)
                return;

            if (isSiren)
            {
                Owner.command(this, Attribute.ValveValue, Value.Off);
            }
            else if (isValve)
            {
                Owner.command(this, Attribute.ShadeValue, Value.Opened);
            }
            else
            {
                Owner.command(this, Attribute.SwitchValue, Value.Off);
            }
        }
        #endregion
    }
}
