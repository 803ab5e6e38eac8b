/*
 * Extracts file attachments from a Lotus Notes mail document onto disk and into memory, and holds
 * two small helpers: one reads a date item and one cleans up an attachment file name.
 * getAttachments walks the document's items, and for each "$FILE" item it extracts every named
 * embedded object to p_strAttachmentPath. It then loads the bytes into an Attachment record and
 * returns the records in an ArrayList. It shares the instance counter m_siAttachCnt with other
 * calls, to name "Dup_N" folders for name clashes, and logs through m_objLogFile. Errors are
 * logged and swallowed at each level rather than thrown.
 */
#region Using Directives

using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Domino;
using TORTEZA.SysMessagingItems;
using System.Security.Cryptography;
#endregion
namespace TORTEZA.NSFReader
{
    partial class NSFReader
    {
        #region Helper Methods
        #region readDates

        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so it appears by name in logged
        /// exception traces; the same attribute is used on the other two methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime readDates(NotesDocument p_objNotesMailDoc, string p_strkey)
        {
            string l_strMethodName = "readDates()";
            // Stays MinValue when the item's first value is DBNull, when its text is empty, or
            // when any step throws, so callers can test against DateTime.MinValue.
            DateTime dtVal = DateTime.MinValue;
            try
            {
                // GetItemValue is read as an object array and only its first element is used; an
                // empty array throws IndexOutOfRange, which the catch logs, and MinValue is
                // returned.
                if (!(((object[])p_objNotesMailDoc.GetItemValue(p_strkey))[0].Equals(System.DBNull.Value)))
                {
                    if (!(String.IsNullOrEmpty(((object[])p_objNotesMailDoc.GetItemValue(p_strkey))[0].ToString())))
                    {
                        // A first value that is not a DateTime makes this cast throw; that is
                        // logged and MinValue is returned.
                        dtVal = (DateTime)((object[])p_objNotesMailDoc.GetItemValue(p_strkey))[0];
                    }
                    else
                    {
                        dtVal = DateTime.MinValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // The item key is added to the method name so that the log shows which date field
                // failed.
                m_objLogFile.LogError(CLASS_NAME, l_strMethodName + "[" + p_strkey + "]", ex);
            }
            return dtVal;
        }

        #endregion

        /// <summary>
        /// Method to handle long attachement name
        /// </summary>
        /// <param name="p_strAttachmentName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string handleLongAttachName(string p_strAttachmentName)
        {
            string l_strMethodName = "handleLongAttachName()";
            string attachmentName = "";
            try
            {
                // Tabs and every platform-invalid file-name character become underscores, so
                // "a\tb:c.pdf" becomes "a_b_c.pdf".
                p_strAttachmentName = p_strAttachmentName.Replace("\t", "_");
                char[] invalidFileNameChars = Path.GetInvalidFileNameChars();

                foreach (char invalidChar in invalidFileNameChars)
                {
                    p_strAttachmentName = p_strAttachmentName.Replace(invalidChar, '_');
                }
                String attachmentDisplayName = Path.GetFileNameWithoutExtension(p_strAttachmentName);
                String attachmentExtension = Path.GetExtension(p_strAttachmentName);
                char[] charAttach = attachmentDisplayName.ToCharArray();
                // Only the part before the extension is limited: a 60-character stem is cut to its
                // first 49 characters, then the extension is added back, so "<60 chars>.pdf"
                // yields "<49 chars>.pdf". A stem of exactly 50 characters is kept whole.
                if (charAttach.Length > 50)
                {
                    attachmentDisplayName = attachmentDisplayName.Substring(0, 49);
                }
                attachmentName = attachmentDisplayName + attachmentExtension;
            }
            catch (Exception ex)
            {
                // On failure, for example a null argument, the empty string set above is returned.
                m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " AttachName [" + p_strAttachmentName + "]", ex);
            }
            return attachmentName;
        }

        /// <summary>
        /// Method to get attachment in the mail item
        /// </summary>
        /// <param name="p_objDocAttachment"></param>
        /// <param name="p_strAttachmentPath"></param>
        /// <param name="p_strFolderId"></param>
        /// <param name="p_strMailID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ArrayList getAttachments(NotesDocument p_objDocAttachment, string p_strAttachmentPath, string p_strFolderId, string p_strMailBoxId, string p_strMailID, IPMClassType p_objClassType)
        {
            string l_strMethodName = "getAttachments()";
            ArrayList objReturnAttachmentsArray = null;
            ArrayList objtempNameList = null;
            string l_strAttachFullPath = null;
            string l_strSubject = string.Empty;
            Attachment objAttachItem = null;
            try
            {
                // The subject is read only so that extraction failures can be logged with the mail
                // they belong to.
                l_strSubject = readAttribute(p_objDocAttachment, "Subject");
                // The list is created after the subject read; if readAttribute throws, the outer
                // catch runs and the method returns null rather than an empty list.
                objReturnAttachmentsArray = new ArrayList();
                objtempNameList = new ArrayList();

                NotesItem l_objAttItem = null;
                Object[] items = p_objDocAttachment.Items as Object[];
                string[] stringArray = null;

                // The target folder is created only when the document has at least one item, even
                // if none of them turns out to be a "$FILE" item.
                if (items.Length > 0)
                {
                    if (!Directory.Exists(p_strAttachmentPath))
                    {
                        Directory.CreateDirectory(p_strAttachmentPath);
                    }
                    for (int n = 0; n < items.Length; n++)
                    {
                        // A fresh GUID is made for every item, and every item gets a new
                        // AttachmentID built from it. The GUID also serves as the substitute file
                        // name when the full path would be too long.
                        string l_strAttachmentNewName = Guid.NewGuid().ToString();
                        AttachmentID objAttachmentID = new AttachmentID(m_ReaderID, p_strMailBoxId, p_strFolderId, p_strMailID, l_strAttachmentNewName, p_objClassType);
                        try
                        {
                            l_objAttItem = items[n] as NotesItem;

                            // The name comparison is case-insensitive through ToUpper; all other
                            // items are skipped.
                            if (l_objAttItem != null && l_objAttItem.Name.ToUpper() == "$FILE")
                            {
                                objAttachItem = new Attachment();
                                // Each value of a "$FILE" item is an attachment name that is
                                // looked up on the document; a null value ends the loop for this
                                // item.
                                foreach (object objValue in (object[])l_objAttItem.Values)
                                {
                                    try
                                    {
                                        if (objValue == null)
                                        {
                                            break;
                                        }
                                        // The "ContactPhoto" flag is set before the lookup, so it
                                        // stays set on the record even if the lookup finds
                                        // nothing.
                                        if (objValue.ToString() == "ContactPhoto")
                                        {
                                            objAttachItem.AttachmentContactPhoto = true;
                                        }
                                        // GetAttachment returns null when no embedded object has
                                        // that name; the record is then not added.
                                        NotesEmbeddedObject l_objEmbeddObj = p_objDocAttachment.GetAttachment(objValue.ToString());
                                        if (l_objEmbeddObj != null)
                                        {
                                            string l_strAttachmentName = l_objEmbeddObj.Name;
                                            string l_strAttachmentGenName = l_strAttachmentNewName;                                           
                                            if (!objtempNameList.Contains(l_strAttachmentName))
                                            {
                                                // DisplayName and FileName keep the embedded
                                                // object's raw name; only the on-disk name below is
                                                // cleaned.
                                                objAttachItem.DisplayName = l_strAttachmentName;
                                                objAttachItem.FileName = l_strAttachmentName;
                                                m_objLogFile.LogDebug("FileName ==" + l_strAttachmentName);
                                                if (!string.IsNullOrEmpty(l_strAttachmentName))
                                                {
                                                    // Only the text after the last comma is kept for the
                                                    // disk name, so "report,final.docx" is saved as
                                                    // "final.docx".
                                                    if (l_strAttachmentName.Contains(","))
                                                    {
                                                        stringArray = l_strAttachmentName.Split(',');
                                                        l_strAttachmentName = stringArray[stringArray.Length - 1];
                                                    }
                                                    char[] invalidFileNameChars = Path.GetInvalidFileNameChars();

                                                    foreach (char invalidChar in invalidFileNameChars)
                                                    {
                                                        l_strAttachmentName = l_strAttachmentName.Replace(invalidChar, '_');
                                                    }
                                                    FileInfo l_objfileInfo = null;
                                                    // The length check uses the combined path plus the
                                                    // extension length a second time. For example, a
                                                    // 200-character folder plus separator plus a
                                                    // 45-character name ending ".docx" gives 246 + 5 =
                                                    // 251 > 248, so the file is saved as "<guid>.docx".
                                                    if ((Path.Combine(p_strAttachmentPath, l_strAttachmentName).Length + Path.GetExtension(l_strAttachmentName).Length) > 248)
                                                    {
                                                        l_strAttachFullPath = Path.Combine(p_strAttachmentPath, l_strAttachmentGenName + Path.GetExtension(l_strAttachmentName));
                                                        l_objfileInfo = new FileInfo(Path.Combine(p_strAttachmentPath, l_strAttachmentGenName + Path.GetExtension(l_strAttachmentName)));
                                                    }
                                                    else
                                                    {
                                                        l_strAttachFullPath = Path.Combine(p_strAttachmentPath, l_strAttachmentName);
                                                        l_objfileInfo = new FileInfo(Path.Combine(p_strAttachmentPath, l_strAttachmentName));
                                                    }
                                                    // The Extension comes from the chosen disk name, so
                                                    // it matches the GUID variant's extension as well.
                                                    objAttachItem.Extension = l_objfileInfo.Extension;
                                                    // If a file of that name already exists, the counter
                                                    // is bumped and a new "Dup_N" subfolder is used.
                                                    // Because m_siAttachCnt is an instance field, N
                                                    // keeps rising across mails and calls.
                                                    if (l_objfileInfo.Exists)
                                                    {
                                                        m_siAttachCnt++;
                                                        string l_strDupAttachDir = Path.Combine(p_strAttachmentPath, "Dup_" + m_siAttachCnt);
                                                        if (!Directory.Exists(l_strDupAttachDir))
                                                        {
                                                            Directory.CreateDirectory(l_strDupAttachDir);
                                                        }
                                                        // In the duplicate folder the cleaned attachment
                                                        // name is used, not the GUID substitute chosen
                                                        // above.
                                                        l_strAttachFullPath = Path.Combine(l_strDupAttachDir, l_strAttachmentName);

                                                        try
                                                        {
                                                            // A failed extraction is only logged; the
                                                            // ReadAllBytes below then throws for the missing
                                                            // file, and the per-value catch logs it, so no
                                                            // record is added.
                                                            l_objEmbeddObj.ExtractFile(l_strAttachFullPath);
                                                            m_objLogFile.LogDebug("File : " + l_strAttachFullPath);
                                                        }
                                                        catch (Exception objException)
                                                        {
                                                            m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [ExtractFile()1]", objException);
                                                            m_objLogFile.LogDebug("Attachment Name :: " + l_strAttachmentName);
                                                            m_objLogFile.LogDebug("Subject Name : " + l_strSubject);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            l_objEmbeddObj.ExtractFile(l_strAttachFullPath);                                                           
                                                        }
                                                        catch (Exception objException)
                                                        {
                                                            m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [ExtractFile()2]", objException);
                                                            m_objLogFile.LogDebug("Attachment Name :: " + l_strAttachmentName);
                                                            m_objLogFile.LogDebug("Subject Name : " + l_strSubject);
                                                        }
                                                    }
                                                }

                                                objAttachItem.PathName = l_strAttachFullPath;
                                                // The whole file is loaded into memory; FileSize is
                                                // the byte count read, not a value taken from Notes.
                                                objAttachItem.AsArray = File.ReadAllBytes(l_strAttachFullPath);
                                                try
                                                {
                                                    objAttachItem.FileSize = objAttachItem.AsArray.Length;
                                                    // Only IPM_Note attachments stay on disk at
                                                    // PathName; for every other class the file is
                                                    // deleted after reading, and failures to delete are
                                                    // ignored.
                                                    if (p_objClassType != IPMClassType.IPM_Note && File.Exists(l_strAttachFullPath))
                                                    {
                                                        File.Delete(l_strAttachFullPath);
                                                    }
                                                }
                                                catch (Exception)
                                                { }
                                                // The AttachmentID built with this item's GUID is
                                                // attached just before the record is added to the
                                                // result list.
                                                objAttachItem.Attachment_ID = objAttachmentID;
                                                objReturnAttachmentsArray.Add(objAttachItem);
                                            }
                                        }

                                        // The embedded COM object is released once per value,
                                        // whether or not a record was made, so Notes handles do
                                        // not pile up over a large mailbox.
                                        if (l_objEmbeddObj != null)
                                        {
                                            Marshal.ReleaseComObject(l_objEmbeddObj);
                                        }
                                        l_objEmbeddObj = null;


                                    }
                                    catch (Exception objEx)
                                    {
                                        // A failure on one value is logged with the subject, and
                                        // the loop goes on to the next value.
                                        m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [Inside 2nd For Loop] ", objEx);
                                        m_objLogFile.LogDebug(CLASS_NAME + "->" + l_strMethodName + " [Inside 2nd For Loop] " + l_strSubject);

                                    }
                                }
                            }

                        }
                        catch (Exception objEx)
                        {
                            // A failure on one item is logged, and the next item is still
                            // processed.
                            m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [Inside 1st For Loop] :", objEx);
                        }
                    }
                }
            }
            catch (Exception objEx)
            {
                m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [Main Method] :", objEx);
            }

            // It holds whatever records were added before any outer failure. It can be empty when
            // no "$FILE" items exist, and it is null only if reading the subject failed.
            return objReturnAttachmentsArray;
        }

        #endregion
    }
}
