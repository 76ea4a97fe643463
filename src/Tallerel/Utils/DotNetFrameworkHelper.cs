/*
 * Reports the installed .NET Framework version as text. It uses the registry's Release value when
 * the runtime is newer than a fixed build, and otherwise uses Environment.Version.
 */
using System;
using Microsoft.Win32;

namespace Tallerel.Utils
{
    public static class DotNetFrameworkHelper
    {
        public static string GetDotNetFrameworkVersion()
        {
            if (Environment.Version > new Version(4, 0, 30319, 17000))
            {
                // Reads the 32-bit registry view of the machine hive. If the key or its Release
                // value is missing, the method falls back to the runtime version.
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
                {
                    if (key != null && key.GetValue("Release") != null)
                    {
                        int releaseKey = (int)key.GetValue("Release");

                        // https://msdn.microsoft.com/en-us/library/hh925568(v=vs.110).aspx
                        if (releaseKey >= 461308) return "4.7.1 or later";
                        // The checks run from the highest threshold down, so the first one met
                        // names the version.
                        if (releaseKey >= 460798) return "4.7";
                        if (releaseKey >= 394802) return "4.6.2";
                        if (releaseKey >= 394254) return "4.6.1";
                        if (releaseKey >= 393295) return "4.6";
                        if (releaseKey >= 379893) return "4.5.2";
                        if (releaseKey >= 378675) return "4.5.1";
                        if (releaseKey >= 378389) return "4.5";
                    }
                }
            }

            // Gives only the major and minor numbers, such as "4.0" for runtime 4.0.30319.
            return Environment.Version.Major + "." + Environment.Version.Minor;
        }
    }
}
