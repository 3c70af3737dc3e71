using System;

namespace InTheHand.WindowsMobile.PocketOutlook.MessageInterception
{
	/// <summary>
	/// Provides the message that a <see cref="MessageInterceptor"/> intercepted.
	/// </summary>
	public class MessageInterceptorEventArgs : EventArgs
	{
		private Message message;

		internal MessageInterceptorEventArgs(Message message)
		{
			this.message = message;
		}

		/// <summary>
		/// The intercepted message.
		/// </summary>
		public Message Message
		{
			get { return message; }
		}
	}
}
