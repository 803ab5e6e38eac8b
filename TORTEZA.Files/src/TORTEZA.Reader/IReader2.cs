/*
 * Extends the reader contract to calendar, contact, task, journal, note and distribution-list
 * items. It also defines an abstract factory and the parameter classes used to create readers.
 * Every new Get method takes a GetParams, so filters and mode travel with each call. Single-item
 * forms return the item and list forms return a uint, alongside one event per item type.
 * CreateParam and its subclasses carry source and destination paths, a serialization path and an
 * optional session to reuse.
 */
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;

namespace TORTEZA.Reader.Reader2
{
    /// <summary>
    /// Each delegate hands the host one item of its type.
    /// </summary>
    public delegate void CalendarFound(AppointmentItem p_objAppointment);
    public delegate void ContactFound(ContactItem p_objContact);
    public delegate void TaskFound(TaskItem p_objTask);
    public delegate void NoteFound(NoteItem p_objNote);
    public delegate void JournalFound(JournalItem p_objJournal);
    public delegate void DistributionListFound(DistListItem p_objDistList);

    /// <summary>Second reader contract: calendar, contact, task, journal, note and distribution-list items</summary>
    public interface IReader2 : IReader
    {
        event CalendarFound eventCalendarFound;
        event ContactFound eventContactFound;
        event TaskFound eventTaskFound;
        event NoteFound eventNoteFound;
        event JournalFound eventJournalFound;
        event DistributionListFound eventDistListFound;

        /// <summary>
        /// These overloads sit beside IReader's GetFolderItems, GetMail and GetMailList and add a
        /// GetParams argument.
        /// </summary>
        uint GetFolderItems(GetParams p_objGetParam, FolderID p_objFolderID);
        Mail GetMail(GetParams p_objParams, MailID p_objMailID);
        uint GetMailList(GetParams p_objParams, MailID[] p_objMailIDs);
        AppointmentItem GetCalendar(GetParams p_objParams, AppointmentID p_objCalendarID);
        uint GetCalendarList(GetParams p_objParams, AppointmentID[] p_objCalendarIDs);
        ContactItem GetContact(GetParams p_objParams, ContactID p_objContactID);
        uint GetContactList(GetParams p_objParams, ContactID[] p_objContactIDs);
        TaskItem GetTask(GetParams p_objParams, TaskID p_objTaskID);
        uint GetTaskList(GetParams p_objParams, TaskID[] p_objTaskIDs);
        JournalItem GetJournal(GetParams p_objParams, JournalID p_objJournalID);
        uint GetJournalList(GetParams p_objParams, JournalID[] p_objJournalIDs);
        NoteItem GetNote(GetParams p_objParams, NoteID p_objNoteID);
        uint GetNoteList(GetParams p_objParams, NoteID[] p_objNotesIDs);
    }

    /// <summary>Creates reader instances; a plug-in derives from it</summary>
    public abstract class IReaderFactory2
    {
        /// <summary>
        /// Two overloads. One takes a CreateParam, or a subclass such as NSFCreateParam or
        /// DeSerialiseParams, and returns an IReader2. The other takes plain paths and returns an
        /// IReader. Both take p_strKey.
        /// </summary>
        public abstract IReader2 CreateInstance(CreateParam p_objCreateParams, string p_strKey);
        public abstract IReader CreateInstance(string p_strSourcePath, string p_strDestFolderPath, string p_strKey);
    }

    /// <summary>Settings of a new reader</summary>
    public class CreateParam
    {
        public string m_strSourcePath;
        public string m_strDestinationPath;
        public string m_strDeSerialiseFilePath;
        public bool m_IsDemoVersion;
        /// <summary>Notes session to reuse (Domino.NotesSession)</summary>
        public object m_objSession;
    }

    /// <summary>Settings of a new NSF reader, local or on a Domino server</summary>
    public class NSFCreateParam : CreateParam
    {
        /// <summary>
        /// Added to the inherited CreateParam fields to choose a server and supply its name and
        /// client password.
        /// </summary>
        public bool IsDominoServer { get; set; }
        public string DominoSereverName { get; set; }
        public string DominoClientPassword { get; set; }
    }

    /// <summary>Settings of a reader restored from a file written by Serialize</summary>
    public class DeSerialiseParams : CreateParam
    {
        /// <summary>
        /// This field is separate from the inherited m_strDeSerialiseFilePath. The two names differ
        /// only in the case of one letter, and each holds its own value.
        /// </summary>
        public string m_strDeserialiseFilePath;
    }
}
