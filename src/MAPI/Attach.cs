/*
 * Wraps a native attachment pointer; all property access comes from IMAPIProp.
 */
using System;
using InTheHand.Runtime.InteropServices;

namespace InTheHand.MAPI
{
	internal class Attach : IMAPIProp
	{
		internal Attach(IntPtr ptr) : base(ptr) { }
	}
}
