/*
 * Converts an EML file on disk into a Mail object. It also builds attachment records whose paths
 * point into an AttachFolder directory under the EML folder given at construction. EmlToMailObject
 * loads the file through a Chilkat email object and copies dates, headers, recipients, body and
 * sender onto the Mail. It then calls GetAttachmentListFromEml, which reloads the same file and
 * fills one list with regular attachments (IDs ending "-0") followed by related items (IDs ending
 * "-1"). Because those IDs carry each item's index in the EML, getAttachmentFromID can later parse
 * an ID, reload the EML and write that single item's bytes to a file name not yet taken. The
 * loading methods catch and log their own exceptions, so callers get null, an empty list or a
 * partly filled object instead of an exception.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;

using TORTEZA.Logger;

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// Only m_EMLFolder is read by the methods below, and it is read by every method that builds a
    /// save path, so construct with the two-argument constructor before extracting attachments.
    /// </summary>
    class Conversion
    {
        /// <summary>
        /// Static, so every Conversion instance writes to the same logger.
        /// </summary>
        public static ExceptionLogger m_objLogFile = new ExceptionLogger("Conversion");
        /// <summary>
        /// Passed as the class argument of each LogError call in this class.
        /// </summary>
        public string CLASS_NAME = "TORTEZA.NSFReader.Conversion Class ";

        string m_NsfPath = string.Empty;
        /// <summary>
        /// Root for attachment output; every save path is built as m_EMLFolder + separator +
        /// "AttachFolder" + separator. With the parameterless constructor it stays empty, so that
        /// path begins with the separator itself.
        /// </summary>
        string m_EMLFolder = string.Empty;

        /// <summary>
        /// Leaves both paths empty; see m_EMLFolder for how that changes the attachment folder
        /// path.
        /// </summary>
        public Conversion()
        {

        }

        /// <summary>
        /// Stores both paths as given, with no existence check; a missing EML folder is created on
        /// demand by the attachment methods.
        /// </summary>
        public Conversion(string p_NSFPath, string p_EMLFolder)
        {
            m_NsfPath = p_NSFPath;
            m_EMLFolder = p_EMLFolder;
        }

        /// <summary>
        /// Returns null only for a null or empty path. A missing file returns an empty Mail and
        /// logs an information line, and a failure while reading returns the Mail filled up to the
        /// failing step. p_UniqMailID is parsed by MailID.GetMailIDObject both here and in every
        /// attachment method, so it must be in the form that parser accepts.
        /// </summary>
        internal TORTEZA.SysMessagingItems.Mail EmlToMailObject(string p_EMLPath, string p_UniqMailID, TORTEZA.MailExaminerCommon.AttachFilterOptions p_AttachFilterObj)
        {
            string METHOD = "EmlToMailObject";
            TORTEZA.SysMessagingItems.Mail myMail = null;

            try
            {
                TORTEZA.MessagingHelper.MailManipulator objMailManipulator = new TORTEZA.MessagingHelper.MailManipulator();
                CHILKATMAILLib2.ChilkatEmail2 objChilkatMail = new CHILKATMAILLib2.ChilkatEmail2Class();
                // Allocated before the path checks, which is why a missing file yields an empty
                // Mail rather than null.
                myMail = new TORTEZA.SysMessagingItems.Mail();
                TORTEZA.MailExaminerCommon.AttachFilterOptions objAttachFilterOptions = p_AttachFilterObj;

                if (string.IsNullOrEmpty(p_EMLPath))
                    return null;

                if (File.Exists(p_EMLPath) == true)
                {
                    try
                    {
                        // The Chilkat object parses the file once here; each later read on this
                        // object comes from that parsed copy.
                        objChilkatMail.LoadEml(p_EMLPath);

                        myMail.m_strEMLFilePath = p_EMLPath;

                        // Creation, sent, last-modified and (further down) received times all take
                        // the same header date, because the EML carries only one date.
                        myMail.CreationTime = objChilkatMail.LocalDate;
                        myMail.SentOn = objChilkatMail.LocalDate;
                        myMail.LastModificationTime = objChilkatMail.LocalDate;

                        if (objChilkatMail.Header != null)
                        {
                            myMail.TransportMessageHeader = objChilkatMail.Header;
                        }

                        // Tries "MessageId" first and falls back to the standard "Message-ID"
                        // header when the first is empty.
                        myMail.InternetMessageID = objChilkatMail.GetHeaderField("MessageId");
                        if (string.IsNullOrEmpty(myMail.InternetMessageID) == true)
                            myMail.InternetMessageID = objChilkatMail.GetHeaderField("Message-ID");

                        int Importance = 0;
                        string strImportance = objChilkatMail.GetHeaderField("Importance");
                        // A numeric header is used as is. Otherwise "high" maps to 2 and "normal"
                        // to 1, case-insensitively, and anything else (including "low" or a
                        // missing header) maps to 0. For example "3" gives 3, "High" gives 2 and
                        // "Low" gives 0.
                        if (!int.TryParse(strImportance, out Importance))
                            Importance = "high".Equals(strImportance, StringComparison.OrdinalIgnoreCase) ? 2 : "normal".Equals(strImportance, StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                        myMail.Importance = Importance;

                        string strTo = string.Empty;
                        string strSingleTo = string.Empty;
                        int numTo = 0;
                        // To String(s)

                        numTo = objChilkatMail.NumTo;
                        // Joins the non-empty To entries with ", ". For example, entries "a@x" and
                        // "b@y" give "a@x, b@y", and no entries give an empty string.
                        for (int toIndex = 0; toIndex < numTo; toIndex++)
                        {
                            strSingleTo = objChilkatMail.GetTo(toIndex);
                            if (string.IsNullOrEmpty(strSingleTo) == false)
                            {
                                strTo += strSingleTo;

                                if ((toIndex + 1) < numTo)
                                {
                                    strTo += ", ";
                                }
                            }
                        }

                        myMail.To = strTo;

                        numTo = 0;

                        // CC String(s)

                        numTo = objChilkatMail.NumCC;

                        // Resets both strings so the CC list does not start with the To text; the
                        // BCC block repeats this reset.
                        strTo = strSingleTo = string.Empty;

                        for (int toIndex = 0; toIndex < numTo; toIndex++)
                        {
                            strSingleTo = objChilkatMail.GetCC(toIndex);
                            if (string.IsNullOrEmpty(strSingleTo) == false)
                            {
                                strTo += strSingleTo;

                                if ((toIndex + 1) < numTo)
                                {
                                    strTo += ", ";
                                }
                            }
                        }

                        myMail.CC = strTo;
                        numTo = 0;

                        // BCC String

                        numTo = objChilkatMail.NumBcc;
                        strTo = strSingleTo = string.Empty;

                        for (int toIndex = 0; toIndex < numTo; toIndex++)
                        {
                            strSingleTo = objChilkatMail.GetBcc(toIndex);
                            if (string.IsNullOrEmpty(strSingleTo) == false)
                            {
                                strTo += strSingleTo;

                                if ((toIndex + 1) < numTo)
                                {
                                    strTo += ", ";
                                }
                            }
                        }

                        myMail.BCC = strTo;
                        numTo = 0;
                        strTo = strSingleTo = string.Empty;

                        myMail.ReplyTo = objChilkatMail.ReplyTo;

                        // HTML wins when both bodies exist: BodyFormat 0 means HTML and 1 means
                        // plain text. With neither body, BodyFormat, Body and HTMLBody are left
                        // unset.
                        if (objChilkatMail.HasHtmlBody() == 1)
                        {
                            myMail.BodyFormat = 0;
                            // HTML
                            myMail.HTMLBody = objChilkatMail.GetHtmlBody();
                        }
                        else if (objChilkatMail.HasPlainTextBody() == 1)
                        {
                            myMail.BodyFormat = 1;
                            myMail.Body = objChilkatMail.GetPlainTextBody();
                        }

                        // Maps the charset name to a .NET Encoding only to read its code page. An
                        // unknown name throws inside the inner try, is logged, leaves
                        // InternetCodepage unset and does not stop the rest of the conversion.
                        if (string.IsNullOrEmpty(objChilkatMail.charset) == false)
                        {
                            Encoding bodyEncoding = null;
                            try
                            {
                                bodyEncoding = System.Text.Encoding.GetEncoding(objChilkatMail.charset);
                                myMail.InternetCodepage = bodyEncoding.CodePage;
                            }
                            catch (Exception ex)
                            {
                                bodyEncoding = null;
                                m_objLogFile.LogError(CLASS_NAME, METHOD, "Setting Body", ex);
                            }
                        }

                        if (objChilkatMail.From != null)
                        {
                            myMail.SenderName = objChilkatMail.fromName;
                            myMail.SenderEmailAddress = objChilkatMail.FromAddress;
                            // Falls back to the raw From string when Chilkat could not split out
                            // an address.
                            if (string.IsNullOrEmpty(myMail.SenderEmailAddress) == true && string.IsNullOrEmpty(objChilkatMail.From) == false)
                            {
                                myMail.SenderEmailAddress = objChilkatMail.From;
                            }
                        }

                        // Scans header fields in order: a "from" field overwrites
                        // SenderEmailAddress with the raw header text, and a "sender" field
                        // overwrites SenderName. The loop stops at the first From field, so a
                        // Sender field that comes after it is never read. Errors here are logged
                        // and the conversion continues.
                        int headerfieldcount = 0;
                        string headerfieldname = string.Empty;
                        try
                        {
                            headerfieldcount = objChilkatMail.NumHeaderFields;
                            for (int hIndex = 0; hIndex < headerfieldcount; hIndex++)
                            {
                                headerfieldname = objChilkatMail.GetHeaderFieldName(hIndex);
                                // ToLower makes the match case-insensitive, so "FROM" and "From"
                                // both hit the first case.
                                switch (headerfieldname.ToLower())
                                {
                                    case "from":
                                        myMail.SenderEmailAddress = objChilkatMail.GetHeaderField(headerfieldname);
                                        break;
                                    case "sender":
                                        myMail.SenderName = objChilkatMail.GetHeaderField(headerfieldname);
                                        break;
                                }
                                if (headerfieldname.ToLower().Equals("from"))
                                    break;

                                headerfieldname = null;
                            }
                        }
                        catch(Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, METHOD, "Set from address", ex);
                        }

                        myMail.Subject = objChilkatMail.subject;

                        myMail.ReceivedDateTime = objChilkatMail.LocalDate;

                        // Only fills SenderName when neither the parsed From name nor a Sender
                        // header set it.
                        if (string.IsNullOrEmpty(myMail.SenderName))
                            myMail.SenderName = objChilkatMail.fromName;

                        // Reloads the EML from disk in a separate Chilkat object rather than
                        // reusing objChilkatMail.
                        ArrayList attachmentlst = GetAttachmentListFromEml(p_EMLPath, p_UniqMailID, p_AttachFilterObj);

                        myMail.Attachments = attachmentlst;

                        myMail.m_strEMLFilePath = p_EMLPath;

                        myMail.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Email;

                        // Same ID parse as the attachment methods use, so the Mail and its
                        // attachments share reader, mailbox, folder and mail IDs.
                        myMail.m_objMail_ID = TORTEZA.SysMessagingItems.MailID.GetMailIDObject(p_UniqMailID);

                        // Computed after the addresses, body and attachments are set; MessageClass
                        // and IPMClass are assigned after this call.
                        myMail.MD5 = objMailManipulator.GetMD5Value(myMail);

                        // Each converted EML is classed as a plain note whatever its content.
                        myMail.MessageClass = "IPM.Note";
                        myMail.IPMClass = myMail.MessageClass;

                        myMail.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Email;

                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, METHOD, ex);
                    }
                    finally
                    {
                        // Drops the reference once parsing is done or has failed.
                        objChilkatMail = null;
                    }
                }
                else
                    m_objLogFile.LogInformation("File does not exist");

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD, ex);
            }

            return myMail;

        }

        /// <summary>
        /// Always returns a non-null list: regular attachments first, then related items. A missing
        /// or empty path, or a load failure, yields an empty list. Each call reparses the EML from
        /// disk.
        /// </summary>
        internal ArrayList GetAttachmentListFromEml(string p_EmlPath, string p_UniqMailID, TORTEZA.MailExaminerCommon.AttachFilterOptions p_AttachFilterObj)
        {
            string METHOD = "GetAttachmentListFromEml()";
            ArrayList lst = new ArrayList();
            CHILKATMAILLib2.ChilkatEmail2 objChilkatMail = new CHILKATMAILLib2.ChilkatEmail2Class();
            try
            {
                if (!string.IsNullOrEmpty(p_EmlPath) && File.Exists(p_EmlPath))
                {
                    objChilkatMail.LoadEml(p_EmlPath);
                    // The count checks skip the helpers entirely for an EML without attachments or
                    // related items.
                    if (objChilkatMail.NumAttachments != 0)
                    {
                        getAttachmentList(ref lst, objChilkatMail, p_UniqMailID, p_AttachFilterObj);
                    }
                    if (objChilkatMail.NumRelatedItems != 0)
                    {
                        getrelateditemlist(ref lst, objChilkatMail, p_UniqMailID, p_AttachFilterObj);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD, ex);
            }

            return lst;
        }

        /// <summary>
        /// For each message embedded in the email, builds an Attachment with ID
        /// "&lt;guid&gt;-&lt;index&gt;-1". Unless the filter excludes all attachments, it saves
        /// that message as an EML under AttachFolder and reads the file back for its bytes and
        /// size. With ExcludeAll set, the attachment is still added but carries only its ID.
        /// </summary>
        private void getAttachMessage(ref ArrayList p_AttachList, CHILKATMAILLib2.ChilkatEmail2 f_objChilkatMail, string p_UniqID, TORTEZA.MailExaminerCommon.AttachFilterOptions p_attachFilterObj)
        {
            string METHOD = "createEml()";
            int numAttachedMessages;
            TORTEZA.MailExaminerCommon.AttachFilterOptions objAttachFilterOptions = null;
            try
            {
                numAttachedMessages = f_objChilkatMail.NumAttachedMessages;
                objAttachFilterOptions = p_attachFilterObj;

                TORTEZA.SysMessagingItems.MailID objMailID = TORTEZA.SysMessagingItems.MailID.GetMailIDObject(p_UniqID);

                for (int i = 0; i < numAttachedMessages; i++)
                {
                    TORTEZA.SysMessagingItems.Attachment objAttachment = new TORTEZA.SysMessagingItems.Attachment();
                    try
                    {
                        // The trailing "-<index>-1" is what getAttachmentFromID later splits on;
                        // the GUID keeps repeated extractions of the same index distinct.
                        string attachmentIDStr = Guid.NewGuid().ToString() + "-" + i + "-1";
                        TORTEZA.SysMessagingItems.AttachmentID objAttachID = new TORTEZA.SysMessagingItems.AttachmentID(objMailID.m_objFolderID.m_objMailboxId.m_strReaderID, objMailID.m_objFolderID.m_objMailboxId.m_strMailboxID, objMailID.m_objFolderID.m_strFolderID, objMailID.m_strMailID, attachmentIDStr);
                        objAttachment.Attachment_ID = objAttachID;
                        if (p_AttachList == null)
                            p_AttachList = new ArrayList();
                        // Restarts at 0 for each embedded message, so every save probes names from
                        // "(0)" upward.
                        int attachmentcount = 0;
                        CHILKATMAILLib2.ChilkatEmail2 objAttachedMail = f_objChilkatMail.GetAttachedMessage(i);

                        if (objAttachFilterOptions == null || objAttachFilterOptions.ExcludeAll == false)
                        {
                            string strsaveDir = m_EMLFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar;

                            if (Directory.Exists(strsaveDir) == false)
                            {
                                try
                                {
                                    Directory.CreateDirectory(strsaveDir);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, METHOD, "AttachmentFolder:" + strsaveDir, ex);
                                }
                            }

                            string strDocName = String.Empty;
                            // Runs at least once because strDocName starts empty, then keeps
                            // counting while the name is taken. For example, with "(0)" and "(1)"
                            // already present, the message is saved as "(2)"; these names have no
                            // extension because the prefix is empty.
                            while (strDocName == String.Empty || File.Exists(strDocName) == true)
                            {
                                string filenameprefix = string.Empty;
                                string filenamesuffix = "(" + attachmentcount + ")";
                                string strSaveDocNameTemp = filenameprefix + filenamesuffix;
                                strDocName = m_EMLFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar + strSaveDocNameTemp;
                                attachmentcount = attachmentcount + 1;
                            }
                            objAttachedMail.SaveEml(strDocName);
                            byte[] attachmentdata = File.ReadAllBytes(strDocName);

                            // CREATE ATTCHMENT OBJECT HERE
                            objAttachment.PathName = strDocName;
                            objAttachment.AsArray = attachmentdata;
                            if (System.IO.File.Exists(strDocName))
                            {
                                FileInfo objInfo = new FileInfo(strDocName);
                                // FileSize comes from the file just written, not from a size
                                // reported by the email.
                                objAttachment.FileSize = ((int)objInfo.Length);
                            }
                        }

                        if (p_AttachList != null)
                        {
                            p_AttachList.Add(objAttachment);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one embedded message is logged and the loop moves to the
                        // next, so the list can be shorter than the message count.
                        m_objLogFile.LogError(CLASS_NAME, METHOD, "Iterating attachment", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD, ex);
            }
        }

        /// <summary>
        /// Adds one Attachment per related item (items the email stores with a content ID) with ID
        /// "&lt;guid&gt;-&lt;index&gt;-1", marked Hidden. Names and sizes are always filled; bytes
        /// and a target path are filled only when the filter does not exclude all. No file is
        /// written here: PathName is only the planned location, and getAttachmentFromID does the
        /// writing. Returns the same list it filled through ref.
        /// </summary>
        private ArrayList getrelateditemlist(ref ArrayList p_AttachList, CHILKATMAILLib2.ChilkatEmail2 f_objChilkatMail, string p_UniqID, TORTEZA.MailExaminerCommon.AttachFilterOptions p_attachFilterObj)
        {
            string METHOD = "getrelateditemlist()";
            int numattach;
            TORTEZA.MailExaminerCommon.AttachFilterOptions objAttachFilterOptions = null;

            TORTEZA.SysMessagingItems.MailID objMailID = null;
            TORTEZA.SysMessagingItems.Attachment objAttachment = null;

            try
            {
                numattach = f_objChilkatMail.NumRelatedItems;
                objAttachFilterOptions = p_attachFilterObj;

                objMailID = TORTEZA.SysMessagingItems.MailID.GetMailIDObject(p_UniqID);

                for (int i = 0; i < numattach; i++)
                {
                    try
                    {
                        objAttachment = new TORTEZA.SysMessagingItems.Attachment();

                        // The final "-1" marks the ID as a related item for getAttachmentFromID; a
                        // "-0" suffix would send it to the regular-attachment branch.
                        string attachmentIDStr = Guid.NewGuid().ToString() + "-" + i + "-1";
                        TORTEZA.SysMessagingItems.AttachmentID objAttachID = new TORTEZA.SysMessagingItems.AttachmentID(objMailID.m_objFolderID.m_objMailboxId.m_strReaderID, objMailID.m_objFolderID.m_objMailboxId.m_strMailboxID, objMailID.m_objFolderID.m_strFolderID, objMailID.m_strMailID, attachmentIDStr);
                        objAttachment.Attachment_ID = objAttachID;

                        if (p_AttachList == null)
                            p_AttachList = new ArrayList();

                        try
                        {
                            // Hidden is set before the content ID lookup, so it stays true even
                            // when that lookup throws and is logged.
                            objAttachment.Hidden = true;
                            objAttachment.ContentID = f_objChilkatMail.GetRelatedContentID(i);
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, METHOD, "Contentid:", ex);
                        }
                        string fname = f_objChilkatMail.GetRelatedFilename(i);
                        objAttachment.DisplayName = fname;
                        objAttachment.FileName = fname;
                        objAttachment.Extension = Path.GetExtension(fname);
                        // Takes the size from the related data's length. When the filter allows,
                        // the data is fetched a second time just below for AsArray.
                        if (objAttachment.FileSize == 0)
                        {
                            objAttachment.FileSize = ((byte[])f_objChilkatMail.GetRelatedData(i)).Length;
                        }

                        if (objAttachFilterOptions == null || objAttachFilterOptions.ExcludeAll == false)
                        {
                            byte[] databyte = ((byte[])f_objChilkatMail.GetRelatedData(i));
                            string savedir = m_EMLFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar;
                            if (Directory.Exists(savedir) == false)
                            {
                                try
                                {
                                    Directory.CreateDirectory(savedir);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, METHOD, "AttachmentFolder:" + savedir, ex);
                                }
                            }
                            // GetAttachmentSaveName strips any directory part of the name. If the
                            // name is empty or only dots, PathName ends at the folder itself.
                            string savefilepath = savedir + GetAttachmentSaveName(fname);

                            objAttachment.PathName = savefilepath;
                            objAttachment.AsArray = databyte;
                        }
                        if (p_AttachList != null)
                        {
                            p_AttachList.Add(objAttachment);
                        }
                    }
                    catch (Exception ex)
                    {
                        // One failing item is logged and skipped; the remaining items are still
                        // added.
                        m_objLogFile.LogError(CLASS_NAME, METHOD, "[For Loop]", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD, ex);
            }

            return p_AttachList;
        }

        /// <summary>
        /// Same pattern as getrelateditemlist but for regular attachments: ID suffix "-0", size
        /// taken from Chilkat's reported attachment size, and Hidden also set to true. No file is
        /// written; only PathName and AsArray are prepared.
        /// </summary>
        private ArrayList getAttachmentList(ref ArrayList p_List, CHILKATMAILLib2.ChilkatEmail2 p_objChilkatMail, string p_UniqID, TORTEZA.MailExaminerCommon.AttachFilterOptions p_attachFilterObj)
        {
            string METHOD = "getAttachmentList";

            TORTEZA.SysMessagingItems.MailID objMailID = null;
            TORTEZA.SysMessagingItems.Attachment objAttachment = null;

            try
            {
                objMailID = TORTEZA.SysMessagingItems.MailID.GetMailIDObject(p_UniqID);
                // NumAttachments is read again on each pass of the loop rather than cached.
                for (int i = 0; i < p_objChilkatMail.NumAttachments; i++)
                {
                    objAttachment = new TORTEZA.SysMessagingItems.Attachment();
                    try
                    {

                        // CALCUALTE THE ATTCHMENT ID HERE

                        string attachmentIDStr = Guid.NewGuid().ToString() + "-" + i + "-0";

                        TORTEZA.SysMessagingItems.AttachmentID objAttachID = new TORTEZA.SysMessagingItems.AttachmentID(objMailID.m_objFolderID.m_objMailboxId.m_strReaderID, objMailID.m_objFolderID.m_objMailboxId.m_strMailboxID, objMailID.m_objFolderID.m_strFolderID, objMailID.m_strMailID, attachmentIDStr);
                        // SET THE ATTACHMENT ID TO UNIQUE GENERATED STRING

                        objAttachment.Attachment_ID = objAttachID;

                        try
                        {
                            objAttachment.Hidden = true;
                            objAttachment.ContentID = p_objChilkatMail.GetAttachmentContentID(i);
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, METHOD, "Contentid:", ex);
                        }


                        if (p_List == null)
                            p_List = new ArrayList();

                        string strFileName = p_objChilkatMail.GetAttachmentFilename(i);

                        objAttachment.DisplayName = strFileName;
                        objAttachment.FileName = strFileName;
                        objAttachment.FileSize = p_objChilkatMail.GetAttachmentSize(i);
                        objAttachment.Extension = Path.GetExtension(strFileName);

                        if (p_attachFilterObj == null || p_attachFilterObj.ExcludeAll == false)
                        {
                            byte[] attachmentdata = (byte[])p_objChilkatMail.GetAttachmentData(i);
                            string strsaveDir = m_EMLFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar;

                            if (Directory.Exists(strsaveDir) == false)
                            {
                                try
                                {
                                    Directory.CreateDirectory(strsaveDir);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, METHOD, "AttachmentFolder:" + strsaveDir, ex);
                                }
                            }

                            // For example, the name "dir/report.pdf" becomes
                            // "<EMLFolder>/AttachFolder/report.pdf" on a platform whose separator
                            // is "/".
                            string strDocName = strsaveDir + GetAttachmentSaveName(strFileName);

                            // CREATE ATTCHMENT OBJECT HERE

                            objAttachment.PathName = strDocName;
                            objAttachment.AsArray = attachmentdata;
                        }

                        if (p_List != null)
                        {
                            p_List.Add(objAttachment);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, METHOD, "Iterating attachment", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD, ex);
            }

            return p_List;
        }

        /// <summary>
        /// Rebuilds one attachment from an ID made by getAttachmentList or getrelateditemlist by
        /// reading the last two hyphen-separated parts of m_strAttachmentID. It writes the bytes to
        /// a free file under AttachFolder. It returns null when the EML path is empty or missing,
        /// when the ID has no hyphen, or when the index part is not a number, because the resulting
        /// exception is caught and logged.
        /// </summary>
        internal TORTEZA.SysMessagingItems.Attachment getAttachmentFromID(TORTEZA.SysMessagingItems.AttachmentID p_attachIdObj, string p_EmlPath)
        {
            string METHOD = "getAttachmentFromID()";
            CHILKATMAILLib2.ChilkatEmail2 objChilkatMail;
            TORTEZA.SysMessagingItems.Attachment objAttach = null;

            string attachment_id = string.Empty;
            string itemsOrRelated = string.Empty;
            string strAttachmentID = string.Empty;
            int lastHyphenIndex = 0;

            int attemptcount = 0;

            try
            {
                if (string.IsNullOrEmpty(p_EmlPath) == false && File.Exists(p_EmlPath) == true)
                {

                    objChilkatMail = new CHILKATMAILLib2.ChilkatEmail2Class();
                    objChilkatMail.LoadEml(p_EmlPath);

                    strAttachmentID = p_attachIdObj.m_strAttachmentID;

                    // Splits off the kind marker. For example, "<guid>-7-1" gives itemsOrRelated
                    // "1" and leaves "<guid>-7" for the index step. An ID with no hyphen makes
                    // Substring(-1) throw.
                    lastHyphenIndex = strAttachmentID.LastIndexOf("-");
                    itemsOrRelated = strAttachmentID.Substring(lastHyphenIndex);
                    itemsOrRelated = itemsOrRelated.Replace("-", "").Trim();

                    byte[] databyte;
                    attachment_id = strAttachmentID.Substring(0, lastHyphenIndex);
                    lastHyphenIndex = -1;

                    // The GUID's own hyphens do not matter because only the text after the last
                    // remaining hyphen is taken; "<guid>-7" yields index 7.
                    lastHyphenIndex = attachment_id.LastIndexOf("-");
                    attachment_id = attachment_id.Substring(lastHyphenIndex);
                    attachment_id = attachment_id.Replace("-", "").Trim();
                    int attachmentIndexInEml = Convert.ToInt32(attachment_id);

                    if (string.IsNullOrEmpty(itemsOrRelated) == false)
                    {
                        objAttach = new TORTEZA.SysMessagingItems.Attachment();

                        // "0" selects regular attachments; any other non-empty marker, such as
                        // "1", is read as a related item.
                        if (itemsOrRelated.Equals("0"))
                        {
                            string strFilename = objChilkatMail.GetAttachmentFilename(attachmentIndexInEml);
                            objAttach.FileName = strFilename;
                            objAttach.FileSize = objChilkatMail.GetAttachmentSize(attachmentIndexInEml);
                            objAttach.Extension = Path.GetExtension(strFilename);

                            databyte = (byte[])objChilkatMail.GetAttachmentData(attachmentIndexInEml);
                        }
                        else
                        {
                            // Related items get no size here; the size is set from the written
                            // file further down.
                            string strFilename = objChilkatMail.GetRelatedFilename(attachmentIndexInEml);
                            objAttach.FileName = strFilename;
                            objAttach.Extension = Path.GetExtension(strFilename);
                            databyte = (byte[])objChilkatMail.GetRelatedData(attachmentIndexInEml);
                        }

                        string savedir = m_EMLFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar;

                        if (Directory.Exists(savedir) == false)
                        {
                            try
                            {
                                Directory.CreateDirectory(savedir);
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, METHOD, "AttachmentFolder:" + savedir, ex);
                            }
                        }

                        // Falls back to "Attachment<index>" when the stored name is empty or only
                        // dots; for example, index 2 gives "Attachment2".
                        string strSaveName = GetAttachmentSaveName(objAttach.FileName);
                        if (string.IsNullOrEmpty(strSaveName))
                            strSaveName = "Attachment" + attachmentIndexInEml;
                        string strDocName = savedir + strSaveName;

                        // Appends "(n)" before the extension until the name is free. For example,
                        // if "report.pdf" exists, it tries "report(0).pdf", then "report(1).pdf";
                        // attemptcount starts at 0 on every call.
                        while (File.Exists(strDocName) == true)
                        {
                            string filenameprefix = Path.GetFileNameWithoutExtension(strSaveName);
                            string filenamesuffix = "(" + attemptcount + ")";
                            string strSaveDocNameTemp = filenameprefix + filenamesuffix;
                            strSaveDocNameTemp += Path.GetExtension(strSaveName);
                            strDocName = m_EMLFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar + strSaveDocNameTemp;
                            attemptcount = attemptcount + 1;
                        }

                        File.WriteAllBytes(strDocName, databyte);

                        if (System.IO.File.Exists(strDocName))
                        {
                            FileInfo objInfo = new FileInfo(strDocName);
                            // Replaces any reported size with the length of the file actually
                            // written.
                            objAttach.FileSize = ((int)objInfo.Length);
                        }

                        objAttach.PathName = strDocName;
                        objAttach.AsArray = databyte;
                        // Keeps the caller's ID object, so the result matches the list entry it
                        // was looked up from.
                        objAttach.Attachment_ID = p_attachIdObj;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD, ex);
            }

            return objAttach;
        }

        /// <summary>
        /// Reduces a stored attachment name to a bare file name by cutting at the last directory or
        /// volume separator. Null or empty input is returned unchanged, and a name that is only
        /// spaces and dots becomes empty. For example, "C:\tmp\a.txt" gives "a.txt" on Windows,
        /// while "..\.." gives "". Callers treat an empty result as "no usable name".
        /// </summary>
        private static string GetAttachmentSaveName(string p_FileName)
        {
            if (string.IsNullOrEmpty(p_FileName))
                return p_FileName;

            int index = p_FileName.LastIndexOfAny(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar });
            string name = index >= 0 ? p_FileName.Substring(index + 1) : p_FileName;
            if (name.Trim().Trim('.').Length == 0)
                return string.Empty;
            return name;
        }

    }
}
