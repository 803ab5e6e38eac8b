/*
 * Adapts an NSF mail-database reader to the IReader and IReader2 interfaces, turning Domino data
 * into the shared mail item model and handing results back through events. A constructor picks the
 * local-file or Domino-server setup, makes an NSFReader, loads the Domino session, and forwards
 * each NSFReader event through a small handler. Scan then raises the mailbox, builds the folder
 * list into m_FolderDict and m_FolderObjDict, and in advanced mode asks NSFReader to fill
 * m_FolderObjDict with each folder's mail entries. The Get methods either call NSFReader again or,
 * after an advanced scan, rebuild Mail objects from the EML paths cached in m_FolderObjDict.
 * Serialize and DeSerialize save and restore that cached state so a later instance can serve
 * requests without scanning again.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;

using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;


namespace TORTEZA.NSFReader
{
    using TORTEZA.Reader;
    using TORTEZA.Reader.Reader2;
    using Logger;
    using SysMessagingItems;
    using TORTEZA.MailExaminerCommon;

    /// <summary>
    /// This is the end user DLL which will be referenced by the toll which will perform the operations available on teh NSF file.
    /// This class contains all the events and call back functions, and calls all the necessary function available in NSFReader
    /// class to perform reading and processing on taregt Nsf file
    /// </summary>
    public class ReadNSF : TORTEZA.Reader.Reader2.IReader2, TORTEZA.Reader.IReader
    {
        #region "--------------- Variable decalaration --------------"

        /// <summary>
        /// This literal holds two backslash characters; getNSFFolders puts it in front of the
        /// mailbox name, so every folder path it builds has the form \\mailbox\folder\.
        /// </summary>
        internal const string MAILBOX_PATH_SEP = "\\\\";
        /// <summary>
        /// A single backslash. It separates the mailbox name from the folder and ends each built
        /// path, and it is also the character getNSFFolders and getParentFolderID split nested
        /// Notes folder names on.
        /// </summary>
        internal const string FOLDER_PATH_SEP = "\\";

        /// <summary>
        /// LogError on this logger is used both for real exceptions and for plain progress notes
        /// such as "Path::" and "in scan", so not every LogError entry marks a failure.
        /// </summary>
        public ExceptionLogger m_objLogFile = new ExceptionLogger("ReadNSF Class");

        /// <summary>
        /// Store th name of this class, this will be appended to all exceptions logged for refrence
        /// </summary>
        public string CLASS_NAME = "ReadNSF Class -> ";

        /// <summary>
        /// Obejct of NSFReader class which is having all the processing logic and functionalities required to read the target NSF file and
        /// give the end user data in respctive formats
        /// </summary>
        private NSFReader m_objNsfReader;

        /// <summary>
        /// Path of the NSF file that is read. Conversion, Serialize and the m_strSrcFilePath
        /// property all use it. RemoveEncryption can swap it for the path of a decrypted copy,
        /// while SrcNSFFile keeps the path given at construction.
        /// </summary>
        private string m_strNSFFile = string.Empty;
        private string m_strDestPath = string.Empty;
        /// <summary>
        /// Root output folder for extracted items. Each constructor makes an "Attachments"
        /// subfolder under it, and every Conversion object is built with it.
        /// </summary>
        private string m_strEmlFolder = string.Empty;

        /// <summary>
        /// Set by LoadDLLOnce. Scan and IReader2.GetFolderItems read its NotesBuildVersion, and
        /// RemoveEncryptionNsfFiles hands it to the decryption helper, so LoadDLLOnce has to run
        /// before any of them.
        /// </summary>
        private Domino.NotesSession m_objNotesSession;

        /// <summary>
        /// Identifies this reader instance. The file-based constructors make a new one, DeSerialize
        /// restores a saved one, and Scan builds the MailboxID from it.
        /// </summary>
        private Guid m_objGuid;

        /// <summary>
        /// Guards additions to m_FolderObjDict while getNSFFolders registers folders.
        /// </summary>
        object m_LockObject = new object();

        private Domino.NotesDatabase NoteDataBase = null;

        /// <summary>
        /// Keeps the source path given to a constructor and is used for the mailbox display name
        /// and each folder's m_strMailboxName. The deserializing constructor never sets it, so it
        /// stays an empty string there.
        /// </summary>
        private string SrcNSFFile = "";
        /// <summary>
        /// Only the server constructor sets this to true, together with the server name and
        /// password below.
        /// </summary>
        private bool m_ISDominoServer;
        private string m_strDominoServerName = "";
        private string m_strDominoClientPassword = "";
        /// <summary>
        /// Copied from the create parameters and passed on to NSFReader.
        /// </summary>
        private bool m_IsDemoVersion;

        /// <summary>
        /// Maps Notes folder or view names, such as "($Inbox)" or "Projects\Alpha", to their
        /// FolderID. NSFReader.getFolders fills it, and getParentFolderID adds placeholder entries
        /// for parents it cannot find.
        /// </summary>
        private Dictionary<string, FolderID> m_FolderDict = new Dictionary<string, FolderID>();
        /// <summary>
        /// Maps folder ID strings to a MailItem whose FolderObj is the Folder raised to callers and
        /// whose MailList maps unique mail IDs to EML file paths. This is the cache that
        /// advanced-scan lookups and Serialize rely on.
        /// </summary>
        private Dictionary<string, MailItem> m_FolderObjDict = new Dictionary<string, MailItem>();
        /// <summary>
        /// Starts as FastScan. Scan and IReader2.GetFolderItems overwrite it, and
        /// IReader.GetFolderItems reuses whatever value was stored last.
        /// </summary>
        private Mode m_Mode = Mode.FastScan;
        /// <summary>
        /// Created by RaiseMailBox during Scan or restored by DeSerialize. getParentFolderID reads
        /// its IDs when it has to invent a parent folder.
        /// </summary>
        private Mailbox m_MailBoxObj;
        /// <summary>
        /// Set only when Scan runs an AdvancedScan, or restored by DeSerialize. When true, the
        /// folder and mail Get methods read from the EML cache instead of querying NSFReader.
        /// </summary>
        private bool m_IsAdvancedScan;

        #endregion

        #region "--------------- Events --------------"

        /// <summary>
        /// Consumer-facing events. The item events are raised by the bridge handlers below when
        /// NSFReader reports an item, while the mailbox, folder, mail, attachment and completion
        /// events are also raised straight from the methods of this class.
        /// </summary>
        public event CalendarFound eventCalendarFound;
        public event ContactFound eventContactFound;
        public event TaskFound eventTaskFound;
        public event NoteFound eventNoteFound;
        public event JournalFound eventJournalFound;
        public event DistributionListFound eventDistListFound;
        public event MailboxFound eGetMailbox;
        public event FolderFound eGetFolder;
        public event MailFound eGetMail;
        public event AttachmentFound eGetAttachment;
        public event UpdatePercentage eGetPercentage;
        public event FolderItemsCompletion eFolderItemsCompletion;
        public event StopProcess eStopProcess;
        public event FolderFoundDel eFolderFound;

        #endregion

        #region "--------------- Delegates implementation --------------"

        /// <summary>
        /// These two delegate types are nested in this class, so outside code names them through
        /// ReadNSF.
        /// </summary>
        public delegate void StopProcess();
        public delegate void FolderFoundDel(Folder objFol);

        #endregion

        #region "--------------- Events Implementation --------------"

        /// <summary>
        /// Bridge handler: NSFReader reports items as object, so this handler casts to the concrete
        /// type before raising the public event. A wrong type, or an exception thrown by a
        /// subscriber, is logged here and does not propagate back into NSFReader.
        /// </summary>
        private void m_objNsfReader_eCalendarFound(object p_obj)
        {
            string methodName = "m_objNsfReader_eCalendarFound()";
            try
            {
                AppointmentItem appointMentObj = (AppointmentItem)p_obj;
                if (eventCalendarFound != null)
                {
                    eventCalendarFound(appointMentObj);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        private void m_objNsfReader_eContactFound(object p_obj)
        {
            string methodName = "m_objNsfReader_eContactFound()";
            try
            {
                ContactItem contactObj = (ContactItem)p_obj;
                if (eventContactFound != null)
                {
                    eventContactFound(contactObj);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        private void m_objNsfReader_eTaskFound(object p_obj)
        {
            string methodName = "m_objNsfReader_eTaskFound()";
            try
            {
                TaskItem taskObj = (TaskItem)p_obj;
                if (eventTaskFound != null)
                {
                    eventTaskFound(taskObj);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        private void m_objNsfReader_eJournalFound(object p_obj)
        {
            string methodName = "m_objNsfReader_eJournalFound()";
            try
            {
                JournalItem journalItemObj = (JournalItem)p_obj;
                if (eventJournalFound != null)
                {
                    eventJournalFound(journalItemObj);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        /// <summary>
        /// Same bridge pattern for mail: the object is cast to Mail and passed to eGetMail. Errors
        /// are logged, never rethrown.
        /// </summary>
        private void m_objNsfReader_eEmailFound(object p_obj)
        {
            string methodName = "m_objNsfReader_eEmailFound()";
            try
            {
                Mail objMail = (Mail)p_obj;
                if (eGetMail != null)
                {
                    eGetMail(objMail);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        private void m_objNsfReader_eDistListFound(object p_obj)
        {
            string methodName = "m_objNsfReader_eDistListFound()";
            try
            {
                DistListItem distlst = (DistListItem)p_obj;
                if (eventDistListFound != null)
                {
                    eventDistListFound(distlst);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        /// <summary>
        /// Passes NSFReader's progress value through unchanged. CopyNsfFiles also raises this event
        /// directly with -100 when it skips the copy.
        /// </summary>
        private void m_objNsfReader_eGetPercent(int p_intPercent)
        {
            string methodName = "m_objNsfReader_eGetPercent()";
            try
            {
                if (eGetPercentage != null)
                {
                    eGetPercentage(p_intPercent);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        /// <summary>
        /// Unlike the item bridges, this handler and the attachment one below have no try block, so
        /// an exception from a subscriber propagates back into NSFReader.
        /// </summary>
        private void m_objNsfReader_OnFolderCompletion(ClsFolderCompletion p_obj)
        {
            if (eFolderItemsCompletion != null)
            {
                eFolderItemsCompletion(p_obj);
            }
        }

        private void m_objNsfReader_OnAttachmentFound(Attachment p_obj)
        {
            if (eGetAttachment != null)
            {
                eGetAttachment(p_obj);
            }
        }
        #endregion

        #region "--------------- Init/Ctr/Dtr --------------- "
        /// <summary>
        /// Constructor for the ReadNSF class
        /// </summary>
        public ReadNSF()
        {
            // This constructor only makes a bare NSFReader. It subscribes to no events and loads
            // no Domino session, so LoadDLLOnce must run before anything that needs
            // m_objNotesSession.
            m_strDominoServerName = string.Empty;
            m_strDominoClientPassword = string.Empty;
            m_objNsfReader = new NSFReader();
        }

        /// <summary>
        /// Overloaded contructor for the ReadNSF class
        /// </summary>
        /// <param name="Params">CreateParam - contains the Nsf path and the destination folder path</param>
        /// <param name="p_Key">Unique key used to start a session</param>
        public ReadNSF(CreateParam Params, string p_Key)
        {
            string methodName = "ReadNSF() [CTR] :";

            try
            {
                // The exception thrown here is caught by the outer catch of this same constructor.
                // An empty key therefore yields an object with no reader configured instead of an
                // exception reaching the caller.
                if (string.IsNullOrEmpty(p_Key))
                {
                    throw new ArgumentNullException(p_Key);
                }
                else
                {
                    try
                    {
                        // Writes the source path to the log. Its own try keeps a logging failure
                        // from stopping construction.
                        m_objLogFile.LogError("ReadNSF", methodName, "Path::" + Params.m_strSourcePath);
                    }
                    catch (Exception ex)
                    {

                        m_objLogFile.LogError(CLASS_NAME, "ReadNSF() [CTR] :", ex);
                    }
                    m_IsDemoVersion = Params.m_IsDemoVersion;
                    m_strEmlFolder = Params.m_strDestinationPath;
                    // The Attachments subfolder is created up front. A failure is logged and
                    // construction carries on.
                    string strTemp = m_strEmlFolder + "\\Attachments";
                    try
                    {
                        if (!Directory.Exists(strTemp))
                        {
                            Directory.CreateDirectory(strTemp);
                        }
                    }

                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                    }

                    m_strNSFFile = Params.m_strSourcePath;
                    // Each new reader gets a new GUID. Scan later uses it as the reader part of
                    // the MailboxID.
                    m_objGuid = Guid.NewGuid();

                    // NSFReader must exist before LoadDLLOnce, because LoadDLLOnce reads the
                    // registry and loads the Domino assembly through it.
                    m_objNsfReader = new NSFReader(Params.m_strSourcePath, m_strEmlFolder, m_objGuid, m_IsDemoVersion);

                    SrcNSFFile = Params.m_strSourcePath;

                    // Loads the Domino session and stores it in m_objNotesSession for later
                    // build-version checks and for decryption.
                    LoadDLLOnce();

                    // Each NSFReader event is routed to a private bridge handler here, so
                    // consumers only ever subscribe to ReadNSF's own events.
                    m_objNsfReader.eEmailFound += new NSFReader.NSFEmailFound(m_objNsfReader_eEmailFound);
                    m_objNsfReader.eCalendarFound += new NSFReader.NSFCalendarFound(m_objNsfReader_eCalendarFound);
                    m_objNsfReader.eTaskFound += new NSFReader.NSFTaskFound(m_objNsfReader_eTaskFound);
                    m_objNsfReader.eContactFound += new NSFReader.NSFContactFound(m_objNsfReader_eContactFound);
                    m_objNsfReader.eDistListFound += new NSFReader.NSFDistListFound(m_objNsfReader_eDistListFound);
                    m_objNsfReader.eJournalFound += new NSFReader.NSFJournalFound(m_objNsfReader_eJournalFound);
                    m_objNsfReader.eGetPercent += new NSFReader.GetPercent(m_objNsfReader_eGetPercent);
                    m_objNsfReader.OnAttachmentFound += new NSFReader.AttachmentFound(m_objNsfReader_OnAttachmentFound);

                    m_objNsfReader.OnFolderCompletion += new NSFReader.FolderCompletion(m_objNsfReader_OnFolderCompletion);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        /// <summary>
        /// Overloaded contructor for the ReadNSF class
        /// </summary>
        /// <param name="Params">CreateParam - contains the Nsf path and the destination folder path</param>
        /// <param name="p_Key">Unique key used to start a session</param>
        /// <param name="p_DominoClientPassword">ClientPassword - contains the password of the client</param>
        public ReadNSF(CreateParam Params, string p_Key, string p_DominoClientPassword)
        {
            string methodName = "ReadNSF() [CTR] :";
            SysToolsInternalLib.LotusNotesReaderClass lnr = null;

            try
            {
                if (string.IsNullOrEmpty(p_Key))
                {
                    throw new ArgumentNullException(p_Key);
                }
                else
                {
                    m_strDominoClientPassword = p_DominoClientPassword;
                    try
                    {
                        // A short-lived helper lnr opens the database with the client password.
                        // The helper is closed again further down, after its temp folder is set,
                        // and the actual reading is left to NSFReader.
                        lnr = new SysToolsInternalLib.LotusNotesReaderClass();
                        m_objLogFile.LogError("ReadNSF", methodName, "Path::" + Params.m_strSourcePath);

                        // A null server name makes the helper open the file at the source path
                        // directly rather than through a server.
                        lnr.Initialize(null, Params.m_strSourcePath, m_strDominoClientPassword);

                    }
                    catch (Exception ex)
                    {

                        m_objLogFile.LogError(CLASS_NAME, "ReadNSF() [CTR] :", ex);
                    }
                    m_IsDemoVersion = Params.m_IsDemoVersion;
                    m_strEmlFolder = Params.m_strDestinationPath;
                    // The temp folder is pointed at the destination path and the helper's database
                    // connection is then closed. Only the password is kept, and it is passed on to
                    // NSFReader below.
                    lnr.TempFolderPath = m_strEmlFolder;
                    lnr.CloseDBConnection();
                    string strTemp = m_strEmlFolder + "\\Attachments";
                    try
                    {
                        if (!Directory.Exists(strTemp))
                        {
                            Directory.CreateDirectory(strTemp);
                        }
                    }

                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                    }

                    m_strNSFFile = Params.m_strSourcePath;
                    m_objGuid = Guid.NewGuid();

                    // This overload of NSFReader also receives the client password, so the reader
                    // can open the database on its own.
                    m_objNsfReader = new NSFReader(Params.m_strSourcePath, m_strEmlFolder, m_objGuid, m_IsDemoVersion, m_strDominoClientPassword);

                    SrcNSFFile = Params.m_strSourcePath;

                    LoadDLLOnce();

                    m_objNsfReader.eEmailFound += new NSFReader.NSFEmailFound(m_objNsfReader_eEmailFound);
                    m_objNsfReader.eCalendarFound += new NSFReader.NSFCalendarFound(m_objNsfReader_eCalendarFound);
                    m_objNsfReader.eTaskFound += new NSFReader.NSFTaskFound(m_objNsfReader_eTaskFound);
                    m_objNsfReader.eContactFound += new NSFReader.NSFContactFound(m_objNsfReader_eContactFound);
                    m_objNsfReader.eDistListFound += new NSFReader.NSFDistListFound(m_objNsfReader_eDistListFound);
                    m_objNsfReader.eJournalFound += new NSFReader.NSFJournalFound(m_objNsfReader_eJournalFound);
                    m_objNsfReader.eGetPercent += new NSFReader.GetPercent(m_objNsfReader_eGetPercent);
                    m_objNsfReader.OnAttachmentFound += new NSFReader.AttachmentFound(m_objNsfReader_OnAttachmentFound);
                    m_objNsfReader.OnFolderCompletion += new NSFReader.FolderCompletion(m_objNsfReader_OnFolderCompletion);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        /// <summary>
        /// Server constructor: same sequence as the password constructor, but it records the Domino
        /// server name, marks the instance as server mode, and opens the helper against that
        /// server.
        /// </summary>
        public ReadNSF(NSFCreateParam Params, string p_Key, string p_DominoServerName, string p_DominoClientPassword)
        {
            string methodName = "ReadNSF() [CTR] :";
            SysToolsInternalLib.LotusNotesReaderClass lnr = null;

            try
            {
                if (string.IsNullOrEmpty(p_Key))
                {
                    throw new ArgumentNullException(p_Key);
                }
                else
                {
                    m_ISDominoServer =true;
                    m_strDominoServerName = p_DominoServerName;
                    m_strDominoClientPassword = p_DominoClientPassword;
                    m_IsDemoVersion = Params.m_IsDemoVersion;

                    try
                    {
                        lnr = new SysToolsInternalLib.LotusNotesReaderClass();
                        m_objLogFile.LogError("ReadNSF", methodName, "Path::" + Params.m_strSourcePath);

                        // The helper is opened on the named server with the given password. The
                        // source path is resolved on that server.
                        lnr.Initialize(p_DominoServerName, Params.m_strSourcePath, p_DominoClientPassword);

                    }
                    catch (Exception ex)
                    {

                        m_objLogFile.LogError(CLASS_NAME, "ReadNSF() [CTR] :", ex);
                    }
                    m_strEmlFolder = Params.m_strDestinationPath;
                    lnr.TempFolderPath = m_strEmlFolder;
                    lnr.CloseDBConnection();
                    string strTemp = m_strEmlFolder + "\\Attachments";
                    try
                    {
                        if (!Directory.Exists(strTemp))
                        {
                            Directory.CreateDirectory(strTemp);
                        }
                    }

                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                    }

                    m_strNSFFile = Params.m_strSourcePath;
                    m_objGuid = Guid.NewGuid();

                    // The server name and password go to NSFReader so that it opens the database
                    // remotely.
                    m_objNsfReader = new NSFReader(Params.m_strSourcePath, m_strEmlFolder, m_objGuid, m_strDominoServerName, m_strDominoClientPassword, m_IsDemoVersion);

                    SrcNSFFile = Params.m_strSourcePath;

                    LoadDLLOnce();

                    // Removing a handler that was never attached has no effect, so these removals
                    // followed by the additions below leave exactly one subscription per event.
                    m_objNsfReader.eEmailFound -= new NSFReader.NSFEmailFound(m_objNsfReader_eEmailFound);
                    m_objNsfReader.eCalendarFound -= new NSFReader.NSFCalendarFound(m_objNsfReader_eCalendarFound);
                    m_objNsfReader.eTaskFound -= new NSFReader.NSFTaskFound(m_objNsfReader_eTaskFound);
                    m_objNsfReader.eContactFound -= new NSFReader.NSFContactFound(m_objNsfReader_eContactFound);
                    m_objNsfReader.eDistListFound -= new NSFReader.NSFDistListFound(m_objNsfReader_eDistListFound);
                    m_objNsfReader.eJournalFound -= new NSFReader.NSFJournalFound(m_objNsfReader_eJournalFound);
                    m_objNsfReader.eGetPercent -= new NSFReader.GetPercent(m_objNsfReader_eGetPercent);
                    m_objNsfReader.OnAttachmentFound -= new NSFReader.AttachmentFound(m_objNsfReader_OnAttachmentFound);
                    m_objNsfReader.OnFolderCompletion -= new NSFReader.FolderCompletion(m_objNsfReader_OnFolderCompletion);

                    m_objNsfReader.eEmailFound += new NSFReader.NSFEmailFound(m_objNsfReader_eEmailFound);
                    m_objNsfReader.eCalendarFound += new NSFReader.NSFCalendarFound(m_objNsfReader_eCalendarFound);
                    m_objNsfReader.eTaskFound += new NSFReader.NSFTaskFound(m_objNsfReader_eTaskFound);
                    m_objNsfReader.eContactFound += new NSFReader.NSFContactFound(m_objNsfReader_eContactFound);
                    m_objNsfReader.eDistListFound += new NSFReader.NSFDistListFound(m_objNsfReader_eDistListFound);
                    m_objNsfReader.eJournalFound += new NSFReader.NSFJournalFound(m_objNsfReader_eJournalFound);
                    m_objNsfReader.eGetPercent += new NSFReader.GetPercent(m_objNsfReader_eGetPercent);
                    m_objNsfReader.OnAttachmentFound += new NSFReader.AttachmentFound(m_objNsfReader_OnAttachmentFound);
                    m_objNsfReader.OnFolderCompletion += new NSFReader.FolderCompletion(m_objNsfReader_OnFolderCompletion);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }

        /// <summary>
        ///  Overloaded contructor for the ReadNSF class
        /// </summary>
        /// <param name="Params">DeserialParam - contains the path of the file holding the serialised reader state</param>
        /// <param name="p_Key">Unique key used to start a session</param>
        /// <param name="srcPath">returns the path from return parameter</param>
        /// <param name="DestPath">returns the path from return parameter</param>
        public ReadNSF(DeSerialiseParams Params, string p_Key, ref string srcPath, ref string DestPath)
        {
            string methodName = "ReadNSF() [CTR] :";
            try
            {
                if (string.IsNullOrEmpty(p_Key))
                {
                    throw new ArgumentNullException(p_Key);
                }
                else
                {

                    // An empty path or a failed DeSerialize returns at once. The instance then has
                    // no NSFReader, and the ref outputs keep the values the caller passed in.
                    if (string.IsNullOrEmpty(Params.m_strDeserialiseFilePath))
                    {
                        return;
                    }
                    // DeSerialize restores m_IsAdvancedScan, the GUID, the mailbox, the folder
                    // cache, the NSF path and the EML folder. Everything below relies on those
                    // restored values.
                    if (!DeSerialize(Params.m_strDeserialiseFilePath))
                    {
                        return;
                    }
                    m_objLogFile.LogError(CLASS_NAME, methodName, "Path::" + Params.m_strSourcePath);

                    // This directory creation is not wrapped in its own try, so a failure here
                    // jumps to the outer catch and skips reader creation and event wiring.
                    string strTemp = m_strEmlFolder + "\\Attachments";

                    if (!Directory.Exists(strTemp))
                    {
                        Directory.CreateDirectory(strTemp);
                    }

                    // Rebuilt with the restored NSF path and GUID, so the new NSFReader keeps the
                    // identity recorded when the state was saved.
                    m_objNsfReader = new NSFReader(m_strNSFFile, m_strEmlFolder, m_objGuid, m_IsDemoVersion);

                    LoadDLLOnce();

                    m_objNsfReader.eEmailFound += new NSFReader.NSFEmailFound(m_objNsfReader_eEmailFound);
                    m_objNsfReader.eCalendarFound += new NSFReader.NSFCalendarFound(m_objNsfReader_eCalendarFound);
                    m_objNsfReader.eTaskFound += new NSFReader.NSFTaskFound(m_objNsfReader_eTaskFound);
                    m_objNsfReader.eContactFound += new NSFReader.NSFContactFound(m_objNsfReader_eContactFound);
                    m_objNsfReader.eDistListFound += new NSFReader.NSFDistListFound(m_objNsfReader_eDistListFound);
                    m_objNsfReader.eJournalFound += new NSFReader.NSFJournalFound(m_objNsfReader_eJournalFound);
                    m_objNsfReader.eGetPercent += new NSFReader.GetPercent(m_objNsfReader_eGetPercent);
                    m_objNsfReader.OnAttachmentFound += new NSFReader.AttachmentFound(m_objNsfReader_OnAttachmentFound);
                    m_objNsfReader.OnFolderCompletion += new NSFReader.FolderCompletion(m_objNsfReader_OnFolderCompletion);

                    // Hands the restored source and destination paths back to the caller through
                    // the ref parameters.
                    srcPath = m_strNSFFile;
                    DestPath = m_strEmlFolder;



                }


            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }
        #endregion

        #region "--------------- Public functions ---------------"

        #region "---------- filter setting function - SetFilter ---------- "
        /// <summary>
        /// This function is provides the filters that need to be applied on Nsf file while processing
        /// </summary>
        /// <param name="p_objFilterOption">FilterOptions - instance of FilterOption(TORTEZA.MailExaminerCommon.FilterOption) holds the filter values provided by the caller</param>
        /// <returns>returns Filter - Obejct of Filter(user defined) which holds the filter values respectively </returns>
        private Filter SetFilter(FilterOption p_objFilterOption)
        {
            // Copies every FilterOption field into a new Filter. A null option yields a default
            // Filter with all item types checked and HTML on, and every other field keeps the
            // Filter default. If an exception occurs partway, the partly filled Filter is still
            // returned.
            string methodName = "SetFilter()";
            Filter objFilter = null;
            try
            {
                if (p_objFilterOption != null)
                {
                    objFilter = new Filter();
                    objFilter.bAllDocument = p_objFilterOption.bAllDocument;
                    objFilter.bIsHTML = p_objFilterOption.bIsHTML;
                    objFilter.bInternetHeader = p_objFilterOption.bInternetHeader;
                    objFilter.bIsEncryption = p_objFilterOption.bIsEncryption;
                    objFilter.bIsDockLink = p_objFilterOption.bIsDockLink;
                    objFilter.bExcludeDelItem = p_objFilterOption.bExcludeDelItem;
                    objFilter.bExcludeSentItem = p_objFilterOption.bExcludeSentItem;

                    objFilter.bIsEmailFilter = p_objFilterOption.bIsEmailFilter;
                    objFilter.bIsCalFilter = p_objFilterOption.bIsCalFilter;
                    objFilter.bIsTaskFilter = p_objFilterOption.bIsTaskFilter;
                    objFilter.bIsJournalFilter = p_objFilterOption.bIsJournalFilter;
                    objFilter.bIsExcludeDupContacts = p_objFilterOption.bIsExcludeDupContacts;
                    objFilter.ObjDateCalFrom = p_objFilterOption.ObjDateCalFrom;
                    objFilter.ObjDateCalTo = p_objFilterOption.ObjDateCalTo;
                    objFilter.ObjDateMailFrom = p_objFilterOption.ObjDateMailFrom;
                    objFilter.ObjDateMailTo = p_objFilterOption.ObjDateMailTo;
                    objFilter.ObjDateTaskFrom = p_objFilterOption.ObjDateTaskFrom;
                    objFilter.ObjDateTaskTo = p_objFilterOption.ObjDateTaskTo;
                    objFilter.ObjDateJournalFrom = p_objFilterOption.ObjJournalFrom;
                    objFilter.ObjDateJournalTo = p_objFilterOption.ObjJournalTo;
                    objFilter.DupContactFields = p_objFilterOption.DupContactFields;

                    // ObjChkItemType must not be null here. If it is, the exception leaves
                    // objFilter without ObjChkItem, which is why Scan fills ObjChkItemType before
                    // calling this method.
                    CheckItemType objCheckItemType = new CheckItemType();
                    objCheckItemType.bCkhCalendar = p_objFilterOption.ObjChkItemType.bCkhCalendar;
                    objCheckItemType.bCkhContact = p_objFilterOption.ObjChkItemType.bCkhContact;
                    objCheckItemType.bCkhJournal = p_objFilterOption.ObjChkItemType.bCkhJournal;
                    objCheckItemType.bCkhMail = p_objFilterOption.ObjChkItemType.bCkhMail;
                    objCheckItemType.bCkhTask = p_objFilterOption.ObjChkItemType.bCkhTask;
                    objCheckItemType.bCkhAll = p_objFilterOption.ObjChkItemType.bChkAll;
                    objFilter.ObjChkItem = objCheckItemType;

                    objFilter.bIsSetSMTP = p_objFilterOption.bIsSetSMTP;
                    objFilter.SMTPFormat = p_objFilterOption.SMTPFormat;
                    objFilter.DomainName = p_objFilterOption.DomainName;
                    objFilter.bIsAddCSV = p_objFilterOption.bIsAddCSV;
                    objFilter.CSVFilePath = p_objFilterOption.CSVFilePath;
                    objFilter.CSVDictionary = p_objFilterOption.CSVDictionary;
                    objFilter.bIsFolderMapping = p_objFilterOption.bIsFolderMapping;
                    objFilter.objMapFoldDictionary = p_objFilterOption.objMapFoldDictionary;
                }
                else
                {
                    // Default filter used for a null option, for example by
                    // IReader.GetFolderItems, which always passes null.
                    objFilter = new Filter();
                    CheckItemType objCheckItemType = new CheckItemType();
                    objCheckItemType.bCkhCalendar = true;
                    objCheckItemType.bCkhContact = true;
                    objCheckItemType.bCkhJournal = true;
                    objCheckItemType.bCkhMail = true;
                    objCheckItemType.bCkhTask = true;
                    objCheckItemType.bCkhAll = true;
                    objFilter.ObjChkItem = objCheckItemType;
                    objFilter.bIsHTML = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return objFilter;
        }
        #endregion

        #region "---------- Public functions for external use ---------- "

        #region "--- loading the required reference in memory to access Domio methods and objects ---- "

        /// <summary>
        /// This function will be used to load the notes assembly (Lotus.Notes.dll) in the runtime.
        /// </summary>
        /// <returns>returns NotesSession - obejct reference of Lotus.Notes.dll and assembly.</returns>
        internal Domino.NotesSession LoadDLLOnce()
        {
            string methodName = "LoadDLLOnce()";
            string inFilePath = string.Empty;
            try

            {
                // NSFReader supplies the install path read from the registry and then loads the
                // Domino assembly from it. On failure the previous m_objNotesSession, possibly
                // null, is returned.
                inFilePath = m_objNsfReader.ReadRegistry();

                m_objNotesSession = m_objNsfReader.LoadDominoAssembly(inFilePath);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return m_objNotesSession;
        }

        /// <summary>
        /// Performs the same two steps as the parameterless overload and returns the stored
        /// session.
        /// </summary>
        internal Domino.NotesSession LoadDLLOnce(string p_DominoClientPassword)
        {
            string methodName = "LoadDLLOnce()";
            string inFilePath = string.Empty;
            try
            {
                inFilePath = m_objNsfReader.ReadRegistry();
                m_objNotesSession = m_objNsfReader.LoadDominoAssembly(inFilePath);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return m_objNotesSession;
        }
        #endregion

        #region "------ function to get Time Zone ------"
        private void ReadSystemTimeZones()
        {
            string methodName = "ReadSystemTimeZones() :";

            try
            {
                // Called by Scan after folder discovery, in advanced mode before the per-folder
                // reads and in fast mode at the end.
                m_objNsfReader.GetAllTimeZones();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }
        #endregion

        #region "-------------------CopyNsfForRemoveEncryption-------------------"

        internal void RemoveEncryption(string p_objFileNames, string Password)
        {
            string methodName = "RemoveEncryption";
            string NsfEncryptedFileName = null;
            try
            {
                // The encrypted NSF is copied first and decryption works on the copy. If the copy
                // was not made, File.Exists fails and m_strNSFFile stays unchanged.
                NsfEncryptedFileName = CopyNsfFiles(p_objFileNames);
                if (!File.Exists(NsfEncryptedFileName))
                    return;
                // From here on, reads and Conversion objects use the copy. Scan also passes this
                // path to NSFReader.
                m_strNSFFile = NsfEncryptedFileName;
                RemoveEncryptionNsfFiles(NsfEncryptedFileName, Password);

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }
        #endregion

        #region "-------------------CopyNsfToThreadTempFolder-------------------"

        private string CopyNsfFiles(string p_strNsfFileName)
        {
            string methodName = "CopyNsfFiles";
            string DriveName = null;
            string strEncryptFolder = null;
            string strDestPath = null;
            string fileName = null;
            bool bCanCopy = false;
            try
            {
                // Copies are placed in an "EncryptFolderName" directory beside the executing
                // assembly, which is created when it is missing.
                strEncryptFolder = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "EncryptFolderName");
                if (!Directory.Exists(strEncryptFolder))
                    Directory.CreateDirectory(strEncryptFolder);

                // The name is the source file name plus a timestamp suffix from getNextSequence,
                // for example "mail_10-15-30.nsf" for a file named mail.nsf. Two copies started
                // within the same second get the same name, and the second File.Copy throws and is
                // logged.
                fileName = Path.GetFileNameWithoutExtension(p_strNsfFileName) + "_" + getNextSequence() + ".nsf";
                strDestPath = strEncryptFolder + "\\" + fileName;
                // The copy goes ahead only if checkFreeSpace reports room for the whole file.
                checkFreeSpace(p_strNsfFileName, out bCanCopy, out DriveName);
                if (bCanCopy)
                {
                    File.Copy(p_strNsfFileName, strDestPath);
                }
                else
                {
                    if (eGetPercentage != null)
                    {
                        // -100 is raised through the percentage event when the copy is skipped for
                        // lack of space.
                        eGetPercentage(-100);
                    }
                    m_objLogFile.LogDebug("Not enough space available in " + DriveName + "Drive.");
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, exp);
            }
            finally
            {
                methodName = null;
                DriveName = null;
                strEncryptFolder = null;
            }
            // The destination path is returned even when nothing was copied or the copy failed, so
            // the caller has to check that the file exists.
            return strDestPath;
        }

        #endregion

        #region "-------------------RemoveEncryptionOperation-------------------"

        private void RemoveEncryptionNsfFiles(string EncryptedNsfFileName, string Password)
        {
            string methodName = "RemoveEncryptionNsfFiles";
            RemoveEncryption objRemoveEncryption = null;
            try
            {
                objRemoveEncryption = new RemoveEncryption();
                // The helper reuses this instance's Notes session, so LoadDLLOnce must have run
                // first. The constructors take care of this.
                objRemoveEncryption._EncryptionNotesSession = m_objNotesSession;
                objRemoveEncryption.removeEncryption(EncryptedNsfFileName, Password);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            finally
            {
                try
                {
                    objRemoveEncryption = null;
                }
                catch (Exception ex)
                {
                }
            }

        }
        #endregion

        #region "-------------------------------checkFreeSpace-----------------------------"
        /// <summary>
        /// Method to check free space to Copy File
        /// </summary>
        private void checkFreeSpace(string f_strNsfFilePath, out bool bCanCopy, out string DriveName)
        {
            string methodName = "checkFreeSpace";
            bCanCopy = false;
            DriveName = null;
            long availableFreeSpace = 0;
            long fileSize = 0;
            try
            {
                // The space check uses the root drive of the application's startup path, for
                // example "C:\".
                DriveName = Path.GetPathRoot(System.Windows.Forms.Application.StartupPath);
                FileInfo f = new FileInfo(f_strNsfFilePath);
                fileSize = f.Length;
                DriveInfo d = new DriveInfo(DriveName);
                availableFreeSpace = d.AvailableFreeSpace;
                // The comparison is strict. A 4 GB file against exactly 4 GB free gives false. Any
                // exception, such as a missing source file, also leaves bCanCopy false.
                if (fileSize < availableFreeSpace)
                {
                    bCanCopy = true;
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, exp);
            }
        }
        #endregion

        #region "-------------------------------getNextSequence-----------------------------"
        private string getNextSequence()
        {
            string methodName = "getNextSequence";
            string strSeqString = null;
            string strDateTime = null;
            try
            {
                // The current time is formatted with the current culture, then spaces become
                // underscores and colons and slashes become hyphens, so a time part of "10:15:30
                // AM" becomes "10-15-30_AM". The result is used in file names.
                strDateTime = System.DateTime.Now.ToString();
                strSeqString = strDateTime.Replace(" ", "_");
                strSeqString = strSeqString.Replace(":", "-");
                strSeqString = strSeqString.Replace("/", "-");
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, exp);
            }
            return strSeqString;
        }
        #endregion

        #region "--------------- GetFolders ---------------"
        /// <summary>
        /// Function used to get the folder list, will also raise the eGetFolder event which provides teh foldet objcect
        /// </summary>
        public bool getNSFFolders(TORTEZA.SysMessagingItems.MailboxID p_objMailBoxId, string p_MailboxName, string p_operation,Filter p_objFilter)
        {
            Domino.NotesView pView = null;
            bool bRetVal = true;
            string methodName = "getNSFFolders()";
            int fcnt = 0;
            try
            {
                // Folder names are copied into a separate list before looping, so
                // getParentFolderID can add placeholder entries to m_FolderDict during the loop
                // without breaking the enumeration.
                ArrayList sortedFolders = new ArrayList();
                m_objLogFile.LogError(CLASS_NAME, methodName, "getFolders() calling");
                // NSFReader returns the name-to-FolderID map and can set bRetVal through the ref
                // argument. A null map ends the method with false.
                m_FolderDict = m_objNsfReader.getFolders(p_objMailBoxId, ref bRetVal);

                if (m_FolderDict == null)
                {
                    m_objLogFile.LogDebug("yes error");
                    return false;
                }

                if (m_FolderDict != null)
                {
                    foreach (string strFolderName in m_FolderDict.Keys)
                    {
                        sortedFolders.Add(strFolderName);
                    }
                }
                // Sorting is ordinal by string, so a parent such as "Projects" comes before
                // "Projects\Alpha".
                sortedFolders.Sort();
                // In "Join" mode, which Scan uses when the thread pool size is 0, an empty folder
                // list makes the method return false. Folder processing still runs.
                if (sortedFolders.Count == 0 && p_operation.Equals("Join"))
                {
                    bRetVal = false;
                }
                
                // Each folder is handled inside its own try block. A failure marks the result
                // false and the loop moves on to the next folder.
                foreach (string str in sortedFolders)
                {
                    fcnt++;

                    try
                    {
                        try
                        {
                            // "($All)" is skipped unless the filter asks for all documents. The
                            // finally block below still runs for it.
                            if (str == "($All)" && p_objFilter != null && !p_objFilter.bAllDocument)
                            {
                                continue;
                            }
                            // The view is opened and then only released in the finally block. A
                            // failure here is ignored and the folder is still registered.
                            pView = m_objNsfReader.m_objNotesDB.GetView(str);
                        }
                        
                        catch (Exception e)
                        {

                        }
                        Folder objFolder = new Folder();
                        objFolder.m_folderPath = str;

                        try
                        {
                            // A missing key leaves m_objFolderID null. The read of its ID further
                            // down then throws and is logged by the per-folder catch.
                            objFolder.m_objFolderID = this.m_FolderDict[str];
                        }
                        catch (Exception e)
                        {
                        }

                        objFolder.m_strMailboxName = Path.GetFileNameWithoutExtension(SrcNSFFile);
                        // Nested names such as "Projects\Alpha" take the last segment, "Alpha", as
                        // their display name, and the part before it, "Projects", is looked up to
                        // find the parent ID. Their path remains the full Notes name.
                        if (str.Contains("\\"))
                        {
                            string strParent = str.Substring(0, str.LastIndexOf("\\"));
                            objFolder.m_strFolderName = str.Substring(str.LastIndexOf('\\') + 1);
                            FolderID objParent = null;
                            // Walks up the path until a known folder is found, or creates a
                            // placeholder for the top segment.
                            objParent = getParentFolderID(strParent);

                            if (objParent != null)
                                objFolder.m_parentFolderID = objParent.m_strFolderID;
                            else m_objLogFile.LogError(CLASS_NAME, methodName, "parent folder is null of folder" + str, null);
                        }
                        else
                        {
                            objFolder.m_strFolderName = str;
                            // System views written as "($Name)" lose their wrapper characters one
                            // trim at a time: "($Inbox)" becomes "($Inbox", then "$Inbox", then
                            // "Inbox".
                            if (objFolder.m_strFolderName.Contains("($") && objFolder.m_strFolderName.Contains(")"))
                            {
                                objFolder.m_strFolderName = objFolder.m_strFolderName.TrimEnd(')');
                                objFolder.m_strFolderName = objFolder.m_strFolderName.TrimStart('(');
                                objFolder.m_strFolderName = objFolder.m_strFolderName.TrimStart('$');
                            }
                            // These three renames turn Notes view names into the usual display
                            // names. They work on the already-trimmed name.
                            if (objFolder.m_strFolderName == "Meetings")
                                objFolder.m_strFolderName = "Calendar";
                            if (objFolder.m_strFolderName == "People")
                                objFolder.m_strFolderName = "Contacts";
                            if (objFolder.m_strFolderName == "Sent")
                                objFolder.m_strFolderName = "Sent Items";
                            // Folder mapping replaces the display name for top-level folders only.
                            // The mapped name also becomes the path, and the parent of a top-level
                            // folder is the mailbox itself.
                            if (p_objFilter.bIsFolderMapping && p_objFilter.objMapFoldDictionary.ContainsKey(objFolder.m_strFolderName))//folder path mapping
                                objFolder.m_strFolderName = p_objFilter.objMapFoldDictionary[objFolder.m_strFolderName];
                            objFolder.m_folderPath = objFolder.m_strFolderName;
                            objFolder.m_parentFolderID = p_objMailBoxId.m_strMailboxID;
                        }
                        // The type is chosen from the original Notes name, not the renamed one.
                        // Any name not listed, including "($All)", is treated as an email folder.
                        switch (str)
                        {
                            case "($People)":
                            case "($Contacts)":
                            case "(Recent Contacts)":
                            case "My Contacts":
                                objFolder.m_FolderType = FolderType.Contact;
                                break;
                            case "Groups":
                                objFolder.m_FolderType = FolderType.ContactGroup;
                                break;
                            case "Calendar":
                            case "($Meetings)":
                                objFolder.m_FolderType = FolderType.Calendar;
                                break;
                            case "($ToDo)":
                                objFolder.m_FolderType = FolderType.Task;
                                break;
                            case "($Journal)":
                                objFolder.m_FolderType = FolderType.Journal;
                                break;
                            case "($All)":
                                objFolder.m_FolderType = FolderType.Email;
                                break;
                            default:
                                objFolder.m_FolderType = FolderType.Email;
                                break;
                        }
                        // This ID becomes the key in m_FolderObjDict, which later lookups by
                        // folder ID use.
                        string strFolderID = objFolder.m_objFolderID.m_strFolderID;
                        MailItem objMailItem = new MailItem();

                        objFolder.m_folderPath = MAILBOX_PATH_SEP + p_MailboxName + FOLDER_PATH_SEP + objFolder.m_folderPath + FOLDER_PATH_SEP;
                        objMailItem.FolderObj = objFolder;
                        lock (m_LockObject)
                        {
                            m_objLogFile.LogInformation("folder id-----" + strFolderID + "  Name= " + str);
                            // Dictionary.Add throws on a duplicate folder ID. The per-folder catch
                            // logs it and sets the overall result to false.
                            m_FolderObjDict.Add(strFolderID, objMailItem);
                        }
                        // Every folder gets the same value: the current number of entries in
                        // m_FolderDict, which may have grown through placeholders, minus one.
                        objFolder.FolderItemCount = m_FolderDict.Count - 1;
                        if (eGetFolder != null)
                        {
                            // Folders whose Notes names appear in this list are flagged as system
                            // folders. All others are flagged as user folders. The flag is only
                            // set when a folder subscriber exists.
                            if (str == "($Sent)" || str == "($Inbox)" || str == "($Trash)" || str == "($Alarms)"
                                || str == "($Journal)" || str == "($JunkMail)" || str == "($Drafts)" || str == "($Meetings)"
                                || str == "($People)" || str == "Groups" || str == "(Groups Calendars)" || str == "(Rules)"
                                || str == "($Inbox-Catagorized1)" || str == "($MAPIUseContacts)" || str == "($ToDo)")
                            {
                                objFolder.m_isSystemFolder = true;
                            }
                            else
                            {
                                objFolder.m_isSystemFolder = false;
                            }

                            eGetFolder(objFolder);
                        }
                        else
                        {
                            m_objLogFile.LogError(CLASS_NAME, methodName, "eGetFolder event is null :", null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // One failing folder makes the whole call return false, but the other
                        // folders are still raised.
                        bRetVal = false;
                        m_objLogFile.LogError(CLASS_NAME, methodName + "[For Loop] :", ex);
                    }
                    finally
                    {
                        // Releases the COM view opened for this folder, including after a continue
                        // or an exception, so COM references do not pile up over the loop.
                        if (pView != null)
                            Marshal.ReleaseComObject(pView);
                        pView = null;
                    }
                }
            }

            catch (Exception ex)
            {

                bRetVal = false;
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);

            }
            return bRetVal;
        }





        /// <summary>
        /// Returns the FolderID of the parent folder
        /// </summary>
        private FolderID getParentFolderID(string p_ParentFolder)
        {
            FolderID objParent = null;

            try
            {
                // Resolves a parent path in three ways: a direct hit in m_FolderDict, a recursive
                // climb to the next ancestor, or, at the top segment, a new FolderID stored under
                // that name. For "A\B\C" with only "A" known, the call for "A\B" returns A's ID.
                if (!string.IsNullOrEmpty(p_ParentFolder))
                {
                    if (m_FolderDict.ContainsKey(p_ParentFolder))
                    {
                        objParent = m_FolderDict[p_ParentFolder];
                    }
                    else if (p_ParentFolder.Contains("\\"))
                    {
                        string strParent = p_ParentFolder.Substring(0, p_ParentFolder.LastIndexOf("\\"));
                        objParent = getParentFolderID(strParent);
                    }
                    else
                    {
                        // The invented parent takes a new GUID as its folder ID and the mailbox
                        // IDs from m_MailBoxObj, so RaiseMailBox must have run first. If it has
                        // not, the exception is swallowed and null is returned.
                        string strFolderID = Guid.NewGuid().ToString();
                        objParent = new FolderID(m_MailBoxObj.m_objMailboxID.m_strReaderID, m_MailBoxObj.m_objMailboxID.m_strMailboxID, strFolderID, FolderType.Email);
                        m_FolderDict.Add(p_ParentFolder, objParent);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            // Null means the parent could not be resolved, and getNSFFolders then logs the orphan
            // folder.
            return objParent;
        }
        #endregion

        #region "---------------- GetMail ---------------"

        /// <summary>
        /// Function used to called to get the mail of given mail id
        /// </summary>
        /// <param name="p_objParams">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objMailID">MailID - instance of TORTEZA.SysMessagingItems.MailID which is to be processed a MailID got from DOM</param>
        /// <returns>returns Mail - instance of TORTEZA.SysMessagingItems.Mail which holds the object model of the mail depending upon the requested MailID instance</returns>
        Mail IReader2.GetMail(GetParams p_objParams, MailID p_objMailID)
        {
            string methodName = "IReader.GetMail()";
            Mail objRetMail = null;
            string strMailID = string.Empty;
            string strFolderID = string.Empty;
            AttachFilterOptions objAttach = null;
            try
            {
                if (p_objParams != null)
                {
                    objAttach = p_objParams.AttachFilter;
                }
                // The mail is looked up in the cache by folder ID plus the unique mail ID. A null
                // MailID or FolderID ends in the catch and returns null.
                strFolderID = p_objMailID.m_objFolderID.m_strFolderID;
                strMailID = p_objMailID.GetUniqueID();
                // Served only from the EML cache, so this returns null unless an advanced scan, or
                // restored state, recorded the mail.
                objRetMail = convertToMail(strMailID, strFolderID, objAttach);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return objRetMail;
        }

        /// <summary>
        /// Funciton used to get the emial for the given array of mail ids
        /// </summary>
        /// <param name="p_objParams">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objMailIDs">MailID[] - arrya of TORTEZA.SysMessagingItems.MailID which is to be processed with fetching each email from the provided Mail ids</param>
        /// <returns>returns count of the mail retrieved</returns>
        uint IReader2.GetMailList(GetParams p_objParams, MailID[] p_objMailIDs)
        {
            string methodName = "IReader.GetMailList()";
            string strFolderID = string.Empty;
            string strMailID = string.Empty;
            uint mailcount = 0;
            AttachFilterOptions objAttach = null;
            try
            {
                // The count returned is the input length, not the number of mails actually found.
                mailcount = (uint)p_objMailIDs.Length;
                if (p_objParams != null)
                {
                    objAttach = p_objParams.AttachFilter;
                }
                foreach (MailID mailid in p_objMailIDs)
                {
                    strFolderID = mailid.m_objFolderID.m_strFolderID;
                    strMailID = mailid.GetUniqueID();
                    // Each result is raised through eGetMail as convertToMail returns it, which is
                    // null for a mail not in the cache. An exception stops the rest of the list.
                    ConversionObj_OnMailFound(convertToMail(strMailID, strFolderID, objAttach));
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return mailcount;
        }
        #endregion

        #region "---------- GetCalendar and List ----------"
        /// <summary>
        /// Function used to render the calendar fromthe given calendar id
        /// </summary>
        /// <param name="p_objParams">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objCalendarID">AppointmentID - instance of TORTEZA.SysMessagingItems.AppointmentID whch holds the appintment value</param>
        /// <returns>returns AppointmentItem - instance of object model AppointmentItem which holds the calendar detail</returns>
        AppointmentItem IReader2.GetCalendar(GetParams p_objParams, AppointmentID p_objCalendarID)
        {
            string methodName = "IReader2.GetCalendar()";
            AppointmentItem objCalItem = null;
            try
            {
                // The mode comes from the parameters. A null parameter object ends in the catch
                // and returns null.
                Mode Mode = p_objParams.EnumMode;
                objCalItem = m_objNsfReader.GetCalendarFromID(p_objCalendarID, false, Mode);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return objCalItem;
        }

        /// <summary>
        /// Function used to render the calendar fromthe given calendar id
        /// </summary>
        /// <param name="p_objParams">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objCalendarIDs">AppointmentID - instance of TORTEZA.SysMessagingItems.AppointmentID whch holds the appintment value</param>
        /// <returns>returns count - count of caledar details rendered of updated</returns>
        uint IReader2.GetCalendarList(GetParams p_objParams, AppointmentID[] p_objCalendarIDs)
        {
            string methodName = "IReader2.GetCalendarList()";
            try
            {
                Mode Mode = p_objParams.EnumMode;
                foreach (AppointmentID calItemId in p_objCalendarIDs)
                {
                    // The list form passes true as the second argument while the single form above
                    // passes false. Results are not collected here.
                    m_objNsfReader.GetCalendarFromID(calItemId, true, Mode);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            // Returns the input length whether or not every item was read.
            return (uint)p_objCalendarIDs.Length;
        }
        #endregion

        #region "---------- GetContact and List ----------"

        /// <summary>
        /// Function used to render the contact details for the provided contact id
        /// </summary>
        /// <param name="p_objParams">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objContactID">ContactID - instance of TORTEZA.SysMessagingItems.ContactID which holds the contact id</param>
        /// <returns>ContactItem - instance of TORTEZA.SysMessagingItems.ContactItem which holds the contact details</returns>
        ContactItem IReader2.GetContact(GetParams p_objParams, ContactID p_objContactID)
        {
            string methodName = "IReader2.GetContact()";
            ContactItem objConItem = null;
            try
            {
                Mode Mode = p_objParams.EnumMode;
                // Unlike GetCalendar, this single-item call passes true as the second argument.
                objConItem = m_objNsfReader.GetContactFromID(p_objContactID, true, Mode);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return objConItem;
        }

        /// <summary>
        /// Function used to render the contact details for the provided contact ids
        /// </summary>
        /// <param name="p_objParams">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objContactIDs">ContactID - array of instance of TORTEZA.SysMessagingItems.ContactID which holds the contact id</param>
        /// <returns>returns count - count of caledar details rendered of updated</returns>
        uint IReader2.GetContactList(GetParams p_objParams, ContactID[] p_objContactIDs)
        {
            string methodName = "IReader2.GetContactList()";
            try
            {
                Mode Mode = p_objParams.EnumMode;
                foreach (ContactID conItemId in p_objContactIDs)
                {
                    m_objNsfReader.GetContactFromID(conItemId, true, Mode);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            // The count is the input length, regardless of failures inside the loop.
            return (uint)p_objContactIDs.Length;
        }

        #endregion

        #region "---------- GetJournal or List ----------"

        JournalItem IReader2.GetJournal(GetParams p_objParams, JournalID p_objJournalID)
        {
            string methodName = "IReader2.GetJournal()";
            JournalItem objJournalItem = null;
            try
            {
                // Journals take no mode argument. The single form passes false and the list form
                // below passes true.
                objJournalItem = m_objNsfReader.GetJournalFromID(p_objJournalID, false);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return objJournalItem;
        }

        uint IReader2.GetJournalList(GetParams p_objParams, JournalID[] p_objJournalIDs)
        {
            string methodName = "IReader2.GetJournalList()";
            try
            {
                foreach (JournalID objJournalItem in p_objJournalIDs)
                {
                    // An exception stops the remaining IDs, but the full length is still returned.
                    m_objNsfReader.GetJournalFromID(objJournalItem, true);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return (uint)p_objJournalIDs.Length;
        }
        #endregion

        #region "---------- GetNote and List ---------- "
        /// <summary>
        /// Will return the note details, currently not in use
        /// </summary>
        /// <param name="p_objParams">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objNoteID">NoteID - instance of TORTEZA.SysMessagingItems.NoteID which holds the unique id of the target mote</param>
        /// <returns>NoteItem - instance of TORTEZA.SysMessagingItems.NoteItem which holds the respctive item detail</returns>
        NoteItem IReader2.GetNote(GetParams p_objParams, NoteID p_objNoteID)
        {
            // Notes are not read by this reader, and both note methods always throw.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Will return the count of note rendered, currently not in use
        /// </summary>
        /// <param name="p_objParams">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objNotesIDs">NoteID[] -  contains Note of TORTEZA.SysMessagingItems.NoteID</param>
        /// <returns>returns count of the notes rendered</returns>
        uint IReader2.GetNoteList(GetParams p_objParams, NoteID[] p_objNotesIDs)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region "-------------- GetTask and List ------------------"
        /// <summary>
        /// Funciton used to render the task detail
        /// </summary>
        /// <param name="p_objParams">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objTaskID">TaskID - instance of TORTEZA.SysMessagingItems.TaskID which holds the task id</param>
        /// <returns>TaskItem - instance of TORTEZA.SysMessagingItems.TaskItem which holds the target task details</returns>
        TaskItem IReader2.GetTask(GetParams p_objParams, TaskID p_objTaskID)
        {
            string methodName = "IReader2.GetTask()";
            TaskItem objTaskItem = null;

            try
            {
                // Same shape as the journal methods: false for a single item, true in the list
                // loop.
                objTaskItem = m_objNsfReader.GetTaskFromID(p_objTaskID, false);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return objTaskItem;
        }

        /// <summary>
        /// Funciton used to render the task detail
        /// </summary>
        /// <param name="p_objParams">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objTaskIDs">TaskID- array of instance of TORTEZA.SysMessagingItems.TaskID which holds the task id</param>
        /// <returns>returns count of task details rendered</returns>
        uint IReader2.GetTaskList(GetParams p_objParams, TaskID[] p_objTaskIDs)
        {
            string methodName = "IReader2.GetTaskList()";

            try
            {
                foreach (TaskID objTask in p_objTaskIDs)
                {
                    m_objNsfReader.GetTaskFromID(objTask, true);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }

            // The input length is returned regardless of how many tasks were read.
            return (uint)p_objTaskIDs.Length;
        }
        #endregion

        #region "------------ GetFolderItems -------------- "

        /// <summary>
        /// Function used to get the folder items of the provided folder depending upon the filters provided
        /// </summary>
        /// <param name="p_objGetParam">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <param name="p_objFolderID">FolderID - instance of TORTEZA.SysMessagingItems.FolderID which holds the folder identity requested for</param>
        /// <returns>count - count of folder item processed</returns>
        uint IReader2.GetFolderItems(GetParams p_objGetParam, FolderID p_objFolderID)
        {
            string methodName = "IReader2.GetFolderItems()";
            Filter objFilter = null;
            string strFolderID = string.Empty;
            uint count = 0;

            Dictionary<string, MailItem> MailItemDic = null;

            AttachFilterOptions objAttach = null;

            try
            {
                // The filter is built before the HTML check because that check reads from it.
                objFilter = SetFilter(p_objGetParam.ObjectFilter);
                // With a Notes build below 359, HTML output and doc links are both switched off
                // for this request.
                if (objFilter.bIsHTML && (m_objNotesSession.NotesBuildVersion < 359))
                {
                    objFilter.bIsHTML = false;
                    objFilter.bIsDockLink = false;

                }


                strFolderID = p_objFolderID.m_strFolderID;

                // The mode is stored in m_Mode, so later IReader.GetFolderItems calls reuse it.
                m_Mode = p_objGetParam.EnumMode;
                if (p_objGetParam != null)
                {
                    objAttach = p_objGetParam.AttachFilter;
                }
                MailItemDic = new Dictionary<string, MailItem>();
                // Without an advanced scan, items are read live through NSFReader. After one, they
                // are rebuilt from the EML cache.
                if (!m_IsAdvancedScan)
                {
                    if (p_objFolderID != null)
                    {
                        string fldID = p_objFolderID.m_strFolderID;
                        // Only folders registered by getNSFFolders or restored by DeSerialize are
                        // read. Any other ID returns 0.
                        if (m_FolderObjDict.ContainsKey(fldID))
                        {
                            MailItem mailitemobj = m_FolderObjDict[fldID];
                            Folder fldObj = mailitemobj.FolderObj;
                            string FolderTagPath = string.Empty;
                            // The Notes folder name is preferred as the tag path, with the built
                            // display path as the fallback when the name is not found.
                            FolderTagPath = GetKeyFromDictionary(p_objFolderID);
                            if (string.IsNullOrEmpty(FolderTagPath))
                            {
                                FolderTagPath = fldObj.m_folderPath;
                            }
                            // Trash and Sent folders are skipped when the filter excludes them,
                            // and the count stays 0.
                            if (!IsFolderExclude(objFilter, p_objFolderID))
                            {
                               count = m_objNsfReader.GetFolderItems(p_objFolderID, objFilter, m_Mode, FolderTagPath, ref MailItemDic, objAttach);
                            }
                        }
                    }
                }
                else
                {
                    // In advanced mode the cached EML files are raised as mail. Filters other than
                    // the attachment filter are not applied on this path.
                    count = convertToMail(p_objFolderID, p_objGetParam);
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            finally
            {
                MailItemDic = null;
            }
            return count;
        }

        private string GetKeyFromDictionary(FolderID p_objFolderID)
        {
            // Reverse lookup: scans m_FolderDict and returns the first name whose value compares
            // equal with == to the given FolderID, or null when none does.
            if (m_FolderDict == null) return null;
           try
            {
            foreach(KeyValuePair<string, FolderID> pair in m_FolderDict)
            {
                if (pair.Value == p_objFolderID)
                    return pair.Key.ToString();
            }
            }
            catch (Exception ex)
            {}
            return null;
        }

        /// <summary>
        /// Funciton to retrieve the email froma  given file path of the folder
        /// </summary>
        /// <param name="p_FolderID">FolderID - instance of TORTEZA.SysMessagingItems.FolderID of the target folder</param>
        /// <param name="p_GetParmsobj">GetParams - contains the Get operation setting, will filter to get the results accordingyl</param>
        /// <returns>returns count of the mail retrieved</returns>
        private uint convertToMail(TORTEZA.SysMessagingItems.FolderID p_FolderID, TORTEZA.MailExaminerCommon.GetParams p_GetParmsobj)
        {
            string methodName = "converToMail";
            Conversion cObj = null;
            int folderItemCount = 0;
            int mailCount = 0;
            string strFolderID = string.Empty;
            AttachFilterOptions objAttach = null;
            try
            {
                // A new Conversion is made per call from the current NSF path and EML folder.
                cObj = new Conversion(m_strNSFFile, m_strEmlFolder);
                if (p_GetParmsobj != null)
                {
                    objAttach = p_GetParmsobj.AttachFilter;
                }
                if (p_FolderID != null)
                {
                    strFolderID = p_FolderID.m_strFolderID;
                    if (m_FolderObjDict.ContainsKey(strFolderID))
                    {
                        MailItem objMailItem = m_FolderObjDict[strFolderID];//Emlproper Path,uniqueEmlId
                        Dictionary<string, string> objEmlDictList = objMailItem.MailList;
                        // The completion count is the number of cached entries, even if some are
                        // not raised.
                        folderItemCount = objEmlDictList.Count;

                        if (folderItemCount != 0)
                        {
                            foreach (string uniqueMailId in objEmlDictList.Keys)
                            {
                                string strEmlpath = objEmlDictList[uniqueMailId];

                                // Each cached EML file is parsed into a Mail with its unique ID. A
                                // failure stops the loop and skips the completion event.
                                Mail curMail = cObj.EmlToMailObject(strEmlpath, uniqueMailId, objAttach);

                                // A mail is only counted when someone is subscribed, so with no
                                // eGetMail subscriber the method returns 0 even for a full folder.
                                if (eGetMail != null)
                                {
                                    eGetMail(curMail);
                                    mailCount++;
                                }
                            }

                        }
                    }
                    // The completion event is raised even when the folder is missing from the
                    // cache, reporting 0 items.
                    if (eFolderItemsCompletion != null)
                    {
                        ClsFolderCompletion objClsFolderCompletion = new ClsFolderCompletion();
                        objClsFolderCompletion.m_objFolderID = p_FolderID;
                        objClsFolderCompletion.m_uiFolderItemsCnt = (uint)folderItemCount;
                        eFolderItemsCompletion(objClsFolderCompletion);
                    }

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, "advance scan ", ex);
            }
            finally
            {
                cObj = null;
            }

            return (uint)mailCount;
        }

        private Mail convertToMail(string p_UniqMailId, string p_FolderID, AttachFilterOptions p_ObjAttach)
        {
            string methodName = "converToMail";
            string mailPath = string.Empty;
            Mail m = null;
            // Shared single-mail path for both GetMail interfaces. It returns null when the folder
            // or mail ID is not in the cache.
            Conversion cObj = new Conversion(m_strNSFFile, m_strEmlFolder);
            Dictionary<string, string> objMailDict = new Dictionary<string, string>();

            try
            {
                if (m_FolderObjDict.ContainsKey(p_FolderID))
                {
                    MailItem objMailItem = m_FolderObjDict[p_FolderID];
                    objMailDict = objMailItem.MailList;

                    if (objMailDict.ContainsKey(p_UniqMailId))
                    {
                        mailPath = objMailDict[p_UniqMailId];
                        m = cObj.EmlToMailObject(mailPath, p_UniqMailId, p_ObjAttach);
                        // The mail ID object is rebuilt from the unique ID string, and the folder
                        // path is taken from the cached Folder.
                        m.m_objMail_ID = MailID.GetMailIDObject(p_UniqMailId);
                        m.m_strFolderPath = objMailItem.FolderObj.m_folderPath;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, "advance scan ", ex);
            }
            finally
            {
                cObj = null;
            }
            return m;
        }
        /// <summary>
        /// Events which will be triggered when the conversion gets over
        /// </summary>
        /// <param name="p_MailObj"></param>
        private void ConversionObj_OnMailFound(Mail p_MailObj)
        {
            // Used by IReader2.GetMailList to raise each converted mail.
            if (eGetMail != null)
            {
                eGetMail(p_MailObj);
            }
        }

        /// <summary>
        /// Events which will be triggered when attachment found in the mail
        /// </summary>
        /// <param name="p_AttachObj"></param>
        private void ConversionObj_OnAttachmentFound(Attachment p_AttachObj)
        {
            // Raises eGetAttachment only when there is a subscriber.
            if (eGetAttachment != null)
            {
                eGetAttachment(p_AttachObj);
            }
        }
        #endregion

        #region "------------- Reset ----------------"
        /// <summary>
        /// This function is used to reset the stop flag to the default
        /// </summary>
        void IReader.Reset()
        {
            string methodName = "Reset";
            try
            {
                // Clears the stop flag that StopProcess sets, so a later scan loop is not ended at
                // once.
                m_objNsfReader.m_bStopFlag = false;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }
        #endregion

        #region "-------------- getAttachment ---------------"

        /// <summary>
        /// This funciton will render the attachment as per the given attachment
        /// </summary>
        /// <param name="p_objAttachmentID">AttachmentID - instance of TORTEZA.SysMessagingItems.AttachmentID whcih holds the required attachment id</param>
        /// <returns>returns instance of the attachment - TORTEZA.SysMessagingItems.Attachment</returns>
        Attachment IReader.GetAttachment(AttachmentID p_objAttachmentID)
        {
            string methodName = "IReader.GetAttachment()";
            Attachment objAttachment = null;
            string strAttachmentID = string.Empty;
            string strMailID = string.Empty;
            string strEmlPath = string.Empty;
            Conversion cObj;
            try
            {
                strAttachmentID = p_objAttachmentID.m_strAttachmentID;
                // Only mail attachments are supported. Any other item ID type throws on this cast
                // and the method returns null.
                MailID objMailID = (MailID)p_objAttachmentID.m_objItemID;
                strMailID = objMailID.GetUniqueID();
                // The EML path is found by searching every cached folder. An empty path skips
                // extraction and null is returned.
                strEmlPath = getEmlPathFromMailId(strMailID);
                cObj = new Conversion(m_strNSFFile, m_strEmlFolder);
                if (!string.IsNullOrEmpty(strEmlPath))
                    objAttachment = cObj.getAttachmentFromID(p_objAttachmentID, strEmlPath);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            finally
            {
                cObj = null;
            }

            return objAttachment;
        }

        private string getEmlPathFromMailId(string p_MailID)
        {
            string methodName = "getEmlPathFromMailId()";
            string strPath = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(p_MailID))
                {
                    if (m_FolderObjDict != null && m_FolderObjDict.Count != 0)
                    {
                        // Linear search over all cached folders. The first folder holding the mail
                        // ID wins, and an empty string is returned if none does.
                        foreach (MailItem mailitemobj in m_FolderObjDict.Values)
                        {
                            Dictionary<string, string> objMailDict = mailitemobj.MailList;
                            if (objMailDict.ContainsKey(p_MailID))
                            {
                                strPath = objMailDict[p_MailID];
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }

            return strPath;
        }

        /// <summary>
        /// This function will render the array of the attachment as per the given attachment ids
        /// </summary>
        /// <param name="p_objAttachmentIds">AttachmentID [] - instance of TORTEZA.SysMessagingItems.AttachmentID whcih holds the required attachment id</param>
        /// <returns>returns count of attachment rendered</returns>
        uint IReader.GetAttachmentsFromAttachmentIds(AttachmentID[] p_objAttachmentIds)
        {
            Conversion cObj = null;
            Attachment att = null;
            uint attachcount = 0;            
            string methodName = "IReader.GetAttachmentsFromAttachmentIds()";
            string emlpath = string.Empty;
            try
            {
                cObj = new Conversion(m_strNSFFile, m_strEmlFolder);
                foreach (AttachmentID attachmntID in p_objAttachmentIds)
                {
                    // The same mail lookup as GetAttachment, repeated for each ID. A non-mail ID
                    // throws and ends the loop.
                    MailID objMailID = (MailID)attachmntID.m_objItemID;
                    string strMailId = objMailID.GetUniqueID();                    
                    emlpath = getEmlPathFromMailId(strMailId);
                    if (!string.IsNullOrEmpty(emlpath))
                        att = cObj.getAttachmentFromID(attachmntID, emlpath);
                    // An attachment is raised and counted only when it has an EML path and there
                    // is a subscriber. Without a subscriber the method returns 0.
                    if (eGetAttachment != null && !string.IsNullOrEmpty(emlpath))
                    {
                        eGetAttachment(att);
                        attachcount++;
                    }    
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return attachcount;
        }
        #endregion

        #region "------------- IReader method prototype's  implementation ---------------"
        uint IReader.GetFolderItems(FolderID p_objFolderID)
        {
            string methodName = "IReader.GetFolderItems()";
            uint retCount = 0;
            try
            {
                if (p_objFolderID != null)
                {
                    string strFolderId = p_objFolderID.m_strFolderID;
                    if (m_FolderObjDict.ContainsKey(strFolderId))
                    {
                        MailItem objMailItem = m_FolderObjDict[strFolderId];
                        Folder fldObj = objMailItem.FolderObj;
                        // Prefers the Notes folder name and falls back to the built folder path
                        // when the name is not found.
                        string strFolderTagPath = GetKeyFromDictionary(p_objFolderID) ?? fldObj.m_folderPath;
                        Dictionary<string, MailItem> mailitemdic = new Dictionary<string, MailItem>();
                        // This interface has no parameters, so live reads use the default filter,
                        // the last stored m_Mode and no attachment filter.
                        if (!m_IsAdvancedScan)
                        {
                            retCount = m_objNsfReader.GetFolderItems(p_objFolderID, SetFilter(null), m_Mode, strFolderTagPath, ref mailitemdic, null);
                        }
                        else
                        {
                            // After an advanced scan, the cached EML files are raised instead.
                            retCount = convertToMail(p_objFolderID, null);                          
                        }
                        mailitemdic = null;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            finally
            {
                // Setting the parameter to null only affects this local copy of the reference.
                p_objFolderID = null;
            }
            return retCount;
        }

        uint IReader.GetAllMailBoxes()
        {
            string methodName = "IReader.GetAllMailBoxes()";

            try
            {
                // Raises the mailbox created by the last Scan or restored by DeSerialize. The
                // method returns 1 even when nothing was raised.
                if (m_MailBoxObj != null)
                {
                    if (eGetMailbox != null)
                    {
                        eGetMailbox(m_MailBoxObj);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return 1;
        }

        uint IReader.GetAllFolders(MailboxID p_objMailBoxId)
        {
            int folderCount = 0;
            string methodName = "IReader.GetAllFolders";
            try
            {
                // Re-raises the folders cached during Scan or restored by DeSerialize, and returns
                // their count whether or not anyone is subscribed.
                if (m_FolderObjDict.Count != 0)
                {
                    folderCount = m_FolderObjDict.Values.Count;
                    foreach (MailItem objMailItem in m_FolderObjDict.Values)
                    {
                        TORTEZA.SysMessagingItems.Folder objFolder = objMailItem.FolderObj;
                        if (eGetFolder != null)
                        {
                            eGetFolder(objFolder);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return (uint)folderCount;
        }

        string IReader.GetReaderSubType()
        {
            // No reader subtype is reported, and the call always throws.
            throw new NotSupportedException();
        }

        #region "--------------- GetMail ---------------"
        Mail IReader.GetMail(TORTEZA.SysMessagingItems.MailID p_objMailId)
        {
            string methodName = "IReader.GetMail()";

            Mail objRetMail = null;
            string folderId = string.Empty;
            string mailId = string.Empty;
            string strMailId = string.Empty;
            try
            {
                // Reads the mail from the EML cache. If it is not cached, setting the ID on the
                // null result throws and null is returned.
                strMailId = p_objMailId.GetUniqueID();
                folderId = p_objMailId.m_objFolderID.m_strFolderID;
                mailId = p_objMailId.m_strMailID;
                objRetMail = convertToMail(strMailId, folderId, null);
                objRetMail.m_objMail_ID = MailID.GetMailIDObject(strMailId);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return objRetMail;
        }

        uint IReader.GetMailList(MailID[] p_objMailId)
        {
            string methodName = "IReader.GetMailList()";
            string folderId = string.Empty;
            string mailId = string.Empty;
            Mail m = null;
            int mailCount = 0;
            try
            {
                // Starts from the input length and subtracts one for each mail missing from the
                // cache. Five IDs with two missing return 3.
                mailCount = p_objMailId.Length;
                foreach (MailID mailid in p_objMailId)
                {
                    folderId = mailid.m_objFolderID.m_strFolderID;
                    mailId = mailid.GetUniqueID();
                    m = convertToMail(mailId, folderId, null);
                    // Missing mails are skipped silently instead of being raised as null.
                    if (m == null)
                    {
                        mailCount--;
                        continue;
                    }
                    m.m_objMail_ID = MailID.GetMailIDObject(mailId);
                    if (eGetMail != null)
                    {
                        eGetMail(m);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return (uint)mailCount;
        }
        #endregion

        /// <summary>
        /// Exposes the same GUID as the m_ReaderGuid property.
        /// </summary>
        public Guid GetReaderGuid()
        {
            return m_objGuid;
        }

        #region "--------------- Scan ---------------"
        bool IReader.Scan(ScanParams p_objScanParams)
        {
            string methodName = "IReader.Scan()";
            bool bRetVal = false;
            MailboxID objMailBoxId = null;
            m_objLogFile.LogError(CLASS_NAME, methodName, "in scan");
            string strOperation;

            // A thread-pool size of 0 selects "Join", which makes getNSFFolders report failure
            // when the database has no folders. Any other size selects "Merge".
            if (p_objScanParams.m_iNumOfThreadsInPool == 0)
            {
                 strOperation = "Join";
            }
            else
            {
                 strOperation = "Merge";
            }
      

           Filter objFilter = null;
            AttachFilterOptions objAttach = null;
            try
            {
                try
                {
                    if (p_objScanParams != null)
                    {
                        // The mode is stored for later GetFolderItems calls as well as for this
                        // scan.
                        m_Mode = p_objScanParams.m_objMode;
                        if (p_objScanParams.m_objGetParams != null)
                        {
                            objAttach = p_objScanParams.m_objGetParams.AttachFilter;
                            // An empty item-type selection is filled from the scan's object list
                            // before SetFilter runs, because SetFilter reads ObjChkItemType.
                            if (p_objScanParams.m_objGetParams.ObjectFilter == null)
                            {
                                p_objScanParams.m_objGetParams.ObjectFilter = new FilterOption();
                                p_objScanParams.m_objGetParams.ObjectFilter.ObjChkItemType = p_objScanParams.m_ObjScanObjectList;
                            }
                            else if (p_objScanParams.m_objGetParams.ObjectFilter.ObjChkItemType == null)
                            {
                                p_objScanParams.m_objGetParams.ObjectFilter.ObjChkItemType = p_objScanParams.m_ObjScanObjectList;
                            }
                            // Both the attachment filter and the item filter come from the same
                            // GetParams.
                            objFilter = SetFilter(p_objScanParams.m_objGetParams.ObjectFilter);

                        }
                        else
                        {
                            objFilter = SetFilter(null);
                        }
                    }
                    else
                    {
                        objFilter = SetFilter(null);
                    }
                    // SMTP address formatting takes precedence over the CSV mapping. With neither
                    // set, a default formatter is installed.
                    if (objFilter.bIsSetSMTP)
                    {
                        m_objNsfReader.m_objSetSMTPFormat = new CheckLDAP.SetSMTPFormat(objFilter.SMTPFormat, objFilter.DomainName, true);
                    }
                    else if (objFilter.bIsAddCSV)
                    {
                        m_objNsfReader.m_objSetSMTPFormat = new CheckLDAP.SetSMTPFormat(objFilter.CSVDictionary, true);
                    }
                    else
                    {
                        m_objNsfReader.m_objSetSMTPFormat = new CheckLDAP.SetSMTPFormat();
                    }
                    m_objLogFile.LogError(CLASS_NAME, methodName, "after set filters");

                    // For encrypted databases a decrypted copy is made first, and NSFReader is
                    // pointed at it before the mailbox ID is built.
                    if (p_objScanParams.m_objGetParams != null && p_objScanParams.m_objGetParams.ObjectFilter != null
                        && p_objScanParams.m_objGetParams.ObjectFilter.bIsEncryption)
                    {
                        this.RemoveEncryption(m_strNSFFile, "");
                        m_objNsfReader.m_strNSFName = m_strNSFFile;
                    }
                    m_objLogFile.LogError(CLASS_NAME, methodName, "Scan started");
                    string strReaderGuid = GetReaderGuid().ToString();

                    // The mailbox ID combines the reader GUID with the hash code of the NSF path
                    // string.
                    objMailBoxId = new MailboxID(strReaderGuid, Convert.ToString(m_strNSFFile.GetHashCode()));

                    if (objMailBoxId != null)
                    {
                        // Creates m_MailBoxObj. getParentFolderID depends on it when it has to
                        // invent parent folders.
                        RaiseMailBox(objMailBoxId);
                    }
                    // Reloads the Domino session before folder discovery and the build-version
                    // checks below.
                    LoadDLLOnce();

                    // The mailbox name passed here includes the file extension, so folder paths
                    // look like \\name.nsf\folder\.
                    bRetVal = getNSFFolders(objMailBoxId, Path.GetFileName(SrcNSFFile),strOperation , objFilter);

                    m_objLogFile.LogError(CLASS_NAME, methodName, "getFolderCompleted ");
                    m_objNsfReader.m_MailBoxName = Path.GetFileName(m_strNSFFile);
                    // With a Notes build below 359, HTML output and doc links are turned off for
                    // the item reads that follow.
                    if (objFilter.bIsHTML && (m_objNotesSession.NotesBuildVersion < 359))
                    {
                        objFilter.bIsHTML = false;

                    }

                    if (objFilter.bIsDockLink && (m_objNotesSession.NotesBuildVersion < 359))
                    {
                        objFilter.bIsDockLink = false;
                    }
                    // Advanced scan: time zones are loaded first, then every folder is read into
                    // m_FolderObjDict, so later Get calls can work from EML files alone.
                    if (p_objScanParams.m_objScanType == ScanType.AdvancedScan)
                    {
                        ReadSystemTimeZones();
                        m_IsAdvancedScan = true;
                        m_objNsfReader.m_CurrentItemCount = 0;
                        if ((m_FolderDict != null))
                        {
                            foreach (string strFolderName in m_FolderDict.Keys)
                            {
                                // A stop request ends the folder loop. The scan-stopped flag is
                                // set to false so the scan reports failure.
                                if (m_objNsfReader.m_bStopFlag)
                                {
                                    m_objNsfReader.m_bIsScanStopped = false;
                                    break;
                                }
                                if (p_objScanParams.m_objGetParams != null)
                                {
                                    // "($All)" is read only when all documents are requested. The
                                    // inner null check covers the case where no filter was built.
                                    if (!(strFolderName == "($All)") || (objFilter == null || objFilter.bAllDocument))
                                    {
                                        if (objFilter != null)
                                        {
                                            FolderID fldID = m_FolderDict[strFolderName];
                                            string strFolderID1 = fldID.m_strFolderID;
                                            if ((fldID != null) && (!IsFolderExclude(objFilter, fldID)))
                                            {
                                                // The shared folder cache is passed by reference,
                                                // the same dictionary that convertToMail and
                                                // Serialize later read EML paths from.
                                                m_objNsfReader.GetFolderItems(fldID, objFilter, m_Mode, strFolderName, ref m_FolderObjDict, objAttach);

                                            }
                                        }
                                        else
                                        {
                                            m_objLogFile.LogError(CLASS_NAME, methodName, "Filter object is null");
                                        }
                                    }
                                }
                            }
                        }
                        // The advanced scan's result is the NSFReader scan-stopped flag rather
                        // than the folder-discovery result.
                        bRetVal = m_objNsfReader.m_bIsScanStopped;
                    }
                    // Returning from inside the try still runs the finally block below, so the
                    // session is closed on this path too.
                    if (!bRetVal)
                    {
                        m_objLogFile.LogDebug("returnning " + bRetVal.ToString());
                        return bRetVal;
                    }

                    // Fast scans load time zones only after folder discovery succeeds.
                    if (!m_IsAdvancedScan)
                    {
                        ReadSystemTimeZones();
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                    m_objLogFile.LogDebug("End of " + methodName);
                }
            }
            finally
            {
                // For every scan type except FastScan, the Notes session is closed and the
                // NSFReader reference is cleared, leaving only the cached folder and mailbox state
                // in this instance.
                if (p_objScanParams.m_objScanType != ScanType.FastScan)
                {
                    m_objNsfReader.CloseSession();
                    m_objNsfReader = null;
                }
            }
            return bRetVal;
        }


        private bool IsFolderExclude(Filter p_objFilter, FolderID p_objFolderId)
        {
            string methodName = "IsFolderExclude";
            bool isExclude = false;
            try
            {
                
                // Exclusion is decided by the Notes folder name found through the reverse lookup.
                // Either flag can exclude a folder on its own.
                if (p_objFilter.bExcludeDelItem && GetKeyFromDictionary(p_objFolderId) == "($Trash)")
                {
                    isExclude = true;
                }
                if (p_objFilter.bExcludeSentItem && GetKeyFromDictionary(p_objFolderId) == "($Sent)")
                {
                    isExclude = true;
                }
                
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            finally
            {
                methodName = null;
                p_objFilter = null;
            }

            return isExclude;
        }
        #endregion

        #region "--------------- Raise mailobject event ---------------"
        internal void RaiseMailBox(MailboxID p_objMailBoxID)
        {
            string methodName = "RaiseMailBox";

            try
            {
                // The mailbox name is the source file name with extension. The object is kept for
                // GetAllMailBoxes, Serialize and getParentFolderID.
                m_MailBoxObj = new Mailbox(p_objMailBoxID, Path.GetFileName(SrcNSFFile));
                if (eGetMailbox != null)
                {
                    eGetMailbox(m_MailBoxObj);
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
        }
        #endregion

        #region "--------------- Serialize ----------------"
        bool IReader.Serialize(string p_strSerialiseFilePath)
        {
            string methodName = "IReader.Scan()";

            // An empty path returns false without touching the file system.
            if (string.IsNullOrEmpty(p_strSerialiseFilePath))
            {
                return false;
            }

            System.IO.Stream openFileStream = null;

            try
            {
                // FileMode.Create overwrites any existing file at the path.
                openFileStream = File.Open(p_strSerialiseFilePath, FileMode.Create);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The write order here (advanced flag, GUID, mailbox, folder cache, NSF path, EML
                // folder) must match DeSerialize exactly. Adding or reordering a field needs the
                // same change in both methods, or older files will fail to load.
                formatter.Serialize(openFileStream, m_IsAdvancedScan);
                formatter.Serialize(openFileStream, m_objGuid);
                formatter.Serialize(openFileStream, m_MailBoxObj);
                formatter.Serialize(openFileStream, m_FolderObjDict);
                formatter.Serialize(openFileStream, m_strNSFFile);
                formatter.Serialize(openFileStream, m_strEmlFolder);
                return true;

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                return false;
            }
            finally
            {
                if (openFileStream != null)
                {
                    openFileStream.Close();
                }
            }
        }
        #endregion

        #region "--------------- DeSerialize ---------------"
        public bool DeSerialize(string p_strDeSerialiseFilePath)
        {
            string methodName = "IReader.Scan()";

            if (string.IsNullOrEmpty(p_strDeSerialiseFilePath))
            {
                return false;
            }

            System.IO.Stream openFileStream = null;
            try
            {
                // These fields are cleared before reading, so a failure partway leaves them null
                // or partly restored and the method returns false.
                m_MailBoxObj = null;
                m_FolderObjDict = null;
                m_strNSFFile = null;
                m_strEmlFolder = null;

                // Reads the values in the same order Serialize wrote them. Each cast throws if the
                // file holds another layout.
                openFileStream = File.Open(p_strDeSerialiseFilePath, FileMode.Open);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                m_IsAdvancedScan = (bool)formatter.Deserialize(openFileStream);
                m_objGuid = (Guid)formatter.Deserialize(openFileStream);
                m_MailBoxObj = (Mailbox)formatter.Deserialize(openFileStream);
                m_FolderObjDict = (Dictionary<string, MailItem>)formatter.Deserialize(openFileStream);
                m_strNSFFile = (string)formatter.Deserialize(openFileStream);
                m_strEmlFolder = (string)formatter.Deserialize(openFileStream);
                return true;

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                return false;
            }
            finally
            {
                if (openFileStream != null)
                {
                    openFileStream.Close();
                }
            }
        }
        #endregion

        #region "--------------- StopProcess ---------------"

        bool IReader.StopProcess()
        {
            string methodName = "StopProcess()";
            try
            {
                // Only sets the flag. The advanced-scan loop in Scan checks it between folders,
                // and Reset clears it.
                m_objNsfReader.m_bStopFlag = true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return true;
        }
        #endregion

        #endregion

        #region "---------- Public properties ----------"
        /// <summary>
        /// Get and set go straight to m_objGuid, the same value GetReaderGuid returns.
        /// </summary>
        Guid IReader.m_ReaderGuid
        {
            get
            {
                return m_objGuid;
            }
            set
            {
                m_objGuid = value;
            }
        }

        /// <summary>
        /// Backed by m_strDestPath, which nothing else in this class reads. Output goes to
        /// m_strEmlFolder instead.
        /// </summary>
        string IReader.m_strDestFolderPath
        {
            get
            {
                return m_strDestPath;
            }
            set
            {
                m_strDestPath = value;
            }
        }

        /// <summary>
        /// Setting this changes the path that Conversion and Serialize use, but not SrcNSFFile or
        /// the path NSFReader already holds.
        /// </summary>
        string IReader.m_strSrcFilePath
        {
            get
            {
                return m_strNSFFile;
            }
            set
            {
                m_strNSFFile = value;
            }
        }

        #endregion

        public uint GetDistributionItemsList(GetParams p_objGetParams, DistributionListID[] p_objMailId)
        {
            // Distribution lists are not read through these methods, and both always throw.
            throw new NotSupportedException();
        }

        public DistListItem GetDistributionList(GetParams p_objGetParams, DistributionListID p_objDistributionListID)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion
    }
}
