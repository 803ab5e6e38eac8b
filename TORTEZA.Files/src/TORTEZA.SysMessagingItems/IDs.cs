using System;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>Id of a mailbox of the messaging model; folder and item ids follow</summary>
    [Serializable]
    public class MailboxID
    {
        public string m_strReaderID;
        public string m_strMailboxID;

        public MailboxID(string p_strReaderID, string p_strMailboxID)
        {
            m_strReaderID = p_strReaderID;
            m_strMailboxID = p_strMailboxID;
        }
    }

    [Serializable]
    public class FolderID
    {
        public MailboxID m_objMailboxId;
        public string m_strFolderID;
        public FolderType m_FolderType;

        /// <summary>
        /// Leaves m_objMailboxId null, so reading m_objMailboxId.m_strReaderID on such an instance
        /// throws.
        /// </summary>
        public FolderID() { }

        public FolderID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, FolderType p_FolderType)
        {
            m_objMailboxId = new MailboxID(p_strReaderID, p_strMailboxID);
            m_strFolderID = p_strFolderID;
            m_FolderType = p_FolderType;
        }
    }

    [Serializable]
    public class MailID
    {
        /// <summary>Separator of the parts of a unique id; never occurs in GUIDs or numbers</summary>
        private const char SEP = '#';

        public FolderID m_objFolderID;
        public string m_strMailID;

        public MailID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strMailID)
        {
            // The folder is always tagged FolderTypeGeneric, whatever kind of folder the mail came
            // from.
            m_objFolderID = new FolderID(p_strReaderID, p_strMailboxID, p_strFolderID, FolderType.FolderTypeGeneric);
            m_strMailID = p_strMailID;
        }

        /// <summary>Returns "readerID#mailboxID#folderID#mailID", the string GetMailIDObject parses</summary>
        public string GetUniqueID()
        {
            // string.Join writes null parts as empty strings; for example, ids R, M, null, 7 give
            // "R#M##7".
            return string.Join(SEP.ToString(), m_objFolderID.m_objMailboxId.m_strReaderID, m_objFolderID.m_objMailboxId.m_strMailboxID,
                m_objFolderID.m_strFolderID, m_strMailID);
        }

        /// <summary>Rebuilds a MailID from a string made by GetUniqueID</summary>
        public static MailID GetMailIDObject(string p_strUniqueID)
        {
            // The split keeps at most four parts. A '#' inside the mail id stays in the last part
            // ("R#M#F#a#b" gives mail id "a#b"), but a '#' in any earlier id shifts every part.
            // Fewer than three separators throws IndexOutOfRangeException, and null throws
            // NullReferenceException.
            string[] l_strParts = p_strUniqueID.Split(new char[] { SEP }, 4);
            return new MailID(l_strParts[0], l_strParts[1], l_strParts[2], l_strParts[3]);
        }
    }

    [Serializable]
    public class AttachmentID
    {
        /// <summary>Id of the item holding the attachment (a MailID)</summary>
        public object m_objItemID;
        public string m_strAttachmentID;
        public IPMClassType m_objIPMClassType;

        public AttachmentID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strMailID, string p_strAttachmentID)
        {
            // m_objIPMClassType keeps its default, IPM_Note, when this constructor is called on
            // its own.
            m_objItemID = new MailID(p_strReaderID, p_strMailboxID, p_strFolderID, p_strMailID);
            m_strAttachmentID = p_strAttachmentID;
        }

        public AttachmentID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strMailID, string p_strAttachmentID,
            IPMClassType p_objIPMClassType)
            : this(p_strReaderID, p_strMailboxID, p_strFolderID, p_strMailID, p_strAttachmentID)
        {
            m_objIPMClassType = p_objIPMClassType;
        }
    }

    [Serializable]
    public class AppointmentID
    {
        public FolderID m_objFolderID;
        public string strCalendarID;
    }

    [Serializable]
    public class ContactID
    {
        public FolderID m_objFolderID;
        public string strContactID;
    }

    [Serializable]
    public class TaskID
    {
        public FolderID m_objFolderID;
        public string strTaskID;
    }

    [Serializable]
    public class JournalID
    {
        public FolderID m_objFolderID;
        public string strJournalID;
    }

    [Serializable]
    public class DistributionListID
    {
        public FolderID m_objFolderID;
        public string strDistributionListID;
    }

    [Serializable]
    public class NoteID
    {
    }
}
