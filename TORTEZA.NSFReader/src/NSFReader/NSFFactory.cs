/*
 * Builds NSF readers for the reader framework. It also declares the data records that carry a
 * mail's properties and body parts, and the view-name constants. The factory checks, in a fixed
 * order, which inputs the creation parameters hold, and hands them to the matching ReadNSF
 * constructor. The order is a Domino server, then a local file with a client password, then a
 * local file alone, then a saved deserialisation file. Each factory instance holds its own logger
 * and session field, which every call shares.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using TORTEZA.Reader.Reader2;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.Logger;

using Domino;


namespace TORTEZA.NSFReader
{
    
    //Creates instances of the NSF reader class
    public class NSFFactory : IReaderFactory2
    {

        private ExceptionLogger m_objLogFile = new ExceptionLogger("NSFFactory Class");
        private string CLASS_NAME = "NSFFactory Class -> ";
        private NotesSession m_objNotesSession;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IReader2 CreateInstance(CreateParam p_objCreateParams, string p_strkey)
        {
            string METHOD_NAME = "CreateInstance()";            
            IReader2 objReader = null;
            // The cast runs before the try block, so parameters of any other type throw
            // InvalidCastException straight to the caller instead of being logged.
            NSFCreateParam objNSFCreateParam = (NSFCreateParam)p_objCreateParams;
            try
            {
                // A null or empty key is thrown inside the try block, so it is logged by the catch
                // below and the method returns null rather than propagating.
                if(string.IsNullOrEmpty(p_strkey))
                {
                    throw new ArgumentNullException(p_strkey);
                }
                string sSource = p_objCreateParams.m_strSourcePath;
                string sDest = p_objCreateParams.m_strDestinationPath;
                string sDeserializePath = p_objCreateParams.m_strDeSerialiseFilePath;

                // The server flag is checked first and wins even if a valid local source path is
                // also set.
                if(objNSFCreateParam.IsDominoServer)
                {
                    return new ReadNSF(objNSFCreateParam, p_strkey, objNSFCreateParam.DominoSereverName, objNSFCreateParam.DominoClientPassword);
                }
                else if (!String.IsNullOrEmpty(sSource) && File.Exists(sSource) && !string.IsNullOrEmpty(objNSFCreateParam.DominoClientPassword))
                {
                    p_objCreateParams.m_strSourcePath = sSource;
                    p_objCreateParams.m_strDestinationPath = sDest;
                    return new ReadNSF(p_objCreateParams, p_strkey,objNSFCreateParam.DominoClientPassword);                
                }
                else if (!String.IsNullOrEmpty(sSource) && File.Exists(sSource))
                {
                    p_objCreateParams.m_strSourcePath = sSource;
                    p_objCreateParams.m_strDestinationPath = sDest;
                    return new ReadNSF(p_objCreateParams, p_strkey);
                }
                else if (!String.IsNullOrEmpty(sDeserializePath))
                {
                    DeSerialiseParams objDeserialiseParams = new DeSerialiseParams();
                    objDeserialiseParams.m_strDeserialiseFilePath = sDeserializePath;
                    // The source and destination fields are passed by reference, so the
                    // constructor may write to them directly on the caller's parameter object.
                    return new ReadNSF(objDeserialiseParams, p_strkey, ref p_objCreateParams.m_strSourcePath, ref p_objCreateParams.m_strDestinationPath);
                }
            }
            catch (Exception objErr)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, objErr);
            }
            // This is reached when no branch matched or an exception was caught, and objReader is
            // still null then.
            return objReader;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IReader CreateInstance(string p_strSourcePath, string p_strDestFolderPath, string p_strKey)
        {
            // Unlike the other overload, this check is outside any try block, so the exception
            // reaches the caller.
            if(string.IsNullOrEmpty(p_strKey))
            {
                throw new ArgumentNullException(p_strKey);
            }
            CreateParam objCreateParam = new CreateParam();
            objCreateParam.m_strSourcePath = p_strSourcePath;
            objCreateParam.m_strDestinationPath = p_strDestFolderPath;
            objCreateParam.m_objSession = m_objNotesSession;
            // Returns null when the source file does not exist, and no deserialisation fallback is
            // attempted.
            if (File.Exists(objCreateParam.m_strSourcePath))
            {
                return new ReadNSF(objCreateParam, p_strKey);
            }
            return null;
        }
    }

    /// <summary>
    /// Communicates Mail Property to reader 2
    /// </summary>
    public class NSFProperties
    {
        internal ArrayList Attachmentlist = new ArrayList();
        internal string EnterBlindCopyTo = string.Empty;
        internal string BlindCopyTo = string.Empty;
        internal string CopyTo = string.Empty;
        internal string From = string.Empty;
        internal string FromAddr = string.Empty;
        internal string Body = string.Empty;
        internal string SendTo = string.Empty;
        internal string Received = string.Empty;
        internal string DeliveryPriority = string.Empty;
        internal string Size = string.Empty;
        internal string InetHeader = string.Empty;
        internal string Form = string.Empty;
        internal string ConfidentialString = string.Empty;
        internal string Subject = string.Empty;
        internal string FollowupStatus = string.Empty;
        internal string EmlPath = string.Empty;
        internal string MessageId = string.Empty;
        internal bool ReturnReceiptStatus = false;
        internal bool IsDeleted = false;
        internal int count_CC = 0;
        internal int count_BCC = 0;
        internal int count_Sendto = 0;
        internal int Importance = 0;
        internal DateTime PostedDate = DateTime.MinValue;
        internal DateTime DeliveredDate = DateTime.MinValue;
        internal DateTime ForwardedDate = DateTime.MinValue;
        internal DateTime OriginalModTime = DateTime.MinValue;
        internal DateTime SentToRepositoryDate = DateTime.MinValue;
        internal DateTime RevisionsDate = DateTime.MinValue;
        internal DateTime DisplayDate = DateTime.MinValue;
        internal DateTime DocCreatedDate = DateTime.MinValue;
        internal DateTime FollowUpDate = DateTime.MinValue;
        internal DateTime FollowUpTime = DateTime.MinValue;
    }

    /// <summary>
    /// View names used to select folders in an NSF database. All are wrapped in parentheses except
    /// ContactGroups, and the last two hold plain numeric codes rather than view names.
    /// </summary>
    internal class NSF_MessageClass
    {
        //Actual MessageClass(View)
        internal const string AllDocument = "($All)";
        internal const string Sent = "($Sent)";
        internal const string Trash = "($Trash)";
        internal const string Inbox = "($Inbox)";
        internal const string Journal = "($Journal)";
        internal const string JunkMail = "($JunkMail)";
        internal const string Drafts = "($Drafts)";
        internal const string Meetings = "($Meetings)";
        internal const string People = "($People)";
        internal const string Contacts = "($Contacts)";
        internal const string ContactGroups = "Groups";
        internal const string ToDo = "($ToDo)";
        internal const string Attachment = "0";
        internal const string RelatedAttachment = "1";
    }

    /// <summary>
    /// Describes one part of a message body, with BodySequence starting at zero and the MIME type
    /// kept as text beside its content.
    /// </summary>
    public class BodyStructure
    {
        public int BodySequence = new int();
        public string BodyType; ////Text/plain.., Text/html,Multipart/alternative,multipart/related, Application/octet-stram (outside only & its not inide multipart/alternative) ,text/ics, multipart/appleDouble, application/applefile, image/jpeg
        public string BodyValue;
    }
}
