/*
 * Holds a key paired with an object name. It also offers a factory that builds a paired object by
 * reflection from a domain name: it looks up the type SOLNOTEC.SDK.Platform.<domain> and calls its
 * constructor with the owner, device and testing flag.
 */
using System;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.License;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Platform.Interfaces;
using System.Reflection;

namespace SOLNOTEC.SDK.Platform
{
    public class PlatformPair {
        public PlatformPair(string key, string objectName)
        {
            this.Key = key;
            this.Object = objectName;
        }
        string key;
        public string Key {
            get {
                return this.key;
            }
            set
            {
                this.key = value;
            }
        }

        string objectName;
        public string Object {
            get {
                return this.objectName;
            }
            set
            {
                this.objectName = value;
            }
        }
        public static object CreatePairedObject(string domain, CPLLCSDKPlatform owner, SOLNOTECBaseDevice device, bool testing = false)
        {
            var objectReference = "SOLNOTEC.SDK.Platform." + domain;
            Type createType = Type.GetType(objectReference);
            if (createType != null) return Activator.CreateInstance(createType, owner, device, testing);
            // Type.GetType with a name that has no assembly qualifier searches only the calling
            // assembly and mscorlib, so every loaded assembly is tried next.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                createType = assembly.GetType(objectReference);
                if (createType != null) break;
            }
            // An unknown domain gives null rather than an exception; a found type without an
            // (owner, device, bool) constructor still makes Activator throw.
            if (createType == null) return null;
            return Activator.CreateInstance(createType, owner, device, testing);
        }
    }
}
