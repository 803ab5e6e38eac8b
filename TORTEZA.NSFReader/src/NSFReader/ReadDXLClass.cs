/*
 * Exports a Notes document to DXL with NotesDXLExporter, parses it as XML, writes file attachments
 * and inline images to a folder, and turns the Body item into an ordered list of BodyStructure
 * entries typed PARAGRAPH, TABLE or INLINEIMAGE. Instance fields carry state across calls:
 * m_attachmentNames collects every file name seen, m_arrInlineImgNames holds saved image names
 * that the body walk reads by position, and m_objStackTags with m_strParagraph hold one open
 * paragraph. GetInlineImages must therefore run before createDXL on the same instance, and
 * SaveAttachment skips names createDXL already recorded. Errors are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using Domino;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using TORTEZA.MessagingHelper;


namespace TORTEZA.NSFReader
{
    class ReadDXLClass
    {
        /// <summary>
        /// Incremented once per createDXL call.
        /// </summary>
        private int m_tempIndex;
        /// <summary>
        /// Running number for inline image file names; never reset, so names like InlineImage3.gif
        /// stay unique across all documents handled by one instance.
        /// </summary>
        private int m_InlineImgCnt;

        public Logger.ExceptionLogger m_objLogFile;
        /// <summary>
        /// Prefix passed to every LogError call, set in the constructor.
        /// </summary>
        public string CLASS_NAME;

        /// <summary>
        /// Inline image file names in the order they were saved; iterateNodeRecc maps the n-th
        /// image element of a body to entry n.
        /// </summary>
        ArrayList m_arrInlineImgNames;
        /// <summary>
        /// File names already seen, filled by both SaveAttachment and readRichTextBodyContent and
        /// returned as-is by createDXL, so a caller holding it sees later additions.
        /// </summary>
        ArrayList m_attachmentNames;
        /// <summary>
        /// Set to "RICHTEXT" when a richtext element is walked and to "PLAINTEXT" when a table
        /// holds an image; this class never resets it between documents.
        /// </summary>
        public string m_strXMLFormat;
        /// <summary>
        /// Holds the "&lt;p&gt;" marker of the open paragraph; a count of 1 means m_strParagraph
        /// must be closed and emitted before anything else is added.
        /// </summary>
        Stack m_objStackTags;
        /// <summary>
        /// HTML of the paragraph being built; set to null after each flush.
        /// </summary>
        string m_strParagraph;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList SaveAttachment(NotesSession lotusNotesSession, NotesDocument CurDocInbox, string p_AttachmentPath, string Subject)
        {
            string STR_FUNCTION_NAME = "SaveAttachment()";
            NotesDXLExporter objNotesDXLExporter;
            objNotesDXLExporter = null;
            string str_dxlContent = null;
            ArrayList arrAttachments = new ArrayList();
            TORTEZA.SysMessagingItems.Attachment objAttachment;
            objAttachment = null;
            try
            {
                objNotesDXLExporter = lotusNotesSession.CreateDXLExporter();
                // Notes bitmaps come out as gif elements with originalformat notesbitmap, the form
                // the image readers in this class look for, and no DOCTYPE line is written.
                objNotesDXLExporter.ConvertNotesbitmapsToGIF = true;
                objNotesDXLExporter.OutputDOCTYPE = false;
                str_dxlContent = objNotesDXLExporter.Export(CurDocInbox);

                XmlDocument objXMLDoc;
                XmlNodeList objNodesList;
                objXMLDoc = new XmlDocument();
                // No resolver, so no external DTD or entity referenced by the text is fetched.
                objXMLDoc.XmlResolver = null;
                objXMLDoc.LoadXml(str_dxlContent);

                objNodesList = objXMLDoc.GetElementsByTagName("file");

                foreach (XmlNode objNode in objNodesList)
                {
                    try
                    {
                        if (m_attachmentNames.Contains(objNode.Attributes["name"].Value) == false)
                        {
                            m_attachmentNames.Add(objNode.Attributes["name"].Value);
                            foreach (XmlNode child in objNode.ChildNodes)
                            {
                                // A new Attachment is made for each child, but only a filedata
                                // child fills and adds it.
                                objAttachment = new TORTEZA.SysMessagingItems.Attachment();
                                if (child.Name.ToLower() == "filedata")
                                {
                                    try
                                    {
                                        // Marks the contact photo file by its exact name.
                                        if (objNode.Attributes["name"].Value == "ContactPhoto")
                                        {
                                            objAttachment.AttachmentContactPhoto = true;
                                        }
                                        objAttachment.DisplayName = objNode.Attributes["name"].Value;
                                        objAttachment.FileName = objAttachment.DisplayName;
                                        byte[] arrFileData;
                                        arrFileData = Convert.FromBase64String(child.InnerText);
                                        // GetFileName drops any directory part of the stored name,
                                        // so the file lands directly in p_AttachmentPath.
                                        string filePath = Path.Combine(p_AttachmentPath, Path.GetFileName(objNode.Attributes["name"].Value));

                                        String filenameWithoutExt = Path.GetFileNameWithoutExtension(objNode.Attributes["name"].Value);
                                        String Extension = Path.GetExtension(objNode.Attributes["name"].Value);
                                        var counter = 1;
                                        // Picks the first free name: if "report.pdf" exists it
                                        // tries "report(1).pdf", then "report(2).pdf", and so on.
                                        while (System.IO.File.Exists(filePath))
                                        {
                                            //existence check
                                            filePath = Path.Combine(p_AttachmentPath, filenameWithoutExt + "(" + counter + ")" + Extension);
                                            counter += 1;
                                        }

                                        System.IO.File.WriteAllBytes(filePath, arrFileData);

                                        // Bytes are kept in memory as well as written to disk.
                                        objAttachment.AsArray = arrFileData;
                                        objAttachment.PathName = filePath;
                                        arrAttachments.Add(objAttachment);
                                    }
                                    catch (Exception ex)
                                    {
                                        m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME + " [Inside For 2] :", ex);
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME + " [Inside For 1] :", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME + " [Main Method] :", ex);
            }
            finally
            {
                // Releases the COM exporter even when export or parsing failed.
                if (objNotesDXLExporter != null)
                {
                    Marshal.ReleaseComObject(objNotesDXLExporter);
                    objNotesDXLExporter = null;
                }
            }
            return arrAttachments;
        }

        /// <summary>
        /// Exports the document and fills objBodyList through decodeXMLContent; objBodyList stays
        /// null if export fails. Returns the shared m_attachmentNames list itself, holding every
        /// file name this instance has recorded so far, not only this document's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList createDXL(string OutputDirectory,NotesSession p_objLotusNotesSession,
                                        NotesDocument CurDocInbox, out List<BodyStructure> objBodyList)
        {
            string STR_FUNCTION_NAME = "createDXL()";
            objBodyList = null;
            //Create NotesDXLExporter object
            NotesDXLExporter objNotesDXLExporter;
            objNotesDXLExporter = null;
            string str_dxlContent = null;
            
            try
            {
                m_tempIndex++;
                objNotesDXLExporter = p_objLotusNotesSession.CreateDXLExporter();
                objNotesDXLExporter.ConvertNotesbitmapsToGIF = true;
                objNotesDXLExporter.OutputDOCTYPE = false;

                str_dxlContent = objNotesDXLExporter.Export(CurDocInbox);

                Random random = new Random();
                // The path argument ends in a number from Random.Next(20), so 0.dxl through
                // 19.dxl.
                decodeXMLContent(str_dxlContent, @"D:\Test\" + random.Next(20) + ".dxl" , out objBodyList);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
            finally
            {

                if (objNotesDXLExporter != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(objNotesDXLExporter);
                    objNotesDXLExporter = null;
                }
            }

            return m_attachmentNames;
        }

        /// <summary>
        /// Replaces each itemdata element's base64 text in place with its UTF-8 decoded text, then
        /// reads the Body item from the changed document. Text that does not decode is logged by
        /// base64Decode, which returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void decodeXMLContent(string XMLContent, string XMLPathToSave, out List<BodyStructure> objBodyList)
        {
            string STR_FUNCTION_NAME = "decodeXMLContent()";
            objBodyList = null;
            try
            {
                XmlDocument objXMLDoc = new XmlDocument();
                objXMLDoc.XmlResolver = null;
                objXMLDoc.LoadXml(XMLContent);

                XmlNodeList objNodesList = objXMLDoc.GetElementsByTagName("itemdata");
                // decode base64 encoded data cotained in node <itemdata>
                foreach (XmlNode objNode in objNodesList)
                {
                    if (objNode.InnerText != "" || objNode.InnerText != null)
                    {
                        string strToDecode = objNode.InnerText;
                        string strDecodedContent = base64Decode(strToDecode);
                        objNode.InnerText = strDecodedContent;
                    }                    
                }
                readRichTextBodyContent(objXMLDoc, XMLPathToSave, out objBodyList);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readRichTextBodyContent(XmlDocument objXMLDoc, string XMLPathToSave, out List<BodyStructure> objBodyList)
        {
            string STR_FUNCTION_NAME = "readRichTextBodyContent()";
            int i_iBodySequence = 0;

            int f_iInlineImgCnt = 0;
            objBodyList = new List<BodyStructure>();
            try
            {
                XmlNodeList objNodesList = objXMLDoc.GetElementsByTagName("file");
                foreach (XmlNode objNode in objNodesList)
                {
                    // Attributes["name"] is read directly, so a file or item element without a
                    // name attribute throws and the rest of this method is abandoned after
                    // logging.
                    if (m_attachmentNames.Contains(objNode.Attributes["name"].Value) == false)
                        m_attachmentNames.Add(objNode.Attributes["name"].Value);
                }
                    
                XmlNodeList objItemNodes = objXMLDoc.GetElementsByTagName("item");
                foreach (XmlNode node in objItemNodes)
                {
                    if (node.Attributes["name"].Value == "Body" )
                    {
                        iterateNodeRecc(node, ref objBodyList, ref i_iBodySequence, ref f_iInlineImgCnt);
                    }                    
                }

                //Add the left over m_strParagraph in content
                if (m_objStackTags.Count == 1)
                {
                    // The last paragraph has no later element to close it, so it is closed and
                    // emitted here; without this the final body text would be lost.
                    BodyStructure objBodyStructure = null;
                    m_strParagraph = m_strParagraph + "</p>";
                    m_objStackTags.Pop();
                    i_iBodySequence = i_iBodySequence + 1;
                    objBodyStructure = AddRichTextBodyContent(i_iBodySequence, "PARAGRAPH", m_strParagraph);

                    objBodyList.Add(objBodyStructure);
                    m_strParagraph = null;
                }

                
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
        }

        /// <summary>
        /// Depth-first walk over the children of a Body item. A table becomes one TABLE entry and
        /// its children are not visited; text under gif, jpeg, jpg or bmp becomes an INLINEIMAGE
        /// entry; other text under par or run feeds createHTMLParagraph. Before a table, an image
        /// or new paragraph text, any open paragraph is closed with "&lt;/p&gt;" and emitted, which
        /// keeps entries in document order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void iterateNodeRecc(System.Xml.XmlNode objNode, ref List<BodyStructure> objBodyList, ref int f_iBodySequence, ref int f_iInlineImgCnt)
        {
            string STR_FUNCTION_NAME = "iterateNodeRecc()";
            bool blnIterateChildren = true;
            try
            {
                foreach (XmlNode childNode in objNode.ChildNodes)
                {
                    if (childNode.Name.ToLower() == "richtext")
                    { 
                        // Only records the format; the walk continues as usual.
                        m_strXMLFormat = "RICHTEXT";
                    }
                    // Reset for each child; only a table turns recursion off.
                    blnIterateChildren = true;

                    if (childNode.Name.ToLower() == "table")
                    {
                        BodyStructure objBodyStructure = null;

                        // Emits the open paragraph first so it comes before the table in the
                        // sequence.
                        if (m_objStackTags.Count == 1)
                        {
                            m_strParagraph = m_strParagraph + "</p>";
                            m_objStackTags.Pop();
                            f_iBodySequence = f_iBodySequence + 1;
                            objBodyStructure = AddRichTextBodyContent(f_iBodySequence, "PARAGRAPH", m_strParagraph);

                            objBodyList.Add(objBodyStructure);
                            m_strParagraph = null;
                        }
                        blnIterateChildren = false;

                        // The table's inner XML is handled as text, so the renames below change
                        // closing tags too: <tablerow>...</tablerow> becomes <tr>...</tr>.
                        string strTable = childNode.InnerXml.ToString();
                        strTable = Regex.Replace(strTable, "tablecolumn", "th", RegexOptions.IgnoreCase);
                        strTable = Regex.Replace(strTable, "tablecell", "td", RegexOptions.IgnoreCase);
                        strTable = Regex.Replace(strTable, "tablerow", "tr", RegexOptions.IgnoreCase); 
                        strTable = Regex.Replace(strTable, "useApplet=\"False\"", "", RegexOptions.IgnoreCase); 
                        // Any font size from 2pt to 16pt inside the table becomes 1pt; each
                        // pattern includes the opening quote, so "12pt" is not caught by the "2pt"
                        // rule.
                        strTable = strTable.Replace("<font size=\"2pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"3pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"4pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"5pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"6pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"7pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"8pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"9pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"10pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"11pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"12pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"13pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"14pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"15pt\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"16pt\"", "<font size=\"1pt\"");
                        // Drops a name or style attribute only where it directly follows
                        // size="1pt", which after the lines above covers every listed size.
                        strTable = strTable.Replace("<font size=\"1pt\" name=\"serif\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"1pt\" name=\"multilingual\"", "<font size=\"1pt\"");
                        strTable = strTable.Replace("<font size=\"1pt\" style=\"bold\"", "<font size=\"1pt\"");
                        // Wraps the converted rows in a full-width table with no border, padding
                        // or spacing.
                        strTable = "<table width=100% border=0 cellpadding=0 cellspacing=0 >" + strTable + "</table>";

                        //Overriden default condition
                        if (strTable.Contains("<gif") || strTable.Contains("<jpeg") || strTable.Contains("<jpg") || strTable.Contains("<png") ||
                            strTable.Contains("<GIF") || strTable.Contains("<JPEG") || strTable.Contains("<JPG") || strTable.Contains("<PNG"))
                        {
                            // A table containing an image element is not emitted; only the format
                            // flag changes.
                            m_strXMLFormat  =  "PLAINTEXT";
                        }
                        else
                        {
                            f_iBodySequence = f_iBodySequence + 1;
                            objBodyStructure = AddRichTextBodyContent(f_iBodySequence, "TABLE", strTable);

                            objBodyList.Add(objBodyStructure);
                        }
                    }

                    // Content is taken from leaf text; the element holding it decides which kind
                    // of entry it becomes.
                    if (childNode.Name.ToLower() == "#text")
                    {
                        string strElementName = childNode.ParentNode.Name.ToLower();
                        // The text of a gif, jpeg, jpg or bmp element is base64 image data, so it
                        // becomes an image entry instead of text.
                        if (strElementName.ToLower() == "gif" || strElementName == "jpeg"
                            || strElementName.ToLower() == "jpg" || strElementName.ToLower() == "bmp")
                        {
                            strElementName = "INLINEIMAGE";
                        }
                        
                        BodyStructure objBodyStructure = null;
                        switch (strElementName)
                        {
                            case "INLINEIMAGE":

                                // An image ends the open paragraph, so text on either side of it
                                // lands in separate PARAGRAPH entries.
                                if (m_objStackTags.Count == 1)
                                {
                                    m_strParagraph = m_strParagraph + "</p>";
                                    m_objStackTags.Pop();
                                    f_iBodySequence = f_iBodySequence + 1;
                                    objBodyStructure = AddRichTextBodyContent(f_iBodySequence, "PARAGRAPH", m_strParagraph);

                                    objBodyList.Add(objBodyStructure);
                                    m_strParagraph = null;
                                }

                                // The sequence number is used even when no saved name exists for
                                // this position, and f_iInlineImgCnt advances either way; for
                                // example, if GetInlineImages saved two images, a third image
                                // element here adds no entry.
                                f_iBodySequence = f_iBodySequence + 1;
                                if (f_iInlineImgCnt < m_arrInlineImgNames.Count)
                                { 
                                    String strInlineImgName = m_arrInlineImgNames[f_iInlineImgCnt].ToString();

                                    objBodyStructure = AddRichTextBodyContent(f_iBodySequence, "INLINEIMAGE", strInlineImgName);

                                    objBodyList.Add(objBodyStructure);
                                }
                                f_iInlineImgCnt = f_iInlineImgCnt + 1;

                                break;
                            default:
                                
                                // Skips empty text and text inside formula elements.
                                if (childNode.Value != "" && childNode.Value != null 
                                    && childNode.ParentNode.Name.ToLower() != "formula")
                                {
                                    XmlNode objparentNode = childNode.ParentNode;
                                    // New text under par or run closes the open paragraph first,
                                    // so each such text node starts its own PARAGRAPH entry; text
                                    // under other parents is passed on, but createHTMLParagraph
                                    // ignores it.
                                    if (objparentNode.Name == "par" || objparentNode.Name == "run")
                                    {
                                        if (m_objStackTags.Count == 1)
                                        {
                                            m_strParagraph = m_strParagraph + "</p>";
                                            m_objStackTags.Pop();
                                            f_iBodySequence = f_iBodySequence + 1;
                                            objBodyStructure = AddRichTextBodyContent(f_iBodySequence, "PARAGRAPH", m_strParagraph);

                                            objBodyList.Add(objBodyStructure);
                                            m_strParagraph = null;
                                        }
                                    }

                                    createHTMLParagraph(objparentNode, childNode.InnerText);
                                }                                
                                
                                break;
                        }                        
                    }

                    // Table children were already copied into the TABLE entry, so they are not
                    // walked again.
                    if (childNode.HasChildNodes && blnIterateChildren)
                    {
                        iterateNodeRecc(childNode, ref objBodyList, ref f_iBodySequence, ref f_iInlineImgCnt);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
        }

        /// <summary>
        /// Packs a sequence number, an entry type and its value into a BodyStructure; returns null
        /// only if construction fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BodyStructure AddRichTextBodyContent(int p_iBodySequence, string p_strBodyType, string f_strParagraph)
        {
            string STR_FUNCTION_NAME = "AddRichTextBodyContent()";
            BodyStructure objBodyStructure = null;
            try
            {
                objBodyStructure = new BodyStructure();
                objBodyStructure.BodySequence = p_iBodySequence;
                objBodyStructure.BodyType = p_strBodyType;
                objBodyStructure.BodyValue = f_strParagraph;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
            return objBodyStructure;
        }

        /// <summary>
        /// Opens a paragraph for text whose parent is par or run; other parents leave state
        /// unchanged. A par starts m_strParagraph afresh as "&lt;P&gt;" plus the text. A run pushes
        /// the marker and appends the text only when the run's first child is a font element,
        /// wrapped in a font tag built from that element's attributes; otherwise the paragraph
        /// stays open with no text from this run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createHTMLParagraph(XmlNode objParentNode, string p_strInnerText)
        {
            string STR_FUNCTION_NAME = "createHTMLParagraph()";
            
            try
            {
                switch (objParentNode.Name.ToLower())
                {
                    case "par":
                        m_objStackTags.Push("<p>");
                        m_strParagraph = "<P>" + p_strInnerText;
                        break;
                    case "run":
                        m_objStackTags.Push("<p>");
                        
                            XmlNode objNode = objParentNode.FirstChild;
                            // Font settings are taken only from the run's first child.
                            if (objNode.Name.ToLower() == "font")
                            {
                                string strFontValue = "<font";
                                XmlAttributeCollection objAttrCollection = objNode.Attributes;
                                foreach (XmlAttribute attr in objAttrCollection)
                                {
                                    string strAttributeValue = attr.Value;
                                    // Only size, name, style, color and face are copied; other
                                    // attributes are dropped, and values are written without
                                    // quotes, for example color=red.
                                    switch (attr.Name.ToLower())
                                    { 
                                        case "size":
                                            // Sizes are limited to HTML font size 1 or 2: "1pt"
                                            // gives size=1, "2pt" gives size=2, and "10pt" or any
                                            // other value gives size=2.
                                            strAttributeValue = strAttributeValue.Replace("pt", "");
                                            if ((strAttributeValue != "1") && (strAttributeValue != "2"))
                                                strAttributeValue = "2";
                                            strFontValue = strFontValue + " size=" + strAttributeValue;
                                            break;
                                        case "name":
                                            strFontValue = strFontValue + " name=" + strAttributeValue;
                                            break;
                                        case "style":
                                            strFontValue = strFontValue + " style=" + strAttributeValue;
                                            break;
                                        case "color":
                                            strFontValue = strFontValue + " color=" + strAttributeValue;
                                            break;
                                        case "face":
                                            strFontValue = strFontValue + " face=" + strAttributeValue;
                                            break;
                                    }
                                }

                                strFontValue = strFontValue + ">";
                                strFontValue = strFontValue + p_strInnerText + "</font>";
                                
                                m_strParagraph = m_strParagraph + strFontValue;
                            }
                        break;
                }
                

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
        }

        /// <summary>
        /// Builds body entries from itemdata elements whose type attribute is "19" and whose text
        /// contains a Content-Type header for text/plain or text/html with charset us-ascii. Each
        /// match adds one entry, numbered from 1, whose type and text come from getBodyPart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readBodyFromXml(XmlDocument objXMLDoc, string XMLPathToSave, out List<BodyStructure> objBodyList)
        {
            string STR_FUNCTION_NAME = "readBodyFromXml()";
            int i_iBodySequence = 0;
            string strBody = null;
            string strBodyType = null;
            objBodyList = new List<BodyStructure>();
            try
            {
                XmlNodeList objNodesList = objXMLDoc.GetElementsByTagName("itemdata");
                // decode base64 encoded data cotained in node <itemdata>
                foreach (XmlNode objNode in objNodesList)
                {
                    // An itemdata element without a type attribute throws here and ends the loop
                    // after logging.
                    if (objNode.Attributes["type"].Value == "19")
                    {
                        if (objNode.InnerText != "" || objNode.InnerText != null)
                        {
                            // Whitespace or CRLF plus tab between the semicolon and charset lets a
                            // header split across lines match; matching ignores case.
                            Regex objRegEx = new Regex("Content-Type:\\s(text/plain|text/html);(\\s|\r\n\t)charset=\"us-ascii\"", RegexOptions.IgnoreCase);
                            bool IsBodyPartPresent = objRegEx.IsMatch(objNode.InnerText);
                            if (IsBodyPartPresent == true)
                            {
                                i_iBodySequence = i_iBodySequence + 1;
                                BodyStructure objBodyStructure = new BodyStructure();
                                objBodyStructure.BodySequence = i_iBodySequence;

                                // Match repeats the search to get the position and length of the
                                // first header found.
                                Match m = objRegEx.Match(objNode.InnerText);
                                getBodyPart(m, objNode.InnerText, out strBody, out strBodyType);

                                objBodyStructure.BodyType = strBodyType;
                                objBodyStructure.BodyValue = strBody;

                                objBodyList.Add(objBodyStructure);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
        }

        /// <summary>
        /// The type is picked by exact-case text in the match: "Content-Type: text/plain;" gives
        /// PLAINTEXT and "Content-Type: text/html;" gives HTML, so a match differing in case or
        /// spacing leaves the type null. The body is everything after the matched header, with
        /// quoted-printable "=20" turned into a space and "= " and "=09" removed, so "a=20b"
        /// becomes "a b".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void getBodyPart(Match objMatch, string strSourceBody, out string f_strPartialBody, out string f_strPartialBodyType)
        {
            string STR_FUNCTION_NAME = "getBodyPart()";
            f_strPartialBody = null;
            f_strPartialBodyType = null;
            try
            {
                if (objMatch.Value.Contains("Content-Type: text/plain;"))
                { 
                    f_strPartialBodyType = "PLAINTEXT";
                }
                else if (objMatch.Value.Contains("Content-Type: text/html;"))
                { 
                    f_strPartialBodyType = "HTML";
                }
                
                // Example: a match at index 10 with length 50 starts the body at index 60.
                int bodyStartIndex = objMatch.Index;
                bodyStartIndex = bodyStartIndex + objMatch.Length;

                f_strPartialBody = strSourceBody.Substring(bodyStartIndex);
                f_strPartialBody = f_strPartialBody.Replace("=20", " ");
                f_strPartialBody = f_strPartialBody.Replace("= ", "");
                f_strPartialBody = f_strPartialBody.Replace("=09", "");
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
        }

        /// <summary>
        /// Exports the document, saves each inline image in its Body item into p_AttachmentPath and
        /// returns their full paths. Names saved here are appended to m_arrInlineImgNames, which
        /// createDXL's body walk reads by position, so this call must come first for a document.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList GetInlineImages(NotesSession p_objLotusNotesSession, NotesDocument docMailDoc, string p_AttachmentPath)
        {
            string STR_FUNCTION_NAME = "GetInlineImages()";
            //Create NotesDXLExporter object
            NotesDXLExporter objNotesDXLExporter;
            objNotesDXLExporter = null;
            string str_dxlContent = null;
            ArrayList listOfInlineImgs = new ArrayList();
            try
            {
                objNotesDXLExporter = p_objLotusNotesSession.CreateDXLExporter();
                objNotesDXLExporter.ConvertNotesbitmapsToGIF = true;
                objNotesDXLExporter.OutputDOCTYPE = false;

                str_dxlContent = objNotesDXLExporter.Export(docMailDoc);
                listOfInlineImgs = parseInlineImages(str_dxlContent, p_AttachmentPath);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
            finally
            {
                if (objNotesDXLExporter != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(objNotesDXLExporter);
                    objNotesDXLExporter = null;
                }
            }
            return listOfInlineImgs;
        }

        /// <summary>
        /// Searches only items named Body; images elsewhere in the export are not saved here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ArrayList parseInlineImages(string str_dxlContent, string p_AttachmentPath)
        {
            string STR_FUNCTION_NAME = "parseInlineImages()";
            ArrayList listOfInlineImgs = new ArrayList();

            try
            {
                XmlDocument objXMLDoc = new XmlDocument();
                objXMLDoc.XmlResolver = null;
                objXMLDoc.LoadXml(str_dxlContent);

                XmlNodeList objNodesList = objXMLDoc.GetElementsByTagName("item");
                foreach (XmlNode objNode in objNodesList)
                {
                    if (objNode.Attributes["name"].Value == "Body" )
                    {
                        iterateForInlineImg(objNode, str_dxlContent, p_AttachmentPath, ref listOfInlineImgs);
                    }                    
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
            return listOfInlineImgs;
        }

        /// <summary>
        /// Depth-first search for text under gif, jpeg, jpg or bmp elements, tables included. Each
        /// one is numbered from m_InlineImgCnt and saved as InlineImage&lt;N&gt;.&lt;element
        /// name&gt;; with two images already counted, a jpeg element is saved as InlineImage3.jpeg.
        /// The counter advances before saving, so a failed save still uses up its number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void iterateForInlineImg(XmlNode objNode, string str_dxlContent, string p_AttachmentPath, ref ArrayList objListOfInlineImgs)
        {
            string STR_FUNCTION_NAME = "iterateForInlineImg()";
            string val = null;
            try
            {
                foreach (XmlNode childNode in objNode.ChildNodes)
                {
                    if (childNode.Name.ToLower() == "#text")
                    {
                        string elementName = childNode.ParentNode.Name.ToLower();
                        if (elementName.ToLower() == "gif" || elementName.ToLower() == "jpeg"
                            || elementName.ToLower() == "jpg" || elementName.ToLower() == "bmp")
                        {
                            if (childNode.Value != null || childNode.Value != "")
                            {
                                m_InlineImgCnt = m_InlineImgCnt + 1;
                                string strFileName;
                                strFileName = "InlineImage" + m_InlineImgCnt.ToString() + "." + elementName;
                                val = childNode.Value;

                                // Base64ToImage returns null for bad data; Save then throws, the
                                // error is logged and neither list gets an entry. The image is
                                // disposed once saved.
                                using (Image img = Base64ToImage(val))
                                try
                                {
                                    img.Save(Path.Combine(p_AttachmentPath, strFileName));
                                    objListOfInlineImgs.Add(Path.Combine(p_AttachmentPath, strFileName));
                                    m_arrInlineImgNames.Add(strFileName);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME + " [SaveImgToAppPath]", ex);
                                }
                            }
                        }
                    }

                    if (childNode.HasChildNodes)
                    {
                        iterateForInlineImg(childNode, str_dxlContent, p_AttachmentPath, ref objListOfInlineImgs);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME + " [Main Method]", ex);
            }
        }

        /// <summary>
        /// Saves every gif element converted from a Notes bitmap and every jpeg element anywhere in
        /// the document, not just in Body, as InlineImage&lt;N&gt;.gif or .jpeg, recording paths
        /// and names as iterateForInlineImg does. A gif element without an originalformat attribute
        /// throws, which ends the gif loop and skips the jpeg loop after logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ArrayList parseXMLDoc(string str_dxlContent, string p_AttachmentPath)
        {
            string STR_FUNCTION_NAME = "parseXMLDoc()";
            ArrayList listOfInlineImgs = new ArrayList();

            string val = null;
            try
            {
                XmlDocument objXMLDoc = new XmlDocument();
                objXMLDoc.XmlResolver = null;
                objXMLDoc.LoadXml(str_dxlContent);

                XmlNodeList objNodesList = objXMLDoc.GetElementsByTagName("gif");
                XmlNodeList objJpegNodes = objXMLDoc.GetElementsByTagName("jpeg");
                foreach (XmlNode objNode in objNodesList)
                {
                    if (objNode.Attributes["originalformat"].Value == "notesbitmap")
                    {
                        m_InlineImgCnt = m_InlineImgCnt + 1;
                        string strFileName;
                        strFileName = "InlineImage" + m_InlineImgCnt.ToString() + ".gif";
                        val = objNode.InnerText;

                        using (Image img = Base64ToImage(val))
                        try
                        {
                            img.Save(Path.Combine(p_AttachmentPath, strFileName));
                            listOfInlineImgs.Add(Path.Combine(p_AttachmentPath, strFileName));
                            m_arrInlineImgNames.Add(strFileName);
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME + " [For Loop 1] :", ex);
                        }
                    }
                }

                foreach (XmlNode objNode in objJpegNodes)
                {

                    m_InlineImgCnt = m_InlineImgCnt + 1;
                    string strFileName;
                    strFileName = "InlineImage" + m_InlineImgCnt.ToString() + ".jpeg";
                    val = objNode.InnerText;

                    using (Image img = Base64ToImage(val))
                    try
                    {
                        img.Save(Path.Combine(p_AttachmentPath, strFileName));
                        listOfInlineImgs.Add(Path.Combine(p_AttachmentPath, strFileName));
                        m_arrInlineImgNames.Add(strFileName);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME + " [For Loop 2] :", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
            return listOfInlineImgs;
        }

        /// <summary>
        /// Decodes base64 text to bytes and reads them as UTF-8, so "SGk=" gives "Hi". Invalid
        /// base64 is logged and null is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string base64Decode(string data)
        {
            string STR_FUNCTION_NAME = "base64Decode()";
            string returnStr = null;
            try
            {
                UTF8Encoding encoder = new UTF8Encoding();
                Decoder utf8Decode = encoder.GetDecoder();

                byte[] todecode_byte = Convert.FromBase64String(data);
                // Counting first sizes the char buffer exactly for the decoded bytes.
                int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
                char[] decoded_char = new char[charCount];
                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
                returnStr = new String(decoded_char);

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
            return returnStr;
        }

        /// <summary>
        /// Returns null after logging when the text is not base64 or not an image. The MemoryStream
        /// is left open because an Image made by FromStream needs its stream for as long as the
        /// image lives.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Drawing.Image Base64ToImage(string base64String)
        {
            string STR_FUNCTION_NAME = "Base64ToImage()";
            System.Drawing.Image objImage = null;
            try
            {
                // Convert Base64 String to byte[]
                byte[] imageBytes = Convert.FromBase64String(base64String);
                MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
                // Convert byte[] to Image
                ms.Write(imageBytes, 0, imageBytes.Length);
                // true tells GDI+ to use color management data embedded in the image.
                objImage = System.Drawing.Image.FromStream(ms, true);

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, STR_FUNCTION_NAME, ex);
            }
            return objImage;
        }

        /// <summary>
        /// Creates the empty shared lists, the stack and the logger; counters start at 0, so image
        /// numbering begins at InlineImage1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReadDXLClass()
        {
            m_arrInlineImgNames = new ArrayList();
            m_attachmentNames = new ArrayList();
            m_objStackTags = new Stack();
            m_objLogFile = new Logger.ExceptionLogger("ReadDXLClass");
            CLASS_NAME = "ReadDXLClass Class -> ";
        }
    }
}
