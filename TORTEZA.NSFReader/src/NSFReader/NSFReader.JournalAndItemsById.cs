/*
 * Builds journal items from Lotus Notes documents and fetches single mail, calendar, contact, task
 * and journal items by note ID from the open database m_objNotesDB. Each Get...FromID method looks
 * the document up with GetDocumentByID and passes it to a builder for its type: AddMailTableData,
 * addCalendarTableData, addContactTableData, addToDoTableData, or the three-argument
 * addJournalTableData. If asked to, it then raises the matching found event with the result.
 * Attachments go to an AttachFolder subfolder of m_strEmlFolder. Exceptions are logged and not
 * rethrown, so callers may get null or a partly filled item.
 */
#region NameSpaces Required
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.CompilerServices;

using TORTEZA.Logger;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.ICSWriter;

using Domino;
using CHILKATMAILLib2;
#endregion
namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        /// <summary>
        /// Fills a JournalItem from a Notes journal document. When the filter asks for HTML and a
        /// reader is given, the reader exports the note to an EML file, Chilkat reads the body from
        /// that file, and the file is deleted. Otherwise the body comes from the first value of the
        /// Body item. When bIsHTML is true but the reader is null, no body is set at all.
        /// Attachments always go through getAttachments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private JournalItem addJournalTableData(NotesDocument p_objJournalDoc, string p_strAttachPath, FolderID p_objFolderID, Filter p_objFilter, SysToolsInternalLib.LotusNotesReader p_objNotesReader)
        {
            string strMethodName = "addJournalTableData()";
            JournalItem objJournal = null;
            JournalID objJournalID = null;
            try
            {
                objJournal = new JournalItem();
                objJournalID = new JournalID();
                objJournalID.m_objFolderID = p_objFolderID;
                objJournalID.strJournalID = p_objJournalDoc.NoteID;
                objJournal.Journal_ID = objJournalID;

                objJournal.m_objIPMClassType = IPMClassType.Journal;

                // Unlike the three-argument overload, there is no null check on ParentView here,
                // so a document without a view throws and the partly filled item is returned.
                objJournal.FolderPath = p_objJournalDoc.ParentView.Name;

                string journalForm = ((object[])p_objJournalDoc.GetItemValue("Form"))[0] as string;
               
                //Domino returns an array of values from GetItemValue.
                objJournal.Subject = ((object[])p_objJournalDoc.GetItemValue("Subject"))[0] as string;

                if (p_objFilter.bIsHTML == true)
                {
                    string noteId = p_objJournalDoc.NoteID;
                    // NoteID is a hexadecimal string, and the reader expects its integer value.
                    // For example, "8FA" parses to 2298. A non-hex ID throws, and the outer catch
                    // handles it.
                    int id = int.Parse(noteId, System.Globalization.NumberStyles.HexNumber);

                    if (p_objNotesReader != null)
                    {
                        // The reader reports failure through ErrorMsg, not by throwing. The
                        // message is only logged at debug level, and processing goes on to read
                        // whatever EmlPath holds.
                        p_objNotesReader.AddBodyNAttachments(id);
                        if (!string.IsNullOrEmpty(p_objNotesReader.ErrorMsg))
                        {
                            m_objLogFile.LogDebug(strMethodName + p_objNotesReader.ErrorMsg);
                        }
                        string emlPath=p_objNotesReader.EmlPath;

                        // read eml and extract body.
                        CHILKATMAILLib2.ChilkatEmail2Class objMailMsg = new CHILKATMAILLib2.ChilkatEmail2Class();
                        objMailMsg.LoadEml(emlPath);

                        // Body is only overwritten when the EML has a non-empty plain-text body,
                        // so an empty body leaves the item's default in place.
                        if (objMailMsg.Body != null && objMailMsg.Body != "")
                        {
                            objJournal.Body = objMailMsg.Body;
                        }
                        // HasHtmlBody returns an int flag, where 1 means an HTML part is present.
                        if (objMailMsg.HasHtmlBody() == 1)
                        {
                            objJournal.HTMLBody = objMailMsg.GetHtmlBody();
                        }
                        objMailMsg = null;
                        //delete the message
                        if (File.Exists(emlPath))
                        {
                            File.Delete(emlPath);
                        }
                    }
                }
                else
                {
                    // GetItemValue returns an array, and "as string" yields null when the first
                    // value is not a string, so Body can end up null.
                    objJournal.Body = ((object[])p_objJournalDoc.GetItemValue("Body"))[0] as string;
                }

                // readDates results equal to DateTime.MinValue are treated as "date not present"
                // in all the checks below.
                DateTime dtCreateTime = DateTime.MinValue;
                dtCreateTime = readDates(p_objJournalDoc, "TimeCreated");

                DateTime dtDiaryStartDT = DateTime.MinValue;
                dtDiaryStartDT = readDates(p_objJournalDoc, "DiaryDate");
               
                // Creation Date
                if (dtCreateTime != DateTime.MinValue)
                {
                    objJournal.CreationTime = dtCreateTime;
                }

                // StartDate (creation date, else DiaryDate)
                if (dtCreateTime != DateTime.MinValue)
                {
                    // Start prefers the creation time and falls back to DiaryDate. If TimeCreated
                    // is missing and DiaryDate is set, Start takes DiaryDate. If both are missing,
                    // Start is left untouched.
                    objJournal.Start = dtCreateTime;
                }
                else if (dtDiaryStartDT != DateTime.MinValue)
                {
                    objJournal.Start = dtDiaryStartDT;
                }

                // Modified Date
                DateTime dtModifiedDateTime = DateTime.MinValue;
                dtModifiedDateTime = readDates(p_objJournalDoc, "TimeModified");
                if (dtModifiedDateTime != DateTime.MinValue)
                {
                    objJournal.LastModificationTime = dtModifiedDateTime;
                }

                // Category
                string strCategories = string.Empty;
                string strSingleCategory = string.Empty;
                string strCategoryConcat = string.Empty;
                // Joins every non-empty string value of Categories with commas, for example
                // ["Work", "", "Home"] becomes "Work,Home". If the first value is not a string,
                // the else branch assigns that same null cast, so Categories ends up null instead
                // of empty.
                if (((object[])p_objJournalDoc.GetItemValue("Categories")).Length > 0)
                {
                    strSingleCategory = ((object[])p_objJournalDoc.GetItemValue("Categories"))[0] as string;
                    if (strSingleCategory != null)
                    {
                        // GetItemValue is called again on each pass, so the item is re-read from
                        // the document for every index.
                        for (int i = 0; i < ((object[])p_objJournalDoc.GetItemValue("Categories")).Length; i++)
                        {
                            strSingleCategory = ((object[])p_objJournalDoc.GetItemValue("Categories"))[i] as string;
                            if (!string.IsNullOrEmpty(strSingleCategory))
                            {
                                strCategoryConcat = strCategoryConcat + strSingleCategory + ",";
                            }
                        }
                        if (!string.IsNullOrEmpty(strCategoryConcat))
                        {
                            // Drops the trailing comma added after the last kept value:
                            // "Work,Home," becomes "Work,Home".
                            strCategoryConcat = strCategoryConcat.Remove(strCategoryConcat.Length - 1);
                        }
                        else
                        {
                            // Every value was null or empty, so Categories becomes the empty
                            // string.
                            strCategoryConcat = "";
                        }
                    }
                    else
                    {
                        strCategoryConcat = ((object[])p_objJournalDoc.GetItemValue("Categories"))[0] as string;
                    }
                }

                objJournal.Categories = strCategoryConcat;

                ArrayList arrAttachments = new ArrayList();
                // The folder, mailbox and journal IDs passed here tie the saved attachments to
                // this item under p_strAttachPath.
                arrAttachments = getAttachments(p_objJournalDoc, p_strAttachPath, p_objFolderID.m_strFolderID, p_objFolderID.m_objMailboxId.m_strMailboxID, objJournalID.strJournalID, IPMClassType.Journal);

                objJournal.Attachments = arrAttachments;

                // Size
                objJournal.Size = p_objJournalDoc.Size;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Main Method] :", ex);
            }
            finally
            {
                // Runs on every exit, including after a logged exception, so each call forces a
                // full garbage collection.
                GC.Collect();
            }
            // When an exception was caught after construction, the item is returned with only the
            // fields set before the failure.
            return objJournal;

        }

        /// <summary>
        /// Variant used by GetJournalFromID, with no HTML path: the body is always the plain first
        /// value of Body. FolderPath is prefixed with the database file name, for example
        /// "mail.nsf\Journal". Attachments are saved through getAttachments when the document's
        /// first item is a NotesItem, and otherwise through ReadDXLClass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private JournalItem addJournalTableData(NotesDocument p_objJournalDoc, string p_strAttachPath, FolderID p_objFolderID)
        {
            string strMethodName = "addJournalTableData()";
            JournalItem objJournal = null;
            JournalID objJournalID = null;
            try
            {
                objJournal = new JournalItem();
                objJournalID = new JournalID();
                objJournalID.m_objFolderID = p_objFolderID;
                objJournalID.strJournalID = p_objJournalDoc.NoteID;
                objJournal.Journal_ID = objJournalID;

                objJournal.m_objIPMClassType = IPMClassType.Journal;

                // FolderPath stays unset when the document has no parent view, which avoids a null
                // dereference.
                if (p_objJournalDoc.ParentView != null)
                    objJournal.FolderPath = p_objJournalDoc.ParentDatabase.FileName + @"\" + p_objJournalDoc.ParentView.Name;

                string journalForm = ((object[])p_objJournalDoc.GetItemValue("Form"))[0] as string;
            
                //Domino returns an array of values from GetItemValue.
                objJournal.Subject = ((object[])p_objJournalDoc.GetItemValue("Subject"))[0] as string;
               
                    // As with the other overload, a non-string first value leaves Body null.
                    string body = ((object[])p_objJournalDoc.GetItemValue("Body"))[0] as string;
                        
                    objJournal.Body = body;

                DateTime dtCreateTime = DateTime.MinValue;
                dtCreateTime = readDates(p_objJournalDoc, "TimeCreated");

                DateTime dtDiaryStartDT = DateTime.MinValue;
                dtDiaryStartDT = readDates(p_objJournalDoc, "DiaryDate");

                // Creation Date
                if (dtCreateTime != DateTime.MinValue)
                {
                    objJournal.CreationTime = dtCreateTime;
                }

                // StartDate (creation date, else DiaryDate)
                if (dtCreateTime != DateTime.MinValue)
                {
                    objJournal.Start = dtCreateTime;
                }
                else if (dtDiaryStartDT != DateTime.MinValue)
                {
                    objJournal.Start = dtDiaryStartDT;
                }

                // Modified Date
                DateTime dtModifiedDateTime = DateTime.MinValue;
                dtModifiedDateTime = readDates(p_objJournalDoc, "TimeModified");
                if (dtModifiedDateTime != DateTime.MinValue)
                {
                    objJournal.LastModificationTime = dtModifiedDateTime;
                }

                // Category
                string strCategories = string.Empty;
                string strSingleCategory = string.Empty;
                string strCategoryConcat = string.Empty;
                // Same category joining as the first overload: non-empty string values are
                // comma-separated, and a non-string first value gives null.
                if (((object[])p_objJournalDoc.GetItemValue("Categories")).Length > 0)
                {
                    strSingleCategory = ((object[])p_objJournalDoc.GetItemValue("Categories"))[0] as string;
                    if (strSingleCategory != null)
                    {
                        for (int i = 0; i < ((object[])p_objJournalDoc.GetItemValue("Categories")).Length; i++)
                        {
                            strSingleCategory = ((object[])p_objJournalDoc.GetItemValue("Categories"))[i] as string;
                            if (!string.IsNullOrEmpty(strSingleCategory))
                            {
                                strCategoryConcat = strCategoryConcat + strSingleCategory + ",";
                            }
                        }
                        if (!string.IsNullOrEmpty(strCategoryConcat))
                        {
                            strCategoryConcat = strCategoryConcat.Remove(strCategoryConcat.Length - 1);
                        }
                        else
                        {
                            strCategoryConcat = "";
                        }
                    }
                    else
                    {
                        strCategoryConcat = ((object[])p_objJournalDoc.GetItemValue("Categories"))[0] as string;
                    }
                }

                objJournal.Categories = strCategoryConcat;

                ArrayList arrAttachments = new ArrayList();
                // Items is read as an untyped COM array, and only its first entry decides which
                // attachment route is taken.
                object[] oItems = p_objJournalDoc.Items as object[];

                // When the first entry is a NotesItem, attachments are saved with getAttachments,
                // keyed by folder, mailbox and journal ID.
                NotesItem objRichItem=oItems[0] as NotesItem;
                if (objRichItem!=null)
                {
                    arrAttachments = getAttachments(p_objJournalDoc, p_strAttachPath, p_objFolderID.m_strFolderID, p_objFolderID.m_objMailboxId.m_strMailboxID, objJournalID.strJournalID, IPMClassType.Journal);
                }
                else
                {
                   if(arrAttachments==null || arrAttachments.Count==0) 
                    {
                        // When the first entry is not a NotesItem, attachments are extracted
                        // through the DXL reader using the shared Notes session.
                        ReadDXLClass objReadDXL = new ReadDXLClass();
                        arrAttachments = objReadDXL.SaveAttachment(m_lotusNotesSession, p_objJournalDoc, p_strAttachPath, "");
                     }
                }

                objJournal.Attachments = arrAttachments;

                // Size
                objJournal.Size = p_objJournalDoc.Size;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Main Method] :", ex);
            }
            finally
            {
                GC.Collect();
            }
            return objJournal;

        }

        /// <summary>
        /// Looks up a mail document by the note ID in p_objMailId and builds a Mail with
        /// AddMailTableData, passing on the HTML flag and the reader. A missing document leaves the
        /// result null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Mail GetMailFromID(MailID p_objMailId, bool p_bRaiseEvent, bool p_bIsHtml, SysToolsInternalLib.LotusNotesReader p_objNotesReader)
        {
            string strMethodName = "GetMailFromID";
            Mail objReturnMail = null;
            NotesDocument objMailDocument = null;

            FolderID objFolderID = null;
            try
            {
                string strTemp = p_objMailId.m_strMailID;
                objFolderID = p_objMailId.m_objFolderID;
                // For example, an m_strEmlFolder of "C:\out" gives "C:\out\AttachFolder" on
                // Windows. The same path is built by every lookup in this file.
                string strAttachPath = m_strEmlFolder + Path.DirectorySeparatorChar + @"AttachFolder";
                // Get the document using the NoteID.
                objMailDocument = m_objNotesDB.GetDocumentByID(strTemp);
                if (objMailDocument != null)
                {
                    objReturnMail = AddMailTableData(strAttachPath, objMailDocument, m_lotusNotesSession, p_bIsHtml, p_objNotesReader, objFolderID, null);
                }

                // raise the event indicating that we have found a new item
                if (p_bRaiseEvent && emailFound != null)
                {
                    emailFound(objReturnMail);
                }
            }
            catch (Exception er)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, er);
            }

            return objReturnMail;
        }

        /// <summary>
        /// Looks up an appointment by note ID and builds it with addCalendarTableData, passing on
        /// the mode. It raises calendarFound when requested, and the value passed can be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal AppointmentItem GetCalendarFromID(AppointmentID p_objAppointId, bool p_bRaiseEvent, Mode p_objMode)
        {
            string strMethodName = "GetCalendarFromID";
            AppointmentItem objReturnCalendar = null;
            NotesDocument objDocument = null;
            FolderID objFolderID = null;
            string strAttachPath = string.Empty;

            try
            {
                strAttachPath = m_strEmlFolder + Path.DirectorySeparatorChar + @"AttachFolder";
                string strTemp = p_objAppointId.strCalendarID;
                objFolderID = p_objAppointId.m_objFolderID;
                // Get the document using the NoteID.

                objDocument = m_objNotesDB.GetDocumentByID(strTemp);
                if (objDocument != null)
                {
                    // The shared list m_objListOfAppt is emptied only when the document exists,
                    // right before it is built. When the lookup finds nothing, the list keeps its
                    // earlier contents.
                    m_objListOfAppt.Clear();
                    objReturnCalendar = addCalendarTableData(objDocument, strAttachPath, objFolderID, p_objMode);
                }

                // raise the event indicating that we have found a new item
                if (p_bRaiseEvent && this.calendarFound != null)
                {
                    this.calendarFound(objReturnCalendar);
                }
            }
            catch (Exception er)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, er);
            }
            return objReturnCalendar;
        }

        /// <summary>
        /// Looks up a contact by note ID and builds it with addContactTableData using the given
        /// mode. It raises contactFound when requested, and the value passed can be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ContactItem GetContactFromID(ContactID p_objContactId, bool p_bRaiseEvent, Mode p_objMode)
        {
            string strMethodName = " GetContactFromID()";
            ContactItem objReturnContact = null;
            NotesDocument objDocument = null;
            FolderID objFolderID = null;
            string strAttachPath = string.Empty;
            try
            {
                strAttachPath = m_strEmlFolder + Path.DirectorySeparatorChar + @"AttachFolder";
                string strTemp = p_objContactId.strContactID;
                objFolderID = p_objContactId.m_objFolderID;
                // Get the document using the NoteID.

                objDocument = m_objNotesDB.GetDocumentByID(strTemp);
                if (objDocument != null)
                {
                    // A null document skips building, so a null ContactItem is returned and passed
                    // to any event handler.
                    objReturnContact = addContactTableData(objDocument, strAttachPath, objFolderID, p_objMode);
                }

                // raise the event indicating that we have found a new item
                if (p_bRaiseEvent && this.contactFound != null)
                {
                    this.contactFound(objReturnContact);
                }
            }
            catch (Exception er)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, er);
            }
            return objReturnContact;
        }

        /// <summary>
        /// Looks up a task by note ID and builds it with addToDoTableData. Unlike the calendar and
        /// contact lookups, no mode is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TaskItem GetTaskFromID(TaskID p_objTaskId, bool p_bRaiseEvent)
        {
            string strMethodName = "GetTaskFromID()";
            TaskItem objReturnTask = null;
            NotesDocument objDocument = null;
            FolderID objFolderID = null;
            string strAttachPath = string.Empty;
            try
            {
                strAttachPath = m_strEmlFolder + Path.DirectorySeparatorChar + @"AttachFolder";
                string strTemp = p_objTaskId.strTaskID;
                objFolderID = p_objTaskId.m_objFolderID;
                // Get the document using the NoteID.
               
                objDocument = m_objNotesDB.GetDocumentByID(strTemp);
                if (objDocument != null)
                {
                    objReturnTask = addToDoTableData(objDocument, strAttachPath, objFolderID);
                }

                // raise the event indicating that we have found a new item
                if (p_bRaiseEvent && this.taskFound != null)
                {
                    this.taskFound(objReturnTask);
                }
            }
            catch (Exception er)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, er);
            }
            return objReturnTask;
        }

        /// <summary>
        /// Looks up a journal by note ID and builds it with the three-argument addJournalTableData,
        /// so the body is always plain text and no reader is involved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal JournalItem GetJournalFromID(JournalID p_objJournalId, bool p_bRaiseEvent)
        {
            string strMethodName = "GetJournalFromID";
            JournalItem objReturnJournal = null;
            NotesDocument objJournalDoc = null;
            FolderID objFolderID = null;
            string strAttachPath = string.Empty;
            try
            {
                strAttachPath = m_strEmlFolder + Path.DirectorySeparatorChar + @"AttachFolder";
                string strTemp = p_objJournalId.strJournalID;
                objFolderID = p_objJournalId.m_objFolderID;
                // Get the document using the NoteID.

                objJournalDoc = m_objNotesDB.GetDocumentByID(strTemp);
                if (objJournalDoc != null)
                {
                    // That builder catches its own exceptions, so a failure inside it returns a
                    // partly filled item instead of reaching this catch.
                    objReturnJournal = addJournalTableData(objJournalDoc, strAttachPath, objFolderID);
                }

                // raise the event indicating that we have found a new item
                if (p_bRaiseEvent && this.journalFound != null)
                {
                    // Raised after building, or with null when the document was not found.
                    this.journalFound(objReturnJournal);
                }
            }
            catch (Exception er)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, er);
            }
            return objReturnJournal;
        }

    }
}
