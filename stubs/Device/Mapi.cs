/*
 * Stand-in for the device's MAPI message store (cemapi).
 */
using System;
using System.Runtime.InteropServices;

namespace DeviceStandIn
{
	public static partial class Device
	{
		private static void ResetMapi()
		{
		}

		[UnmanagedCallersOnly]
		private static unsafe int Logon(IntPtr* lppSession)
		{
			return E_NOTIMPL;
		}
	}
}
