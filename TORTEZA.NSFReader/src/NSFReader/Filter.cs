/*
 * Plain data holders for conversion filter settings. Filter carries which item types to process, a
 * from/to date pair for mail, calendar, task and journal items, folder exclusion and mapping
 * collections, and output switches such as HTML, SMTP formatting and CSV input. CheckItemType
 * carries the per-type selection flags. No logic is shown beyond the constructor's date defaults.
 */
using System;
using System.Collections.Generic;

namespace TORTEZA.NSFReader
{
    public class Filter
    {
        /// <summary>
        /// DateTime.MinValue stands for "no bound" on each of the eight date fields. The
        /// collections, dictionaries, strings and ObjChkItem stay null until a caller assigns them.
        /// </summary>
        public Filter()
        {
            ObjDateMailTo = DateTime.MinValue;
            ObjDateMailFrom = DateTime.MinValue;
            ObjDateCalTo = DateTime.MinValue;
            ObjDateCalFrom = DateTime.MinValue;
            ObjDateTaskTo = DateTime.MinValue;
            ObjDateTaskFrom = DateTime.MinValue;
            ObjDateJournalFrom = DateTime.MinValue;
            ObjDateJournalTo = DateTime.MinValue;
        }

        /// <summary>
        /// Left null by the constructor; a caller must assign a CheckItemType before reading its
        /// flags.
        /// </summary>
        public CheckItemType ObjChkItem;
        public DateTime ObjDateMailTo;
        public DateTime ObjDateMailFrom;
        public DateTime ObjDateCalTo;
        public DateTime ObjDateCalFrom;
        public DateTime ObjDateTaskTo;
        public DateTime ObjDateTaskFrom;
        public DateTime ObjDateJournalFrom;
        public DateTime ObjDateJournalTo;
        public System.Collections.ArrayList ObjExcludeFolder;
        public System.Collections.ArrayList ObjMapFolder;
        public bool bAllDocument;
        public bool bExcludeDelItem;
        public bool bExcludeSentItem;
        public bool bIsHTML;
        public bool bInternetHeader;
        public bool bIsEncryption;
        public bool bIsDockLink;
        public bool bIsCalFilter;
        public bool bIsEmailFilter;
        public bool bIsTaskFilter;
        public bool bIsJournalFilter;
        public bool bIsExcludeDupContacts;
        public System.Collections.ArrayList DupContactFields;
        public bool bIsSetSMTP;
        public string SMTPFormat;
        public string DomainName;
        public bool bIsAddCSV;
        public string CSVFilePath;
        public Dictionary<string, string> CSVDictionary;

        public bool bIsFolderMapping;
        public Dictionary<string, string> objMapFoldDictionary;
    }

    public class CheckItemType
    {
        public bool bCkhMail;
        public bool bCkhCalendar;
        public bool bCkhContact;
        public bool bCkhTask;
        public bool bCkhJournal;
        public bool bCkhAll;
    }
}
