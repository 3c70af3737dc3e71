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

    /// <summary>
    /// Raises MessageReceived for each incoming SMS message that meets its condition, and deletes
    /// it from the store when its action is NotifyAndDelete.
    /// </summary>
    public class MessageInterceptor : System.IDisposable
    {
        private InterceptionAction interceptionAction;
        private MessageCondition messageCondition;
        private bool useFormThread;
        private string id = InTheHand.Guid2.NewGuid().ToString();
        private MessagingMessageWindow messageWindow;
        private event MessageInterceptorEventHandler privateMessageReceived;

        /// <summary>
        /// Initializes an interceptor that notifies on the caller's thread.
        /// </summary>
        public MessageInterceptor(InterceptionAction interceptionAction)
            : this(interceptionAction, true)
        {
        }

        /// <summary>
        /// Initializes an interceptor.
        /// </summary>
        /// <param name="useFormThread">True to raise MessageReceived on the caller's thread, whose messages the program pumps; false to raise it on a thread of its own.</param>
        public MessageInterceptor(InterceptionAction interceptionAction, bool useFormThread)
        {
            this.interceptionAction = interceptionAction;
            this.useFormThread = useFormThread;
        }

        /// <summary>
        /// What is done with a message that meets the condition.
        /// </summary>
        public InterceptionAction InterceptionAction
        {
            get { return interceptionAction; }
            set { interceptionAction = value; }
        }

        /// <summary>
        /// The condition a message must meet; null for every message.
        /// </summary>
        public MessageCondition MessageCondition
        {
            get { return messageCondition; }
            set { messageCondition = value; }
        }

        /// <summary>
        /// Occurs when a message that meets the condition arrives.
        /// </summary>
        public event MessageInterceptorEventHandler MessageReceived
        {
            add
            {
                privateMessageReceived += value;
                if (messageWindow == null)
                {
                    messageWindow = MessagingMessageWindow.Create(!useFormThread);
                    messageWindow.MessageReceived += new MessageInterceptorEventHandler(this.MessageWindow_MessageReceived);
                    messageWindow.Text = MessagingMessageWindow.WindowPrefix + id;
                }
            }
            remove
            {
                privateMessageReceived -= value;
                if (privateMessageReceived == null)
                {
                    Dispose();
                }
            }
        }

        void MessageWindow_MessageReceived(object sender, MessageInterceptorEventArgs e)
        {
            SmsMessage message = (SmsMessage)e.Message;
            if (messageCondition != null && !messageCondition.Matches(message))
            {
                return;
            }
            if (privateMessageReceived != null)
            {
                privateMessageReceived(this, e);
            }
            if (interceptionAction == InterceptionAction.NotifyAndDelete)
            {
                message.Delete();
            }
        }

        /// <summary>
        /// Stops intercepting.
        /// </summary>
        public void Dispose()
        {
            if (messageWindow != null)
            {
                messageWindow.Dispose();
                messageWindow = null;
            }
        }
    }
}
