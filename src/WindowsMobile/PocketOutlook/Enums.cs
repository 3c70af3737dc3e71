using System;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    internal enum AccountProperty : uint
    {
        DisplayName = 0x3001001F,
        DefaultStore = 0x3400000B,
        IpmSubtreeEntryID = 0x35E00102,
        IpmOutboxEntryID = 0x35E20102,
        IpmSentmailEntryID = 0x35E40102,
        IpmWasteBasketEntryID = 0x35E30102,
        IpmDraftsEntryID = 0x81040102,
        IpmInboxEntryID = 0x81060102,
        CEHideFromTodayPage = 0x8115000B,
        CETransportName = 0x8117001F,
        CESignature = 0x8119001F,
        CEUseSignature = 0x811A000B,
        CEUseSignatureReplyForward = 0x811B000B,
        CEDomain = 0x811F001F,
        CECheckInterval = 0x81200003,
        CEFetchSize = 0x81210003,
        CEAttachFetchSize = 0x81220003,
        CEAgeFilter = 0x81230003,
        CESmtpAuthentication = 0x8124000B,
        CEIncomingServer = 0x8125001F,
        CEOutgoingServer = 0x8126001F,
        CEConnectionGuid = 0x81270048,
        CERequireSsl = 0x8128000B,
        SenderEmailAddress = 0x0C1F001F
    }

    /// <summary>
    /// The current status of the specified user with regards
    /// to an organizer's appointment.
    /// </summary>
    public enum BusyStatus : int
    {
        /// <summary>
        /// The user is free.
        /// </summary>
        Free = 0,
        /// <summary>
        /// The user is tentatively scheduled.
        /// </summary>
        Tentative = 1,
        /// <summary>
        /// The user is busy.
        /// </summary>
        Busy = 2,
        /// <summary>
        /// The user is out of the office.
        /// </summary>
        OutOfOffice = 3
    }

    /// <summary>
    /// The view mode.
    /// </summary>
    public enum CalendarView : int
    {
        /// <summary>
        /// Agenda view.
        /// </summary>
        Agenda = 97,
        /// <summary>
        /// Day view.
        /// </summary>
        Day = 100,
        /// <summary>
        /// Week view.
        /// </summary>
        Week = 119,
        /// <summary>
        /// Month view.
        /// </summary>
        Month = 109,
        /// <summary>
        /// Year view.
        /// </summary>
        Year = 121,
        /// <summary>
        /// Lunar view.
        /// </summary>
        Lunar = 108
    }

    /// <summary>
    /// One or more enumerators defining the days of the week. This enumerator supports
    /// combinations using the bitwise OR operator.
    /// </summary>
    [Flags]
    public enum DaysOfWeek : int
    {
        /// <summary>
        /// Sunday.
        /// </summary>
        Sunday = 1,
        /// <summary>
        /// Monday.
        /// </summary>
        Monday = 2,
        /// <summary>
        /// Tuesday.
        /// </summary>
        Tuesday = 4,
        /// <summary>
        /// Wednesday.
        /// </summary>
        Wednesday = 8,
        /// <summary>
        /// Thursday.
        /// </summary>
        Thursday = 16,
        /// <summary>
        /// Friday.
        /// </summary>
        Friday = 32,
        /// <summary>
        /// Saturday.
        /// </summary>
        Saturday = 64
    }

    /// <summary>
    /// State of the item in a POOM store.
    /// </summary>
    public enum DownloadState : int
    {
        /// <summary>
        /// Item contains only header information.
        /// </summary>
        HeaderOnly = 0,
        /// <summary>
        /// Item has been completely downloaded from the desktop.
        /// </summary>
        FullItem = 1,
        /// <summary>
        /// Item has been partially downloaded.
        /// </summary>
        Partial = 2
    }

    internal enum FolderType : short
    {
        Calendar = 0x09,
        Contact = 0x0A,
        Task = 0x0D,
        Infrared = 0x66
    }

    /// <summary>
    /// The significance level of the item.
    /// </summary>
    public enum Importance : int
    {
        /// <summary>
        /// The item has low importance.
        /// </summary>
        Low = 0,
        /// <summary>
        /// The item has normal importance.
        /// </summary>
        Normal = 1,
        /// <summary>
        /// The item has High importance.
        /// </summary>
        High = 2
    }

    public enum ItemType : int
    {
        Appointment = 0x01,
        Contact = 0x02,
        Task = 0x03
    }

    /// <summary>
    /// The active status of the meeting.
    /// </summary>
    public enum MeetingStatus : int
    {
        /// <summary>
        /// Appointment is not a meeting.
        /// </summary>
        NotMeeting = 0,
        /// <summary>
        /// Appointment is a meeting.
        /// </summary>
        Meeting = 1,
        /// <summary>
        /// Appointment is a meeting and has been accepted.
        /// </summary>
        MeetingAccepted = 3,
        /// <summary>
        /// Appointment is a meeting that has been canceled by the organizer.
        /// </summary>
        MeetingCanceled = 7
    }

    internal enum MessageProperty : uint
    {
        Null = 0x00000001,
        ContentLength = 0x00090003,
        ContentLengthEx = 0x81080003,
        Importance = 0x00170003,
        Priority = 0x00260003,
        Security = 0x00340003,
        OriginalSensitivity = 0x002E0003,

        EntryID = 0x0FFF0102,
        ParentEntryID = 0x0E090102,
        LastModificationTime = 0x30080040,
        MessageClass = 0x001A001F,
        MessageFlags = 0x0E070003,
        MessageSize = 0x0E080003,
        MessageStatus = 0x0E170003,
        RecipientType = 0x0C150003,
        DisplayName = 0x3001001F,
        SenderName = 0x0C1A001F,
        SenderEmailAddress = 0x0C1F001F,
        Body = 0x1000001F,
        MessageDeliveryTime = 0x0E060040,
        Subject = 0x0037001F,
        RowID = 0x30000003,
        AddressType = 0x3002001F,
        EmailAddress = 0x3003001F,
        AttachmentFilename = 0x3704001F,
        AttachmentMethod = 0x37050003,
        AttachmentDataBin = 0x37010102,
        AttachmentSize = 0x0E200003,
        AttachmentNumber = 0x0E210003,
        HasAttachments = 0x0E1B000B,
        SubjectPrefix = 0x003D001F,
        ServiceName = 0x3D09001F,
        CEMimeText = 0x81030102
    }

    /// <summary>
    /// Specifies a month.
    /// </summary>
    public enum Month : int
    {
        /// <summary>
        /// No month.
        /// </summary>
        None = 0,
        /// <summary>
        /// January.
        /// </summary>
        January = 1,
        /// <summary>
        /// Febrary.
        /// </summary>
        Febrary = 2,
        /// <summary>
        /// March.
        /// </summary>
        March = 3,
        /// <summary>
        /// April.
        /// </summary>
        April = 4,
        /// <summary>
        /// May.
        /// </summary>
        May = 5,
        /// <summary>
        /// June.
        /// </summary>
        June = 6,
        /// <summary>
        /// July.
        /// </summary>
        July = 7,
        /// <summary>
        /// August.
        /// </summary>
        August = 8,
        /// <summary>
        /// September.
        /// </summary>
        September = 9,
        /// <summary>
        /// October.
        /// </summary>
        October = 10,
        /// <summary>
        /// November.
        /// </summary>
        November = 11,
        /// <summary>
        /// December.
        /// </summary>
        December = 12
    }

    /// <summary>
    /// Represents the method that will handle the ItemAdded, ItemChanged
    /// and ItemRemoved events of a <see cref="Folder"/>.
    /// </summary>
    /// <param name="sender">The Folder where the event occurred.</param>	
    /// <param name="e">A <see cref="PimItemEventArgs"/> that contains the event data.</param>	
    public delegate void PimItemEventHandler(object sender, PimItemEventArgs e);

    /// <summary>
    /// Represents the method that will handle the Select event of a <see cref="PimCommand"/>.
    /// </summary>
    /// <param name="sender">The PimCommand that received the command.</param>
    /// <param name="e">A <see cref="PimEventArgs"/> that contains the event data.</param>
    public delegate void PimEventHandler(object sender, PimEventArgs e);

    internal enum RecipientCollectionType
    {
        To = 1,
        Cc = 2,
        Bcc = 3,
        ReplyTo = 4
    }

    /// <summary>
    /// Identifies the recurrence type of an appointment.
    /// </summary>
    public enum RecurrenceType : int
    {
        /// <summary>
        /// Not a recurring appoint.
        /// </summary>
        NoRecurrence = -1,
        /// <summary>
        /// Daily recurring appointment.
        /// </summary>
        Daily = 0,
        /// <summary>
        /// Weekly recurring appointment.
        /// </summary>
        Weekly = 1,
        /// <summary>
        /// Monthly recurring appointment.
        /// </summary>
        Monthly = 2,
        /// <summary>
        /// Monthly recurring appointment that recurs on the same nth day of the month.
        /// </summary>
        MonthByNumber = 3,
        /// <summary>
        /// Yearly recurring appointment.
        /// </summary>
        Yearly = 5,
        /// <summary>
        /// Yearly recurring appointment that recurs on the same nth day of the specified month.
        /// </summary>
        YearByNumber = 6
    }

    [Flags]
    internal enum ReminderOptions
    {
        Led = 0x00000001,
        Vibrate = 0x00000002,
        Dialog = 0x00000004,
        Sound = 0x00000008,
        Repeat = 0x00000010
    }

    /// <summary>
    /// The privacy level of a calendar item.
    /// </summary>
    public enum Sensitivity : int
    {
        /// <summary>
        /// The item has normal privacy.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// The item has personal privacy.
        /// </summary>
        Personal = 1,
        /// <summary>
        /// The item has private privacy.
        /// </summary>
        Private = 2,
        /// <summary>
        /// The item has confidential privacy.
        /// </summary>
        Confidential = 3
    }

    /// <summary>
    /// Specifies a week of the month.
    /// </summary>
    public enum WeekOfMonth
    {
        /// <summary>
        /// No occurrence.
        /// </summary>
        None = -1,
        /// <summary>
        /// The first occurrence.
        /// </summary>
        First = 1,
        /// <summary>
        /// The second occurrence.
        /// </summary>
        Second = 2,
        /// <summary>
        /// The third occurrence.
        /// </summary>
        Third = 3,
        /// <summary>
        /// The fourth occurrence.
        /// </summary>
        Fourth = 4,
        /// <summary>
        /// The last occurrent.
        /// </summary>
        Last = 5			// last occurrence
    }
}
