/*
 * Strips encryption items from mail documents in one NSF database, opened through a Notes session
 * the caller assigns to the public session field beforehand. The single method walks the inbox
 * view, then the sent view, then every user folder. For each document flagged as encrypted, it
 * removes the seal and key items and saves the document. Each document is released as the walk
 * moves past it. The finally block releases the views and the database and clears every field,
 * including the session, so the session must be set again before each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using log4net.Repository;
using log4net.Config;
using System.IO;
using System.Runtime.InteropServices;
using Domino;
using System.Diagnostics;
using TORTEZA.NSFReader;

namespace TORTEZA.NSFReader
{
    class RemoveEncryption
    {
        #region "Class level Variables / objects"
        /// <summary>
        /// These fields hold only the objects of the current walk; removeEncryption nulls them all
        /// on exit, so no state carries over between calls.
        /// </summary>
        public NotesDatabase _EncryptionDatabase;
        public NotesSession _EncryptionNotesSession;
        public NotesView _EInboxView;
        public NotesView _ESentView;
        public NotesDocument _EDocInbox;
        public NotesDocument _EDocSent;
        public NotesDocument _EFolderDoc;

        #endregion

        #region "Variables and Objects Variables"
        public static log4net.ILog m_objLogFile = log4net.LogManager.GetLogger("RemoveEncryption class");
        #endregion

        /// <summary>
        /// Errors are logged, not thrown, so the caller cannot tell from the return whether any
        /// document changed. A null session or database ends the call after one log line, but the
        /// finally block still runs.
        /// </summary>
        public void removeEncryption(String nsfPath, String nsfPassword)
        {
            NotesDocument docTemp = null;
            try
            {

                if (_EncryptionNotesSession == null)
                {
                    m_objLogFile.Error("The Server object is null for the RemoveEncryption copy in the Application path. File Name : " + nsfPath);
                    return;
                }
                // An empty server name opens nsfPath as a local database, and false stops a
                // missing database from being created.
                _EncryptionDatabase = _EncryptionNotesSession.GetDatabase("", nsfPath, false);
                if (_EncryptionDatabase == null)
                {
                    m_objLogFile.Error("The Server Database object is null for the RemoveEncryption copy in the Application path. File Name : " + nsfPath);
                    return;
                }
                _EInboxView = _EncryptionDatabase.GetView("($Inbox)");
                if (_EInboxView != null)
                {
                    _EDocInbox = _EInboxView.GetFirstDocument();
                    while (_EDocInbox != null)
                    {
                        // Only documents reporting IsEncrypted are touched. The four named items
                        // are removed, then Save with force true writes the document even if it
                        // changed since it was read, without making it a response or marking it
                        // read.
                        if (_EDocInbox.IsEncrypted)
                        {
                            _EDocInbox.RemoveItem("$Seal");
                            _EDocInbox.RemoveItem("$SealData");
                            _EDocInbox.RemoveItem("SecretEncryptionKeys");
                            _EDocInbox.RemoveItem("Encrypt");
                            _EDocInbox.Save(true, false, false);
                        }
                        // The next document has to be fetched from the current one before the
                        // current one is released, so its handle is parked in docTemp first.
                        docTemp = _EDocInbox;
                        _EDocInbox = _EInboxView.GetNextDocument(_EDocInbox);
                        // Release failures are swallowed so that one bad handle does not abort the
                        // rest of the walk.
                        try { Marshal.ReleaseComObject(docTemp); }
                        catch (Exception) { }
                    }
                }
                _ESentView = _EncryptionDatabase.GetView("($Sent)");
                if (_ESentView != null)
                {
                    _EDocSent = _ESentView.GetFirstDocument();
                    while (_EDocSent != null)
                    {
                        if (_EDocSent.IsEncrypted)
                        {
                            _EDocSent.RemoveItem("$Seal");
                            _EDocSent.RemoveItem("$SealData");
                            _EDocSent.RemoveItem("SecretEncryptionKeys");
                            _EDocSent.RemoveItem("Encrypt");
                            _EDocSent.Save(true, false, false);
                        }
                        docTemp = _EDocSent;
                        _EDocSent = _ESentView.GetNextDocument(_EDocSent);
                        try { Marshal.ReleaseComObject(docTemp); }
                        catch (Exception) { }
                    }
                }
                // If Views does not come back as an object array, the cast gives null and the
                // folder pass is skipped.
                object[] arrViews = _EncryptionDatabase.Views as object[];

                if (arrViews != null && arrViews.Length > 0)
                {//Get all Views
                    foreach (object varView in arrViews)
                    {
                        NotesView objView = varView as NotesView;
                        // Folder names containing "$" or starting with "(" are skipped. For
                        // example, ($Inbox) and ($Sent) fail both tests, which keeps this pass
                        // from repeating the two views already handled above.
                        if (objView != null && objView.IsFolder && !objView.Name.Contains("$") && !objView.Name.StartsWith("("))
                        {
                            _EFolderDoc = objView.GetFirstDocument();
                            while (_EFolderDoc != null)
                            {
                                if (_EFolderDoc.IsEncrypted)
                                {
                                    _EFolderDoc.RemoveItem("$Seal");
                                    _EFolderDoc.RemoveItem("$SealData");
                                    _EFolderDoc.RemoveItem("SecretEncryptionKeys");
                                    _EFolderDoc.RemoveItem("Encrypt");
                                    _EFolderDoc.Save(true, false, false);
                                }
                                docTemp = _EFolderDoc;
                                _EFolderDoc = objView.GetNextDocument(_EFolderDoc);
                                try { Marshal.ReleaseComObject(docTemp); }
                                catch (Exception) { }
                                if (_EFolderDoc == null)
                                    break;
                            }
                        }
                        // Every view object from the array is released, folder or not, once its
                        // turn is done.
                        if (objView != null)
                            Marshal.ReleaseComObject(objView);
                    }
                }





            }
            catch (Exception ex)
            {
                m_objLogFile.Error(" NSF Name :: " + nsfPath);
                m_objLogFile.Error("RemoveEncryption class -> removeEncryption()  :" + ex.Message);
                m_objLogFile.Error(" Stack Strace : " + ex.StackTrace);
            }
            finally
            {
                // After a normal finish these document fields are already null. They hold a live
                // object only when an exception interrupted a walk midway.
                if (_EDocInbox != null)
                    Marshal.ReleaseComObject(_EDocInbox);
                if (_EDocSent != null)
                    Marshal.ReleaseComObject(_EDocSent);
                if (_EFolderDoc != null)
                    Marshal.ReleaseComObject(_EFolderDoc);
                _EDocSent = null;
                _EDocInbox = null;
                _EFolderDoc = null;
                if (_EInboxView != null)
                    Marshal.ReleaseComObject(_EInboxView);
                if (_ESentView != null)
                    Marshal.ReleaseComObject(_ESentView);
                _ESentView = null;
                _EInboxView = null;

                try { if (_EncryptionDatabase != null) Marshal.ReleaseComObject(_EncryptionDatabase); }
                catch (Exception) { }
                _EncryptionDatabase = null;
                // The session is only dropped here, not released, so releasing it stays with
                // whoever created it.
                _EncryptionNotesSession = null;
                GC.Collect();
            }
        }

    }

}
