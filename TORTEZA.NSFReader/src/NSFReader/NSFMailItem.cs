/*
 * Serializable pairing of a folder with a string-keyed, string-valued dictionary, which the
 * constructor creates empty.
 */
using System;
using System.Collections.Generic;

namespace TORTEZA.NSFReader
{
    [Serializable]
    class MailItem
    {
        /// <summary>
        /// Mailitem
        /// </summary>
        public MailItem()
        {
            MailList = new Dictionary<string, string>();
        }

        internal SysMessagingItems.Folder FolderObj;

        internal Dictionary<string, string> MailList;
    }
}
