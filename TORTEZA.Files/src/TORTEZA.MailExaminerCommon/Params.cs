/*
 * Plain serializable settings objects that a host fills in and hands to a reader, with no logic of
 * their own. ScanParams holds the thread count, mode, scan type and item types, and nests a
 * GetParams. GetParams carries the attachment filter, the mode and a FilterOption. FilterOption
 * holds per-type date ranges, exclusion flags, SMTP-format and CSV settings and a folder map.
 * ClsFolderCompletion carries a folder's ID and item count once that folder has been read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MailExaminerCommon
{
    /// <summary>How items are produced: EML files only, or also ICS files</summary>
    public enum Mode
    {
        /// <summary>
        /// The numeric values are explicit, so they stay the same when the enum is stored or
        /// serialized as a number.
        /// </summary>
        FastScan = 0,
        EML = 1,
        GENERATEICS = 2
    }

    /// <summary>FastScan keeps the session open after the scan; AdvancedScan closes it</summary>
    public enum ScanType
    {
        FastScan = 0,
        AdvancedScan = 1
    }

    [Serializable]
    public class AttachFilterOptions
    {
        public bool ExcludeAll { get; set; }
    }

    /// <summary>Item types to read</summary>
    [Serializable]
    public class ItemTypeCheck
    {
        public bool bCkhMail;
        public bool bCkhCalendar;
        public bool bCkhContact;
        public bool bCkhTask;
        public bool bCkhJournal;
        public bool bChkAll;
    }

    /// <summary>Filter settings of a scan</summary>
    [Serializable]
    public class FilterOption
    {
        public bool bAllDocument;
        public bool bIsHTML;
        public bool bInternetHeader;
        public bool bIsEncryption;
        public bool bIsDockLink;
        public bool bExcludeDelItem;
        public bool bExcludeSentItem;
        public bool bIsEmailFilter;
        public bool bIsCalFilter;
        public bool bIsTaskFilter;
        public bool bIsJournalFilter;
        public bool bIsExcludeDupContacts;
        public bool bIsSetSMTP;
        public bool bIsAddCSV;
        public bool bIsFolderMapping;
        /// <summary>
        /// These are plain DateTime properties, so any From or To that is never set holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ObjDateMailFrom { get; set; }
        public DateTime ObjDateMailTo { get; set; }
        public DateTime ObjDateCalFrom { get; set; }
        public DateTime ObjDateCalTo { get; set; }
        public DateTime ObjDateTaskFrom { get; set; }
        public DateTime ObjDateTaskTo { get; set; }
        public DateTime ObjJournalFrom { get; set; }
        public DateTime ObjJournalTo { get; set; }
        public ItemTypeCheck ObjChkItemType { get; set; }
        public ArrayList DupContactFields { get; set; }
        public string SMTPFormat { get; set; }
        public string DomainName { get; set; }
        public string CSVFilePath { get; set; }
        /// <summary>
        /// A plain Dictionary: whether key lookups ignore case depends on the comparer chosen by
        /// whoever creates it.
        /// </summary>
        public Dictionary<string, string> CSVDictionary { get; set; }
        public Dictionary<string, string> objMapFoldDictionary;
    }

    [Serializable]
    public class GetParams
    {
        public AttachFilterOptions AttachFilter { get; set; }
        public Mode EnumMode { get; set; }
        public FilterOption ObjectFilter { get; set; }
    }

    /// <summary>Scan and get settings a host passes to a reader</summary>
    [Serializable]
    public class ScanParams
    {
        /// <summary>
        /// m_objMode is a separate field from m_objGetParams.EnumMode; nothing in these classes
        /// keeps the two equal.
        /// </summary>
        public int m_iNumOfThreadsInPool;
        public Mode m_objMode;
        public GetParams m_objGetParams;
        public ItemTypeCheck m_ObjScanObjectList;
        public ScanType m_objScanType;
    }

    /// <summary>Raised when all items of a folder have been read</summary>
    [Serializable]
    public class ClsFolderCompletion
    {
        public FolderID m_objFolderID;
        /// <summary>
        /// An unsigned count, so it cannot go below zero.
        /// </summary>
        public uint m_uiFolderItemsCnt;
    }
}
