// SCAFFOLD: placeholder shapes from the design skeleton; to be replaced by real classes, one per file.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
namespace SOLNOTEC.License
{
    public static class SOLNOTECLicenseFiles
    {
        public static bool isDevelopment() { throw null; }
        public static string driverVersion(Assembly assembly) { throw null; }
    }
}

