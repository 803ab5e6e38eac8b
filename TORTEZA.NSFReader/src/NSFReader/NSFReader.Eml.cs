/*
 * Turns the properties of a Notes mail document into a saved .eml file, and extracts the
 * attachments and related parts of a parsed message into files on disk. GetValue normalises
 * address-type fields by passing each semicolon-separated entry through the LDAP address check.
 * createEml either reloads an EML already written at EmlPath or builds a new message from the body
 * and attachment files. In both cases it then adds headers, recipients and a date, and saves under
 * m_strEmlFolder. getAttachmentList and getrelateditemlist write each part under an AttachFolder
 * subfolder, add an Attachment record to a shared list and raise attachmentFound, logging errors
 * per item and carrying on.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using System.Collections;
using CHILKATMAILLib2;
using CheckLDAP;
namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        #region methods
        

        /// <summary>
        /// Returns an empty string when the value is empty or null. For the listed address keys it
        /// runs each ';'-separated part through checkLDAPAddress and rejoins the results with ';'.
        /// Any other key returns the value unchanged.
        /// </summary>
        private string GetValue(string p_strKey, string p_strValue)
        {
            const string METHOD = "GetValue";
            string sMessageAddresses = "";       
            try
            {
                if (!string.IsNullOrEmpty(p_strValue) && !string.IsNullOrEmpty(p_strValue))
                {
                    // The key match is exact and case-sensitive, so "INetFrom" is matched but
                    // "InetFrom" falls through to the default branch.
                    switch (p_strKey)
                    {
                        case "Principal":
                        case "InetTo":
                        case "InetSendTo":
                        case "SendTo":
                        case "AltSendTo":
                        case "EnterSendTo":
                        case "InetCopyTo":
                        case "INetFrom":
                        case "dspFrom":
                        case "Recipients":
                        case "From":
                        case "AltFrom":
                        case "To":
                        case "CopyTo":
                        case "AltCopyTo":
                        case "EnterTo":
                        case "EnterCopyTo":
                        case "BlindCopyTo":
                        case "EnterBlindCopyTo":
                        case "UpdatedBy":
                            // Example: "a;b" builds check(a)+";"+check(b)+";", and the trailing
                            // ';' is trimmed. Empty parts such as the second piece of "a;" are
                            // still passed to the check. TrimEnd drops every trailing ';',
                            // including separators left by checks that returned empty strings.
                            string[] sMessageAddress = p_strValue.Split(';');
                            foreach (string addr in sMessageAddress)
                            {
                                sMessageAddresses += m_objSetSMTPFormat.checkLDAPAddress(addr) + ";";
                            }
                            sMessageAddresses = sMessageAddresses.TrimEnd(';');
                            break;
                        default:
                            sMessageAddresses = p_strValue;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // If the check throws partway through the loop, the string built so far is
                // returned.
                m_objLogFile.LogError(CLASS_NAME, METHOD, ex);
            }
            return sMessageAddresses;
        }       


        /// <summary>
        /// Returns the path of the saved .eml file. The path stays empty when an exception occurs
        /// before the file name is chosen. Once the name is assigned it is returned even if the
        /// save itself fails. Attachment files handed to this method are deleted once they have
        /// been added.
        /// </summary>
        private string createEml(bool p_bIsHtml, NSFProperties p_objNsfProp, ArrayList NDLPathList , FolderID p_FolderID, string p_MailId,AttachFilterOptions p_AttachFilterObj)
        {
            const string METHOD = "createEml";
            string strBody = string.Empty;
            string FileName_path = string.Empty;
            ChilkatEmail2 obj_mail = null;
            int count = 0;
            try
            {
                obj_mail = new ChilkatEmail2Class();

                // In HTML mode the message, with its body and parts, comes from the EML already
                // written at EmlPath. That source file is deleted once it has been loaded.
                if (p_bIsHtml)
                {
                    obj_mail.LoadEml(p_objNsfProp.EmlPath);
                    if (File.Exists(p_objNsfProp.EmlPath))
                        File.Delete(p_objNsfProp.EmlPath);
                }
                else
                {
                    //When Convert to Eml Option is unchecked, we should export email in Eml format with attachments.
                    strBody = p_objNsfProp.Body;

                    if (p_objNsfProp.Attachmentlist != null)
                    {
                        // count tracks the index of attachments actually added, so
                        // SetAttachmentFilename targets the right one. Missing files are skipped
                        // and do not advance it.
                        foreach (Attachment att in p_objNsfProp.Attachmentlist)
                        {
                            try
                            {
                                string attachName = att.FileName;
                                if (File.Exists(att.PathName))
                                {
                                    obj_mail.AddFileAttachment(att.PathName);
                                    // The on-disk name can carry a "(n)" suffix added when the
                                    // file was extracted. Example: path "...\report(0).pdf" with
                                    // display name "report.pdf" renames attachment 0 back to
                                    // "report.pdf". The comparison ignores case.
                                    if (!Path.GetFileName(att.PathName).ToLower().Equals(att.DisplayName.ToLower()))
                                    {
                                        obj_mail.SetAttachmentFilename(count, att.DisplayName);
                                    }
                                    count++;
                                }

                                // The temporary copy is removed after being handed to the mail
                                // object. An exception here is logged and the loop moves on to the
                                // next attachment.
                                if (File.Exists(att.PathName))
                                    File.Delete(att.PathName);
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, METHOD + " [For Loop] :", ex);
                            }
                        }
                    }
                }

                // The body is set only when building from scratch, because the loaded EML already
                // carries its own body.
                if (!p_bIsHtml)
                    obj_mail.Body = strBody;


                //to conform subject                            
                obj_mail.subject = p_objNsfProp.Subject;

                // Trim('.') removes only leading and trailing dots, so dots inside an address are
                // kept.
                obj_mail.FromAddress = p_objNsfProp.FromAddr.Trim('.');
                obj_mail.fromName = p_objNsfProp.From.Trim('.');
                obj_mail.From = p_objNsfProp.FromAddr.Trim('.');

                obj_mail.AddHeaderField("Message-ID", p_objNsfProp.MessageId);

                obj_mail.AddHeaderField("Importance", p_objNsfProp.Importance.ToString());

                // These items are attached in both modes. The finally block deletes each file even
                // when adding it fails.
                if (NDLPathList != null)
                {
                    foreach (Attachment attItem in NDLPathList)
                    {
                        try
                        {
                            if (File.Exists(attItem.PathName))
                                obj_mail.AddFileAttachment(attItem.PathName);
                            else
                                m_objLogFile.LogDebug(METHOD + "Attachment name " + Path.GetFileName(attItem.PathName) + " is not exists.");
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, METHOD + " [For Loop] :", ex);
                        }
                        finally
                        {
                            if (File.Exists(attItem.PathName))
                                File.Delete(attItem.PathName);
                        }
                    }
                }

                // The trimmed value is written back onto the caller's properties object, not just
                // used locally.
                p_objNsfProp.SendTo = p_objNsfProp.SendTo.Trim('.');

                // Each entry is first parsed as a System.Net.Mail.MailAddress. Entries that parse
                // are added with no display name. Entries that fail, including empty pieces from
                // ";;" or a trailing ';', are added with their raw text wrapped in quotes as the
                // name.
                foreach (string strRecipient in p_objNsfProp.SendTo.Split(';'))
                {
                    try
                    {                                             
                        string strAddress = strRecipient.Trim(',');
                        new System.Net.Mail.MailAddress(strAddress);
                        obj_mail.AddTo(null, strRecipient.Trim(','));                     
                    }
                    //throws an ArgumentNullException, an ArgumentException, or a FormatException
                    catch(Exception)
                    {
                        obj_mail.AddTo("\"" + strRecipient.Trim(',') + "\"", strRecipient.Trim(','));
                    }
                }

                // CopyTo is handed over whole, after trimming, for the mail object to split into
                // CC addresses.
                obj_mail.AddMultipleCC(p_objNsfProp.CopyTo.Trim('.'));

                // BlindCopyTo takes precedence, and EnterBlindCopyTo is used only when BlindCopyTo
                // is exactly empty.
                if (p_objNsfProp.BlindCopyTo != "")
                {
                    obj_mail.AddMultipleBcc(p_objNsfProp.BlindCopyTo.Trim('.'));
                }
                else
                {
                    obj_mail.AddMultipleBcc(p_objNsfProp.EnterBlindCopyTo.Trim('.'));
                }

                // The header block is split on '\r' and '\n' separately, with empty entries
                // removed, so CRLF pairs produce no blank lines. Each remaining line containing
                // ':' is split at its first colon. Example: "X-Foo: bar" adds header "X-Foo" with
                // value " bar", keeping the leading space. Continuation lines without a colon are
                // dropped, and any exception silently skips the rest of the headers.
                if (!string.IsNullOrEmpty(p_objNsfProp.InetHeader))
                {
                    string delimiter = "\r\n";
                    char[] stringSeparators = delimiter.ToCharArray();
                    string[] InetHeaderValues = p_objNsfProp.InetHeader.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        foreach (string val in InetHeaderValues)
                        {
                            if (val.Contains(":") && val.Length > 0)
                            {
                                string HeaderField = val.Substring(0, val.IndexOf(':'));
                                string HeaderFieldValue = val.Substring(HeaderField.Length + 1);
                                obj_mail.AddHeaderField(HeaderField, HeaderFieldValue);
                            }
                        }                       
                    }
                    catch (Exception )
                    {
                    }
                }

                // DateTime.MinValue marks an unset date, and the first set date in this order
                // becomes the message date. When all are unset, DeliveredDate, which is then
                // MinValue, is assigned.
                if (p_objNsfProp.DeliveredDate != DateTime.MinValue)
                    obj_mail.LocalDate = p_objNsfProp.DeliveredDate;
                else if (p_objNsfProp.PostedDate != DateTime.MinValue)
                    obj_mail.LocalDate = p_objNsfProp.PostedDate;
                else if (p_objNsfProp.DocCreatedDate != DateTime.MinValue)
                    obj_mail.LocalDate = p_objNsfProp.DocCreatedDate;
                else if (p_objNsfProp.ForwardedDate != DateTime.MinValue)
                    obj_mail.LocalDate = p_objNsfProp.ForwardedDate;
                else if (p_objNsfProp.OriginalModTime != DateTime.MinValue)
                    obj_mail.LocalDate = p_objNsfProp.OriginalModTime;
                else if (p_objNsfProp.SentToRepositoryDate != DateTime.MinValue)
                    obj_mail.LocalDate = p_objNsfProp.SentToRepositoryDate;
                else if (p_objNsfProp.DisplayDate != DateTime.MinValue)
                    obj_mail.LocalDate = p_objNsfProp.DisplayDate;
                else if (p_objNsfProp.RevisionsDate != DateTime.MinValue)
                    obj_mail.LocalDate = p_objNsfProp.RevisionsDate;
                else
                    obj_mail.LocalDate = p_objNsfProp.DeliveredDate;

                // The name is a non-negative random integer from m_objRandom, for example
                // "...\123456.eml".
                FileName_path = m_strEmlFolder + @"\" + m_objRandom.Next() + ".eml";

                //remove unwanted header field
                if (obj_mail.Header.Contains("X-Mailer: Chilkat Software Inc (http://www.chilkatsoft.com)\r\n"))
                    obj_mail.RemoveHeaderField("X-Mailer");
                // The folder is created just before saving. The utf-8 charset is set before
                // SaveEml so it applies to the written file.
                if (!Directory.Exists(m_strEmlFolder))
                    Directory.CreateDirectory(m_strEmlFolder);
                obj_mail.charset = "utf-8";
                obj_mail.SaveEml(FileName_path);
                
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD + " [Main Method] :", ex);
            }
            return FileName_path;
        }

        /// <summary>
        /// Extracts the related (inline) parts of the parsed mail and marks them Hidden. The ref
        /// list is created on the first item when null, so the caller's variable receives it. When
        /// there are no items and the list was null, null is returned.
        /// </summary>
        private ArrayList getrelateditemlist(ref ArrayList p_AttachList, ChilkatEmail2 f_objChilkatMail, FolderID p_FolderID, string p_MailID, AttachFilterOptions p_AttachFilterObj)
        {
            string METHOD_NAME = "createEml()";
            AttachFilterOptions objAttachFilter = null;
            try
            {
                int count = f_objChilkatMail.NumRelatedItems;
                objAttachFilter = p_AttachFilterObj;//attachment  filter object

                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        if (p_AttachList == null)
                        {
                            p_AttachList = new ArrayList();
                        }

                        int suffixCount = 0;
                        Attachment att = new Attachment();

                        // The "-1" suffix separates related-item IDs from regular attachment IDs,
                        // which end in "-0". Example: the third item gets "<guid>-2-1".
                        string strAttachmentID = Guid.NewGuid().ToString() + "-" + i + "-" + "1";
                        AttachmentID objAttachmentID = new AttachmentID( p_FolderID.m_objMailboxId.m_strReaderID,
                                                                   p_FolderID.m_objMailboxId.m_strMailboxID,
                                                                   p_FolderID.m_strFolderID,
                                                                   p_MailID,
                                                                   strAttachmentID);
                        att.Attachment_ID = objAttachmentID;

                        string DisplayName = f_objChilkatMail.GetRelatedFilename(i);

                        att.DisplayName = DisplayName;

                        att.FileName = DisplayName;

                        att.Extension = Path.GetExtension(DisplayName);

                        try
                        {
                            // Hidden is set before the Content-ID lookup, so it stays true even
                            // when GetRelatedContentID throws and ContentID is left unset.
                            att.Hidden = true;
                            att.ContentID = f_objChilkatMail.GetRelatedContentID(i);
                        }
                        catch (Exception ex1)
                        {
                            m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, "Contentid:", ex1);
                        }

                        //exclude all filter
                        if (objAttachFilter == null || !objAttachFilter.ExcludeAll)
                        {
                            byte[] attachment = (byte[])f_objChilkatMail.GetRelatedData(i);
                            string folderPath = m_strEmlFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar;
                           
                            // A folder-creation failure is only logged here. The later
                            // WriteAllBytes then throws, and the item-level catch skips this item
                            // entirely.
                            if (!Directory.Exists(folderPath))
                            {   
                                try
                                {
                                    Directory.CreateDirectory(folderPath);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, "AttachmentFolder:" + folderPath, ex);
                                }
                            }

                            // The first candidate is the plain file name. Each collision rebuilds
                            // the name from DisplayName with the next counter, so suffixes do not
                            // stack. Example: if "a.png" exists, "a(0).png" is tried, then
                            // "a(1).png".
                            string filepath = folderPath + Path.GetFileName(DisplayName);
                            while (File.Exists(filepath))
                            {
                                string file = Path.GetFileNameWithoutExtension(DisplayName);
                                string temp_file_name = file + "(" + suffixCount + ")";
                                temp_file_name += Path.GetExtension(DisplayName);
                                filepath = m_strEmlFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar + temp_file_name;
                                suffixCount++;
                            }
                            File.WriteAllBytes(filepath, attachment);
                           
                            att.PathName = filepath;
                            att.AsArray = attachment;
                            // FileSize is taken from the written file's length and cast to int.
                            if (File.Exists(filepath))
                            {
                                FileInfo ObjFileInfo = new FileInfo(filepath);
                                att.FileSize = (int) ObjFileInfo.Length;
                            }
                        }


                        if (p_AttachList != null)
                        {
                            p_AttachList.Add(att);
                        }
                        // attachmentFound fires once per item, after the item has been added to
                        // the list.
                        if (attachmentFound != null)
                        {
                            attachmentFound.Invoke(att);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, "Iterating attachment", ex);
                    }
                }
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exc);
            }
            return p_AttachList;
        }        

        // get attachment list
        private ArrayList getAttachmentList(ref ArrayList p_List, ChilkatEmail2 f_objChilkatMail, FolderID p_FolderID, String p_MailID, AttachFilterOptions p_ObjAttachFilter)
        {
            const string METHOD_NAME = "getAttachmentList()";
            int count;

            AttachFilterOptions objAttachFilter = null;
            try
            {
                count = f_objChilkatMail.NumAttachments;
                objAttachFilter = p_ObjAttachFilter;
                for (int i = 0; i < count; i++)
                {
                    // The Attachment and its ID are built outside the item-level try. A failure
                    // here, such as a null folder ID, reaches the outer catch and ends the whole
                    // loop.
                    Attachment att = new Attachment();

                    string strAttachmentID = Guid.NewGuid().ToString() + "-" + i + "-" + "0";
                    AttachmentID objAttachmentID = new AttachmentID( p_FolderID.m_objMailboxId.m_strReaderID,
                                                               p_FolderID.m_objMailboxId.m_strMailboxID,
                                                               p_FolderID.m_strFolderID,
                                                               p_MailID,
                                                               strAttachmentID);
                    att.Attachment_ID = objAttachmentID;

                    try
                    {
                        if (p_List == null)
                        {
                            p_List = new ArrayList();
                        }
                        int suffixCount = 0;

                        string DisplayName = f_objChilkatMail.GetAttachmentFilename(i);

                        att.DisplayName = DisplayName;
                        
                        att.FileName = DisplayName;

                        att.FileSize = f_objChilkatMail.GetAttachmentSize(i);

                        att.Extension = Path.GetExtension(DisplayName);

                        //exclude all filter
                        if (objAttachFilter==null || !objAttachFilter.ExcludeAll)
                        {
                            // The data is held both in the written file, through PathName, and in
                            // memory, through AsArray.
                            byte[] attachment = (byte[])f_objChilkatMail.GetAttachmentData(i);

                            string folderPath = m_strEmlFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar;
                            if (!Directory.Exists(folderPath))
                            {
                                try
                                {
                                    Directory.CreateDirectory(folderPath);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, "AttachmentFolder:" + folderPath, ex);
                                }
                            }
                            string filepath = folderPath + Path.GetFileName(DisplayName);

                            try
                            {
                                att.ContentID = f_objChilkatMail.GetAttachmentContentID(i);

                            }
                            catch (Exception ex1)
                            {
                                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, "Contentid:", ex1);
                            }

                            // if file exists then append suffix
                            while (File.Exists(filepath))
                            {
                                string file = Path.GetFileNameWithoutExtension(DisplayName);
                                string temp_file_name = file + "(" + suffixCount + ")";
                                temp_file_name += Path.GetExtension(DisplayName);


                                filepath = m_strEmlFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar + temp_file_name;

                                suffixCount++;
                            }

                            File.WriteAllBytes(filepath, attachment);

                            att.PathName = filepath;
                            att.AsArray = attachment;
                        }



                        if (p_List != null)
                        {
                            p_List.Add(att);
                        }

                        // Listeners are notified per attachment as it is found, after the list
                        // already holds it.
                        if (attachmentFound != null)
                        {
                            attachmentFound.Invoke(att);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, "Iterating attachment", ex);
                    }
                }
            }
            catch (Exception exc)
            {
                // When reading NumAttachments fails, p_List is returned as it was passed in.
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exc);
            }
            return p_List;
        }

        #endregion
    }
}
