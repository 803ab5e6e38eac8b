// Stand-in for Chilkat's e-mail component (Interop.CHILKATMAILLib2: the ChilkatEmail2 ActiveX) with only the members the
// NSF reader calls; it hands on to MimeKit for the real parsing and writing of MIME. Indexes are 0-based and status
// results are 1/0, as in the ActiveX.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MimeKit;
using MimeKit.Utils;

namespace CHILKATMAILLib2
{
    /// <summary>
    /// The e-mail object's members
    /// </summary>
    public interface IChilkatEmail2
    {
        /// <summary>The HTML body if there is one, else the plain-text body; set: replaces the body with plain text</summary>
        string Body { get; set; }
        string charset { get; set; }
        string subject { get; set; }
        /// <summary>The sender as "Name &lt;address&gt;" (or the bare address)</summary>
        string From { get; set; }
        string fromName { get; set; }
        string FromAddress { get; set; }
        string ReplyTo { get; }
        /// <summary>The complete MIME header of the email</summary>
        string Header { get; }
        /// <summary>The Date header field in local time</summary>
        DateTime LocalDate { get; set; }
        int NumTo { get; }
        int NumCC { get; }
        int NumBcc { get; }
        int NumHeaderFields { get; }
        int NumAttachments { get; }
        int NumRelatedItems { get; }
        int NumAttachedMessages { get; }
        int LoadEml(string p_strPath);
        int SaveEml(string p_strPath);
        string GetHeaderField(string p_strName);
        string GetHeaderFieldName(int p_iIndex);
        /// <summary>Adds a header field, replacing any field of that name</summary>
        void AddHeaderField(string p_strName, string p_strValue);
        void RemoveHeaderField(string p_strName);
        string GetTo(int p_iIndex);
        string GetCC(int p_iIndex);
        string GetBcc(int p_iIndex);
        int AddTo(string p_strName, string p_strAddress);
        int AddMultipleCC(string p_strAddresses);
        int AddMultipleBcc(string p_strAddresses);
        int HasHtmlBody();
        string GetHtmlBody();
        int HasPlainTextBody();
        string GetPlainTextBody();
        /// <summary>Attaches a file; returns its content type</summary>
        string AddFileAttachment(string p_strPath);
        int SetAttachmentFilename(int p_iIndex, string p_strName);
        string GetAttachmentFilename(int p_iIndex);
        /// <summary>Size in bytes, -1 if there is no attachment at that index</summary>
        int GetAttachmentSize(int p_iIndex);
        /// <summary>The attachment's bytes (byte[])</summary>
        object GetAttachmentData(int p_iIndex);
        string GetAttachmentContentID(int p_iIndex);
        string GetRelatedFilename(int p_iIndex);
        string GetRelatedContentID(int p_iIndex);
        /// <summary>The related item's bytes (byte[])</summary>
        object GetRelatedData(int p_iIndex);
        ChilkatEmail2 GetAttachedMessage(int p_iIndex);
    }

    public interface ChilkatEmail2 : IChilkatEmail2
    {
    }

    /// <summary>
    /// One e-mail held as a MimeKit message. Attachments are the parts that are not the bodies, not related items and
    /// not attached messages; related items are the parts of a multipart/related besides its root (inline images etc.)
    /// </summary>
    public class ChilkatEmail2Class : ChilkatEmail2
    {
        private const int ATTACHMENT = 0;
        private const int RELATED = 1;
        private const int MESSAGE = 2;

        private static readonly FormatOptions m_objFormat = new FormatOptions { NewLineFormat = NewLineFormat.Dos };

        private MimeMessage m_objMessage = new MimeMessage();

        public string Body
        {
            get { return GetHtmlBody() ?? GetPlainTextBody() ?? string.Empty; }
            set
            {
                TextPart l_objText = new TextPart("plain") { Text = value };
                if (m_objMessage.Body == null || (!IsMixed(m_objMessage.Body) && IsBody(m_objMessage.Body)))
                {
                    m_objMessage.Body = l_objText;
                    return;
                }
                Multipart l_objMixed = Mixed();
                if (l_objMixed.Count > 0 && IsBody(l_objMixed[0]))
                    l_objMixed[0] = l_objText;
                else
                    l_objMixed.Insert(0, l_objText);
            }
        }

        public string charset
        {
            get
            {
                TextPart l_objBody = FindBody(m_objMessage.Body, "html") ?? FindBody(m_objMessage.Body, "plain");
                return l_objBody?.ContentType.Charset ?? string.Empty;
            }
            set
            {
                foreach (TextPart l_objBody in new[] { FindBody(m_objMessage.Body, "plain"), FindBody(m_objMessage.Body, "html") })
                {
                    l_objBody?.SetText(value, l_objBody.Text);
                }
            }
        }

