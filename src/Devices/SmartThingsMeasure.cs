/*
 * Turns one service device's reported attributes into a read-only sensor: contact, motion or water
 * state, plus temperature, humidity, light, power, energy, voltage, carbon dioxide and battery
 * readings. The static measures and kindOf inspect a state to decide whether a device should be
 * shown this way, and as what kind. The constructor picks the capabilities from the attributes
 * that are present and then calls update. Call update again whenever State has been refreshed; it
 * recomputes availability, the open/closed state and every reading it finds. When a parent device
 * is given, the instance becomes a companion "Readings" device with its own ID, no kind, and
 * availability tied to the parent.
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
    /// <summary>
    /// SmartThings Measure 傳感器設備 - 用於 SmartThings 設備的溫濕度、運動、開關等傳感器
    /// </summary>
    public class SmartThingsMeasure : SOLNOTECSensorDevice, ISmartThingsDevice
    {
        /// <summary>
        /// SmartThings傳感器後綴
        /// </summary>
        public const string cSuffix = ":readings";

        /// <summary>
        /// 傳感器讀數列表 - 溫度、濕度、光照、電源等
        /// </summary>
        public static readonly string[][] Readings = new[]
        {
            new[] { Attribute.Temperatue    , Measurement.Temperatue },
            new[] { Attribute.Humidity      , Measurement.Humidity   },
            new[] { Attribute.Illuminance   , Measurement.Illuminance},
            new[] { Attribute.Power         , Measurement.Power      },
            new[] { Attribute.Energy        , Measurement.Energe     },
            new[] { Attribute.Voltage       , Measurement.Voltage    },
            new[] { Attribute.CarbonDioxide , Measurement.Carbon     },
            new[] { Attribute.Battery       , Attribute.Battery      }
        };

        #region 屬性

        /// <summary>
        /// 獲取設備ID
        /// </summary>
        public string DeviceId { get { return ID; } }

        /// <summary>
        /// 獲取所屬的SmartThings實例
        /// </summary>
        public SOLNOTECSmartThings Owner { get; private set; }

        /// <summary>
        /// 設置所屬的SmartThings實例
        /// </summary>
        /// <param name="owner">SmartThings實例</param>
        private void setOwner(SOLNOTECSmartThings owner) { Owner = owner; }

        /// <summary>
        /// 獲取SmartThings狀態信息
        /// </summary>
        public SmartThingsState State { get; private set; }

        /// <summary>
        /// 設置SmartThings狀態信息
        /// </summary>
        /// <param name="state">狀態信息</param>
        private void setState(SmartThingsState state) { State = state; }

        /// <summary>
        /// 獲取設備對象
        /// </summary>
        public SOLNOTECBaseDevice Device { get { return this; } }

        /// <summary>
        /// 獲取傳感器類型 - 聯系人、運動、水浸等
        /// </summary>
        public SmartThingsMeasureKind Kind { get; private set; }

        /// <summary>
        /// 設置傳感器類型
        /// </summary>
        /// <param name="kind">傳感器類型</param>
        private void setKind(SmartThingsMeasureKind kind) { Kind = kind; }

        /// <summary>
        /// 獲取關聯的父設備（如果存在）
        /// </summary>
        public ISmartThingsDevice Of { get; private set; }

        /// <summary>
        /// 設置關聯的父設備
        /// </summary>
        /// <param name="of">父設備</param>
        private void setOf(ISmartThingsDevice of) { Of = of; }

        #endregion

        #region 方法

        /// <summary>
        /// 構造函數
        /// </summary>
        /// <param name="owner">所屬的SmartThings實例</param>
        /// <param name="state">設備狀態</param>
        /// <param name="of">關聯的父設備</param>
        public SmartThingsMeasure(SOLNOTECSmartThings owner, SmartThingsState state, ISmartThingsDevice of = null)
        {
            // Owner, State and Of are set first because the kind choice below and update both read
            // them.
            setOwner(owner);
            setState(state);
            setOf(of);

            hasTransition       = false;

            // Measures never accept commands, so the set overrides below only log.
            isReadOnly          = true;

            SmartThingsDevice.establish(this, owner, state);

            // ID and Name are assigned after establish, so any values it set are replaced. The
            // suffix gives the companion an ID distinct from state.DeviceId.
            if (of != null)
            {
                ID              = state.DeviceId + cSuffix;
                Name            = state.DisplayName + " Readings";
            }

            // A companion readings device gets kind none, so its update never touches isOn or the
            // move state. A standalone device takes its kind from kindOf.
            setKind((Of == null) ? kindOf(state) : SmartThingsMeasureKind.none);

            // Each capability flag follows whether the matching attribute exists at construction.
            // Pressure, amperage, the air-quality index and energy reset are never offered.
            isCelsius           = owner.isCentigrade;
            hasTemperature      = state.has(Attribute.Temperatue);
            hasHumidity         = state.has(Attribute.Humidity);
            hasLightLevel       = state.has(Attribute.Illuminance);
            hasPressure         = false;
            powerMeter.hasPower = state.has(Attribute.Power);
            powerMeter.hasEnergy = state.has(Attribute.Energy);
            powerMeter.hasVoltage = state.has(Attribute.Voltage);
            powerMeter.hasAmperage = false;
            airQuality.hasCarbonDioxide = state.has(Attribute.CarbonDioxide);
            airQuality.hasIndex = false;

            hasBatteryLevel     = state.has(Attribute.Battery);
            powerMeter.canResetEnergy = false;

            // update runs before isInitialized is set, so the first readings are already in place
            // when the device is marked initialized.
            update();
            isInitialized = true;
        }

        public override string ToString()
        {
            return String.Format
            (
                "[{0}: Name={1}, Kind={2}, isOn={3}, Temperature={4}, Humidity={5}, LightLevel={6}, Power={7}, BatteryLevel={8}, isAvailable={9}]",
                ID,
                Name,
                Kind,
                isOn,
                temperature,
                humidity,
                lightLevel,
                powerMeter.power,
                batteryLevel,
                isAvailable
            );
        }

        /// <summary>
        /// 是否是傳感器狀態 - 檢查設備屬性中是否包含傳感器相關屬性
        /// </summary>
        /// <param name="state">狀態信息</param>
        /// <param name="withBattery">是否考慮電池狀態</param>
        /// <returns>如果是傳感器返回true</returns>
        public static bool measures(SmartThingsState state, bool withBattery = true)
        {
            // True when at least one reading attribute is present. With withBattery false, a
            // device whose only reading is battery returns false, e.g. a battery-powered contact
            // sensor with no temperature.
            return Readings.Any((x) => 
            {
                string test = x[0];

                if ((test == Attribute.Battery) && (!withBattery))
                    return false;
                
                return state.has(test);
            });
        }

        /// <summary>
        /// 獲取傳感器類型 - 根據設備屬性確定傳感器類型
        /// </summary>
        /// <param name="state">狀態信息</param>
        /// <returns>傳感器類型</returns>
        public static SmartThingsMeasureKind kindOf(SmartThingsState state)
        {
            // The checks run in this order, so a device reporting both contact and motion is
            // classed as contact. With none of the three, the result is none.
            if (state.has(Attribute.Contact))
                return SmartThingsMeasureKind.contact;

            if (state.has(Attribute.Motion))
                return SmartThingsMeasureKind.motion;

            if (state.has(Attribute.Water))
                return SmartThingsMeasureKind.water;

            return SmartThingsMeasureKind.none;
        }

        /// <summary>
        /// 更新設備狀態 - 從SmartThings狀態更新設備數據
        /// </summary>
        public void update()
        {
            onConsole?.Invoke("SmartThingsMeasure.update(" + ID);

            // One try covers every step, so an exception from any read skips the readings after it
            // in this pass. The exception is reported through onException instead of reaching the
            // caller.
            try
            {
                // Availability is recomputed on every update. For a companion it is ANDed with the
                // parent's, so an offline parent makes the readings unavailable even when their
                // own state looks available.
                SmartThingsDevice.available(this, Owner, State);

                if (Of != null)
                {
                    isAvailable = isAvailable && Of.Device.isAvailable;
                }

                lastSeen = State.Date;

                // Kind none matches no case, which leaves isOn and the move state untouched.
                switch (Kind)
                {
                    case SmartThingsMeasureKind.contact:
                        updateKind(Attribute.Contact, Value.Open);
                        break;

                    case SmartThingsMeasureKind.motion:
                        updateKind(Attribute.Motion, Value.Active);
                        break;

                    case SmartThingsMeasureKind.water:
                        updateKind(Attribute.Water, Value.Wet);
                        break;
                }

                {
                    // Every reading below is overwritten only when a value is present, so an
                    // attribute that disappears leaves the last value in place. Temperature is
                    // requested in the unit owner.isCentigrade chose at construction.
                    double? value = State.getTemperature(Measurement.Temperatue, isCelsius);

                    if (value != null)
                    {
                        temperature = (double)value;
                    }
                }

                {
                    double? value = State.getDouble(Measurement.Humidity);

                    if (value != null)
                    {
                        // Humidity, light level and carbon dioxide are rounded to whole numbers,
                        // e.g. 45.6 becomes 46.
                        humidity = (long)Math.Round((double)value);
                    }
                }

                {
                    double? value = State.getDouble(Measurement.Illuminance);

                    if (value != null)
                    {
                        lightLevel = (long)Math.Round((double)value);
                    }
                }
               
                {
                    double? value = State.getDouble(Measurement.Power);

                    if (value != null)
                    {
                        powerMeter.power = (double)value;
                    }
                }

                {
                    double? value = State.getDouble(Measurement.Energe);

                    if (value != null)
                    {
                        powerMeter.energy = (double)value;
                    }
                }

                {
                    double? value = State.getDouble(Measurement.Voltage);

                    if (value != null)
                    {
                        powerMeter.voltage = (double)value;
                    }
                }

                {
                    double? value = State.getDouble(Measurement.Carbon);

                    if (value != null)
                    {
                        airQuality.carbonDioxide = (long)Math.Round((double)value);
                    }
                }

                {
                    double? value = State.getDouble(Attribute.Battery);

                    if (value != null)
                    {
                        // Battery is rounded and clamped to 0..100, so 100.4 gives 100 and -2
                        // gives 0.
                        batteryLevel = (long)Math.Min(100, Math.Max(0, Math.Round((double)value)));
                    }
                }
            }
            catch (Exception e)
            {
                onException?.Invoke("SmartThingsMeasure.update(" + ID, e);
            }
        }

        /// <summary>
        /// 更新設備類型狀態 - 根據設備類型更新設備狀態
        /// </summary>
        /// <param name="attribute">屬性名</param>
        /// <param name="value">期望值</param>
        private void updateKind(string attribute, string value)
        {
            onConsole?.Invoke("SmartThingsMeasure.updateKind(" + ID + ", Attribute=" + attribute);

            // A missing attribute returns early and keeps the previous isOn and state.
            string now = State.get(attribute);

            if (now == null)
                return;

            // isOn is true only for an exact match with the active value. For example,
            // Attribute.Contact equal to Value.Open gives isOn true and state opened; any other
            // text gives false and closed.
            isOn = (now == value);
            state = (isOn) ? SOLNOTECMoveState.opened : SOLNOTECMoveState.closed;
        }

        /// <summary>
        /// 設置復位能源
        /// </summary>
        public override void setResetEnergy()
        {
            // Only logs, because energy reset is not offered (canResetEnergy is false).
            onConsole?.Invoke("SmartThingsMeasure.setResetEnergy(" + ID + "): Not supported.");
        }

        /// <summary>
        /// 設置關閉
        /// </summary>
        public override void setClose()
        {
            // Only logs: the sensor is read-only, so close and open requests are ignored.
            onConsole?.Invoke("SmartThingsMeasure.setClose(" + ID + "): Not supported.");
        }

        /// <summary>
        /// 設置打開
        /// </summary>
        public override void setOpen()
        {
            // Like setClose, this only logs.
            onConsole?.Invoke("SmartThingsMeasure.setOpen(" + ID + "): Not supported.");
        }
        #endregion
    }
}
