/*
 * Build and version facts for the licence classes: whether this is a development build, and the
 * version of a driver's assembly.
 */
using System;
using System.Reflection;
namespace SOLNOTEC.License
{
	public static class SOLNOTECLicenseFiles
	{
		/// <summary>
		/// True in development (DEBUG) builds only.
		/// </summary>
		public static bool isDevelopment()
		{
#if DEBUG
			return true;
#else
			return false;
#endif
		}

		/// <summary>
		/// The version of the assembly, empty when it has none (none set reads as 0.0.0.0).
		/// </summary>
		public static string driverVersion(Assembly assembly)
		{
			Version v = assembly.GetName().Version;
			return v == null || v == new Version(0, 0, 0, 0) ? string.Empty : v.ToString();
		}
	}
}
