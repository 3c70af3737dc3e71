/*
 * Stand-in for the maker's InTheHand.Win32 registry classes and InTheHand.WindowsMobile's
 * application launcher types. The keys live in the stand-in device's registry.
 */
using System;
using System.Collections.Generic;
using DeviceStandIn;

namespace InTheHand.Win32
{
	public static class Registry
	{
		internal static RegistryKey LocalMachine
		{
			get { return new RegistryKey(Device.Registry); }
		}
	}

	public sealed class RegistryKey
	{
		private readonly RegistryNode node;

		internal RegistryKey(RegistryNode node)
		{
			this.node = node;
		}

		internal RegistryKey OpenSubKey(string name)
		{
			RegistryNode found = node.Find(name, false);
			return found == null ? null : new RegistryKey(found);
		}

		internal RegistryKey CreateSubKey(string subkey)
		{
			return new RegistryKey(node.Find(subkey, true));
		}

		internal void DeleteSubKey(string subkey, bool throwOnMissingSubKey)
		{
			lock (Device.Registry)
			{
				if (!node.Keys.Remove(subkey) && throwOnMissingSubKey)
					throw new ArgumentException("No such subkey: " + subkey, "subkey");
			}
		}

		internal object GetValue(string name)
		{
			lock (Device.Registry)
			{
				object value;
				return node.Values.TryGetValue(name, out value) ? value : null;
			}
		}

		internal void SetValue(string name, object value)
		{
			lock (Device.Registry)
			{
				node.Values[name] = value;
			}
		}

		internal void Close()
		{
		}
	}
}

namespace InTheHand.WindowsMobile
{
	/// <summary>An object that can register an application to be launched from a system menu.</summary>
	public interface IApplicationLauncher
	{
		string ApplicationLaunchId { get; }
		string ApplicationToLaunch { get; }
		string ApplicationArguments { get; }
		void EnableApplicationLauncher(string applicationLaunchId);
		void DisableApplicationLauncher();
	}

	/// <summary>The application launcher could not be enabled, found or removed.</summary>
	public class ApplicationLauncherEnableException : Exception
	{
		public ApplicationLauncherEnableException()
			: base("The application launcher could not be enabled or disabled.")
		{
		}
	}
}
