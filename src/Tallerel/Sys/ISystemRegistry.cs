/*
 * Wraps the Windows registry behind interfaces. ISystemRegistry exposes the root hives and opens a
 * base key for a hive and view, while IRegistryKey covers subkey navigation, value reads, writes
 * and deletes, and disposal.
 */
using Microsoft.Win32;
using System;

namespace Tallerel.Sys
{
	public interface ISystemRegistry
	{
        IRegistryKey ClassesRoot { get; }
        IRegistryKey CurrentUser { get; }
        IRegistryKey LocalMachine { get; }
        IRegistryKey Users { get; }
        IRegistryKey PerformanceData { get; }
        IRegistryKey CurrentConfig { get; }

		/// <summary>
		/// RegistryView picks the 32-bit or 64-bit registry view on 64-bit Windows.
		/// </summary>
		IRegistryKey OpenBaseKey(RegistryHive registryHive, RegistryView registryView);
    }

    public interface IRegistryKey : IDisposable
    {
        String Name { get; }
        String[] GetSubKeyNames();     // subkeys relative to the current subkey
        IRegistryKey CreateSubKey(String subkey);   // command-line style relative path
        IRegistryKey OpenSubKey(String name);   // get subkey relative to current subkey
        IRegistryKey OpenSubKey(string name, bool writable);
        String[] GetValueNames();
        object GetValue(string name);
        void SetValue(string name, object value, RegistryValueKind valueKind);
        void DeleteValue(string name);
    }
}