        public string subject
        {
            get { return m_objMessage.Subject ?? string.Empty; }
            set { m_objMessage.Subject = value; }
        }

        public string From
        {
            get { return Format(m_objMessage.From.Mailboxes.FirstOrDefault()) ?? string.Empty; }
            set
            {
                MailboxAddress l_objFrom;
                if (MailboxAddress.TryParse(value, out l_objFrom))
                    SetFrom(l_objFrom.Name, l_objFrom.Address);
                else
                    m_objMessage.Headers["From"] = value;   // kept as written, like Chilkat
            }
        }

        public string fromName
        {
            get { return m_objMessage.From.Mailboxes.FirstOrDefault()?.Name ?? string.Empty; }
            set { SetFrom(value, FromAddress); }
        }

        public string FromAddress
        {
            get { return m_objMessage.From.Mailboxes.FirstOrDefault()?.Address ?? string.Empty; }
            set { SetFrom(fromName, value); }
        }

        public string ReplyTo
        {
            get { return string.Join(", ", m_objMessage.ReplyTo.Mailboxes.Select(Format)); }
        }

        public string Header
        {
            get
            {
                using (MemoryStream l_objStream = new MemoryStream())
                {
                    m_objMessage.WriteTo(m_objFormat, l_objStream, true);
                    string l_strHeader = Encoding.UTF8.GetString(l_objStream.ToArray());
                    return l_strHeader.EndsWith("\r\n\r\n") ? l_strHeader.Substring(0, l_strHeader.Length - 2) : l_strHeader;
                }
            }
        }

        public DateTime LocalDate
        {
            get { return m_objMessage.Date.LocalDateTime; }
            // createEml sets DateTime.MinValue when a note has no date: kept as 0001-01-01 UTC (no local offset fits)
            set { m_objMessage.Date = value == DateTime.MinValue ? DateTimeOffset.MinValue : new DateTimeOffset(value); }
        }

        public int NumTo { get { return m_objMessage.To.Mailboxes.Count(); } }
        public int NumCC { get { return m_objMessage.Cc.Mailboxes.Count(); } }
        public int NumBcc { get { return m_objMessage.Bcc.Mailboxes.Count(); } }
        public int NumHeaderFields { get { return AllHeaders().Count; } }
        public int NumAttachments { get { return Parts(ATTACHMENT).Count; } }
        public int NumRelatedItems { get { return Parts(RELATED).Count; } }
        public int NumAttachedMessages { get { return Parts(MESSAGE).Count; } }

