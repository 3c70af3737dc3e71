using System.ComponentModel;

namespace InTheHand.WindowsMobile.PocketOutlook.MessageInterception
{
    internal enum AccountField
    {
        DisplayName = 0x00000000,
        TransportName = 0x00000001
    }

    internal delegate void ConditionChangedEventHandler();

    /// <summary>
    /// The action taken when a message conforms to the filtering conditions.
    /// </summary>
    public enum InterceptionAction
    {
        /// <summary>
        /// Include the message in store.
        /// </summary>
        Notify = 0,
        /// <summary>
        /// Does not include the message in the store.
        /// </summary>
        NotifyAndDelete = 1
    }

    /// <summary>
    /// Represents the method that will handle the MessageIntercepted event of a
    /// <see cref="MessageInterceptor"/>.
    /// </summary>
    /// <param name="sender">The <see cref="MessageInterceptor"/>
    /// where the event occurred.</param>
    /// <param name="e">A <see cref="MessageInterceptorEventArgs"/>
    /// that contains the event data.</param>
    public delegate void MessageInterceptorEventHandler(
        object sender, MessageInterceptorEventArgs e);

    /// <summary>
    /// Represents an index into the list of message properties.
    /// </summary>
    public enum MessageProperty
    {
        Body = 0x00000000,
        Sender = 0x00000002
    }

    /// <summary>
    /// Represents an equality operator property for use with the
    /// <see cref="MessageInterceptor"/> property comparison condition.
    /// </summary>
    public enum MessagePropertyComparisonType
    {
        Equal = 0x00000000,
        NotEqual = 0x00000001,
        Contains = 0x00000006,
        StartsWith = 0x00000007,
        EndsWith = 0x00000008
    }
}
