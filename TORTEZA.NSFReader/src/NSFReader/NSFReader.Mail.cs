/*
 * Builds one mail record from a Lotus Notes document. It reads the subject, sender, To, CC and
 * BCC, size, attachments, body or HTML rendering, dates, importance, receipt flag, message id and
 * optional internet headers into an NSFProperties object. Recipient fields come from ordered
 * fallback chains of item names, and each address goes through getFormattedID and
 * checkLDAPAddress. createEml writes the collected properties to an EML file, and
 * Conversion.EmlToMailObject reads that file back into the returned Mail; the address fields, read
 * state and size are then copied onto it. A large document with attachments may switch off bIsHTML
 * on the shared filter, and the flag is put back before returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Runtime.CompilerServices;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using Domino;
using CheckLDAP;
using SysToolsInternalLib;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        /// <summary>
        /// Most failures are logged rather than thrown. Each section has its own try, so a failing
        /// item is logged and the remaining sections still run, and the outer catch logs anything
        /// else and still returns objMail. The returned object normally comes from the EML round
        /// trip at the end. If an exception fires before that point, the caller gets the Mail
        /// created at the start with only the fields filled so far.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TORTEZA.SysMessagingItems.Mail AddMailTableData(string p_strAttachPath,
        NotesDocument p_objCurrentDoc,
        NotesSession p_objLotusSession,
        Filter p_objFilter,
        TORTEZA.SysMessagingItems.FolderID p_objFolderId,
        TORTEZA.MailExaminerCommon.AttachFilterOptions p_AttachFilter,
        SysToolsInternalLib.LotusNotesReaderClass p_objNotesReader)
        {
            AttachFilterOptions objAttachFilter;
            string METHOD_NAME = "AddMailTableData";
            string strSubjectName = "";
            ArrayList arrDocLinks = null;
            bool bIsDeleted = false;
            NSFProperties objNSFProperties = new NSFProperties();
            Mail objMail = new Mail();
            short readStatus = 0;
            // The caller's HTML flag is captured before the try so the finally block can restore
            // it after the large-document rule below has cleared it on the shared filter.
            bool bFilterIsHTML = p_objFilter.bIsHTML;
            try
            {
                MailID objMailID;
                object[] arrItems;
                ReadDXLClass objDXLAttachment, objDXLReader;
                // A fresh GUID per call becomes the mail part of the MailID, so reading the same
                // document twice yields two different ids. The same id is handed to getAttachments
                // and createEml further down.
                string strMailID = Guid.NewGuid().ToString();
                objMail.m_objCustomPropertiesHash = new Hashtable();
                // Like every other field set on objMail before the conversion, this class type is
                // lost when objMail is replaced by the EmlToMailObject result near the end.
                objMail.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Appointment;
                objAttachFilter = p_AttachFilter;
                // The id combines the reader, mailbox and folder ids from p_objFolderId with the
                // new GUID. It is assigned to objMail again before the conversion, and its unique
                // form is passed to EmlToMailObject.
                objMailID = new MailID(p_objFolderId.m_objMailboxId.m_strReaderID, p_objFolderId.m_objMailboxId.m_strMailboxID, p_objFolderId.m_strFolderID, strMailID);
                string strDocNoteId = p_objCurrentDoc.NoteID;
                objMail.m_objMailID = objMailID;
                Domino.NotesItem objFirstItem;
                /// Mail subject
                objNSFProperties.Subject = readAttribute(p_objCurrentDoc, "Subject");
                strSubjectName = objNSFProperties.Subject;
                objMail.Subject = objNSFProperties.Subject;
                /// Fetching IsDelated value
                try
                {
                    // Reading IsDeleted sits in its own try, so a failure leaves bIsDeleted false
                    // and does not stop the remaining fields.
                    bIsDeleted = p_objCurrentDoc.IsDeleted;
                    objNSFProperties.IsDeleted = bIsDeleted;
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + "[IsDeleted] :", ex);
                }
                /// Sender Mail
                string strSenderTemp = null;
                // The sender comes from the first of From, INetFrom and AltFrom whose value is
                // non-empty. Each item is read twice: once to test it and once to keep it.
                if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "From")))
                {
                    strSenderTemp = readAttribute(p_objCurrentDoc, "From");
                }
                else if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "INetFrom")))
                {
                    strSenderTemp = readAttribute(p_objCurrentDoc, "INetFrom");
                }
                else if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "AltFrom")))
                {
                    strSenderTemp = readAttribute(p_objCurrentDoc, "AltFrom");
                }
                if (!string.IsNullOrEmpty(strSenderTemp))
                {
                    // A value with angle brackets and no "CN=" is split into display name and
                    // address. For "Sales Team <addr>", if getFormattedID yields "addr",
                    // SenderEmailAddress is "addr" and SenderName is "Sales Team " with its
                    // trailing space.
                    if (!strSenderTemp.Contains("CN=") && strSenderTemp.Contains("<") && strSenderTemp.Contains(">"))
                    {
                        objMail.SenderEmailAddress = getFormattedID(strSenderTemp);
                        objMail.SenderName = strSenderTemp.Replace("<" + objMail.SenderEmailAddress + ">", "");
                        objNSFProperties.From = objMail.SenderName;
                        objNSFProperties.FromAddr = objMail.SenderEmailAddress;
                    }
                    else
                    {
                        // Any other form, such as a name containing "CN=", is formatted and passed
                        // through checkLDAPAddress, and the result serves as both From and
                        // FromAddr. SenderName is not set on this path; it is later copied from
                        // From.
                        strSenderTemp = getFormattedID(strSenderTemp);
                        strSenderTemp = m_objSetSMTPFormat.checkLDAPAddress(strSenderTemp);
                        objNSFProperties.From = strSenderTemp;
                        objNSFProperties.FromAddr = strSenderTemp;
                        objMail.SenderEmailAddress = strSenderTemp;
                    }
                }
                /// Confidential Tag
                string strConfidential = string.Empty;
                // The value is stored on the properties for the EML and also in the custom hash.
                // The hash is new on each call, so Add cannot hit a duplicate key.
                strConfidential = readAttribute(p_objCurrentDoc, "ConfidentialString");
                objNSFProperties.ConfidentialString = strConfidential;
                objMail.m_objCustomPropertiesHash.Add("ConfidentialString", strConfidential);

                string strTemp = null;
                string strSendToTemp = "", strInetSendTo = null, strSendTo = null, strAltSendTo = null, strEnterSendTo = null;
                // To is taken from the first of InetSendTo, SendTo, AltSendTo and EnterSendTo that
                // yields something other than empty or ".". A later item is consulted only while
                // the accumulated string is still empty or a lone dot. The whole chain shares one
                // try, so a failed cast or call skips the assignments at the end of the block.
                try
                {
                    // The GetItemValue result is cast to object[], and a zero-length result skips
                    // this item entirely.
                    if (((object[])p_objCurrentDoc.GetItemValue("InetSendTo")).Length > 0)
                    {
                        System.Object objInetSendTo = p_objCurrentDoc.GetItemValue("InetSendTo");
                        strInetSendTo = ((object[])objInetSendTo)[0] as string;
                        // When the first value is usable, every value is formatted and joined with
                        // semicolons. For values "a", "." and "b" that come back unchanged from
                        // the two helpers, the loop builds "a;b;" and TrimEnd gives "a;b".
                        if (!string.IsNullOrEmpty(strInetSendTo) && strInetSendTo != ".")
                        {
                            for (int arr_counter = 0; arr_counter < ((object[])objInetSendTo).Length; arr_counter++)
                            {
                                strTemp = ((object[])p_objCurrentDoc.GetItemValue("InetSendTo"))[arr_counter] as string;
                                if (!string.IsNullOrEmpty(strTemp) && strTemp != ".")
                                {
                                    strTemp = getFormattedID(strTemp);
                                    strTemp = m_objSetSMTPFormat.checkLDAPAddress(strTemp);
                                    strSendToTemp += strTemp + ";";
                                }
                                strTemp = null;
                            }
                            if (!string.IsNullOrEmpty(strSendToTemp))
                            {
                                strSendToTemp = strSendToTemp.TrimEnd(';');
                            }
                        }
                        else
                        {
                            // When the first value is empty or ".", the item is read as a whole
                            // through readAttribute and only checkLDAPAddress is applied, without
                            // getFormattedID.
                            strTemp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "InetSendTo"));
                            strSendToTemp = strTemp;
                        }
                    }
                    if (string.IsNullOrEmpty(strSendToTemp) || strSendToTemp == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("SendTo")).Length > 0)
                        {
                            object objSendTo = p_objCurrentDoc.GetItemValue("SendTo");
                            strSendTo = ((object[])objSendTo)[0] as string;
                            if (!string.IsNullOrEmpty(strSendTo) && strSendTo != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])objSendTo).Length; arr_counter++)
                                {
                                    strTemp = ((object[])p_objCurrentDoc.GetItemValue("SendTo"))[arr_counter] as string;
                                    // In the SendTo loop only null entries are skipped, so an
                                    // empty or "." entry is still formatted and appended.
                                    if (strTemp != null)
                                    {
                                        strTemp = getFormattedID(strTemp);
                                        strTemp = m_objSetSMTPFormat.checkLDAPAddress(strTemp);
                                        strSendToTemp += strTemp + ";";
                                    }
                                    strTemp = null;
                                }
                                if (!string.IsNullOrEmpty(strSendToTemp))
                                {
                                    strSendToTemp = strSendToTemp.TrimEnd(';');
                                }
                            }
                            else
                            {
                                // This fallback applies getFormattedID before checkLDAPAddress,
                                // unlike the InetSendTo, AltSendTo and EnterSendTo fallbacks.
                                strSendToTemp = getFormattedID(readAttribute(p_objCurrentDoc, "SendTo"));
                                strSendToTemp = m_objSetSMTPFormat.checkLDAPAddress(strSendToTemp);
                            }
                        }
                    }
                    // AltSendTo is reached only when the earlier items gave nothing or a lone dot.
                    // Its loop skips empty and "." entries, as the InetSendTo loop does.
                    if (string.IsNullOrEmpty(strSendToTemp) || strSendToTemp == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("AltSendTo")).Length > 0)
                        {
                            System.Object objAltSendTo = p_objCurrentDoc.GetItemValue("AltSendTo");
                            strAltSendTo = ((object[])objAltSendTo)[0] as string;
                            if (!string.IsNullOrEmpty(strAltSendTo) && strAltSendTo != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])objAltSendTo).Length; arr_counter++)
                                {
                                    strTemp = ((object[])p_objCurrentDoc.GetItemValue("AltSendTo"))[arr_counter] as string;
                                    if (!string.IsNullOrEmpty(strTemp) && strTemp != ".")
                                    {
                                        strTemp = getFormattedID(strTemp);
                                        strTemp = m_objSetSMTPFormat.checkLDAPAddress(strTemp);
                                        strSendToTemp += strTemp + ";";
                                    }
                                    strTemp = null;
                                }
                                if (!string.IsNullOrEmpty(strSendToTemp))
                                {
                                    strSendToTemp = strSendToTemp.TrimEnd(';');
                                }
                            }
                            else
                            {
                                strTemp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "AltSendTo"));
                                strSendToTemp = strTemp;
                            }
                        }
                    }
                    // EnterSendTo is the last source. If it is also absent or unusable, To keeps
                    // whatever the chain left, which may be "" or ".".
                    if (string.IsNullOrEmpty(strSendToTemp) || strSendToTemp == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("EnterSendTo")).Length > 0)
                        {
                            System.Object objEnterSendTo = p_objCurrentDoc.GetItemValue("EnterSendTo");
                            strEnterSendTo = ((object[])objEnterSendTo)[0] as string;
                            if (!string.IsNullOrEmpty(strEnterSendTo) && strEnterSendTo != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])objEnterSendTo).Length; arr_counter++)
                                {
                                    strTemp = ((object[])p_objCurrentDoc.GetItemValue("EnterSendTo"))[arr_counter] as string;
                                    if (!string.IsNullOrEmpty(strTemp) && strTemp != ".")
                                    {
                                        strTemp = getFormattedID(strTemp);
                                        strTemp = m_objSetSMTPFormat.checkLDAPAddress(strTemp);
                                        strSendToTemp += strTemp + ";";
                                    }
                                    strTemp = null;
                                }
                                if (!string.IsNullOrEmpty(strSendToTemp))
                                {
                                    strSendToTemp = strSendToTemp.TrimEnd(';');
                                }
                            }
                            else
                            {
                                strTemp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "EnterSendTo"));
                                strSendToTemp = strTemp;
                            }
                        }
                    }
                    // The properties value feeds the EML. objMail.To set here is overwritten after
                    // the conversion with the trimmed properties value.
                    objNSFProperties.SendTo = strSendToTemp;
                    objMail.To = strSendToTemp;
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + "[SendTo] :", ex);
                }
                string strCopyTo = "", strCopyToTemp = null, strCopy = null;
                // CC follows the same fallback order over InetCopyTo, CopyTo, AltCopyTo and
                // EnterCopyTo, with the same empty-or-dot test between steps and one shared try.
                try
                {
                    if (((object[])p_objCurrentDoc.GetItemValue("InetCopyTo")).Length > 0)
                    {
                        System.Object objInetCopyTo = p_objCurrentDoc.GetItemValue("InetCopyTo");
                        strCopy = ((object[])objInetCopyTo)[0] as string;
                        if (!string.IsNullOrEmpty(strCopy) && strCopy != ".")
                        {
                            for (int arr_counter = 0; arr_counter < ((object[])objInetCopyTo).Length; arr_counter++)
                            {
                                strCopyToTemp = ((object[])p_objCurrentDoc.GetItemValue("InetCopyTo"))[arr_counter] as string;
                                if (!string.IsNullOrEmpty(strCopyToTemp) && strCopyToTemp != ".")
                                {
                                    strCopyToTemp = getFormattedID(strCopyToTemp);
                                    strCopyToTemp = m_objSetSMTPFormat.checkLDAPAddress(strCopyToTemp);
                                    strCopyTo += strCopyToTemp + ";";
                                }
                                strCopyToTemp = null;
                            }
                            if (!string.IsNullOrEmpty(strCopyTo))
                            {
                                strCopyTo = strCopyTo.TrimEnd(';');
                            }
                        }
                        else
                        {
                            strCopyToTemp = getFormattedID(readAttribute(p_objCurrentDoc, "InetCopyTo"));
                            strCopyToTemp = m_objSetSMTPFormat.checkLDAPAddress(strCopyToTemp);
                            strCopyTo = strCopyToTemp;
                        }
                    }
                    if (string.IsNullOrEmpty(strCopyTo) || strCopyTo == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("CopyTo")).Length > 0)
                        {
                            System.Object objCopyTo = p_objCurrentDoc.GetItemValue("CopyTo");
                            strCopy = ((object[])objCopyTo)[0] as string;
                            if (!string.IsNullOrEmpty(strCopy) && strCopy != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])objCopyTo).Length; arr_counter++)
                                {
                                    strCopyToTemp = ((object[])p_objCurrentDoc.GetItemValue("CopyTo"))[arr_counter] as string;
                                    // As with SendTo, the CopyTo loop skips only null entries.
                                    if (strCopyToTemp != null)
                                    {
                                        strCopyToTemp = getFormattedID(strCopyToTemp);
                                        strCopyToTemp = m_objSetSMTPFormat.checkLDAPAddress(strCopyToTemp);
                                        strCopyTo += strCopyToTemp + ";";
                                    }
                                    strCopyToTemp = null;
                                }
                                if (strCopyTo != null && strCopyTo != "")
                                {
                                    strCopyTo = strCopyTo.TrimEnd(';');
                                }
                            }
                            else
                            {
                                strCopyToTemp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "CopyTo"));
                                strCopyTo = strCopyToTemp;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(strCopyTo) || strCopyTo == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("AltCopyTo")).Length > 0)
                        {
                            System.Object objAltCopyTo = p_objCurrentDoc.GetItemValue("AltCopyTo");
                            strCopy = ((object[])objAltCopyTo)[0] as string;
                            if (!string.IsNullOrEmpty(strCopy) && strCopy != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])objAltCopyTo).Length; arr_counter++)
                                {
                                    strCopyToTemp = ((object[])p_objCurrentDoc.GetItemValue("AltCopyTo"))[arr_counter] as string;
                                    // The AltCopyTo and EnterCopyTo loops apply checkLDAPAddress
                                    // alone, without getFormattedID.
                                    if (!string.IsNullOrEmpty(strCopyToTemp) && strCopyToTemp != ".")
                                    {
                                        strCopyToTemp = m_objSetSMTPFormat.checkLDAPAddress(strCopyToTemp);
                                        strCopyTo += strCopyToTemp + ";";
                                    }
                                    strCopyToTemp = null;
                                }
                                if (!string.IsNullOrEmpty(strCopyTo))
                                {
                                    strCopyTo = strCopyTo.TrimEnd(';');
                                }
                            }
                            else
                            {
                                strCopyToTemp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "AltCopyTo"));
                                strCopyTo = strCopyToTemp;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(strCopyTo) || strCopyTo == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("EnterCopyTo")).Length > 0)
                        {
                            System.Object objEnterCopyTo = p_objCurrentDoc.GetItemValue("EnterCopyTo");
                            strCopy = ((object[])objEnterCopyTo)[0] as string;
                            if (!string.IsNullOrEmpty(strCopy) && strCopy != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])objEnterCopyTo).Length; arr_counter++)
                                {
                                    strCopyToTemp = ((object[])p_objCurrentDoc.GetItemValue("EnterCopyTo"))[arr_counter] as string;
                                    if (!string.IsNullOrEmpty(strCopyToTemp) && strCopyToTemp != ".")
                                    {
                                        strCopyToTemp = m_objSetSMTPFormat.checkLDAPAddress(strCopyToTemp);
                                        strCopyTo += strCopyToTemp + ";";
                                    }
                                    strCopyToTemp = null;
                                }
                                if (!string.IsNullOrEmpty(strCopyTo))
                                {
                                    strCopyTo = strCopyTo.TrimEnd(';');
                                }
                            }
                            else
                            {
                                strCopyToTemp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "EnterCopyTo"));
                                strCopyTo = strCopyToTemp;
                            }
                        }
                    }
                    // Leading and trailing dots are stripped from the final CC list, so a chain
                    // that ended on "." yields "" and "a;b." yields "a;b".
                    if (!string.IsNullOrEmpty(strCopyTo))
                    {
                        strCopyTo = strCopyTo.Trim('.');
                    }
                    objNSFProperties.CopyTo = strCopyTo;
                    objMail.CC = strCopyTo;
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + "[CopyTo] :", ex);
                }
                /// BCC Mail
                string strBlindCopyTo = null;
                string strBccTo = null, strBcc = null;

                // BCC consults only BlindCopyTo, turning to EnterBlindCopyTo when BlindCopyTo's
                // first value is empty or ".". An absent BlindCopyTo gives "".
                try
                {
                    if (((object[])p_objCurrentDoc.GetItemValue("BlindCopyTo")).Length > 0)
                    {
                        System.Object objBlindCopyTo = p_objCurrentDoc.GetItemValue("BlindCopyTo");
                        strBccTo = ((object[])objBlindCopyTo)[0] as string;
                        if (!string.IsNullOrEmpty(strBccTo) && strBccTo != ".")
                        {
                            for (int arr_counter = 0; arr_counter < ((object[])objBlindCopyTo).Length; arr_counter++)
                            {
                                strBcc = ((object[])p_objCurrentDoc.GetItemValue("BlindCopyTo"))[arr_counter] as string;
                                if (!string.IsNullOrEmpty(strBcc) && strBcc != ".")
                                {
                                    strBcc = m_objSetSMTPFormat.checkLDAPAddress(strBcc);
                                    strBlindCopyTo += strBcc + ";";
                                }
                                strBcc = null;
                            }
                            // If every entry was skipped the result is "" rather than null.
                            if (!string.IsNullOrEmpty(strBlindCopyTo))
                            {
                                strBlindCopyTo = strBlindCopyTo.TrimEnd(';');
                            }
                            else
                            {
                                strBlindCopyTo = "";
                            }
                        }
                        else
                        {
                            strBlindCopyTo = readAttribute(p_objCurrentDoc, "EnterBlindCopyTo");
                            if (!string.IsNullOrEmpty(strBlindCopyTo) && strBlindCopyTo != ".")
                            {
                                strBlindCopyTo = "";
                                for (int arr_counter = 0; arr_counter < ((object[])p_objCurrentDoc.GetItemValue("EnterBlindCopyTo")).Length; arr_counter++)
                                {
                                    strBcc = ((object[])p_objCurrentDoc.GetItemValue("EnterBlindCopyTo"))[arr_counter] as string;
                                    if (!string.IsNullOrEmpty(strBcc) && strBcc != ".")
                                    {
                                        strBcc = m_objSetSMTPFormat.checkLDAPAddress(strBcc);
                                        strBlindCopyTo += strBcc + ";";
                                    }
                                    strBcc = null;
                                }
                                if (!string.IsNullOrEmpty(strBlindCopyTo))
                                {
                                    strBlindCopyTo = strBlindCopyTo.TrimEnd(';');
                                }
                                else
                                {
                                    strBlindCopyTo = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        strBlindCopyTo = "";
                    }
                    // The same list is stored as both BlindCopyTo and EnterBlindCopyTo on the
                    // properties.
                    objNSFProperties.BlindCopyTo = strBlindCopyTo;
                    objNSFProperties.EnterBlindCopyTo = strBlindCopyTo;
                    objMail.BCC = strBlindCopyTo;
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + "[BlindCopyTo] :", ex);
                }
                /// Size
                int sizeKB;
                try
                {
                    // The display size uses integer division, so a 5000-byte document shows "4 KB"
                    // and anything under 1024 bytes shows "0 KB". objMail.Size keeps the raw byte
                    // count.
                    objNSFProperties.Size = p_objCurrentDoc.Size / 1024 + " KB";///Mails to show in Kb
                    objMail.Size = p_objCurrentDoc.Size;
                }
                catch (System.Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + "[Size] :", ex);
                }

                string strBodyItem = string.Empty, strBody = string.Empty;
                Object objIsTruncated = 0;
                object[] arrTruncated;
                // @IsDocTruncated is evaluated against the document, and its first result is
                // compared with "0" below to decide on DXL extraction in HTML mode. This call is
                // outside any section try, so a failure goes to the outer catch.
                arrTruncated = (object[])p_objLotusSession.Evaluate("@IsDocTruncated", p_objCurrentDoc);
                string strDXLAttachment = "";
                try
                {
                    // When the DXLAttachment setting is missing, the AppSettings indexer returns
                    // null. The NullReferenceException from ToString is caught, leaving "", so DXL
                    // extraction stays off.
                    strDXLAttachment = System.Configuration.ConfigurationManager.AppSettings["DXLAttachment"].ToString();
                }
                catch
                {
                    strDXLAttachment = "";
                }
                // A document of 100,000,000 bytes or more that carries a $File item is forced onto
                // the non-HTML path by clearing bIsHTML on the shared filter. This also changes
                // the body branch and createEml's mode below, and finally undoes it.
                if (objMail.Size >= 100000000 && p_objCurrentDoc.HasItem("$File"))
                {
                    p_objFilter.bIsHTML = false;
                }
                ArrayList ar_attachment = null;
                if (p_objCurrentDoc.HasItem("$File"))
                {
                    // In non-HTML mode attachments come from getAttachments. The DXL reader is
                    // used when that yields null or an empty list.
                    if (!p_objFilter.bIsHTML)
                    {
                        arrItems = p_objCurrentDoc.Items as object[];
                        // getAttachments runs only when the document's first item is a NotesItem.
                        // Otherwise ar_attachment stays null and the DXL reader takes over.
                        objFirstItem = arrItems[0] as Domino.NotesItem;
                        if (objFirstItem != null)
                        {
                            ar_attachment = getAttachments(p_objCurrentDoc,
                                                                p_strAttachPath,
                                                                p_objFolderId.m_strFolderID,
                                                                p_objFolderId.m_objMailboxId.m_strMailboxID,
                                                                objMailID.m_strMailID,
                                                                TORTEZA.SysMessagingItems.IPMClassType.IPM_Note);
                        }
                        if (ar_attachment == null || ar_attachment.Count == 0)
                        {
                            objDXLAttachment = new ReadDXLClass();
                            ar_attachment = objDXLAttachment.SaveAttachment(p_objLotusSession,
                                                                                p_objCurrentDoc,
                                                                                p_strAttachPath,
                                                                                strSubjectName);
                        }
                    }
                    else
                    {
                        // In HTML mode, attachments are saved through DXL only when
                        // @IsDocTruncated's first value prints as "0" and the DXLAttachment
                        // setting equals "true" in any letter case. Otherwise ar_attachment stays
                        // null here.
                        if (arrTruncated[0].ToString() == objIsTruncated.ToString() && strDXLAttachment.ToLower().Equals("true"))
                        {
                            objDXLReader = new ReadDXLClass();
                            ar_attachment = objDXLReader.SaveAttachment(p_objLotusSession, p_objCurrentDoc, p_strAttachPath, strSubjectName);
                        }
                    }
                }
                // The list is null when the document has no $File item or no extraction path ran.
                objNSFProperties.Attachmentlist = ar_attachment;
  
                // HTML mode hands the note to the native reader by its numeric id, and the
                // reader's EmlPath is stored for createEml.
                if (p_objFilter.bIsHTML)
                {
                    /// IsHtml
                    try
                    {
                        string strNoteId = p_objCurrentDoc.NoteID;
                        // NoteID is a hex string, so "8F6" becomes 2294. A value that is not hex
                        // throws, and the catch below logs it.
                        int intNoteId = Int32.Parse(strNoteId, NumberStyles.HexNumber);
                        try
                        {
                            // AddBodyNAttachments and GetUnReadStatus each have their own try, so
                            // a failed body read still lets the read status be fetched.
                            p_objNotesReader.AddBodyNAttachments(intNoteId);
                        }
                        catch (Exception ex)
                        {
                            if (!string.IsNullOrEmpty(objNSFProperties.Subject))
                            {
                                m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + "AddBodyNAttachments: " + objNSFProperties.Subject + "-> ", ex);
                            }
                            else
                            {
                                m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + "AddBodyNAttachments: -> ", ex);
                            }
                        }
                        try
                        {
                            p_objNotesReader.GetUnReadStatus(intNoteId, ref readStatus);
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + " [Read Status] :", ex);
                        }
                        // Any message left in the reader's ErrorMsg goes to the debug log and is
                        // not treated as a failure.
                        if (!string.IsNullOrEmpty(p_objNotesReader.ErrorMsg))
                        {
                            m_objLogFile.LogDebug(METHOD_NAME + p_objNotesReader.ErrorMsg);
                        }
                        // EmlPath is read after both calls; if AddBodyNAttachments failed, it
                        // holds whatever the reader currently has.
                        objNSFProperties.EmlPath = p_objNotesReader.EmlPath;
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [HTML formatting] :", ex);
                        m_objLogFile.LogDebug("[HTML formatting] :: " + strSubjectName.ToString());
                    }
                }
                else
                {
                    /// Read Status
                    string strNoteId = p_objCurrentDoc.NoteID;
                    // The non-HTML path only fetches the read status here. A null reader leaves
                    // readStatus at 0, which later marks the mail unread.
                    int intNoteId = Int32.Parse(strNoteId, NumberStyles.HexNumber);
                    try
                    {
                        if (p_objNotesReader != null)
                        {
                            try
                            {
                                p_objNotesReader.GetUnReadStatus(intNoteId, ref readStatus);
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + " [Read Status] :", ex);
                                m_objLogFile.LogDebug("[Read Status] :: " + strSubjectName.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + " [Read Status] :", ex);
                        m_objLogFile.LogDebug("[Read Status] :: " + strSubjectName.ToString());
                    }

                    /// Body
                    strBody = readAttribute(p_objCurrentDoc, "Body");
                    // Only an empty-string Body tries $Body. A null from either read is stored as
                    // an empty body.
                    if (strBody == "")
                    {
                        strBody = readAttribute(p_objCurrentDoc, "$Body");
                    }
                    if (strBody == null)
                    {
                        strBodyItem = "";
                    }
                    else
                    {
                        strBodyItem = strBody;
                    }
                    objNSFProperties.Body = strBodyItem;                  
                }

                /// Date
                objNSFProperties.DeliveredDate = readDates(p_objCurrentDoc, "DeliveredDate");
                objNSFProperties.PostedDate = readDates(p_objCurrentDoc, "PostedDate");
                objNSFProperties.ForwardedDate = readDates(p_objCurrentDoc, "ForwardedDate");
                objNSFProperties.OriginalModTime = readDates(p_objCurrentDoc, "OriginalModTime");
                objNSFProperties.SentToRepositoryDate = readDates(p_objCurrentDoc, "SentToRepository");
                objNSFProperties.RevisionsDate = readDates(p_objCurrentDoc, "$Revisions");
                objNSFProperties.DisplayDate = readDates(p_objCurrentDoc, "DisplayDate");
                objNSFProperties.FollowUpDate = readDates(p_objCurrentDoc, "FollowUpDate");
                objNSFProperties.FollowUpTime = readDates(p_objCurrentDoc, "FollowUpTime");
                try
                {
                    // Created is cast to DateTime in its own try, so a failure loses only
                    // DocCreatedDate.
                    objNSFProperties.DocCreatedDate = (DateTime)p_objCurrentDoc.Created;
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [CreatedDates] :", ex);
                }
                string inetReceived = readAttribute(p_objCurrentDoc, "Received");
                string received = string.Empty;
                if (!string.IsNullOrEmpty(inetReceived))
                {
                    string[] receivedArray = null;
                    // Only the text after the last ';' is used. If it contains '-', the
                    // second-to-last piece of a '-' split is kept, so "X -0500" gives "X ".
                    // Otherwise the last piece of a '+' split is kept, so "X +0100" gives "0100",
                    // and text with neither sign is kept whole.
                    receivedArray = inetReceived.Split(';');
                    string str_received = receivedArray[receivedArray.Length - 1];
                    if (str_received.Contains("-"))
                    {
                        receivedArray = str_received.Split('-');
                        received = receivedArray[receivedArray.Length - 2];
                    }
                    else
                    {
                        receivedArray = str_received.Split('+');
                        received = receivedArray[receivedArray.Length - 1];
                    }
                }
                else
                {
                    // An empty or null Received value is stored unchanged.
                    received = inetReceived;
                }
                objNSFProperties.Received = received;
                /// Importance
                string inetImportance = string.Empty;
                string importance = "";
                // Importance comes first from DeliveryPriority mapped through getDeliveryPriority,
                // then from Importance, then from FollowUpStatus. "2" is used when none of them
                // has a value.
                if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "DeliveryPriority")))
                {
                    inetImportance = readAttribute(p_objCurrentDoc, "DeliveryPriority");
                    importance = getDeliveryPriority(inetImportance);
                }
                else if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "Importance")))
                {
                    importance = readAttribute(p_objCurrentDoc, "Importance");
                }
                else if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "FollowUpStatus")))
                {
                    importance = readAttribute(p_objCurrentDoc, "FollowUpStatus");
                }
                else
                {
                    importance = "2";
                }

                if (!string.IsNullOrEmpty(importance))
                {
                    // The codes are inverted onto a 0 to 2 scale: "1" becomes 2, "2" and any
                    // unrecognised value become 1, and "3" becomes 0. If getDeliveryPriority
                    // returns null or empty, Importance is not set at all.
                    switch (importance)
                    {
                        case "1":
                            objNSFProperties.Importance = 2;
                            break;
                        case "2":
                            objNSFProperties.Importance = 1;
                            break;
                        case "3":
                            objNSFProperties.Importance = 0;
                            break;
                        default:
                            objNSFProperties.Importance = 1;
                            break;
                    }
                }

                /// Return Reciept
                bool rtnReceipt = false;
                string rtnreceipt = readAttribute(p_objCurrentDoc, "ReturnReceipt");
                // Only "1" sets the receipt flag; "0", empty or any other value leaves it false.
                switch (rtnreceipt)
                {
                    case "0":
                        rtnReceipt = false;
                        break;
                    case "1":
                        rtnReceipt = true;
                        break;
                }
                objNSFProperties.ReturnReceiptStatus = rtnReceipt;
                /// Message Id
                string messageID = readAttribute(p_objCurrentDoc, "$MessageID");
                objNSFProperties.MessageId = messageID;

                /// InternetHeader
                string strHeaderName, values;
                ArrayList arrHeaders = new ArrayList();
                string inetAllvalues = "";
                // Headers are gathered only when the filter asks for them. They go into the class
                // field data_header, which this block replaces with a new dictionary, and into one
                // text block of "Name:value" lines ending in CRLF.
                if (p_objFilter.bInternetHeader)
                {
                    try
                    {
                        Object vHeader;
                        vHeader = p_objCurrentDoc.Items;
                        data_header = new Dictionary<string, ArrayList>();
                        bool bFirstItemWritten = false;
                        for (int itemCount = 0; itemCount < ((object[])vHeader).Length; itemCount++)
                        {
                            NotesItem objHeaderItem = (NotesItem)(((object[])vHeader)[itemCount]);
                            string strItemName = objHeaderItem.Name.ToString();
                            ArrayList arrValues = new ArrayList();
                            // Until the first item named Received is met, each item's raw name is
                            // registered in data_header with its value list. At that item, every
                            // line from GetReceivedItemText is added once, and no further names
                            // are registered in this branch afterwards.
                            if (bFirstItemWritten == false)
                            {
                                if (objHeaderItem.Name == "Received")
                                {
                                    NotesDocument parent_node = objHeaderItem.Parent;
                                    if (parent_node != null)
                                    {
                                        object inetRcvd = (object[])parent_node.GetReceivedItemText();
                                        foreach (var objReceived in (object[])inetRcvd)
                                        {
                                            // arrHeaders holds both the received lines and the raw
                                            // item names already written, so a repeated line or a
                                            // repeated item name is emitted only once.
                                            if (!arrHeaders.Contains(objReceived))
                                            {
                                                arrHeaders.Add(objReceived);
                                                arrValues.Add(objReceived);
                                                inetAllvalues += objHeaderItem.Name + ":" + objReceived + "\r\n";
                                            }
                                        }
                                    }
                                    bFirstItemWritten = true;
                                }

                                if (!data_header.ContainsKey(objHeaderItem.Name))
                                {
                                    data_header.Add(objHeaderItem.Name, arrValues);
                                }
                            }
                            // Body, $File, $StorageTo and $StorageCC are never emitted as headers;
                            // the names are compared case-insensitively.
                            if (!string.IsNullOrEmpty(objHeaderItem.Name) && objHeaderItem.Name.ToLower() != "body" && objHeaderItem.Name.ToLower() != "$file" && objHeaderItem.Name.ToLower() != "$storageto" && objHeaderItem.Name.ToLower() != "$storagecc"
                                && !arrHeaders.Contains(objHeaderItem.Name))
                            {
                                strHeaderName = string.Empty;
                                // Item names become header names by plain substring replacement.
                                // "$MessageID" loses the "$" and becomes "Message-ID", "_" turns
                                // into "-", and any name containing SendTo, MIMETrack or
                                // PostedDate has that part renamed.
                                strHeaderName = objHeaderItem.Name.Replace("_", "-");
                                strHeaderName = strHeaderName.Replace("$", "");
                                strHeaderName = strHeaderName.Replace("SendTo", "To");
                                strHeaderName = strHeaderName.Replace("MessageID", "Message-ID");
                                strHeaderName = strHeaderName.Replace("MIMETrack", "X-MIMETrack");
                                strHeaderName = strHeaderName.Replace("PostedDate", "Date");
                                values = GetValue(strHeaderName, objHeaderItem.Text);
                                // arrValues is the same list that may already sit in data_header
                                // under the raw name, so a value added here shows up under both
                                // keys.
                                arrValues.Add(values);
                                // Empty and "." values are left out of the text block, and the raw
                                // name is marked as written only when a value was emitted.
                                if (values != null && values != "" && values != ".")
                                {
                                    inetAllvalues = inetAllvalues + strHeaderName + ":" + values + "\r\n";
                                    if (!data_header.ContainsKey(strHeaderName))
                                    {
                                        data_header.Add(strHeaderName, arrValues);
                                    }
                                    arrHeaders.Add(objHeaderItem.Name);
                                }
                            }
                        }
                        // The block becomes both InetHeader for the EML and the transport header
                        // on objMail, though objMail is replaced after the conversion.
                        objNSFProperties.InetHeader = inetAllvalues;
                        objMail.TransportMessageHeader = inetAllvalues;
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [Internet Field with MIME Content] :", ex);
                    }
                    finally
                    {
                        if (arrHeaders != null)
                        {
                            arrHeaders = null;
                        }
                    }
                }

                //*********************************Read DocLINK ***********************************************
                if (p_objFilter.bIsDockLink)
                {
                    // Doc links are read only when the filter asks for them and the document has
                    // $Links. Otherwise arrDocLinks stays null when passed to createEml.
                    if (p_objCurrentDoc.HasItem("$Links"))
                    {
                        readDocLinkMails(p_objCurrentDoc,
                            strSubjectName, p_strAttachPath, out arrDocLinks);
                    }
                }
                #region For EML
                objMail.m_objMailID = objMailID;
                // sizeKB keeps the byte count from objMail.Size before objMail is replaced, and it
                // is written back onto the converted object below.
                sizeKB = objMail.Size;
                // createEml receives the possibly cleared bIsHTML flag, so a large document with
                // attachments is written in non-HTML mode. The returned path is the file the
                // conversion reads.
                string emlpath = createEml(p_objFilter.bIsHTML, objNSFProperties, arrDocLinks,
                    p_objFolderId, objMailID.m_strMailID, objAttachFilter);
                ///Below Function Used For EML to Mail Object, Read Properties From EML File.
                Conversion objConversion = new Conversion(this.m_strNSFName, this.m_strEmlFolder);

                // EmlToMailObject returns a new Mail, dropping every field set earlier on objMail.
                // The lines that follow copy back the address fields, read state and size from the
                // collected properties.
                objMail = objConversion.EmlToMailObject(emlpath, objMailID.GetUniqueID(), p_AttachFilter);
                // Each address field is trimmed of leading and trailing dots before being copied.
                // These calls need the properties to be non-null; a null one throws to the outer
                // catch, which returns the converted Mail with only the fields copied up to that
                // point.
                objNSFProperties.SendTo = objNSFProperties.SendTo.Trim('.');
                objMail.To = objNSFProperties.SendTo;
                objNSFProperties.From = objNSFProperties.From.Trim('.');
                objMail.SenderName = objNSFProperties.From;
                objNSFProperties.FromAddr = objNSFProperties.FromAddr.Trim('.');
                objMail.SenderEmailAddress = objNSFProperties.FromAddr;
                objNSFProperties.CopyTo = objNSFProperties.CopyTo.Trim('.');
                objMail.CC = objNSFProperties.CopyTo;
                objNSFProperties.BlindCopyTo = objNSFProperties.BlindCopyTo.Trim('.');
                objMail.BCC = objNSFProperties.BlindCopyTo;

                // Only a status of 1 marks the mail read. A value of 0, which is the starting
                // value kept when no status could be fetched, or any other value leaves it unread.
                if (readStatus == 1)
                {
                    objMail.UnRead = false;
                }
                else
                {
                    objMail.UnRead = true;
                }
                objMail.Size = sizeKB;

                #endregion
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + " [Main Method] :", ex);
                m_objLogFile.LogDebug("Subject Name :: " + strSubjectName.ToString());
            }
            finally
            {
                // Restoring the flag here leaves the caller's filter unchanged for the next
                // document, even when the large-document rule fired or an exception occurred. A
                // full garbage collection runs after every document.
                p_objFilter.bIsHTML = bFilterIsHTML;
                System.GC.Collect();
            }
            return objMail;
        }
    }
}
