using System;
using InTheHand.Runtime.InteropServices;

namespace InTheHand.Mapi
{
	internal class Attach : MapiProp
	{
		internal Attach(IntPtr ptr) : base(ptr) { }
	}
}
