/*
 * Collects the Internet Explorer FeatureControl registry settings that apply to one process name.
 * Each setting is a value named after the executable, stored under one subkey per feature. The
 * same feature may be set in policy and normal keys of both the machine and user hives.
 * GetFeaturesForProcess reads those locations in a fixed order through GetFeatures, which reads
 * each value through ReadValue, and keeps one entry per feature name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Tallerel.Utils
{
    [DebuggerDisplay("{Name} = {Value}")]
    public class InternetExplorerFeatureControl
    {
        public string Name { get; private set; }
        public string Value { get; private set; }
        public string RegistryKeyName { get; private set; }
        public string ProcessName { get; private set; }

        private InternetExplorerFeatureControl(string name, string value, string registryKeyName, string processName)
        {
            Name = name;
            Value = value;
            RegistryKeyName = registryKeyName;
            ProcessName = processName;
        }

        public override string ToString()
        {
            return string.Format("{0} = {1}", Name, Value);
        }

        public static IEnumerable<InternetExplorerFeatureControl> GetFeaturesForProcess(string processName, Bitness? bitness)
        {
            //note: currently not handling overriding feature control settings in %localappdata%\Microsoft\Windows\Settings Internet Explorer\Document Mode Defaults\ for feature FEATURE_DOCUMENT_COMPATIBLE_MODE
            //see documentation for more details: https://msdn.microsoft.com/en-us/library/ee330730(v=vs.85).aspx#custom_document_compat

            if (Path.IsPathRooted(processName))
            {
                // Settings are keyed by executable file name, so "C:\Apps\app.exe" becomes
                // "app.exe".
                processName = Path.GetFileName(processName);
            }

            //determine registry key to view based on requested bitness of process
            RegistryView processRegistryView = ((bitness ?? OperatingSystem.GetProcessBitness()) == Bitness._32bit) ? RegistryView.Registry32 : RegistryView.Registry64;
            // A null bitness means the current process's bitness. Asking for the 64-bit view on a
            // 32-bit OS throws.
            if ((OperatingSystem.GetOSBitness() == Bitness._32bit) && ((bitness ?? OperatingSystem.GetProcessBitness()) == Bitness._64bit))
            {
                throw new InvalidOperationException("Cannot look for 64-bit registry keys on a 32-bit OS");
            }

            // When the machine policy value Security_HKLM_only is 1, the user hive is skipped; a
            // missing value counts as not 1.
            bool checkUserHive = (ReadValue<int?>(processRegistryView, RegistryHive.LocalMachine, @"Software\Policies\Microsoft\Windows\CurrentVersion\Internet Settings", "Security_HKLM_only") != 1);


            //lower priority values at lower indexes
            List<InternetExplorerFeatureControl> features = new List<InternetExplorerFeatureControl>();
            // Locations are read in this order: machine policies, user policies, user settings,
            // then machine settings.
            features.AddRange(GetFeatures(processRegistryView, RegistryHive.LocalMachine, @"Software\Policies\Microsoft\Internet Explorer\Main\FeatureControl", processName));
            if (checkUserHive)
            {
                features.AddRange(GetFeatures(processRegistryView, RegistryHive.CurrentUser, @"SOFTWARE\Policies\Microsoft\Internet Explorer\Main\FeatureControl", processName));
                features.AddRange(GetFeatures(processRegistryView, RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl", processName));
            }
            features.AddRange(GetFeatures(processRegistryView, RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl", processName));
            var seenFeatures = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // As the result is enumerated, only the first entry for each feature name, compared
            // without case, is yielded. So a location read earlier hides the same feature set in a
            // later one.
            return features.Where(feature => seenFeatures.Add(feature.Name));
        }

        private static IEnumerable<InternetExplorerFeatureControl> GetFeatures(RegistryView registryView, RegistryHive hive, string keyName, string processName)
        {
            // This is an iterator, so the keys are opened only when the caller enumerates it,
            // which AddRange does at once.
            using (var featureControlRootkey = RegistryKey.OpenBaseKey(hive, registryView).OpenSubKey(keyName))
            {
                if (featureControlRootkey != null)
                {
                    foreach (var featureSubKeyName in featureControlRootkey.GetSubKeyNames())
                    {
                        var value = ReadValue<object>(registryView, hive, keyName + "\\" + featureSubKeyName, processName);
                        // Features with no value for this process are skipped; a found value is
                        // kept as its ToString text.
                        if (value != null)
                        {
                            // RegistryKeyName uses the key's full name, which starts with the hive
                            // name.
                            yield return new InternetExplorerFeatureControl(featureSubKeyName, value.ToString(), featureControlRootkey.Name + "\\" + featureSubKeyName, processName);
                        }
                    }
                }
            }
        }

        private static T ReadValue<T>(RegistryView view, RegistryHive hive, string keyName, string settingsName)
        {
            using (var featureControlRootkey = RegistryKey.OpenBaseKey(hive, view).OpenSubKey(keyName))
            {
                // A missing key gives default(T), which is null for the object and int? types used
                // here; a missing value also gives null.
                if (featureControlRootkey == null) return default(T);
                return (T)featureControlRootkey.GetValue(settingsName);
            }
        }
    }
}
