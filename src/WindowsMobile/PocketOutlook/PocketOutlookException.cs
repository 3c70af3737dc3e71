using System;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// The exception thrown when the store refuses an operation.
	/// </summary>
	public class PocketOutlookException : Exception
	{
		internal PocketOutlookException(string message)
			: base(message)
		{
		}
	}
}
