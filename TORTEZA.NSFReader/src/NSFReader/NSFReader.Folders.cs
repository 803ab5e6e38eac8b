using System;
using TORTEZA.MailExaminerCommon;
using Domino;

using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Text;
using System.Data;

using System.IO;
using SysMsgItems = TORTEZA.SysMessagingItems;

using System.Runtime.CompilerServices;
namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        /// <summary>
        /// Builds the map from Notes view name to a newly generated FolderID for the current NSF,
        /// and returns null when the database cannot be opened. Fixed system views are registered
        /// first, with their folder types. Then every view in the database is scanned and the user
        /// folders are added. "Groups" is added last. p_bSuccess is only ever set to false here, so
        /// the caller must set it to true before the call. Each registered view also adds its entry
        /// count to m_intTotalItemCount, which GetFolderItems later uses as the progress total.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]//Silent Exception 


        public Dictionary<string, SysMsgItems.FolderID> getFolders(SysMsgItems.MailboxID p_objMailBoxID, ref bool p_bSuccess)
        {
            string methodName = "getFolders()";
            Dictionary<string, SysMsgItems.FolderID> lfolderWithID = new Dictionary<string, SysMsgItems.FolderID>();
            try
            {
                SysMsgItems.FolderID objFolderId = new SysMsgItems.FolderID();
                FileInfo objFileInfo = new FileInfo(m_strNSFName);
                int iFileLength;
                int.TryParse(objFileInfo.Length.ToString(), out iFileLength);
                IntPtr pIntPtr = new IntPtr();
                pIntPtr = Marshal.AllocCoTaskMem(iFileLength);
                Marshal.FreeCoTaskMem(pIntPtr);
            }
            catch (Exception)
            {
            }
            try
            {
                m_objLogFile.LogDebug("initiolizing DB");
                // A failed initialiseNotesDB forces m_objNotesDB to null, so the single null check
                // below handles both a failed open and a handle that was already missing.
                if (!initialiseNotesDB(m_strNSFName))
                {
                    m_objNotesDB = null;
                }
                if (m_objNotesDB == null)
                {
                    p_bSuccess = false;
                    m_objLogFile.LogDebug("\n\n************************ " + CLASS_NAME + methodName + " [Database object is null] **********************:\n");
                    // Returns null rather than an empty dictionary, so callers must handle a null
                    // result as well as p_bSuccess being false.
                    return null;
                }
                object[] notesViews = null;

                if (m_objNotesDB != null)
                {
                    // The COM Views property is cast with "as", so anything that is not an object
                    // array leaves notesViews null and takes the fallback branch below.
                    notesViews = (m_objNotesDB.Views as object[]);
                }
                m_objLogFile.LogDebug("getting Default Folder");
                // Each call adds its key only when GetView finds that view, so system views absent
                // from this database are simply missing from the result. Calls without a type
                // argument use the overload that assigns FolderTypeGeneric.
                ReturnFolderID("($All)", p_objMailBoxID, ref lfolderWithID);
                ReturnFolderID("($Sent)", p_objMailBoxID, ref lfolderWithID);
                ReturnFolderID("($Trash)", p_objMailBoxID, ref lfolderWithID);
                ReturnFolderID("($Inbox)", p_objMailBoxID, ref lfolderWithID);
                ReturnFolderID("($Journal)", p_objMailBoxID, ref lfolderWithID, SysMsgItems.FolderType.JournalFolder);
                ReturnFolderID("($JunkMail)", p_objMailBoxID, ref lfolderWithID);
                ReturnFolderID("($Drafts)", p_objMailBoxID, ref lfolderWithID);
                ReturnFolderID("($Meetings)", p_objMailBoxID, ref lfolderWithID, SysMsgItems.FolderType.CalenderFolder);
                ReturnFolderID("($People)", p_objMailBoxID, ref lfolderWithID, SysMsgItems.FolderType.ContactFolder);
                ReturnFolderID("($ToDo)", p_objMailBoxID, ref lfolderWithID, SysMsgItems.FolderType.TaskFolder);

                m_objLogFile.LogDebug("getting Default Folder Complete");
                if (notesViews == null)
                {
                    // Without a view list, "($All)" is made sure to exist as a key even if its
                    // lookup above failed, in which case its value is null, so consumers of the
                    // map must tolerate a null FolderID.
                    if (!lfolderWithID.ContainsKey("($All)"))
                        lfolderWithID.Add("($All)", null);
                    m_objLogFile.LogDebug("**************************************  docColl is null ****************************************");
                }
                if (notesViews != null)
                {
                    foreach (var view in notesViews)
                    {
                        NotesView notesView = null;
                        try
                        {
                            notesView = (view as NotesView);

                            if (notesView != null)
                            {
                                // These two contact views are registered by name because the
                                // general rule below would drop them: "(Recent Contacts)" is
                                // wrapped in parentheses, and "My Contacts" is registered here
                                // whether or not the view is a folder.
                                if (notesView.Name == "(Recent Contacts)" || notesView.Name == "My Contacts")
                                {
                                    if (!lfolderWithID.ContainsKey(notesView.Name))
                                        ReturnFolderID(notesView.Name, p_objMailBoxID, ref lfolderWithID);
                                    m_objLogFile.LogDebug("Recent Contacts complete");
                                }
                                try
                                {
                                    // Only real folders are added: names starting with "($" are
                                    // system views handled above, and names fully wrapped in
                                    // parentheses are hidden views. For example, "Projects" is
                                    // added, while "($Inbox)" and "(Rules)" are skipped here.
                                    if (notesView != null && notesView.IsFolder && !notesView.Name.StartsWith("($"))
                                    {
                                        if (!(notesView.Name.StartsWith("(") && notesView.Name.EndsWith(")")))
                                        {
                                            if (!lfolderWithID.ContainsKey(notesView.Name))
                                                ReturnFolderID(notesView.Name, p_objMailBoxID, ref lfolderWithID);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError("************************* ", methodName, ex.Message);
                                    // An exception whose message carries this text aborts the
                                    // whole scan: the result becomes null, p_bSuccess becomes
                                    // false and the loop exits. Any other exception is only
                                    // logged, and the loop continues with the next view.
                                    if (ex.Message.Contains("External component has thrown an exception."))
                                    {
                                        p_bSuccess = false;
                                        lfolderWithID = null;
                                        break;
                                    }
                                }



                                if (notesView != null)
                                {
                                    // notesView and view are the same reference. Releasing the
                                    // wrapper here frees the Notes view handle as soon as the view
                                    // has been examined, instead of waiting for the garbage
                                    // collector.
                                    Marshal.ReleaseComObject(notesView);
                                    Marshal.ReleaseComObject(view);
                                    notesView = null;
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            // Any other failure for a view releases and nulls the database object
                            // and nulls the result. The loop still runs over the remaining views,
                            // but with m_objNotesDB null, every later ReturnFolderID call in this
                            // method finds no view and adds nothing.
                            p_bSuccess = false;
                            m_objLogFile.LogDebug("Inside catch block 1");
                            if (m_objNotesDB != null)
                            {
                                Marshal.ReleaseComObject(m_objNotesDB);
                            }
                            m_objNotesDB = null;
                            lfolderWithID = null;
                            m_objLogFile.LogError(CLASS_NAME, methodName + "getFolders-> [For Loop] :", ex);
                        }
                    }
                }

                // Registered after the loop, so "Groups" is also attempted when the view list was
                // unavailable.
                ReturnFolderID("Groups", p_objMailBoxID, ref lfolderWithID, SysMsgItems.FolderType.GroupFolder);
            }
            catch (Exception ex)
            {
                // Failures outside the per-view handling return whatever map has been built so
                // far, with p_bSuccess set to false.
                p_bSuccess = false;
                m_objLogFile.LogDebug("Inside catch block 2");
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return lfolderWithID;
        }

        /// <summary>
        /// Reads every document of the view named p_FolderPath in view order. Each document is
        /// classified by the first value of its "Form" item and, when the filter selects that kind,
        /// converted by the matching helper and raised through the matching event. The return value
        /// is the number of items counted this way. m_objNotesDB must already be open, so
        /// getFolders runs first. Side effects: the attachment folder is recreated, m_folderCount
        /// is reset, m_CurrentItemCount advances for every document visited, and EML paths are
        /// recorded into p_FolderDic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        internal uint GetFolderItems(SysMsgItems.FolderID p_objFolderId, Filter p_objFilter, Mode p_objMode, string p_FolderPath, ref Dictionary<string, MailItem> p_FolderDic, AttachFilterOptions p_AttachFilterObj)
        {
            string methodName = "GetFolderItems";
            string strException = string.Empty;
            SysMsgItems.Mail objmail = null;
            SysMsgItems.AppointmentItem objCalAppts = null;
            SysMsgItems.TaskItem objTask = null;
            SysMsgItems.ContactItem objContact = null;
            SysMsgItems.DistListItem objDistList = null;
            SysMsgItems.JournalItem objJournal = null;

            NotesView objNotesFolder = null;
            NotesDocument notesDoc = null;
            string strEmailID = "";
            string strMsg = String.Empty;
            string strEMLpath = string.Empty;
            uint iItemCtr = 0;
            Int32 iFolderCnt = 0;
            string attachDir = string.Empty;
            AttachFilterOptions objAttachOptions = null;


            SysToolsInternalLib.LotusNotesReaderClass objLotusNotesReader = null;
            try
            {

                // This initial instance is replaced by the object that AddMailTableData returns
                // whenever a mail is processed.
                objmail = new SysMsgItems.Mail();

                // Stored on the instance so that the conversion helpers called below can read the
                // current mode.
                m_objMode = p_objMode;

                objAttachOptions = p_AttachFilterObj;

                string strFolderPath = p_FolderPath;

                // The attachment folder under m_strEmlFolder is deleted with all its contents and
                // recreated on every call. Attachment files extracted for a previous folder are
                // therefore gone once the next folder starts, and must be consumed before then.
                attachDir = m_strEmlFolder + Path.DirectorySeparatorChar + "AttachFolder";
                if (Directory.Exists(attachDir))
                {
                    Directory.Delete(attachDir, true);
                }

                if (!Directory.Exists(attachDir))
                {
                    Directory.CreateDirectory(attachDir);
                }

                // Without a view of that name, the method returns 0 from inside the try. The
                // finally block still runs, but folderCompletion below is not raised, and
                // m_folderCount keeps its previous value.
                objNotesFolder = m_objNotesDB.GetView(strFolderPath);

                if (objNotesFolder == null)
                {
                    return iItemCtr;

                }
                // The appointment list and the per-folder count are reset, so state from the
                // previous folder does not carry over.
                m_objListOfAppt.Clear();
                m_folderCount = 0;
                // AllEntries.Count serves both as the empty check and as the loop bound. The loop
                // runs that many iterations, and an iteration whose notesDoc is null skips
                // classification but still reports progress.
                if (objNotesFolder.AllEntries.Count > 0)
                {
                    notesDoc = objNotesFolder.GetFirstDocument();
                    //Updating Total File count
                    m_folderCount = objNotesFolder.AllEntries.Count;
                    iFolderCnt = m_folderCount;
                    // Records the folder name together with its entry count in the log.
                    m_objLogFile.LogError(CLASS_NAME, methodName, strFolderPath + " : " + m_folderCount);
                    // A single reader is opened for the whole folder, against the Domino server
                    // when m_ISDominoServer is set and otherwise against the local NSF. It is
                    // handed to AddMailTableData for every mail and closed in the finally block.
                    objLotusNotesReader = new SysToolsInternalLib.LotusNotesReaderClass();
                    if(m_ISDominoServer)
                        objLotusNotesReader.Initialize(m_strDominoServerName, m_strNSFName, m_strDominoClientPassword);
                    else
                        objLotusNotesReader.Initialize(null, m_strNSFName, null);

                    objLotusNotesReader.TempFolderPath = m_strEmlFolder;

                    for (int iCtr = 0; iCtr < iFolderCnt; iCtr++)
                    {

                        // The stop flag is checked before each document. Breaking out leads to the
                        // finally block, and folderCompletion still reports the folder's full
                        // m_folderCount.
                        if (m_bStopFlag)
                        {
                            m_bIsScanStopped = false;
                            break;
                        }

                        // iItemCtr is local, so in demo mode the limit of 25 counted items applies
                        // to each folder separately. For example, after 25 mails here, the next
                        // folder starts again from 0.
                        if (m_IsDemoVersion && (iItemCtr >= 25))
                            break;
                        // This is incremented for every document visited, including ones filtered
                        // out later. Progress therefore reflects position in the scan rather than
                        // the number of exported items.
                        m_CurrentItemCount++;

                        if (notesDoc != null)
                        {

                            // Mail forms are compared in upper case, so "memo" and "Memo" both
                            // match, and an empty Form counts as mail. The other kinds below
                            // compare exact case. An exception here, for example from a missing
                            // Form item, reaches the outer catch and ends processing of the whole
                            // folder.
                            String notesDocForm = Convert.ToString((notesDoc.GetItemValue("Form") as object[])[0]);
                            if ((notesDocForm == "") || (notesDocForm.ToUpper() == "MEMO") || (notesDocForm.ToUpper() == "REPLY")
                                || (notesDocForm.ToUpper() == "RETURN RECEIPT") || (notesDocForm.ToUpper() == "PERSONAL STATIONERY") 
                                                                                || (notesDocForm.ToUpper() == "BOOKMARK")
                                 || (notesDocForm.ToUpper() == "NONDELIVERY REPORT"))//Email
                            {
                                // Mail is processed when either the mail option or the all option
                                // is checked. Otherwise the document is skipped.
                                if ((p_objFilter.ObjChkItem.bCkhMail) || (p_objFilter.ObjChkItem.bCkhAll))
                                {
                                    if (p_objFilter.bIsEmailFilter)
                                    {

                                        DateTime readDate = DateTime.MinValue;

                                        // The date used for filtering falls back in order:
                                        // DeliveredDate, then PostedDate, then the document's
                                        // creation time. DateTime.MinValue from readDates is
                                        // treated as "not present", so a draft with neither item
                                        // is filtered by when it was created.
                                        readDate = readDates(notesDoc, "DeliveredDate");

                                        if (readDate == DateTime.MinValue)
                                        {
                                            readDate = readDates(notesDoc, "PostedDate");
                                        }

                                        if (readDate == DateTime.MinValue)
                                        {
                                            readDate = (DateTime)notesDoc.Created;
                                        }

                                        // Only the date parts are compared, and both ends are
                                        // inclusive, so a mail at 23:59 on the To day still
                                        // passes.
                                        if ((readDate.Date >= p_objFilter.ObjDateMailFrom.Date) && (readDate.Date <= p_objFilter.ObjDateMailTo.Date))
                                        {
                                            objmail = AddMailTableData(attachDir, notesDoc, m_lotusNotesSession, p_objFilter, p_objFolderId,
                                            objAttachOptions, objLotusNotesReader);

                                        }
                                        else
                                        {
                                            // The next document is fetched before the current one
                                            // is released, because GetNextDocument uses the
                                            // current document as its position. "continue" skips
                                            // the progress callback below for this document,
                                            // although m_CurrentItemCount has already counted it.
                                            NotesDocument doctemp = notesDoc;

                                            notesDoc = objNotesFolder.GetNextDocument(notesDoc);

                                            Marshal.ReleaseComObject(doctemp);
                                            continue;

                                        }
                                    }
                                    else
                                        objmail = AddMailTableData(attachDir, notesDoc, m_lotusNotesSession, p_objFilter, p_objFolderId,
                                       objAttachOptions, objLotusNotesReader);
                                }
                                else
                                {
                                    NotesDocument doctemp = notesDoc;

                                    notesDoc = objNotesFolder.GetNextDocument(notesDoc);

                                    Marshal.ReleaseComObject(doctemp);
                                    continue;
                                }

                                // Calendar and contact system views get readable names. Other
                                // system names lose their "(", "$" and ")" below, so "($Inbox)"
                                // becomes "Inbox" and "($JunkMail)" becomes "JunkMail". User
                                // folder names pass through unchanged.
                                if ((p_FolderPath == "($Meetings)") || (p_FolderPath == "($People)"))
                                {
                                    if (p_FolderPath == "($Meetings)")
                                    {
                                        objmail.m_strFolderPath = "Calendar";
                                    }
                                    if (p_FolderPath == "($People)")
                                    {
                                        objmail.m_strFolderPath = "Contacts";
                                    }
                                }
                                else
                                {
                                    objmail.m_strFolderPath = p_FolderPath;
                                }
                                if (objmail.m_strFolderPath.Contains("($") && objmail.m_strFolderPath.Contains(")"))
                                {
                                    // Trimming runs in a fixed order: the closing parenthesis,
                                    // then "(", then "$". It applies only when the path contains
                                    // both "($" and ")".
                                    objmail.m_strFolderPath = objmail.m_strFolderPath.TrimEnd(')');
                                    objmail.m_strFolderPath = objmail.m_strFolderPath.TrimStart('(');
                                    objmail.m_strFolderPath = objmail.m_strFolderPath.TrimStart('$');
                                }
                                // The final path has the form MAILBOX_PATH_SEP + mailbox name +
                                // "\" + folder + "\". For example, Inbox becomes MAILBOX_PATH_SEP
                                // + name + "\Inbox\".
                                objmail.m_strFolderPath = MAILBOX_PATH_SEP + m_MailBoxName + @"\" + objmail.m_strFolderPath + @"\";
                                


                                // The mail ID's unique value is the key under which this mail's
                                // EML path is recorded for the folder.
                                var id=objmail.m_objMail_ID.GetUniqueID();
                                m_objLogFile.LogInformation("count---------"+p_FolderDic.Count);

                                // p_FolderDic is keyed by the folder ID string, and only folders
                                // already present receive entries. An entry is added only when the
                                // ID is new and an EML path was produced.
                                if (p_FolderDic.ContainsKey(p_objFolderId.m_strFolderID))
                                {
                                    m_objLogFile.LogInformation("folder id is  present--" + p_objFolderId.m_strFolderID);

                                    MailItem mailitem = p_FolderDic[p_objFolderId.m_strFolderID];

                                    if(mailitem.MailList==null)
                                    mailitem.MailList = new Dictionary<string, String>();

                                    if (!mailitem.MailList.ContainsKey(id) && objmail!=null && !string.IsNullOrEmpty(objmail.m_strEMLFilePath))
                                        mailitem.MailList.Add(id, objmail.m_strEMLFilePath);
                                }
                                else
                                {
                                    m_objLogFile.LogInformation("folder id is not present---" + p_objFolderId.m_strFolderID);
                                }

                                // iItemCtr counts the mail even when no handler is attached to the
                                // event.
                                if (emailFound != null)
                                {
                                    emailFound(objmail);
                                }
                                iItemCtr++;


                            }
                            // These are separate ifs rather than else-ifs, but each form string
                            // can match at most one block. For example, "Appointment" upper-cases
                            // to a value that matches none of the mail forms.
                            if ((notesDocForm == "Appointment") || (notesDocForm == "Notice"))//Meeting
                            {
                                if ((p_objFilter.ObjChkItem.bCkhCalendar) || (p_objFilter.ObjChkItem.bCkhAll))
                                {
                                    if (p_objFilter.bIsCalFilter)
                                    {
                                        DateTime readDateOfAppt = DateTime.MinValue ;
                                        // The filter date comes from STARTDATETIME, falling back
                                        // to StartDate. There is no creation-time fallback, so an
                                        // appointment with neither item keeps MinValue and is
                                        // excluded unless the From date is MinValue.
                                        readDateOfAppt = readDates(notesDoc, "STARTDATETIME");
                                        if (readDateOfAppt == DateTime.MinValue)
                                        {
                                            readDateOfAppt = readDates(notesDoc, "StartDate");
                                        }
                                        if ((readDateOfAppt.Date >= p_objFilter.ObjDateCalFrom.Date) &&
                                            (readDateOfAppt.Date <= p_objFilter.ObjDateCalTo.Date))
                                        {
                                            objCalAppts = addCalendarTableData_new(notesDoc, attachDir, p_objFolderId, p_objMode);
                                        }
                                        else
                                        {
                                            var docTemp = notesDoc;
                                            notesDoc = objNotesFolder.GetNextDocument(notesDoc);
                                            Marshal.ReleaseComObject(docTemp);
                                            continue;

                                        }
                                    }
                                    else
                                    {
                                        objCalAppts = addCalendarTableData_new(notesDoc, attachDir, p_objFolderId, p_objMode);
                                    }

                                }
                                else
                                {
                                    var docTemp = notesDoc;
                                    notesDoc = objNotesFolder.GetNextDocument(notesDoc);
                                    Marshal.ReleaseComObject(docTemp);
                                    continue;
                                }

                                // If the helper returned null, the exception here is swallowed,
                                // and the null check below then skips both the event and the
                                // count.
                                try
                                {
                                    objCalAppts.FolderPath = MAILBOX_PATH_SEP + m_MailBoxName + @"\" + objCalAppts.FolderPath + @"\";
                                }
                                catch (Exception)
                                {

                                }

                                if (objCalAppts != null)
                                {
                                    if (calendarFound != null)
                                    {
                                        calendarFound(objCalAppts);
                                    }
                                    iItemCtr++;
                                }
                            }
                            if (notesDocForm == "Task")// Task
                            {
                                if ((p_objFilter.ObjChkItem.bCkhTask) || (p_objFilter.ObjChkItem.bCkhAll))
                                {
                                    if (p_objFilter.bIsTaskFilter)
                                    {
                                        DateTime readDatesTask = DateTime.MinValue;

                                        // Tasks are filtered on STARTDATETIME only. A task without
                                        // that item keeps MinValue and usually falls outside the
                                        // range.
                                        readDatesTask = readDates(notesDoc, "STARTDATETIME");

                                        if ((readDatesTask.Date >= p_objFilter.ObjDateTaskFrom.Date) && (readDatesTask.Date <= p_objFilter.ObjDateTaskTo.Date))
                                        {
                                            objTask = addToDoTableData(notesDoc, attachDir, p_objFolderId);                                           }
                                        else
                                        {
                                            var docTemp = notesDoc;
                                            notesDoc = objNotesFolder.GetNextDocument(notesDoc);
                                            Marshal.ReleaseComObject(docTemp);
                                            continue;

                                        }
                                    }
                                    else
                                    {
                                        objTask = addToDoTableData(notesDoc, attachDir, p_objFolderId);
                                    }
                                }
                                else
                                {
                                    var docTemp = notesDoc;
                                    notesDoc = objNotesFolder.GetNextDocument(notesDoc);
                                    Marshal.ReleaseComObject(docTemp);
                                    continue;
                                }
                                if (taskFound != null)
                                {
                                    taskFound(objTask);
                                }

                                iItemCtr++;
                            }
                            // Contacts have no date filter. They are selected by the contact
                            // option or the all option, and both the standard form and the DPAB
                            // variant are accepted.
                            if ((notesDocForm == "Person") || (notesDocForm == "DPABperson"))  //Contact
                            {
                                if ((p_objFilter.ObjChkItem.bCkhContact) || (p_objFilter.ObjChkItem.bCkhAll))
                                {
                                    objContact = addContactTableData(notesDoc, attachDir, p_objFolderId, p_objMode);
                                }
                                else
                                {
                                    var docTemp = notesDoc;
                                    notesDoc = objNotesFolder.GetNextDocument(notesDoc);
                                    Marshal.ReleaseComObject(docTemp);
                                    continue;
                                }

                                // m_objListOfDupCont lives on the instance and is not cleared in
                                // this method, so duplicates are also suppressed across folders
                                // for as long as the list is kept. A contact whose hash is empty
                                // cannot be compared and is always raised.
                                if (p_objFilter.bIsExcludeDupContacts)
                                {
                                    if (m_objListOfDupCont == null)
                                    {
                                        m_objListOfDupCont = new ArrayList();
                                    }
                                    string hashvalue = this.GetMD5Hash(objContact, p_objFilter);
                                    if (!string.IsNullOrEmpty(hashvalue))
                                    {
                                        // Only the first contact with a given hash is raised and
                                        // counted. Later contacts with the same selected field
                                        // values are dropped silently.
                                        if (!m_objListOfDupCont.Contains(hashvalue))
                                        {
                                            m_objListOfDupCont.Add(hashvalue);
                                            if (contactFound != null)
                                            {
                                                contactFound(objContact);
                                            }
                                            iItemCtr++;
                                        }
                                    }
                                    else
                                    {
                                        if (contactFound != null)
                                        {
                                            contactFound(objContact);
                                        }
                                        iItemCtr++;
                                    }
                                }
                                else
                                {
                                    if (contactFound != null)
                                    {
                                        contactFound(objContact);
                                    }
                                    iItemCtr++;
                                }
                            }
                            // Distribution lists use the same contact option as contacts. They
                            // then go through the same folder-name mapping and path wrapping as
                            // mail.
                            if ((notesDocForm == "Group") || (notesDocForm == "DPABgroup")) // Distribution List
                            {
                                if ((p_objFilter.ObjChkItem.bCkhContact) || (p_objFilter.ObjChkItem.bCkhAll))
                                {
                                    objDistList = addDistributionTableData(notesDoc, attachDir, p_objFolderId);
                                }
                                else
                                {
                                    var docTemp = notesDoc;
                                    notesDoc = objNotesFolder.GetNextDocument(notesDoc);
                                    Marshal.ReleaseComObject(docTemp);
                                    continue;
                                }
                                if ((p_FolderPath == "($Meetings)") || (p_FolderPath == "($People)"))
                                {
                                    if (p_FolderPath == "($Meetings)")
                                    {
                                        objDistList.FolderPath = "Calendar";
                                    }
                                    if (p_FolderPath == "($People)")
                                    {
                                        objDistList.FolderPath = "Contacts";
                                    }
                                }
                                else
                                {
                                    objDistList.FolderPath = p_FolderPath;
                                }
                                if (objDistList.FolderPath.Contains("($") && objDistList.FolderPath.Contains(")"))
                                {
                                    objDistList.FolderPath = objDistList.FolderPath.TrimEnd(')');
                                    objDistList.FolderPath = objDistList.FolderPath.TrimStart('(');
                                    objDistList.FolderPath = objDistList.FolderPath.TrimStart('$');
                                }
                                objDistList.FolderPath = MAILBOX_PATH_SEP + m_MailBoxName + @"\" + objDistList.FolderPath + @"\";
                                if (distListFound != null)
                                {
                                    distListFound(objDistList);
                                }
                                iItemCtr++;

                            }
                            if ((notesDocForm == "Journal") || (notesDocForm == "JournalEntry"))//Journal
                            {
                                if ((p_objFilter.ObjChkItem.bCkhJournal) || (p_objFilter.ObjChkItem.bCkhAll))
                                {
                                    if (p_objFilter.bIsJournalFilter)
                                    {
                                        DateTime readJournalDate = new DateTime();

                                        // A default DateTime equals MinValue, so a journal entry
                                        // without DiaryDate is treated like a task without a start
                                        // date.
                                        readJournalDate = readDates(notesDoc, "DiaryDate");

                                        if ((readJournalDate.Date >= p_objFilter.ObjDateJournalFrom.Date) && (readJournalDate.Date <= p_objFilter.ObjDateJournalTo.Date))
                                        {
                                            objJournal = addJournalTableData(notesDoc, attachDir, p_objFolderId);
                                                                                    }
                                        else
                                        {
                                            var docTemp = notesDoc;
                                            notesDoc = objNotesFolder.GetNextDocument(notesDoc);
                                            Marshal.ReleaseComObject(docTemp);
                                            continue;
                                        }
                                    }
                                    else
                                        objJournal = addJournalTableData(notesDoc, attachDir, p_objFolderId);
                                }
                                else
                                {
                                    var docTemp = notesDoc;
                                    notesDoc = objNotesFolder.GetNextDocument(notesDoc);
                                    Marshal.ReleaseComObject(docTemp);
                                    continue;
                                }
                                if (journalFound != null)
                                {
                                    journalFound(objJournal);
                                }
                                iItemCtr++;
                            }
                        }
                        // Progress is computed over all folders, because m_intTotalItemCount was
                        // built up by ReturnFolderID. For example, 30 documents visited out of 120
                        // gives 25.
                        int calcPercent = CalculatePercent(m_CurrentItemCount, m_intTotalItemCount);
                        if (percentCallback != null)
                        {
                            percentCallback(calcPercent);
                        }

                        // This is the normal advance for documents that were not skipped by a
                        // "continue" above, using the same fetch-then-release order.
                        NotesDocument docTemp1 = notesDoc;
                        notesDoc = objNotesFolder.GetNextDocument(notesDoc);
                        Marshal.ReleaseComObject(docTemp1);
                        docTemp1 = null;
                    }
                }
                else
                {
                    m_objLogFile.LogDebug(objNotesFolder.Name + " contains NO ENTRY");
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName + " [Main Method] :", ex);
            }
            finally
            {
                // The folder view is released even after an exception. GC.Collect then runs only
                // when a view was obtained, which collects the COM wrappers dropped during the
                // scan.
                if (objNotesFolder != null)
                {
                    Marshal.ReleaseComObject(objNotesFolder);
                    objNotesFolder = null;
                    GC.Collect();
                }

                
                // Closing the reader's connection is best effort. Errors from CloseDBConnection
                // are ignored so that they cannot replace the method's result.
                try
                {
                    if (objLotusNotesReader != null)
                    {
                        objLotusNotesReader.CloseDBConnection();
                        objLotusNotesReader = null;
                    }
                }
                catch (Exception)
                {
                }
            }

            // Completion reports m_folderCount, the number of view entries, not iItemCtr. It is
            // raised after a caught exception or a stop, but not after the early return when the
            // view is missing.
            if (folderCompletion != null)
            {
                ClsFolderCompletion objFoldercomp = new ClsFolderCompletion();
                objFoldercomp.m_objFolderID = p_objFolderId;
                objFoldercomp.m_uiFolderItemsCnt = (uint)m_folderCount;
                folderCompletion(objFoldercomp);
            }
            return iItemCtr;
        }



        /// <summary>
        /// Builds a duplicate-detection key for a contact. The values of the fields named in
        /// p_objFilter.DupContactFields are concatenated in list order, with no separator, and the
        /// result is hashed with MD5. Unknown or empty field names add nothing. If every selected
        /// value is empty, the method returns "", which GetFolderItems treats as not comparable.
        /// Exceptions are logged, and whatever string was built by then is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]//Silent Exception 
        private string GetMD5Hash(SysMsgItems.ContactItem p_objContact, Filter p_objFilter)
        {
            string strHashval = "";
            string strHashvalue = "";
            try
            {
                foreach (string fieldName in p_objFilter.DupContactFields)
                {
                    if (!string.IsNullOrEmpty(fieldName))
                    {
                        switch (fieldName)
                        {
                            case "FullName":
                                strHashval += p_objContact.FullName;
                                break;
                            case "Email1Address":
                                strHashval += p_objContact.Email1Address;
                                break;
                            case "MobileTelephoneNumber":
                                strHashval += p_objContact.MobileTelephoneNumber;
                                break;
                            case "JobTitle":
                                strHashval += p_objContact.JobTitle;
                                break;
                            case "BusinessAddress":
                                strHashval += p_objContact.BusinessAddress;
                                break;
                            case "HomeTelephoneNumber":
                                strHashval += p_objContact.HomeTelephoneNumber;
                                break;
                            case "Location":
                                strHashval += p_objContact.Location;
                                break;
                            case "Categories":
                                strHashval += p_objContact.Categories;
                                break;
                            case "CompanyName":
                                strHashval += p_objContact.CompanyName;
                                break;
                            case "Birthday":
                                // Birthday is appended through its string form, so two contacts
                                // match on this field only when their values format to identical
                                // text.
                                strHashval += p_objContact.Birthday;
                                break;
                            case "PrimaryPhoneNumber":
                                strHashval += p_objContact.BusinessTelephoneNumber;
                                break;
                            case "BusinessFaxNumber":
                                strHashval += p_objContact.BusinessFaxNumber;
                                break;
                            case "BusinessTelephoneNumber":
                                strHashval += p_objContact.BusinessTelephoneNumber;
                                break;
                            default:
                                break;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(strHashval))
                {
                    // The concatenated text is hashed as UTF-8 bytes, so equal text always yields
                    // the same key, whatever the system code page.
                    System.Security.Cryptography.MD5 crypt = System.Security.Cryptography.MD5.Create();
                    byte[] hash = crypt.ComputeHash(Encoding.UTF8.GetBytes(strHashval));
                    StringBuilder strBldr = new StringBuilder();

                    // Each of the 16 hash bytes becomes two lowercase hex digits, giving a
                    // 32-character key.
                    for (int i = 0; i < hash.Length; i++)
                        strBldr.Append(hash[i].ToString("x2"));
                    strHashvalue = strBldr.ToString();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetMD5Hash", ex);
            }
            return strHashvalue;
        }

        /// <summary>
        /// To Calculate Percentage 
        /// </summary>
        /// <param name="p_intCurrentCount">counter</param>
        /// <param name="p_intTotalCount">total count of emails in folder</param>
        /// <returns>percentage</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]//Silent Exception 
        public int CalculatePercent(int p_intCurrentCount, int p_intTotalCount)
        {
            string methodName = "CalculatePercent()";
            int intPercent = 0;
            try
            {
                if (p_intTotalCount != 0)
                {
                    // Integer division truncates, so 1 of 3 gives 33 and 2 of 3 gives 66. The
                    // result is only valid while p_intCurrentCount * 100 fits in an int.
                    intPercent = (p_intCurrentCount * 100) / p_intTotalCount;
                }
                else
                {

                    // A zero total skips the division and returns 0 instead of throwing.
                    m_objLogFile.LogDebug(methodName + " throw new divide-by-Zero-Exception");
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return intPercent;
        }
        /// <summary>
        /// Looks up a view by name. When found, its entry count is added to the progress total, and
        /// a new GUID-based FolderID of FolderTypeGeneric is stored under the name, unless the key
        /// already exists. The count is added even when the key is present, so callers check
        /// ContainsKey first to avoid counting a view twice. A missing view or a null database
        /// leaves both the map and the total unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]//Silent functions 
        public void ReturnFolderID(string p_strKey, SysMsgItems.MailboxID p_objMailBoxID, ref Dictionary<string, SysMsgItems.FolderID> p_objFoldDic)
        {
            string methodName = "ReturnFolderID";
            SysMsgItems.FolderID objFolderID = null;
            NotesView objNotesView = null;

            try
            {
                if (m_objNotesDB != null)
                {
                    try
                    {
                        // A failure to open the view is caught here and treated exactly like a
                        // missing view.
                        objNotesView = m_objNotesDB.GetView(p_strKey);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                        objNotesView = null;
                    }
                }

                if (objNotesView != null)
                {
                    // update the total count in progress bar
                    try
                    {
                        // A failure while counting is logged, but the folder is still registered
                        // below, just without its entries in the progress total.
                        m_intTotalItemCount += objNotesView.AllEntries.Count;
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogDebug("getting problem while get count of " + objNotesView.Name + " folder");
                        m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                    }

                    // The folder ID is a fresh GUID on every call, so IDs are not stable between
                    // runs over the same NSF.
                    string tempFolderID = Guid.NewGuid().ToString();
                    objFolderID = new SysMsgItems.FolderID(p_objMailBoxID.m_strReaderID, p_objMailBoxID.m_strMailboxID, tempFolderID, SysMsgItems.FolderType.FolderTypeGeneric);
                    if (!p_objFoldDic.ContainsKey(p_strKey))
                        p_objFoldDic.Add(p_strKey, objFolderID);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            finally
            {
                if (objNotesView != null)
                {
                    Marshal.ReleaseComObject(objNotesView);
                }
                objNotesView = null;
            }
        }

        /// <summary>
        /// Same as the overload above, but it stores the given folder type. Errors from GetView or
        /// from reading the count are not caught separately here: they go to the outer catch, and
        /// the folder is then not registered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]//Silent functions
        public void ReturnFolderID(string p_strKey, SysMsgItems.MailboxID p_objMailBoxID, ref Dictionary<string, SysMsgItems.FolderID> p_objFoldDic, SysMsgItems.FolderType p_FolderType)
        {
            string methodName = "ReturnFolderID";
            SysMsgItems.FolderID objFolderID = null;
            NotesView objNotesView = null;

            try
            {
                if (m_objNotesDB != null)
                {
                    objNotesView = m_objNotesDB.GetView(p_strKey);
                }
                m_objLogFile.LogDebug("After getting View -> " + p_FolderType.ToString());
                if (objNotesView != null)
                {
                    // Unlike the generic overload, a failing count here stops the folder from
                    // being added at all.
                    m_intTotalItemCount += objNotesView.AllEntries.Count;
                    string tempFolderID = Guid.NewGuid().ToString();
                    objFolderID = new SysMsgItems.FolderID(p_objMailBoxID.m_strReaderID, p_objMailBoxID.m_strMailboxID, tempFolderID, p_FolderType);
                    if (!p_objFoldDic.ContainsKey(p_strKey))
                        p_objFoldDic.Add(p_strKey, objFolderID);
                    m_objLogFile.LogDebug("Folder complete-" + objNotesView.Name);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            finally
            {
                if (objNotesView != null)
                {
                    Marshal.ReleaseComObject(objNotesView);
                }
                objNotesView = null;
            }
        }

        /// <summary>
        /// Returns the text after the first "&lt;" with any trailing "&gt;" removed. For example,
        /// "x &lt;abc&gt;" becomes "abc", while "&lt;abc&gt; tail" becomes "abc&gt; tail", since
        /// only trailing characters are trimmed. Null, empty input, and input lacking either
        /// bracket are returned unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]//Silent function

        private string getFormattedID(string p_strEmailID)
        {
            string methodName = "getFormattedID()";
            try
            {

                if (p_strEmailID != "" && p_strEmailID != null)
                {
                    if (p_strEmailID.Contains("<") && p_strEmailID.Contains(">"))
                    {
                        int intstart = p_strEmailID.IndexOf("<");
                        p_strEmailID = p_strEmailID.Substring(intstart + 1);
                        p_strEmailID = p_strEmailID.TrimEnd('>');
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return p_strEmailID;
        }
        /// <summary>
        /// Maps a delivery-priority code case-insensitively: "N" and any unrecognised value give
        /// "2", "L" gives "3", and "H" or "HIGH" give "1". A null argument throws inside the try,
        /// and the initial value "1" is returned after logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]//Silent function

        private string getDeliveryPriority(string p_strDelivery)
        {
            string methodName = "getDeliveryPriority()";
            string strPriority = "1"; //3-Low, 2-Medium, 1-High
            try
            {
                switch (p_strDelivery.ToUpper())
                {
                    case "N":
                        strPriority = "2";
                        break;
                    case "L":
                        strPriority = "3";
                        break;
                    case "H":
                    case "HIGH":
                        strPriority = "1";
                        break;
                    default:
                        strPriority = "2";
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
            }
            return strPriority;
        }
        /// <summary>
        /// Returns the first value of the named item when it is a string, otherwise "". A missing
        /// item or an empty value array throws, which yields "" as well. Such failures are logged
        /// for every key except CopyTo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]//Silent exception



        private string readAttribute(NotesDocument p_objNotesMailDoc, string p_strkey)
        {
            string methodName = "readAttribute()";
            string strValue = string.Empty;

            try
            {
                // "as string" turns a non-string first value, such as a date or number, into null,
                // which is then normalised to "".
                strValue = (p_objNotesMailDoc.GetItemValue(p_strkey) as object[])[0] as string;
                if (strValue == null)
                {
                    strValue = "";
                }
            }
            catch (Exception ex)
            {
                strValue = "";
                if (p_strkey != "CopyTo") //CopyTo is the optional key
                {
                    m_objLogFile.LogError(CLASS_NAME, methodName + "[" + p_strkey + "]", ex);
                }
            }
            return strValue;
        }
    }
}
