using System;
using InTheHand.WindowsCE;

namespace InTheHand.MAPI
{
    /// <summary>
    /// Specifies the cause of notification from MAPI.
    /// </summary>
    internal enum EventType
    {
        /// <summary>New mail item received.</summary>
        NewMail = 0x00000002,
        /// <summary>Mail item was copied.</summary>
        ObjectCopied = 0x00000040,
        /// <summary>Mail item was created.</summary>
        ObjectCreated = 0x00000004,
        /// <summary>Mail item was deleted.</summary>
        ObjectDeleted = 0x00000008,
        /// <summary>Mail item was modified.</summary>
        ObjectModified = 0x00000010,
        /// <summary>Mail item was moved.</summary>
        ObjectMoved = 0x00000020
    };

    /// <summary>
    /// Identifies the status of a message item.
    /// </summary>
    internal enum MSGSTATUS
    {
        //
        // Message Recipient Flags
        //

        /// <summary>
        /// Message is a standard .eml file. ANSI version.
        /// </summary>	
        RECTYPE_SMTP = 0x00020000,
        /// <summary>
        /// Message is a SMS message.
        /// </summary>	
        RECTYPE_SMS = 0x00040000,


        /// <summary>
        /// Message is successfully sent.
        /// </summary>
        SMSSTATUS_SUCCESS = 0x00020000,

        //
        // SYNC-MGR
        //

        /// <summary>Get all types of mail items.</summary>
        RECTYPE_ALLTYPES = (RECTYPE_SMTP | RECTYPE_SMS),

        //
        // Message Flags.
        //

        /// <summary>Download mail item header only.</summary>
        HEADERONLY = 0x00010000,
        /// <summary>
        /// [Receive Only] there is more unreceived data in the
        /// pattachment data blob. When attachment data blobs are created, this is set.
        /// If this flag is still set by the caller, this indicates additional downloads.
        /// </summary>
        PARTIAL_DOWNLOAD = 0x00080000,
        /// <summary>Download partial mail item with PARTIAL_DOWNLOAD flag.</summary>
        PARTIAL = 0x00100000,
        /// <summary>Download only attachments.</summary>
        REMOTE_DOWNLOAD_ATTACH = 0x00200000,
        /// <summary>Downloan mail item header only. Same as HEADERONLY.</summary>
        REMOTE_DOWNLOAD_HEADER = 0x00400000,
        /// <summary>Mail item includes TNEF data.</summary>
        HAS_TNEF = 0x00800000,
        /// <summary>Download TNEF data.</summary>
        REMOTE_DOWNLOAD_TNEF = 0x01000000,
        /// <summary>[Send Only] Item has not-downloaded attachments.</summary>
        GHOSTED_ATTACH = 0x02000000,
        /// <summary>[Receive Only] the item has attachments to download.</summary>
        PENDING_ATTACHMENTS = 0x04000000,
        /// <summary>[Receive Only] the item has MIME text to parse.</summary>
        HAS_PR_CE_MIME_TEXT = 0x08000000,
        /// <summary>[Receive Only] the item has PR_BODY to download.</summary>
        HAS_PR_BODY = 0x10000000,
        /// <summary>[Receive Only] the item has PR_CE_SMIME_TEXT to download.</summary>
        HAS_PR_CE_SMIME_TEXT = 0x20000000,
        /// <summary>
        /// [Receive Only] the item has PR_CE_CRYPT_MIME_TEXT to download. 
        /// </summary>
        HAS_PR_CE_CRYPT_MIME_TEXT = 0x40000000
    }

	/// <summary>
	/// The type of a MAPI property, the low word of its tag.
	/// </summary>
	internal enum MessagePropertyType : short
	{
		Int16 = 0x0002,
		Int32 = 0x0003,
		Single = 0x0004,
		Double = 0x0005,
		Currency = 0x0006,
		AppTime = 0x0007,
		Error = 0x000A,
		Boolean = 0x000B,
		String = 0x001F,
		SysTime = 0x0040,
		Clsid = 0x0048,
		Binary = 0x0102
	}

	/// <summary>
	/// MAPI error codes.
	/// </summary>
	internal static class MAPI_E
	{
		internal const int NOT_FOUND = unchecked((int)0x8004010F);
	}

	/// <summary>
	/// How an attachment holds its data.
	/// </summary>
	internal enum AttachMethod
	{
		ATTACH_BY_VALUE = 1
	}
}
