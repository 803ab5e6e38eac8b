// Stand-in for Lotus Notes' COM interop: databases, views, documents and items, read from a plain XML file instead of an NSF.
//
// File format (DXL's element names, one file a database):
//   <database replicaid="85257A1B0012AB34" title="...">
//     <view name="($Inbox)" folder="true"><noteref noteid="8F4"/>...</view>     views and folders in file order, with the
//                                                                                documents each holds; "A\B" is folder B in A
//     <document noteid="8F4" unid="(32 hex)" created="2024-03-01T09:00:00" read="true|false" [deleted="true"]>
//       <item name="Form"><text>Memo</text></item>     also <textlist><text/>..</textlist>, <number>, <numberlist>,
//                                                      <datetime>2024-03-01T09:00:00</datetime>, <datetimelist>
//       <item name="Body"><richtext>text <doclink server="" database="(replica id)" view="(unid)" document="(unid)"
//             description=".."/> text</richtext></item>                     its value is its plain text
//       <item name="$FILE"><file name="a.txt"><filedata>BASE64</filedata></file></item>   one a file; its value is the name
//     </document>
//   </database>
// Names are case-insensitive. Numbers read as double, dates as local DateTime. A document holding a $Seal item is
// encrypted: its items marked sealed="true" then read as "" (the session holds no key). Save writes the whole file back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Domino
{
    internal class NotesDatabaseClass : NotesDatabase
    {
        private readonly string m_strPath;
        private readonly XmlDocument m_xmlDatabase;
        private readonly List<NotesViewClass> m_lstViews;
        internal readonly Dictionary<string, XmlElement> m_dicNotes;

        public NotesDatabaseClass(string p_strPath)
        {
            m_strPath = p_strPath;
            m_xmlDatabase = new XmlDocument();
            m_xmlDatabase.PreserveWhitespace = true;
            m_xmlDatabase.Load(p_strPath);
            m_dicNotes = m_xmlDatabase.DocumentElement.SelectNodes("document").Cast<XmlElement>()
                .ToDictionary(x => x.GetAttribute("noteid"), StringComparer.OrdinalIgnoreCase);
            m_lstViews = m_xmlDatabase.DocumentElement.SelectNodes("view").Cast<XmlElement>()
                .Select(x => new NotesViewClass(this, x)).ToList();
        }

        public string FileName
        {
            get { return Path.GetFileName(m_strPath); }
        }

        public object Views
        {
            get { return m_lstViews.ToArray<object>(); }
        }

        public NotesView GetView(string Name)
        {
            return m_lstViews.FirstOrDefault(v => string.Equals(v.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The document has no ParentView, as in Notes for a document not reached through a view.</summary>
        public NotesDocument GetDocumentByID(string NoteID)
        {
            XmlElement xmlNote;
            if (!m_dicNotes.TryGetValue(NoteID, out xmlNote))
            {
                return null;
            }
            return new NotesDocumentClass(this, null, xmlNote);
        }

        internal void Save()
        {
            m_xmlDatabase.Save(m_strPath);
        }
    }

    internal class NotesViewClass : NotesView, NotesViewEntryCollection
    {
        private readonly NotesDatabaseClass m_objDatabase;
        private readonly XmlElement m_xmlView;
        internal readonly List<XmlElement> m_lstNotes;

        public NotesViewClass(NotesDatabaseClass p_objDatabase, XmlElement p_xmlView)
        {
            m_objDatabase = p_objDatabase;
            m_xmlView = p_xmlView;
            m_lstNotes = new List<XmlElement>();
            foreach (XmlElement xmlRef in p_xmlView.SelectNodes("noteref"))
            {
                XmlElement xmlNote;
                if (p_objDatabase.m_dicNotes.TryGetValue(xmlRef.GetAttribute("noteid"), out xmlNote))
                {
                    m_lstNotes.Add(xmlNote);
                }
            }
        }

        public string Name
        {
            get { return m_xmlView.GetAttribute("name"); }
        }

        public bool IsFolder
        {
            get { return m_xmlView.GetAttribute("folder") == "true"; }
        }

        public NotesViewEntryCollection AllEntries
        {
            get { return this; }
        }

        public int Count
        {
            get { return m_lstNotes.Count; }
        }

        public NotesDocument GetFirstDocument()
        {
            return DocumentAt(0);
        }

        /// <summary>The document after Document in this view; null at the end, or for null.</summary>
        public NotesDocument GetNextDocument(NotesDocument Document)
        {
            NotesDocumentClass objDoc = Document as NotesDocumentClass;
            int iIndex = objDoc == null ? -1 : m_lstNotes.IndexOf(objDoc.m_xmlNote);
            return iIndex < 0 ? null : DocumentAt(iIndex + 1);
        }

        private NotesDocument DocumentAt(int p_iIndex)
        {
            return p_iIndex < m_lstNotes.Count ? new NotesDocumentClass(m_objDatabase, this, m_lstNotes[p_iIndex]) : null;
        }
    }

    internal class NotesDocumentClass : NotesDocument
    {
        private readonly NotesDatabaseClass m_objDatabase;
        private readonly NotesViewClass m_objView;
        internal readonly XmlElement m_xmlNote;

        public NotesDocumentClass(NotesDatabaseClass p_objDatabase, NotesViewClass p_objView, XmlElement p_xmlNote)
        {
            m_objDatabase = p_objDatabase;
            m_objView = p_objView;
            m_xmlNote = p_xmlNote;
        }

        private IEnumerable<XmlElement> ItemElements(string p_strName)
        {
            return m_xmlNote.SelectNodes("item").Cast<XmlElement>()
                .Where(x => p_strName == null || string.Equals(x.GetAttribute("name"), p_strName, StringComparison.OrdinalIgnoreCase));
        }

        private NotesItemClass NewItem(XmlElement p_xmlItem)
        {
            return p_xmlItem.SelectSingleNode("richtext") != null ? new NotesRichTextItemClass(this, p_xmlItem) : new NotesItemClass(this, p_xmlItem);
        }

        public object[] GetItemValue(string ItemName)
        {
            XmlElement xmlItem = ItemElements(ItemName).FirstOrDefault();
            return xmlItem == null ? new object[] { "" } : NewItem(xmlItem).ValueArray;
        }

        public string NoteID
        {
            get { return m_xmlNote.GetAttribute("noteid").ToUpperInvariant(); }
        }

        public int Size
        {
            get { return Encoding.UTF8.GetByteCount(m_xmlNote.OuterXml); }
        }

        public DateTime Created
        {
            get { return NotesItemClass.ParseDate(m_xmlNote.GetAttribute("created")); }
        }

        public bool IsDeleted
        {
            get { return m_xmlNote.GetAttribute("deleted") == "true"; }
        }

        public bool IsEncrypted
        {
            get { return HasItem("$Seal"); }
        }

        /// <summary>Whether the item is sealed="true" in a document that is still encrypted: its value is not readable.</summary>
        internal bool IsSealed(XmlElement p_xmlItem)
        {
            return p_xmlItem.GetAttribute("sealed") == "true" && IsEncrypted;
        }

        public bool HasItem(string ItemName)
        {
            return ItemElements(ItemName).Any();
        }

        public object Items
        {
            get { return ItemElements(null).Select(NewItem).ToArray<object>(); }
        }

        public NotesEmbeddedObject GetAttachment(string FileName)
        {
            XmlElement xmlFile = ItemElements("$FILE").Where(x => !IsSealed(x)).SelectMany(x => x.SelectNodes("file").Cast<XmlElement>())
                .FirstOrDefault(x => string.Equals(x.GetAttribute("name"), FileName, StringComparison.OrdinalIgnoreCase));
            return xmlFile == null ? null : new NotesEmbeddedObjectClass(xmlFile);
        }

        public NotesItem GetFirstItem(string ItemName)
        {
            XmlElement xmlItem = ItemElements(ItemName).FirstOrDefault();
            return xmlItem == null ? null : NewItem(xmlItem);
        }

        public object GetReceivedItemText()
        {
            return ItemElements("Received").SelectMany(x => NewItem(x).ValueArray).ToArray();
        }

        public NotesView ParentView
        {
            get { return m_objView; }
        }

        public NotesDatabase ParentDatabase
        {
            get { return m_objDatabase; }
        }

        public void RemoveItem(string ItemName)
        {
            foreach (XmlElement xmlItem in ItemElements(ItemName).ToList())
            {
                m_xmlNote.RemoveChild(xmlItem);
            }
        }

        /// <summary>Writes the whole database file back.</summary>
        public bool Save(bool Force, bool CreateResponse, bool MarkRead)
        {
            m_objDatabase.Save();
            return true;
        }

        public bool Read(string UserName = null)
        {
            return m_xmlNote.GetAttribute("read") == "true";
        }
    }

    internal class NotesItemClass : NotesItem
    {
        private readonly NotesDocumentClass m_objDocument;
        protected readonly XmlElement m_xmlItem;

        public NotesItemClass(NotesDocumentClass p_objDocument, XmlElement p_xmlItem)
        {
            m_objDocument = p_objDocument;
            m_xmlItem = p_xmlItem;
        }

        internal static DateTime ParseDate(string p_strValue)
        {
            return DateTime.Parse(p_strValue, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
        }

        private static object ParseValue(XmlElement p_xmlValue)
        {
            switch (p_xmlValue.LocalName)
            {
                case "number":
                    return double.Parse(p_xmlValue.InnerText, CultureInfo.InvariantCulture);
                case "datetime":
                    return ParseDate(p_xmlValue.InnerText);
                case "file":
                    return p_xmlValue.GetAttribute("name");
                default:
                    return p_xmlValue.InnerText;
            }
        }

        /// <summary>The values: "" for a sealed item of an encrypted document; the plain text of rich text.</summary>
        internal object[] ValueArray
        {
            get
            {
                List<XmlElement> lstValues = m_xmlItem.ChildNodes.OfType<XmlElement>().ToList();
                if (lstValues.Count == 1 && lstValues[0].LocalName.EndsWith("list"))
                {
                    lstValues = lstValues[0].ChildNodes.OfType<XmlElement>().ToList();
                }
                if (lstValues.Count == 0 || m_objDocument.IsSealed(m_xmlItem))
                {
                    return new object[] { "" };
                }
                return lstValues.Select(ParseValue).ToArray();
            }
        }

        public string Name
        {
            get { return m_xmlItem.GetAttribute("name"); }
        }

        public object Values
        {
            get { return ValueArray; }
        }

        /// <summary>The values as text, separated by semicolons, as Notes gives them.</summary>
        public string Text
        {
            get { return string.Join(";", ValueArray.Select(v => v.ToString())); }
        }

        public NotesDocument Parent
        {
            get { return m_objDocument; }
        }
    }

    internal class NotesRichTextItemClass : NotesItemClass, NotesRichTextItem
    {
        public NotesRichTextItemClass(NotesDocumentClass p_objDocument, XmlElement p_xmlItem)
            : base(p_objDocument, p_xmlItem)
        {
        }

        /// <summary>A navigator over the item's doc links (none while the item is sealed).</summary>
        public NotesRichTextNavigator CreateNavigator()
        {
            return new NotesRichTextNavigatorClass(((NotesDocumentClass)Parent).IsSealed(m_xmlItem)
                ? new List<XmlElement>() : m_xmlItem.SelectNodes("richtext//doclink").Cast<XmlElement>().ToList());
        }
    }

    internal class NotesRichTextNavigatorClass : NotesRichTextNavigator
    {
        private readonly List<XmlElement> m_lstLinks;
        private int m_iPosition;

        public NotesRichTextNavigatorClass(List<XmlElement> p_lstLinks)
        {
            m_lstLinks = p_lstLinks;
        }

        public bool FindFirstElement(RT_ELEM Type)
        {
            m_iPosition = 0;
            return m_lstLinks.Count > 0;
        }

        public object GetFirstElement(RT_ELEM Type)
        {
            m_iPosition = 0;
            return ElementAt();
        }

        public object GetNextElement(RT_ELEM Type, int Occurrence)
        {
            m_iPosition += Occurrence;
            return ElementAt();
        }

        private object ElementAt()
        {
            return m_iPosition < m_lstLinks.Count ? new NotesRichTextDoclinkClass(m_lstLinks[m_iPosition]) : null;
        }
    }

    internal class NotesRichTextDoclinkClass : NotesRichTextDoclink
    {
        private readonly XmlElement m_xmlLink;

        public NotesRichTextDoclinkClass(XmlElement p_xmlLink)
        {
            m_xmlLink = p_xmlLink;
        }

        public string ServerHint { get { return m_xmlLink.GetAttribute("server"); } }
        public string DisplayComment { get { return m_xmlLink.GetAttribute("description"); } }
        public string DBReplicaID { get { return m_xmlLink.GetAttribute("database"); } }
        public string ViewUNID { get { return m_xmlLink.GetAttribute("view"); } }
        public string DocUNID { get { return m_xmlLink.GetAttribute("document"); } }
    }

    internal class NotesEmbeddedObjectClass : NotesEmbeddedObject
    {
        private readonly XmlElement m_xmlFile;

        public NotesEmbeddedObjectClass(XmlElement p_xmlFile)
        {
            m_xmlFile = p_xmlFile;
        }

        public string Name
        {
            get { return m_xmlFile.GetAttribute("name"); }
        }

        public void ExtractFile(string Path)
        {
            File.WriteAllBytes(Path, Convert.FromBase64String(m_xmlFile.SelectSingleNode("filedata").InnerText));
        }
    }
}
