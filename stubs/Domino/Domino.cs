// Stand-in for Lotus Notes' COM interop (Interop.Domino, as tlbimp makes it from domobj.tlb): Lotus Notes is not to be had here.
// Only the interfaces and members the reader calls, in tlbimp's shape (NotesRichTextItem : NotesItem, creatable class
// NotesSessionClass). The classes behind them read the XML database files described in NotesDatabaseClass.cs.
using System;

namespace Domino
{
    public enum RT_ELEM
    {
        RTELEM_TYPE_DOCLINK = 5
    }

    public interface NotesSession
    {
        /// <summary>Accepts any password: the stand-in holds no user ID and checks no keys.</summary>
        void Initialize(string Password);
        /// <summary>Opens the file at path Database on this machine, whatever the server; null if there is no such file.</summary>
        NotesDatabase GetDatabase(string Server, string Database, bool CreateOnFail);
        object Evaluate(string Formula, NotesDocument Doc);
        NotesDXLExporter CreateDXLExporter();
        int NotesBuildVersion { get; }
    }

    public interface NotesDatabase
    {
        NotesView GetView(string Name);
        /// <summary>object[] of NotesView: every view and folder.</summary>
        object Views { get; }
        NotesDocument GetDocumentByID(string NoteID);
        string FileName { get; }
    }

    public interface NotesView
    {
        string Name { get; }
        bool IsFolder { get; }
        NotesViewEntryCollection AllEntries { get; }
        NotesDocument GetFirstDocument();
        NotesDocument GetNextDocument(NotesDocument Document);
    }

    public interface NotesViewEntryCollection
    {
        int Count { get; }
    }

    public interface NotesDocument
    {
        /// <summary>The item's values (string, double or DateTime elements); object[]{""} when there is no such item.</summary>
        object[] GetItemValue(string ItemName);
        string NoteID { get; }
        int Size { get; }
        DateTime Created { get; }
        bool IsDeleted { get; }
        bool IsEncrypted { get; }
        bool HasItem(string ItemName);
        /// <summary>object[] of NotesItem, in the document's order.</summary>
        object Items { get; }
        NotesEmbeddedObject GetAttachment(string FileName);
        NotesItem GetFirstItem(string ItemName);
        /// <summary>object[] of the values of the document's Received items.</summary>
        object GetReceivedItemText();
        NotesView ParentView { get; }
        NotesDatabase ParentDatabase { get; }
        void RemoveItem(string ItemName);
        bool Save(bool Force, bool CreateResponse, bool MarkRead);
        /// <summary>Whether the document is read.</summary>
        bool Read(string UserName = null);
    }

    public interface NotesItem
    {
        string Name { get; }
        /// <summary>object[] of the item's values.</summary>
        object Values { get; }
        string Text { get; }
        NotesDocument Parent { get; }
    }

    public interface NotesRichTextItem : NotesItem
    {
        NotesRichTextNavigator CreateNavigator();
    }

    public interface NotesRichTextNavigator
    {
        bool FindFirstElement(RT_ELEM Type);
        object GetFirstElement(RT_ELEM Type);
        object GetNextElement(RT_ELEM Type, int Occurrence);
    }

    public interface NotesRichTextDoclink
    {
        string ServerHint { get; }
        string DisplayComment { get; }
        string DBReplicaID { get; }
        string ViewUNID { get; }
        string DocUNID { get; }
    }

    public interface NotesEmbeddedObject
    {
        string Name { get; }
        void ExtractFile(string Path);
    }

    public interface NotesDXLExporter
    {
        bool ConvertNotesbitmapsToGIF { get; set; }
        bool OutputDOCTYPE { get; set; }
        string Export(NotesDocument Document);
    }
}