        /// <summary>
        /// Replaces this email with the one in the .eml file; 0 if it cannot be read
        /// </summary>
        public int LoadEml(string p_strPath)
        {
            try
            {
                m_objMessage = MimeMessage.Load(p_strPath);
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes the email (CRLF line ends, 7-bit transfer encodings, Bcc kept) to a .eml file; 0 if it cannot be written
        /// </summary>
        public int SaveEml(string p_strPath)
        {
            try
            {
                m_objMessage.Prepare(EncodingConstraint.SevenBit);
                m_objMessage.WriteTo(m_objFormat, p_strPath);
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public string GetHeaderField(string p_strName) { return Headers(p_strName)[p_strName]; }
        public string GetHeaderFieldName(int p_iIndex) { return AllHeaders().ElementAtOrDefault(p_iIndex)?.Field; }

        public void AddHeaderField(string p_strName, string p_strValue)
        {
            HeaderList l_objHeaders = Headers(p_strName);
            l_objHeaders.RemoveAll(p_strName);
            l_objHeaders.Add(p_strName, p_strValue);
        }

        public void RemoveHeaderField(string p_strName) { Headers(p_strName).RemoveAll(p_strName); }

        public string GetTo(int p_iIndex) { return Format(m_objMessage.To.Mailboxes.ElementAtOrDefault(p_iIndex)); }
        public string GetCC(int p_iIndex) { return Format(m_objMessage.Cc.Mailboxes.ElementAtOrDefault(p_iIndex)); }
        public string GetBcc(int p_iIndex) { return Format(m_objMessage.Bcc.Mailboxes.ElementAtOrDefault(p_iIndex)); }

        /// <summary>
        /// Adds a "To" recipient; the name may be null or already quoted
        /// </summary>
        public int AddTo(string p_strName, string p_strAddress)
        {
            if (string.IsNullOrEmpty(p_strAddress))
                return 0;
            m_objMessage.To.Add(Recipient(p_strName == null ? null : MimeUtils.Unquote(p_strName), p_strAddress));
            return 1;
        }

        public int AddMultipleCC(string p_strAddresses) { return AddMultiple(m_objMessage.Cc, p_strAddresses); }
        public int AddMultipleBcc(string p_strAddresses) { return AddMultiple(m_objMessage.Bcc, p_strAddresses); }

        public int HasHtmlBody() { return FindBody(m_objMessage.Body, "html") != null ? 1 : 0; }
        public string GetHtmlBody() { return FindBody(m_objMessage.Body, "html")?.Text; }
        public int HasPlainTextBody() { return FindBody(m_objMessage.Body, "plain") != null ? 1 : 0; }
        public string GetPlainTextBody() { return FindBody(m_objMessage.Body, "plain")?.Text; }

        public string AddFileAttachment(string p_strPath)
        {
            MimePart l_objPart = new MimePart(MimeTypes.GetMimeType(p_strPath))
            {
                Content = new MimeContent(new MemoryStream(File.ReadAllBytes(p_strPath))),
                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                ContentTransferEncoding = ContentEncoding.Base64,
                FileName = Path.GetFileName(p_strPath)
            };
            Mixed().Add(l_objPart);
            return l_objPart.ContentType.MimeType;
        }

        public int SetAttachmentFilename(int p_iIndex, string p_strName)
        {
            MimePart l_objPart = Part(ATTACHMENT, p_iIndex);
            if (l_objPart == null)
                return 0;
            l_objPart.FileName = p_strName;
            return 1;
        }

        public string GetAttachmentFilename(int p_iIndex) { return Part(ATTACHMENT, p_iIndex)?.FileName; }
        public int GetAttachmentSize(int p_iIndex) { return Data(Part(ATTACHMENT, p_iIndex))?.Length ?? -1; }
        public object GetAttachmentData(int p_iIndex) { return Data(Part(ATTACHMENT, p_iIndex)); }
        public string GetAttachmentContentID(int p_iIndex) { return Part(ATTACHMENT, p_iIndex)?.ContentId; }
        public string GetRelatedFilename(int p_iIndex) { return Part(RELATED, p_iIndex)?.FileName; }
        public string GetRelatedContentID(int p_iIndex) { return Part(RELATED, p_iIndex)?.ContentId; }
        public object GetRelatedData(int p_iIndex) { return Data(Part(RELATED, p_iIndex)); }

        public ChilkatEmail2 GetAttachedMessage(int p_iIndex)
        {
            MessagePart l_objPart = Parts(MESSAGE).ElementAtOrDefault(p_iIndex) as MessagePart;
            return l_objPart == null ? null : new ChilkatEmail2Class { m_objMessage = l_objPart.Message };
        }

        private void SetFrom(string p_strName, string p_strAddress)
        {
            try
            {
                MailboxAddress l_objFrom = new MailboxAddress(p_strName, p_strAddress);
                m_objMessage.From.Clear();
                m_objMessage.From.Add(l_objFrom);
            }
            catch (ParseException)
            {
            }
        }

        /// <summary>
        /// Adds a comma- (or, as the callers pass them, semicolon-) separated list; one by one if MimeKit cannot read the
        /// whole list
        /// </summary>
        private static int AddMultiple(InternetAddressList p_objList, string p_strAddresses)
        {
            string l_strAddresses = p_strAddresses.Replace(';', ',');
            InternetAddressList l_objParsed;
            if (InternetAddressList.TryParse(l_strAddresses, out l_objParsed))
            {
                p_objList.AddRange(l_objParsed);
                return 1;
            }
            foreach (string l_strAddress in l_strAddresses.Split(','))
            {
                MailboxAddress l_objAddress;
                if (MailboxAddress.TryParse(l_strAddress, out l_objAddress))
                    p_objList.Add(l_objAddress);
                else if (l_strAddress.Trim().Length > 0)
                    p_objList.Add(Recipient(null, l_strAddress.Trim()));
            }
            return 1;
        }

        /// <summary>
        /// A recipient as given: an address MimeKit cannot take (a Notes name) is kept as a quoted local part
        /// </summary>
        private static MailboxAddress Recipient(string p_strName, string p_strAddress)
        {
            try
            {
                return new MailboxAddress(p_strName, p_strAddress);
            }
            catch (ParseException)
            {
                return new MailboxAddress(p_strName, MimeUtils.Quote(p_strAddress));
            }
        }

        private static string Format(MailboxAddress p_objAddress)
        {
            if (p_objAddress == null)
                return null;
            string l_strAddress = p_objAddress.Address.StartsWith("\"") ? MimeUtils.Unquote(p_objAddress.Address) : p_objAddress.Address;
            return string.IsNullOrEmpty(p_objAddress.Name) || p_objAddress.Name == l_strAddress ? l_strAddress : p_objAddress.Name + " <" + l_strAddress + ">";
        }

        /// <summary>
        /// The top-level header block: the Content-* fields live on the body entity in MimeKit
        /// </summary>
        private HeaderList Headers(string p_strName)
        {
            bool l_bContent = p_strName.StartsWith("Content-", StringComparison.OrdinalIgnoreCase);
            return l_bContent && m_objMessage.Body != null ? m_objMessage.Body.Headers : m_objMessage.Headers;
        }

        private List<Header> AllHeaders()
        {
            return m_objMessage.Headers.Concat(m_objMessage.Body?.Headers ?? Enumerable.Empty<Header>()).ToList();
        }

        /// <summary>
        /// The text part of the given subtype that is the body: the first part of a mixed, the root of a related, the
        /// preferred (last) one of an alternative
        /// </summary>
        private static TextPart FindBody(MimeEntity p_objEntity, string p_strSubtype)
        {
            TextPart l_objText = p_objEntity as TextPart;
            if (l_objText != null)
                return !l_objText.IsAttachment && l_objText.ContentType.IsMimeType("text", p_strSubtype) ? l_objText : null;
            MultipartRelated l_objRelated = p_objEntity as MultipartRelated;
            if (l_objRelated != null)
                return l_objRelated.Root == null ? null : FindBody(l_objRelated.Root, p_strSubtype);
            Multipart l_objMultipart = p_objEntity as Multipart;
            if (l_objMultipart == null || l_objMultipart.Count == 0)
                return null;
            if (l_objMultipart is MultipartAlternative)
                return l_objMultipart.Select(l_objChild => FindBody(l_objChild, p_strSubtype)).LastOrDefault(l_objBody => l_objBody != null);
            return FindBody(l_objMultipart[0], p_strSubtype);
        }

        private static bool IsBody(MimeEntity p_objEntity)
        {
            return FindBody(p_objEntity, "plain") != null || FindBody(p_objEntity, "html") != null;
        }

        private static bool IsMixed(MimeEntity p_objEntity)
        {
            return p_objEntity is Multipart && p_objEntity.ContentType.IsMimeType("multipart", "mixed");
        }

        /// <summary>
        /// The top-level multipart/mixed, made around the current body if there is none yet
        /// </summary>
        private Multipart Mixed()
        {
            if (IsMixed(m_objMessage.Body))
                return (Multipart)m_objMessage.Body;
            Multipart l_objMixed = new Multipart("mixed");
            if (m_objMessage.Body != null)
                l_objMixed.Add(m_objMessage.Body);
            m_objMessage.Body = l_objMixed;
            return l_objMixed;
        }

        /// <summary>
        /// Attachments, related items or attached messages, in MIME order
        /// </summary>
        private List<MimeEntity> Parts(int p_iKind)
        {
            List<MimeEntity> l_lstParts = new List<MimeEntity>();
            TextPart[] l_arrBodies = { FindBody(m_objMessage.Body, "plain"), FindBody(m_objMessage.Body, "html") };
            Collect(m_objMessage.Body, null, p_iKind, l_arrBodies, l_lstParts);
            return l_lstParts;
        }

        private static void Collect(MimeEntity p_objEntity, Multipart p_objParent, int p_iKind, TextPart[] p_arrBodies, List<MimeEntity> p_lstParts)
        {
            Multipart l_objMultipart = p_objEntity as Multipart;
            if (l_objMultipart != null)
            {
                foreach (MimeEntity l_objChild in l_objMultipart)
                    Collect(l_objChild, l_objMultipart, p_iKind, p_arrBodies, p_lstParts);
                return;
            }
            int l_iKind;
            if (p_objEntity is MessagePart)
                l_iKind = MESSAGE;
            else if (!(p_objEntity is MimePart) || p_arrBodies.Contains(p_objEntity) || p_objParent is MultipartAlternative)
                return;
            else if (p_objParent is MultipartRelated && ((MultipartRelated)p_objParent).Root != p_objEntity)
                l_iKind = RELATED;
            else
                l_iKind = ATTACHMENT;
            if (l_iKind == p_iKind)
                p_lstParts.Add(p_objEntity);
        }

        private MimePart Part(int p_iKind, int p_iIndex)
        {
            return Parts(p_iKind).ElementAtOrDefault(p_iIndex) as MimePart;
        }

        private static byte[] Data(MimePart p_objPart)
        {
            if (p_objPart?.Content == null)
                return null;
            using (MemoryStream l_objStream = new MemoryStream())
            {
                p_objPart.Content.DecodeTo(l_objStream);
                return l_objStream.ToArray();
            }
        }
    }
}
