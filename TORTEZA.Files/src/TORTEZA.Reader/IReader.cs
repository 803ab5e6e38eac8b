/*
 * Defines the contract a mailbox reader plug-in implements and the callback delegates it raises.
 * The host sets the reader GUID, source path and destination path, then calls Scan or the Get
 * methods. Mailboxes, folders, mails, attachments, progress and folder completion reach the host
 * through the six events. The meaning of the uint results is left to each implementation.
 */
using System;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;

namespace TORTEZA.Reader
{
    public delegate void MailboxFound(Mailbox p_objMailbox);
    public delegate void FolderFound(Folder p_objFolder);
    public delegate void MailFound(Mail p_objMail);
    public delegate void AttachmentFound(Attachment p_objAttachment);
    /// <summary>Progress in percent</summary>
    public delegate void UpdatePercentage(int p_intPercent);
    /// <summary>
    /// Receives a ClsFolderCompletion with the finished folder's ID and item count.
    /// </summary>
    public delegate void FolderItemsCompletion(ClsFolderCompletion p_objFolderCompletion);

    /// <summary>Mailbox reader plug-in contract: the host scans a source; events tell it what is found</summary>
    public interface IReader
    {
        event MailboxFound eGetMailbox;
        event FolderFound eGetFolder;
        event MailFound eGetMail;
        event AttachmentFound eGetAttachment;
        event UpdatePercentage eGetPercentage;
        event FolderItemsCompletion eFolderItemsCompletion;

        Guid m_ReaderGuid { get; set; }
        string m_strSrcFilePath { get; set; }
        string m_strDestFolderPath { get; set; }

        /// <summary>
        /// ScanParams carries thread count, mode, scan type and the item types to scan.
        /// </summary>
        bool Scan(ScanParams p_objScanParams);
        uint GetAllMailBoxes();
        uint GetAllFolders(MailboxID p_objMailBoxId);
        uint GetFolderItems(FolderID p_objFolderID);
        Mail GetMail(MailID p_objMailId);
        uint GetMailList(MailID[] p_objMailId);
        Attachment GetAttachment(AttachmentID p_objAttachmentID);
        uint GetAttachmentsFromAttachmentIds(AttachmentID[] p_objAttachmentIds);
        string GetReaderSubType();
        bool Serialize(string p_strSerialiseFilePath);
        bool StopProcess();
        void Reset();
    }
}
