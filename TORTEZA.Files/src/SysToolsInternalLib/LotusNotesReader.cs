using System;
using System.Collections.Generic;
using System.IO;
using Domino;
using MimeKit;

namespace SysToolsInternalLib
{
    public interface LotusNotesReader
    {
        void Initialize(string server, string nsfPath, string password);
        string TempFolderPath { get; set; }
        string EmlPath { get; }
        string ErrorMsg { get; }
        void AddBodyNAttachments(int noteId);
        void GetUnReadStatus(int noteId, ref short status);
        void CloseDBConnection();
    }

    /// <summary>The Lotus Notes helper of the HTML mail path: opens a database in a Notes session, writes a note's
    /// body and $FILE attachments as an EML file and reports whether a note is read.</summary>
    public class LotusNotesReaderClass : LotusNotesReader
    {
        private NotesSession m_objSession;
        private NotesDatabase m_objDatabase;

        public string TempFolderPath { get; set; }
        /// <summary>The EML file written by the last AddBodyNAttachments; null if it failed.</summary>
        public string EmlPath { get; private set; }
        /// <summary>Why the last AddBodyNAttachments failed; null if it succeeded.</summary>
        public string ErrorMsg { get; private set; }

        /// <summary>Opens database nsfPath on server (local if null) in a Notes session.</summary>
        public void Initialize(string server, string nsfPath, string password)
        {
            m_objSession = new NotesSessionClass();
            m_objSession.Initialize(password);
            // A null server becomes "", which opens the database locally.
            m_objDatabase = m_objSession.GetDatabase(server ?? "", nsfPath, false);
        }

        /// <summary>Writes note noteId as an EML file into TempFolderPath (EmlPath), or sets ErrorMsg.</summary>
        public void AddBodyNAttachments(int noteId)
        {
            // Both are cleared first, so a caller never sees the previous note's result.
            EmlPath = null;
            ErrorMsg = null;
            List<string> l_lstExtracted = new List<string>();
            try
            {
                // Notes looks documents up by the note ID in hex, e.g. 2294 becomes "8F6".
                NotesDocument l_objDoc = m_objDatabase.GetDocumentByID(noteId.ToString("X"));
                if (l_objDoc == null)
                {
                    ErrorMsg = "Note " + noteId.ToString("X") + " not found";
                    return;
                }
                // the reader's createEml sets the headers (sender, recipients, subject, date, message id) itself
                MimeMessage l_objMessage = new MimeMessage();
                BodyBuilder l_objBody = new BodyBuilder();
                l_objBody.TextBody = GetText(l_objDoc, "Body");
                Directory.CreateDirectory(TempFolderPath);
                foreach (NotesItem l_objItem in (object[])l_objDoc.Items)
                {
                    if (!string.Equals(l_objItem.Name, "$FILE", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    foreach (object l_objName in (object[])l_objItem.Values)
                    {
                        NotesEmbeddedObject l_objFile = l_objDoc.GetAttachment(l_objName as string);
                        if (l_objFile == null)
                        {
                            continue;
                        }
                        // Each attachment gets a random temp name, so two attachments with the
                        // same name never overwrite each other. The path is recorded before
                        // extraction, so a partly written file is still deleted.
                        string l_strFile = Path.Combine(TempFolderPath, Guid.NewGuid().ToString("N") + ".tmp");
                        l_lstExtracted.Add(l_strFile);
                        l_objFile.ExtractFile(l_strFile);
                        // The attachment keeps its Notes file name. Its bytes are read fully into
                        // memory before the temp file is removed.
                        MimePart l_objPart = l_objBody.Attachments.Add(l_objFile.Name, File.ReadAllBytes(l_strFile)) as MimePart;
                        if (l_objPart != null)
                        {
                            l_objPart.ContentTransferEncoding = ContentEncoding.Base64;   // the file's exact bytes
                        }
                    }
                }
                l_objMessage.Body = l_objBody.ToMessageBody();

                string l_strEmlPath = Path.Combine(TempFolderPath, noteId.ToString("X") + "_" + Guid.NewGuid().ToString("N") + ".eml");
                l_objMessage.WriteTo(l_strEmlPath);
                EmlPath = l_strEmlPath;
            }
            catch (Exception ex)
            {
                ErrorMsg = "AddBodyNAttachments(" + noteId.ToString("X") + "): " + ex.Message;
            }
            finally
            {
                // Temp files are removed on success and on failure alike. Only the EML file stays
                // behind.
                foreach (string l_strFile in l_lstExtracted)
                {
                    if (File.Exists(l_strFile))
                    {
                        File.Delete(l_strFile);
                    }
                }
            }
        }

        /// <summary>status 1 when note noteId is read, 0 when unread.</summary>
        public void GetUnReadStatus(int noteId, ref short status)
        {
            status = (short)(m_objDatabase.GetDocumentByID(noteId.ToString("X")).Read() ? 1 : 0);
        }

        public void CloseDBConnection()
        {
            // Initialize must run again before any other call.
            m_objDatabase = null;
            m_objSession = null;
        }

        private static string GetText(NotesDocument p_objDoc, string p_strItem)
        {
            // Takes the first value of the item, or "" when that value is not a string.
            return p_objDoc.GetItemValue(p_strItem)[0] as string ?? "";
        }
    }
}
