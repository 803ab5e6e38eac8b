/*
 * Opens Lotus Notes databases through the Domino COM interop, either from a local NSF path or from
 * a named Domino server. ReadRegistry returns the registered CurVer value, which has the same form
 * as the version keys in LoadDominoAssembly's switch. LoadDominoAssembly loads the matching
 * Interop.Domino.dll and creates the one static NotesSession that every instance shares.
 * initialiseNotesDB then opens the database on that session, and CloseSession releases both COM
 * objects. The constructors choose local or server mode, the password, demo mode and LDAP address
 * rewriting, and the later steps read those choices.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config; 

namespace TORTEZA.NSFReader 
{
    public partial class NSFReader
    {
        /// <summary>
        /// Verbatim strings: the mailbox separator is two backslash characters and the folder
        /// separator is one.
        /// </summary>
        internal const string MAILBOX_PATH_SEP = @"\\";
        internal const string FOLDER_PATH_SEP = @"\";
        
        #region "Notes Parameters"
        static public Logger.ExceptionLogger m_objLogFile = new Logger.ExceptionLogger("NsfReader Class");
        public string CLASS_NAME = "NsfReader Class -> ";

        /// <summary>
        /// Static, so one Notes session is shared by every NSFReader in the process, and releasing
        /// it in CloseSession affects all of them.
        /// </summary>
        static public Domino.NotesSession m_lotusNotesSession;
        public Domino.NotesDatabase m_objNotesDB;
        /// <summary>
        /// Keys are compared ordinal and case-insensitive, so keys that differ only in letter case
        /// find the same entry.
        /// </summary>
        private Hashtable m_objHashTimeZone = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private ArrayList m_objListOfAppt = new ArrayList();
        private ArrayList m_objListOfToDoUNID = new ArrayList();
        private System.Random m_objRandom = new Random();
        public string m_strNSFName = string.Empty;
        private string m_domainName = string.Empty;
        private string m_strEmlFolder = string.Empty;
        private int m_siAttachCnt;
        internal int m_intTotalItemCount;
        internal int m_CurrentItemCount;
        public bool m_bStopFlag;
        public bool m_bIsScanStopped = true;
        private bool m_IsDemoVersion;
        public string m_strAttachmentPath = string.Empty;
        private bool m_Largecharacter;
        private string m_ReaderID = string.Empty;
        private bool m_LDAPCheck;
        public string m_MailBoxName;

        #endregion


        #region "Events,Eventhandlers and Delegates"

        /// <summary>
        /// Backing delegates for the events below. The custom add and remove accessors combine
        /// subscribers into these fields, so the class can invoke a field directly. A field is null
        /// while nobody subscribes.
        /// </summary>
        private NSFCalendarFound calendarFound;
        private NSFContactFound contactFound;
        private NSFDistListFound distListFound;
        private NSFTaskFound taskFound;
        private NSFEmailFound emailFound;
        private NSFJournalFound journalFound;
        private GetPercent percentCallback;
        private AttachmentFound attachmentFound;
        private FolderCompletion folderCompletion;

        //Events
        public event NSFCalendarFound eCalendarFound
        {
            add { calendarFound += value; }
            remove { calendarFound -= value; }
        }
        public event NSFContactFound eContactFound
        {
            add { contactFound += value; }
            remove { contactFound -= value; }
        }
        public event NSFDistListFound eDistListFound
        {
            add { distListFound += value; }
            remove { distListFound -= value; }
        }
        public event NSFTaskFound eTaskFound
        {
            add { taskFound += value; }
            remove { taskFound -= value; }
        }
        public event NSFEmailFound eEmailFound
        {
            add { emailFound += value; }
            remove { emailFound -= value; }
        }
        public event NSFJournalFound eJournalFound
        {
            add { journalFound += value; }
            remove { journalFound -= value; }
        }
        public event GetPercent eGetPercent
        {
            add { percentCallback += value; }
            remove { percentCallback -= value; }
        }
        public event AttachmentFound OnAttachmentFound
        {
            add { attachmentFound += value; }
            remove { attachmentFound -= value; }
        }
        public event FolderCompletion OnFolderCompletion
        {
            add { folderCompletion += value; }
            remove { folderCompletion -= value; }
        }

        //Event Handlers
        private Dictionary<string, ArrayList> data_header = new Dictionary<string, ArrayList>();
        private object m_LockObject = new object();
        #endregion

        #region "Domino Server Details" 

        private bool m_ISDominoServer = false;
        private string m_strDominoServerName = "";
        private string m_strDominoClientPassword = "";


        #endregion


        #region "Local variables"
        private ArrayList m_objListOfDupCont = new ArrayList();
        public global::CheckLDAP.SetSMTPFormat m_objSetSMTPFormat;
        private TORTEZA.MailExaminerCommon.Mode m_objMode; 
        private int m_folderCount;
        
        #endregion

        public NSFReader()
        {
        }
        /// <summary>
        /// Guid.ToString() stores the reader id in its default hyphenated 36-character form.
        /// </summary>
        public NSFReader(string p_strSourcePath, string p_strEmlFolder,Guid p_ReaderId)
        {
            m_strNSFName = p_strSourcePath;
            m_strEmlFolder = p_strEmlFolder;
            m_ReaderID = p_ReaderId.ToString();
        }
        public NSFReader(string p_strSourcePath, string p_strEmlFolder, Guid p_ReaderId,bool p_IsDemoVersion)
        { 
            m_strNSFName = p_strSourcePath; 
            m_strEmlFolder = p_strEmlFolder;
            m_IsDemoVersion = p_IsDemoVersion;   
            m_ReaderID = p_ReaderId.ToString();
        }

        public NSFReader(string p_strSourcePath, string p_strEmlFolder, Guid p_ReaderId, bool p_IsDemoVersion ,string p_DominoClientPassword)
        { 
            m_strNSFName = p_strSourcePath;
            m_strEmlFolder = p_strEmlFolder;
            m_IsDemoVersion = p_IsDemoVersion;
            m_ReaderID = p_ReaderId.ToString();
            m_strDominoClientPassword = p_DominoClientPassword;
        }

        /// <summary>
        /// The only constructor that sets server mode. initialiseNotesDB then opens the database on
        /// m_strDominoServerName, and LoadDominoAssembly always passes the password to Initialize.
        /// </summary>
        public NSFReader(string p_strSourcePath, string p_strEmlFolder, Guid p_ReaderId, string p_DominoServerName, string p_DominoClientPassword, bool p_IsDemoVersion)
        {
            m_strNSFName = p_strSourcePath;
            m_strEmlFolder = p_strEmlFolder;
            m_IsDemoVersion = p_IsDemoVersion;
            m_ReaderID = p_ReaderId.ToString();
            m_ISDominoServer = true;
            m_strDominoServerName = p_DominoServerName;
            m_strDominoClientPassword = p_DominoClientPassword;

        }

        /// <summary>
        /// Sets up LDAP rewriting: m_LDAPCheck and m_domainName are the inputs that
        /// checkLDAPAddress's LDAP branch works with. No EML folder or password is set here.
        /// </summary>
        public NSFReader(bool LDAPCheck, string DomainName, string p_strNSFFile, Guid p_ReaderId)
        {
            m_LDAPCheck = LDAPCheck;
            m_domainName = DomainName;
            m_strNSFName = p_strNSFFile;
            m_ReaderID = p_ReaderId.ToString();
        }

        /// <summary>
        /// Returns an empty string when the CurVer key is absent or has no values, or when reading
        /// it throws; exceptions are logged, not rethrown.
        /// </summary>
        public string ReadRegistry()
        {

            string CLASS_METHOD = "ReadRegistry()";

            string strValue = string.Empty;
            string strKey = @"Lotus.NotesSession\CurVer";

            try
            {

                Microsoft.Win32.RegistryKey objSoftWareKey = Registry.ClassesRoot.OpenSubKey(strKey);
                if (objSoftWareKey == null)
                {
                    return strValue;
                   
                }
                string[] subKeyNames;
                subKeyNames = objSoftWareKey.GetValueNames();
                // Takes the data of the first value name returned, which includes the unnamed
                // default value, and stops there. A value that cannot be read makes ToString
                // throw, and the catch below returns the empty string.
                foreach (string keyName in subKeyNames)
                {

                    if (keyName != null)
                    {
                        strValue = objSoftWareKey.GetValue(keyName.ToString()).ToString();
                        break;
                    }
                }
                objSoftWareKey.Close();

            }
            catch (System.Exception excep)
            {

                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, excep);
            }
            return strValue;
        }

        /// <summary>
        /// Returns the shared session. If assembly loading or session creation throws, the error is
        /// logged and the current static field is returned, which is null when no session was ever
        /// made.
        /// </summary>
        public Domino.NotesSession LoadDominoAssembly(string p_strNotesVersion)
        {
            string CLASS_METHOD = "LoadDominoAssembly()";
            try
            {
                Assembly NLAssembly = null;
                switch (p_strNotesVersion)
                {
                    case "Lotus.NotesSession.6.5":
                        NLAssembly = Assembly.LoadFrom(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assembly\\6.5\\Interop.Domino.dll"));
                        break;
                    case "Lotus.NotesSession.6.53":
                        NLAssembly = Assembly.LoadFrom(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assembly\\6.53\\Interop.Domino.dll"));
                        break;
                    case "Lotus.NotesSession.7.0":
                        NLAssembly = Assembly.LoadFrom(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assembly\\7.0\\Interop.Domino.dll"));
                        break;
                    // Any version string not listed, including the empty string ReadRegistry
                    // returns on failure, loads the interop DLL from the Default folder.
                    default:
                        NLAssembly = Assembly.LoadFrom(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assembly\\Default\\Interop.Domino.dll"));
                        break;
                }

                Type[] types = NLAssembly.GetTypes();
                Type sessionType = null;
                // The session class is found by its simple type name. If no type matches,
                // sessionType stays null, Activator.CreateInstance throws, and the catch logs it.
                foreach (Type t in types)
                {
                    if (t.Name == "NotesSessionClass")
                    {
                        sessionType = t;
                        break;
                    }
                }
                // A session that already exists is reused as it is, so a later call with another
                // version string or password changes nothing until CloseSession nulls the field.
                if (m_lotusNotesSession == null)
                {
                    m_lotusNotesSession = (Domino.NotesSession)Activator.CreateInstance(sessionType);
                    // Server mode or a non-empty password initializes with the password; otherwise
                    // Initialize gets null.
                    if (m_ISDominoServer || !string.IsNullOrEmpty(m_strDominoClientPassword))
                    {
                        m_lotusNotesSession.Initialize(m_strDominoClientPassword);
                    }
                    else
                    {
                        m_lotusNotesSession.Initialize(null);
                    }
                }
            }
            catch (System.Exception ex)
            {

                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, ex);
            }
            return m_lotusNotesSession;

        }


        // to  replace space by dot '.'
        private string str_LDAPreplace(string f_strEmailAddr)
        {
            string CLASS_METHOD = "str_LDAPreplace()";
            string ln_strReplaced = "";
            try
            {
                //to repalce space by '.'
                char[] ln_chars = f_strEmailAddr.ToCharArray();
                for (int j = 0; j < ln_chars.Length; j++)
                {
                    if (ln_chars[j] != ' ')
                    {
                        ln_strReplaced = ln_strReplaced + ln_chars[j];
                    }
                    else
                    {
                        ln_strReplaced = ln_strReplaced + '.';
                    }
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, objException);
            }
            return ln_strReplaced;
        }

        // to chech address with proper format i.e user@domain.com
        private string checkLDAPAddress(string f_strEmailAddress, bool p_bIsLDAP)
        {
            string CLASS_METHOD = "checkLDAPAddress()";
            string ln_strAddress = "";

            try
            {
                if (!p_bIsLDAP)
                {
                    return f_strEmailAddress;
                }


                string ln_strMailId;
                if (f_strEmailAddress.Contains("CN="))
                {
                    if (f_strEmailAddress.Contains("/"))
                    {

                        // Traced with "CN=John Smith/O=Org": the start is 0 + 3 = 3 and the length
                        // is 13 − 3 = 10, giving "John Smith". The steps below turn it into
                        // "John.Smith@" plus m_domainName.
                        ln_strMailId = f_strEmailAddress.Substring(f_strEmailAddress.IndexOf("CN=") + 3, (f_strEmailAddress.IndexOf("/") - 3));
                        if (ln_strMailId != "")
                        {
                            ln_strMailId = str_LDAPreplace(ln_strMailId);     //to repalce space by '.'
                            ln_strMailId = ln_strMailId + "@";
                            ln_strMailId = ln_strMailId + m_domainName;
                            ln_strAddress = ln_strAddress + ln_strMailId;
                        }
                        else
                        {
                            ln_strAddress = ln_strAddress + f_strEmailAddress;
                        }
                    }
                    else
                    {
                        ln_strAddress = ln_strAddress + f_strEmailAddress;
                    }
                }
                else
                {
                    ln_strAddress = ln_strAddress + f_strEmailAddress;
                }
            }
            catch (Exception objException)
            {
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, objException);
            }
            return ln_strAddress;
        }

        //Close Session()
        internal bool CloseSession()
        {
            try
            {
                try
                {
                    if (m_objNotesDB != null)
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_objNotesDB);
                    }
                    m_objNotesDB = null;

                }
                catch (Exception)
                {
                }
                if (m_lotusNotesSession != null)
                {
                    Marshal.ReleaseComObject(m_lotusNotesSession);
                }
                // Nulling the static field lets the next LoadDominoAssembly call create and
                // initialize a new session.
                m_lotusNotesSession = null;

            }
            catch (Exception)
            {
            }
            return true;
        }


        //functions for NSF manipulations
        //initialize the Notes Database
        internal bool initialiseNotesDB(string p_strFilePath)
        {
            string CLASS_METHOD = "initialiseNotesDB()";

            try
            {
                if ((m_lotusNotesSession != null))
                {
                    if (m_ISDominoServer)
                    {
                        // The third argument false tells GetDatabase not to create the database
                        // when it does not exist.
                        m_objNotesDB = m_lotusNotesSession.GetDatabase(m_strDominoServerName, p_strFilePath, false);
                    }
                    else
                    {
                        // An empty server name makes the Notes API open p_strFilePath as a local
                        // database.
                        m_objNotesDB = m_lotusNotesSession.GetDatabase("", p_strFilePath, false);
                    }
                }

                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "GetDatabase-> ");
            }
            catch (Exception e)
            {
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, e);
                return false;
            }
            if ((m_objNotesDB != null))
            {
                return true;
            }
            return false;
        }
        
    }
}
