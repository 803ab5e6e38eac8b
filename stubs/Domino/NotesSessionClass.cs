// Stand-in for Lotus Notes' COM interop: the session (created by reflection in NSFReader.LoadDominoAssembly) and the DXL exporter.
using System;
using System.IO;
using System.Xml;

namespace Domino
{
    public class NotesSessionClass : NotesSession
    {
        public void Initialize(string Password)
        {
        }

        public NotesDatabase GetDatabase(string Server, string Database, bool CreateOnFail)
        {
            if (!File.Exists(Database))
            {
                return null;
            }
            return new NotesDatabaseClass(Database);
        }

        /// <summary>Only @IsDocTruncated: the stand-in's documents are never truncated.</summary>
        public object Evaluate(string Formula, NotesDocument Doc)
        {
            if (string.Equals(Formula, "@IsDocTruncated", StringComparison.OrdinalIgnoreCase))
            {
                return new object[] { 0.0 };
            }
            throw new NotSupportedException("The Domino stand-in evaluates only @IsDocTruncated, not " + Formula);
        }

        public NotesDXLExporter CreateDXLExporter()
        {
            return new NotesDXLExporterClass();
        }

        /// <summary>The build of a Notes 8.5 client.</summary>
        public int NotesBuildVersion
        {
            get { return 390; }
        }
    }

    internal class NotesDXLExporterClass : NotesDXLExporter
    {
        public bool ConvertNotesbitmapsToGIF { get; set; }
        public bool OutputDOCTYPE { get; set; } = true;

        /// <summary>The document element as stored; sealed items of an encrypted document are exported without their values.</summary>
        public string Export(NotesDocument Document)
        {
            NotesDocumentClass objDoc = (NotesDocumentClass)Document;
            XmlElement xmlNote = (XmlElement)objDoc.m_xmlNote.CloneNode(true);
            if (objDoc.IsEncrypted)
            {
                foreach (XmlElement xmlItem in xmlNote.SelectNodes("item[@sealed='true']"))
                {
                    xmlItem.InnerXml = "";
                }
            }
            return (OutputDOCTYPE ? "<!DOCTYPE document SYSTEM 'xmlschemas/domino_8_5.dtd'>\n" : "") + xmlNote.OuterXml;
        }
    }
}
