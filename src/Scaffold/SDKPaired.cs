// SCAFFOLD: placeholder shapes from the design skeleton; to be replaced by real classes, one per file.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
namespace SOLNOTEC.SDK.UI
{
    using SOLNOTEC.SDK.Extension;

    public enum cLIST { coverType }

    public class CPLLCSDKExtensionUIButtonList { }

    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, cLIST listType, int third, string item, int number) { }
        public string Current { get { throw null; } }
        public void setMode(string mode) { }
    }
}

namespace SOLNOTEC.SDK.Device
{
    using SOLNOTEC.BaseClass;
    using SOLNOTEC.SDK.Extension;
    using SOLNOTEC.SDK.UI;

    public class CPLLCSDKDeviceButtonList
    {
        public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10) { }
        public Action<string> onConsole;
        public SOLNOTECListButtonsDevice Device { get; }
        public ICPLLCOwner Owner { get; }
        protected CPLLCSDKExtensionUIButtonList _list;
        protected virtual CPLLCSDKExtensionUIButtonList newList(string item, int number) { throw null; }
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
    // Paired extensions: looked up by PlatformPair as "SOLNOTEC.SDK.Platform.<domain>", built
    // with (owner, device, testing, ...), returned as IPlatformExtension.
    public class CPLLCSDKPairedLight : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedLight(CPLLCSDKPlatform owner, SOLNOTECLightDevice device, bool testing, object fourth) : base(owner, null) { } }
    public class CPLLCSDKPairedLock : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedLock(CPLLCSDKPlatform owner, SOLNOTECLockDevice device, bool testing) : base(owner, null) { } }
    public class CPLLCSDKPairedEntry : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedEntry(CPLLCSDKPlatform owner, SOLNOTECCoverDevice device, bool testing) : base(owner, null) { } }
    public class CPLLCSDKPairedShade : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedShade(CPLLCSDKPlatform owner, SOLNOTECCoverDevice device, bool testing, bool fourth, bool hasPosition) : base(owner, null) { } }
    public class CPLLCSDKPairedCover : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedCover(CPLLCSDKPlatform owner, SOLNOTECCoverDevice device, bool testing) : base(owner, null) { } }
    public class CPLLCSDKPairedFan : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedFan(CPLLCSDKPlatform owner, SOLNOTECFanDevice device, bool testing) : base(owner, null) { } }
    public class CPLLCSDKPairedHVAC : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedHVAC(CPLLCSDKPlatform owner, CPLLCHVACDevice device, bool testing) : base(owner, null) { } }
    public class CPLLCSDKPairedSensor : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedSensor(CPLLCSDKPlatform owner, SOLNOTECSensorDevice device, bool testing, SOLNOTECSensorKind icon) : base(owner, null) { } }
    public class CPLLCSDKPairedMediaPlayer : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedMediaPlayer(CPLLCSDKPlatform owner, SOLNOTECMediaPlayerDevice device, bool testing) : base(owner, null) { } }
    public class CPLLCSDKPairedBinarySensor : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedBinarySensor(CPLLCSDKPlatform owner, SOLNOTECRelayDevice device, bool testing, string textOn, string textOff) : base(owner, null) { } }
    public class CPLLCSDKPairedSwitch : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedSwitch(CPLLCSDKPlatform owner, SOLNOTECRelayDevice device, bool testing, DeviceUxCategory? category, object fifth, object sixth, object seventh, object eighth, object ninth, bool tenth) : base(owner, null) { } }
    public class CPLLCSDKPairedOutlet : CPLLCSDKPlatformExtension
    { public CPLLCSDKPairedOutlet(CPLLCSDKPlatform owner, SOLNOTECRelayDevice device, bool testing) : base(owner, null) { } }
    public class CPLLCSDKPairedButtonList : CPLLCSDKPlatformExtension
    {
        public CPLLCSDKPairedButtonList(CPLLCSDKPlatform owner, SOLNOTECListButtonsDevice device, string item,
            object fourth, object fifth, int number, bool testing, List<string[]> items) : base(owner, null) { }
        public void setItems(List<string[]> items) { }
        public void pressedAtDevice(int index) { }
    }
}

