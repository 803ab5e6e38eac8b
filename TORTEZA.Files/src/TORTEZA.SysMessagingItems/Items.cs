using System;
using System.Collections;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>Mailbox a reader reports, as are folders and items (mail, attachment, appointment, contact, task, journal, distribution list, note)</summary>
    [Serializable]
    public class Mailbox
    {
        public MailboxID m_objMailboxID;
        public string m_strMailboxName;

        public Mailbox(MailboxID p_objMailboxID, string p_strMailboxName)
        {
            m_objMailboxID = p_objMailboxID;
            m_strMailboxName = p_strMailboxName;
        }
    }

    [Serializable]
    public class Folder
    {
        public FolderID m_objFolderID;
        public string m_folderPath;
        public string m_strMailboxName;
        public string m_strFolderName;
        public string m_parentFolderID;
        public FolderType m_FolderType;
        public bool m_isSystemFolder;
        public int FolderItemCount { get; set; }
    }

    [Serializable]
    public class Mail
    {
        public Hashtable m_objCustomPropertiesHash;
        public IPMClassType m_objIPMClassType;
        public MailID m_objMailID;
        /// <summary>Same value as m_objMailID</summary>
        public MailID m_objMail_ID { get { return m_objMailID; } set { m_objMailID = value; } }
        public string m_strEMLFilePath;
        public string m_strFolderPath;
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string ReplyTo { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        /// <summary>
        /// Conversion.EmlToMailObject writes 0 for HTML and 1 for plain text. A mail with neither
        /// body also stays at 0.
        /// </summary>
        public int BodyFormat { get; set; }
        /// <summary>
        /// Holds the code page of the MIME charset. It stays 0 when the charset is missing or
        /// unknown to Encoding.GetEncoding.
        /// </summary>
        public int InternetCodepage { get; set; }
        public string TransportMessageHeader { get; set; }
        public string InternetMessageID { get; set; }
        public string MessageClass { get; set; }
        public string IPMClass { get; set; }
        public string MD5 { get; set; }
        public int Size { get; set; }
        /// <summary>
        /// Taken from the Importance header: a number is kept as written; otherwise "high" gives 2,
        /// "normal" gives 1 and anything else gives 0.
        /// </summary>
        public int Importance { get; set; }
        public bool UnRead { get; set; }
        /// <summary>
        /// EmlToMailObject fills CreationTime, SentOn, ReceivedDateTime and LastModificationTime
        /// from the same Date header value.
        /// </summary>
        public DateTime CreationTime { get; set; }
        public DateTime SentOn { get; set; }
        public DateTime ReceivedDateTime { get; set; }
        public DateTime LastModificationTime { get; set; }
        /// <summary>
        /// Holds Attachment objects, with regular attachments listed before related (inline) items.
        /// </summary>
        public ArrayList Attachments { get; set; }
    }

    [Serializable]
    public class Attachment
    {
        public AttachmentID Attachment_ID { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public string Extension { get; set; }
        /// <summary>
        /// For entries listed by EmlToMailObject this is only the intended path, and the file may
        /// not exist yet; getAttachmentFromID is what writes it.
        /// </summary>
        public string PathName { get; set; }
        public string ContentID { get; set; }
        /// <summary>
        /// When a file is written, this is filled from an int cast of the file length, so it holds
        /// sizes up to int.MaxValue bytes.
        /// </summary>
        public int FileSize { get; set; }
        /// <summary>
        /// Holds the whole content in memory. It stays null when the attachment filter has
        /// ExcludeAll set.
        /// </summary>
        public byte[] AsArray { get; set; }
        /// <summary>
        /// The EML helpers in Conversion set this to true for regular attachments as well as for
        /// related items.
        /// </summary>
        public bool Hidden { get; set; }
        public bool AttachmentContactPhoto { get; set; }
    }

    [Serializable]
    public class AppointmentItem
    {
        public AppointmentID Appointment_ID { get; set; }
        public IPMClassType m_objIPMClassType;
        public string FolderPath { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Organizer { get; set; }
        public string SenderName { get; set; }
        public string To { get; set; }
        public string BCC { get; set; }
        public string RequiredAttendees { get; set; }
        public string OptionalAttendees { get; set; }
        public string Resources { get; set; }
        public string Location { get; set; }
        public string Categories { get; set; }
        public string ICSPath { get; set; }
        public string TimeZone { get; set; }
        public string StartTimeZone { get; set; }
        public string StartTimeZoneOffset { get; set; }
        public string EndTimeZone { get; set; }
        public string EndTimeZoneOffset { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int Duration { get; set; }
        public int Size { get; set; }
        public int BusyStatus { get; set; }
        public int Sensitivity { get; set; }
        public int Importance { get; set; }
        public int NetMeetingType { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public bool ReminderSet { get; set; }
        public bool IsOnlineMeeting { get; set; }
        public bool AllDayEvent { get; set; }
        public AppoinmentType AppoinmentType { get; set; }
        public bool IsRecurring { get; set; }
        /// <summary>0 daily, 1 weekly, 2 monthly, 3 yearly, 4 custom (as RecType)</summary>
        public int RecurrenceType { get; set; }
        public Recurrence RecurrenceObject { get; set; }
        /// <summary>Readable text of RecurrenceObject (set by MailManipulator.SetRecurrenceString)</summary>
        public string RecurrenceString { get; set; }
        public ArrayList Attachments { get; set; }
    }

    [Serializable]
    public class ContactItem
    {
        public ContactID Contact_ID { get; set; }
        public string FolderPath { get; set; }
        public string FullName { get; set; }
        public string Email1Address { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string BusinessAddress { get; set; }
        public string JobTitle { get; set; }
        public string CompanyName { get; set; }
        public string Location { get; set; }
        public string Categories { get; set; }
        /// <summary>
        /// A contact with no birthday keeps default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public DateTime Birthday { get; set; }
    }

    [Serializable]
    public class TaskItem
    {
        public Hashtable m_objCustomPropertiesHash;
        public TaskID Task_ID { get; set; }
        public IPMClassType m_objIPMClassType;
        public string FolderPath { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string SenderName { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string Categories { get; set; }
        public int Importance { get; set; }
        public int Priority { get; set; }
        public Status Status { get; set; }
        public bool ReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime DateCompleted { get; set; }
        public ArrayList Attachments { get; set; }
    }

    [Serializable]
    public class JournalItem
    {
        public JournalID Journal_ID { get; set; }
        public IPMClassType m_objIPMClassType;
        public string FolderPath { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public string Categories { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime Start { get; set; }
        public DateTime LastModificationTime { get; set; }
        public int Size { get; set; }
        public ArrayList Attachments { get; set; }
    }

    [Serializable]
    public class DistListItem
    {
        public DistributionListID DistList_ID { get; set; }
        public IPMClassType m_objIPMClassType;
        public string FolderPath { get; set; }
        public string DLName { get; set; }
        public string DisplayNamePrefix { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string Categories { get; set; }
        public int Size { get; set; }
        /// <summary>DistListEntry members</summary>
        public ArrayList Members { get; set; }
    }

    [Serializable]
    public class DistListEntry
    {
        public string Name { get; set; }
        public string EmailID { get; set; }
    }

    [Serializable]
    public class NoteItem
    {
    }
}
