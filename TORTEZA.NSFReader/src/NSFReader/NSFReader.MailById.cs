using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Domino;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using System.Linq;
using System.IO;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SysToolsInternalLib;
using System.Configuration;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        #region Mails
        /// <summary>
        /// NoInlining keeps this method as its own frame in stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Mail AddMailTableData(string p_strAttachPath, NotesDocument p_objCurrentDoc, NotesSession p_objLotusSession, Boolean p_bIsHtml, LotusNotesReader p_objNotesReader, FolderID p_objFolderId, AttachFilterOptions p_AttachFilter)
        {
            string l_strMethodName = "AddMailTableData()";
            string strSubject = "";
            ArrayList l_objAttachList = null;
            Boolean isDel = false;
            string l_strNoteID = string.Empty;
            NSFProperties l_objNSFProperties = new NSFProperties();

            Mail l_objMail = new Mail();
            l_objMail.m_objCustomPropertiesHash = new Hashtable();
            l_objMail.m_objIPMClassType = IPMClassType.IPM_RECORD_TYPE_MESSAGE;
            string strBody = string.Empty;
            string strMailID = string.Empty;
            Conversion objConversion = null;
            AttachFilterOptions objAttachFilter = null;
            try
            {
                   #region Filter
                    objAttachFilter = p_AttachFilter;
                #endregion
                #region mail object initialization

                strMailID = System.Guid.NewGuid().ToString();
                
                // A fresh GUID is used on every call, so reading the same document twice yields
                // two different mail IDs.
                MailID mailId = new MailID(p_objFolderId.m_objMailboxId.m_strReaderID,p_objFolderId.m_objMailboxId.m_strMailboxID, p_objFolderId.m_strFolderID, strMailID);
                l_strNoteID = p_objCurrentDoc.NoteID;
                l_objMail.m_objMailID = mailId;

                // Each field group has its own try/catch. A failure is logged, that field keeps
                // its default, and the remaining fields are still read.
                try
                {
                    isDel = p_objCurrentDoc.IsDeleted;
                    l_objNSFProperties.IsDeleted = isDel;

                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, l_strMethodName + "[IsDeleted] :", ex);
                }

                string strForm;
                string strINetSender;
                string strdspFromSender;
                strForm = readAttribute(p_objCurrentDoc, "Form");
                strINetSender = readAttribute(p_objCurrentDoc, "INetFrom");
                strdspFromSender = readAttribute(p_objCurrentDoc, "dspFrom");
                // dspFrom is preferred. From is read only when dspFrom is empty.
                if (string.IsNullOrEmpty(strdspFromSender))
                {
                    strdspFromSender = readAttribute(p_objCurrentDoc, "From");
                }

                // An INetFrom of "." is treated as absent, and the display name is used alone.
                // Otherwise the address becomes "Name <addr>" before formatting and the LDAP
                // check.
                if (string.IsNullOrEmpty(strINetSender) || strINetSender == ".")
                    strINetSender = strdspFromSender;
                else
                {
                    strINetSender = strdspFromSender + " <" + strINetSender + ">";
                }
                strINetSender = getFormattedID(strINetSender);
                strINetSender = checkLDAPAddress(strINetSender, m_LDAPCheck);
                l_objNSFProperties.From = strdspFromSender;
                l_objNSFProperties.Form = strForm;
                l_objNSFProperties.FromAddr = strINetSender;
                l_objMail.SenderName = strdspFromSender;
                l_objMail.SenderEmailAddress = strINetSender;
                string strEnterConfidentialString = string.Empty;
                strEnterConfidentialString = readAttribute(p_objCurrentDoc, "ConfidentialString");
                l_objNSFProperties.ConfidentialString = strEnterConfidentialString;
                l_objMail.m_objCustomPropertiesHash.Add("ConfidentialString", strEnterConfidentialString);

                string strRecipientList = "";
                string strRecipient = null;
                string strSendTo = null;
                string strInetSendTo = null;

                try
                {
                    // The To list tries InetSendTo, then SendTo, then AltSendTo, then EnterSendTo.
                    // A later item is consulted only while the list is still empty or exactly ".".
                    // An item with no values is skipped.
                    if (((Array)(p_objCurrentDoc.GetItemValue("InetSendTo"))).Length > 0)
                    {
                        strSendTo = ((Array)(p_objCurrentDoc.GetItemValue("InetSendTo"))).GetValue(0) as String;
                        // If the first value is empty or ".", the item's values are not walked one
                        // by one. The whole item is read as text through readAttribute instead.
                        if (!(string.IsNullOrEmpty(strSendTo)) && strSendTo != ".")
                        {
                            for (int i = 0; i < ((Array)(p_objCurrentDoc.GetItemValue("InetSendTo"))).Length; i++)
                            {
                                strInetSendTo = ((Array)p_objCurrentDoc.GetItemValue("InetSendTo")).GetValue(i) as String;
                                if (string.IsNullOrEmpty(strInetSendTo) == false && strInetSendTo != ".")
                                {
                                    // Replace removes the markers anywhere in the string, not only
                                    // at the start. For example, "CN=Name/OU=Unit/O=Org" becomes
                                    // "Name/Unit/Org" before formatting and the LDAP check.
                                    strInetSendTo = strInetSendTo.Replace("CN=", "");
                                    strInetSendTo = strInetSendTo.Replace("OU=", "");
                                    strInetSendTo = strInetSendTo.Replace("O=", "");
                                    strInetSendTo = getFormattedID(strInetSendTo);
                                    strInetSendTo = checkLDAPAddress(strInetSendTo, m_LDAPCheck);
                                    strRecipientList += strInetSendTo + ";";
                                }
                                strInetSendTo = null;
                            }
                            if (!string.IsNullOrEmpty(strRecipientList))
                                strRecipientList = strRecipientList.TrimEnd(';');
                        }
                        else
                        {
                            strInetSendTo=checkLDAPAddress(readAttribute(p_objCurrentDoc, "InetSendTo"), m_LDAPCheck);
                            strRecipientList = strInetSendTo;
                        }
                    }

                    if (string.IsNullOrEmpty(strRecipientList) || strRecipientList == ".")
                    {
                        if (((Array)(p_objCurrentDoc.GetItemValue("SendTo"))).Length > 0)
                        {
                            strRecipient = ((Array)(p_objCurrentDoc.GetItemValue("SendTo"))).GetValue(0) as String;
                            if (!(string.IsNullOrEmpty(strRecipient)) && strRecipient != ".")
                            {
                                for (int i = 0; i < ((Array)(p_objCurrentDoc.GetItemValue("SendTo"))).Length; i++)
                                {
                                    strInetSendTo = ((Array)(p_objCurrentDoc.GetItemValue("SendTo"))).GetValue(i) as String;
                                    // Unlike the other recipient items, empty and "." values are
                                    // not skipped here. They still append an entry and a
                                    // separator.
                                    if (strInetSendTo != null)
                                    {
                                        strInetSendTo = strInetSendTo.Replace("CN=", "");
                                        strInetSendTo = strInetSendTo.Replace("OU=", "");
                                        strInetSendTo = strInetSendTo.Replace("O=", "");
                                        strInetSendTo = getFormattedID(strInetSendTo);
                                        strInetSendTo = checkLDAPAddress(strInetSendTo, m_LDAPCheck);
                                        strRecipientList += strInetSendTo + ";";
                                    }
                                    strInetSendTo = null;
                                }
                                if (!string.IsNullOrEmpty(strRecipientList))
                                    strRecipientList = strRecipientList.TrimEnd(';');
                            }
                            else
                            {
                                // This text fallback is formatted with getFormattedID. The other
                                // items' text fallbacks use checkLDAPAddress instead.
                                strRecipientList = getFormattedID(readAttribute(p_objCurrentDoc, "SendTo"));
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(strRecipientList) || strRecipientList == ".")
                    {
                        if (((Array)(p_objCurrentDoc.GetItemValue("AltSendTo"))).Length > 0)
                        {
                            strSendTo = ((Array)(p_objCurrentDoc.GetItemValue("AltSendTo"))).GetValue(0) as String;
                            if (!(string.IsNullOrEmpty(strSendTo)) && strSendTo != ".")
                            {
                                for (int i = 0; i < ((Array)(p_objCurrentDoc.GetItemValue("AltSendTo"))).Length; i++)
                                {
                                    strInetSendTo = ((Array)(p_objCurrentDoc.GetItemValue("AltSendTo"))).GetValue(i) as String;
                                    if (string.IsNullOrEmpty(strInetSendTo) == false && strInetSendTo != ".")
                                    {
                                        strInetSendTo = strInetSendTo.Replace("CN=", "");
                                        strInetSendTo = strInetSendTo.Replace("OU=", "");
                                        strInetSendTo = strInetSendTo.Replace("O=", "");
                                        strInetSendTo = getFormattedID(strInetSendTo);
                                        strInetSendTo = checkLDAPAddress(strInetSendTo, m_LDAPCheck);
                                        strRecipientList += strInetSendTo + ";";
                                    }
                                    strInetSendTo = null;
                                }
                                if (!string.IsNullOrEmpty(strRecipientList))
                                    strRecipientList = strRecipientList.TrimEnd(';');
                            }
                            else
                            {
                                strInetSendTo=checkLDAPAddress(readAttribute(p_objCurrentDoc, "AltSendTo"), m_LDAPCheck);
                                strRecipientList = strInetSendTo;
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(strRecipientList) || strRecipientList == ".")
                    {
                        if (((Array)(p_objCurrentDoc.GetItemValue("EnterSendTo"))).Length > 0)
                        {
                            strSendTo = ((Array)(p_objCurrentDoc.GetItemValue("EnterSendTo"))).GetValue(0) as String;
                            if (!(string.IsNullOrEmpty(strSendTo)) && strSendTo != ".")
                            {
                                for (int i = 0; i < ((Array)(p_objCurrentDoc.GetItemValue("EnterSendTo"))).Length; i++)
                                {
                                    strInetSendTo = ((Array)(p_objCurrentDoc.GetItemValue("EnterSendTo"))).GetValue(i) as String;
                                    if (string.IsNullOrEmpty(strInetSendTo) == false && strInetSendTo != ".")
                                    {
                                        strInetSendTo = strInetSendTo.Replace("CN=", "");
                                        strInetSendTo = strInetSendTo.Replace("OU=", "");
                                        strInetSendTo = strInetSendTo.Replace("O=", "");
                                        strInetSendTo = getFormattedID(strInetSendTo);
                                        strInetSendTo = checkLDAPAddress(strInetSendTo, m_LDAPCheck);
                                        strRecipientList += strInetSendTo + ";";
                                    }
                                    strInetSendTo = null;
                                }
                                if (!string.IsNullOrEmpty(strRecipientList))
                                    strRecipientList = strRecipientList.TrimEnd(';');
                            }
                            else
                            {
                                strInetSendTo=checkLDAPAddress(readAttribute(p_objCurrentDoc, "EnterSendTo"), m_LDAPCheck);
                                strRecipientList = strInetSendTo;
                            }
                        }
                    }
                    l_objNSFProperties.SendTo = strRecipientList;
                    l_objMail.To = strRecipientList;
                }
                catch (Exception exc)
                {
                    m_objLogFile.LogError(CLASS_NAME, l_strMethodName + "[SendTo] :", exc);
                }

                string strCopyTo = null;
                string strCopyRL = "";
                string strCopyTo1 = null;
                string strCopyTo2 = null;

                try
                {
                    // The CC list tries InetCopyTo, then CopyTo, then AltCopyTo, then EnterCopyTo,
                    // under the same empty-or-"." rule. Cleanup differs per item. InetCopyTo is
                    // only formatted. CopyTo also strips "C=" and gets the LDAP check. AltCopyTo
                    // and EnterCopyTo get only the LDAP check.
                    if (((Array)(p_objCurrentDoc.GetItemValue("InetCopyTo"))).Length > 0)
                    {
                        strCopyTo = ((Array)(p_objCurrentDoc.GetItemValue("InetCopyTo"))).GetValue(0) as String;
                        if (!(string.IsNullOrEmpty(strCopyTo)) && strCopyTo != ".")
                        {
                            for (int i = 0; i < ((Array)(p_objCurrentDoc.GetItemValue("InetCopyTo"))).Length; i++)
                            {
                                strCopyTo1 = ((Array)(p_objCurrentDoc.GetItemValue("InetCopyTo"))).GetValue(i) as String;
                                if (string.IsNullOrEmpty(strCopyTo1) == false && strCopyTo1 != ".")
                                {
                                    strCopyTo1 = getFormattedID(strCopyTo1);
                                    strCopyRL += strCopyTo1 + ";";
                                }
                                strCopyTo1 = null;
                            }
                            if (!string.IsNullOrEmpty(strCopyRL))
                                strCopyRL = strCopyRL.TrimEnd(';');
                        }
                        else
                        {
                            strCopyTo1=getFormattedID(readAttribute(p_objCurrentDoc, "InetCopyTo"));
                            strCopyRL=strCopyTo1;
                        }
                    }
                    if (string.IsNullOrEmpty(strCopyRL) || strCopyRL == ".")
                    {
                        if (((Array)(p_objCurrentDoc.GetItemValue("CopyTo"))).Length > 0)
                        {
                            strCopyTo2 = ((Array)(p_objCurrentDoc.GetItemValue("CopyTo"))).GetValue(0) as String;
                            if (!(string.IsNullOrEmpty(strCopyTo2)) && strCopyTo2 != ".")
                            {

                                for (int i = 0; i < ((Array)(p_objCurrentDoc.GetItemValue("CopyTo"))).Length; i++)
                                {
                                    strCopyTo1 = ((Array)(p_objCurrentDoc.GetItemValue("CopyTo"))).GetValue(i) as String;
                                    if (strCopyTo1 != null)
                                    {
                                        strCopyTo1 = strCopyTo1.Replace("CN=", "");
                                        strCopyTo1 = strCopyTo1.Replace("OU=", "");
                                        strCopyTo1 = strCopyTo1.Replace("O=", "");
                                        strCopyTo1 = strCopyTo1.Replace("C=", "");
                                        strCopyTo1 = getFormattedID(strCopyTo1);
                                        strCopyTo1 = checkLDAPAddress(strCopyTo1, m_LDAPCheck);
                                        strCopyRL += strCopyTo1 + ";";
                                    }
                                    strCopyTo1 = null;
                                }
                                if (strCopyRL != null && strCopyRL != "")
                                    strCopyRL = strCopyRL.TrimEnd(';');
                            }
                            else
                            {
                                strCopyTo1=checkLDAPAddress(readAttribute(p_objCurrentDoc, "CopyTo"), m_LDAPCheck);
                                strCopyRL = strCopyTo1;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(strCopyRL) || strCopyRL == ".")
                    {
                        if (((Array)(p_objCurrentDoc.GetItemValue("AltCopyTo"))).Length > 0)
                        {
                            strCopyTo = ((Array)(p_objCurrentDoc.GetItemValue("AltCopyTo"))).GetValue(0) as String;
                            if (!(string.IsNullOrEmpty(strCopyTo)) && strCopyTo != ".")
                            {
                                for (int i = 0; i < ((Array)(p_objCurrentDoc.GetItemValue("AltCopyTo"))).Length; i++)
                                {
                                    strCopyTo1 = ((Array)(p_objCurrentDoc.GetItemValue("AltCopyTo"))).GetValue(i) as String;
                                    if (string.IsNullOrEmpty(strCopyTo1) == false && strCopyTo1 != ".")
                                    {
                                        strCopyTo1=checkLDAPAddress(strCopyTo1, m_LDAPCheck);
                                        strCopyRL += strCopyTo1 + ";";
                                    }
                                    strCopyTo1 = null;
                                }
                                if (!string.IsNullOrEmpty(strCopyRL))
                                    strCopyRL = strCopyRL.TrimEnd(';');
                            }
                            else
                            {
                                strCopyTo1=checkLDAPAddress(readAttribute(p_objCurrentDoc, "AltCopyTo"), m_LDAPCheck);
                                strCopyRL = strCopyTo1;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(strCopyRL) || strCopyRL == ".")
                    {
                        if (((Array)(p_objCurrentDoc.GetItemValue("EnterCopyTo"))).Length > 0)
                        {
                            strCopyTo = ((Array)(p_objCurrentDoc.GetItemValue("EnterCopyTo"))).GetValue(0) as String;
                            if (!(string.IsNullOrEmpty(strCopyTo)) && strCopyTo != ".")
                            {
                                for (int i = 0; i < ((Array)(p_objCurrentDoc.GetItemValue("EnterCopyTo"))).Length; i++)
                                {
                                    strCopyTo1 = ((Array)(p_objCurrentDoc.GetItemValue("EnterCopyTo"))).GetValue(i) as String;
                                    if (string.IsNullOrEmpty(strCopyTo1) == false && strCopyTo1 != ".")
                                    {
                                        strCopyTo1=checkLDAPAddress(strCopyTo1, m_LDAPCheck);
                                        strCopyRL += strCopyTo1 + ";";
                                    }
                                    strCopyTo1 = null;
                                }
                                if (!string.IsNullOrEmpty(strCopyRL))
                                    strCopyRL = strCopyRL.TrimEnd(';');
                            }
                            else
                            {
                                strCopyTo1=checkLDAPAddress(readAttribute(p_objCurrentDoc, "EnterCopyTo"), m_LDAPCheck);
                                strCopyRL = strCopyTo1;
                            }
                        }
                    }

                    // Leading and trailing dots are trimmed. A list still at "." after every
                    // fallback becomes "".
                    if (!string.IsNullOrEmpty(strCopyRL))
                        strCopyRL = strCopyRL.Trim('.');
                    l_objNSFProperties.CopyTo = strCopyRL;
                    l_objMail.CC = strCopyRL;
                }
                catch (Exception exc)
                {
                    m_objLogFile.LogError(CLASS_NAME, l_strMethodName + "[CopyTo] :", exc);
                }

                string strBCC = null;
                string strBlindCopy = null;
                string strBRecipientList = null;
                try
                {
                    // BCC comes from BlindCopyTo alone, with no LDAP check or formatting. When its
                    // first value is empty or ".", the text of EnterBlindCopyTo is used instead.
                    if (((Array)(p_objCurrentDoc.GetItemValue("BlindCopyTo"))).Length > 0)
                    {
                        strBCC = ((Array)(p_objCurrentDoc.GetItemValue("BlindCopyTo"))).GetValue(0) as String;
                        if (!(string.IsNullOrEmpty(strBCC)) && strBCC != ".")
                        {
                            for (int i = 0; i < ((Array)(p_objCurrentDoc.GetItemValue("BlindCopyTo"))).Length; i++)
                            {
                                strBlindCopy = ((Array)(p_objCurrentDoc.GetItemValue("BlindCopyTo"))).GetValue(i) as String;
                                if (string.IsNullOrEmpty(strBlindCopy) == false && strBlindCopy != ".")
                                {
                                    strBlindCopy = strBlindCopy.Replace("CN=", "");
                                    strBlindCopy = strBlindCopy.Replace("OU=", "");
                                    strBlindCopy = strBlindCopy.Replace("O=", "");
                                    strBRecipientList += strBlindCopy + ";";
                                }
                                strBlindCopy = null;
                            }
                            if (!string.IsNullOrEmpty(strBRecipientList))
                                strBRecipientList = strBRecipientList.TrimEnd(';');
                            else
                                strBRecipientList = "";
                        }
                        else
                        {
                            strBRecipientList = readAttribute(p_objCurrentDoc, "EnterBlindCopyTo");
                        }
                    }
                    else
                        strBRecipientList = "";

                    l_objNSFProperties.BlindCopyTo = strBRecipientList;
                    l_objNSFProperties.EnterBlindCopyTo = strBRecipientList;
                    l_objMail.BCC = strBRecipientList;
                }
                catch (Exception exc)
                {
                    m_objLogFile.LogError(CLASS_NAME, l_strMethodName + "[BlindCopyTo] :", exc);
                }

                //get the Size 
                try
                {
                    // This is integer division, so the display size is rounded down. 1500 bytes
                    // shows "1 KB", and anything under 1024 shows "0 KB". The exact byte count
                    // goes to Mail.Size.
                    l_objNSFProperties.Size = (p_objCurrentDoc.Size / 1024).ToString() + " KB";
                    l_objMail.Size = p_objCurrentDoc.Size;
                }
                catch (Exception exc)
                {
                    m_objLogFile.LogError(CLASS_NAME, l_strMethodName + "[Size] :", exc);
                }

                #region Switch
                l_objNSFProperties.Subject = readAttribute(p_objCurrentDoc, "Subject");
                strSubject = l_objNSFProperties.Subject;
                l_objMail.Subject = l_objNSFProperties.Subject;
                string l_strMessageBody = string.Empty;
                object varIsDocTrunc=0;
                object[] varArrayTruncRes = (object[])p_objLotusSession.Evaluate("@IsDocTruncated", p_objCurrentDoc);
                string strDXLAttachment="";
                try
                {
                    // A missing key makes the indexer return null, so ToString throws. The catch
                    // then treats the setting as off.
                    strDXLAttachment =ConfigurationManager.AppSettings["DXLAttachment"].ToString();
                }
                catch
                   {
                    strDXLAttachment ="";
                }

                ArrayList l_objAttachmentsHeaders = null;

                // Attachments are read only when a $File item exists. Otherwise the attachment
                // list stays null.
                if (p_objCurrentDoc.HasItem("$File"))
                {
                    if (p_bIsHtml == false)
                    {
                        //Getting attachments List
                        l_objAttachmentsHeaders = getAttachments(p_objCurrentDoc, p_strAttachPath, p_objFolderId.m_strFolderID, p_objFolderId.m_objMailboxId.m_strMailboxID, mailId.m_strMailID, IPMClassType.IPM_RECORD_TYPE_MESSAGE);
                    }
                    else
                    if (varArrayTruncRes[0].ToString()==varIsDocTrunc.ToString() && strDXLAttachment.ToLower().Equals("true"))
                    {
                        ReadDXLClass dxlread = new ReadDXLClass();
                        l_objAttachmentsHeaders=dxlread.SaveAttachment(p_objLotusSession, p_objCurrentDoc, p_strAttachPath, strSubject);
                    }

                }
                l_objNSFProperties.Attachmentlist = l_objAttachmentsHeaders;

                // For HTML output, the reader writes the body and attachments itself and supplies
                // the EML path. The Body item is not read into the properties here.
                if (p_bIsHtml == true)
                {
                    string strNoteId = p_objCurrentDoc.NoteID;
                    // NoteID is a hex string and is parsed as base 16. For example, "8FA" gives
                    // 2298. Text that is not hex throws and falls to the outer catch.
                    int intNoteId = Int32.Parse(strNoteId, System.Globalization.NumberStyles.HexNumber);
                    //ReadStatus
                    if (p_objNotesReader != null)
                    {
                        p_objNotesReader.AddBodyNAttachments(intNoteId);
                        Int16 iUnreadStatus = 0;
                        try
                        {
                            p_objNotesReader.GetUnReadStatus(intNoteId, ref iUnreadStatus);
                        }
                        catch (Exception exc)
                        {
                            m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [Read Status] :", exc);
                        }
                        // Only a status of 1 counts as read. Any other value marks the mail
                        // unread, including the initial 0 left when GetUnReadStatus throws.
                        if (iUnreadStatus == 1)
                        {
                            l_objMail.UnRead = false;
                        }
                        else
                        {
                            l_objMail.UnRead = true;
                        }

                        if (!string.IsNullOrEmpty(p_objNotesReader.ErrorMsg))
                        {
                            m_objLogFile.LogDebug(l_strMethodName + p_objNotesReader.ErrorMsg);
                        }
                        l_objNSFProperties.EmlPath = p_objNotesReader.EmlPath;
                    }
                }
                else
                {
                    string strNoteId = p_objCurrentDoc.NoteID;
                    int intNoteId = Int32.Parse(strNoteId, System.Globalization.NumberStyles.HexNumber);
                    Int16 iStatus = 0;

                    //ReadStatus
                    if (p_objNotesReader != null)
                    {
                        try
                        {
                            p_objNotesReader.GetUnReadStatus(intNoteId, ref iStatus);
                        }
                        catch (Exception exc)
                        {
                            m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [Read Status] :", exc);
                        }
                        if (iStatus == 1)
                        {
                            l_objMail.UnRead = false;
                        }
                        else
                        {
                            l_objMail.UnRead = true;
                        }
                    }
                    l_strMessageBody = readAttribute(p_objCurrentDoc, "Body");
                    // $Body is tried only when Body is exactly "". A null Body skips the fallback
                    // and is stored as "".
                    if (l_strMessageBody == "")
                    {
                        l_strMessageBody = readAttribute(p_objCurrentDoc, "$Body");
                    }
                    if (l_strMessageBody == null)
                    {
                        strBody = "";
                    }
                    else
                    {
                        strBody = l_strMessageBody;
                    }
                    l_objNSFProperties.Body = strBody;                    
                }
                l_objNSFProperties.DeliveredDate = readDates(p_objCurrentDoc, "DeliveredDate");
                l_objNSFProperties.PostedDate = readDates(p_objCurrentDoc, "PostedDate");
                l_objNSFProperties.ForwardedDate = readDates(p_objCurrentDoc, "ForwardedDate");
                l_objNSFProperties.OriginalModTime = readDates(p_objCurrentDoc, "OriginalModTime");
                l_objNSFProperties.SentToRepositoryDate = readDates(p_objCurrentDoc, "SentToRepository");
                l_objNSFProperties.RevisionsDate = readDates(p_objCurrentDoc, "$Revisions");
                l_objNSFProperties.DisplayDate = readDates(p_objCurrentDoc, "DisplayDate");
                l_objNSFProperties.FollowUpDate = readDates(p_objCurrentDoc, "FollowUpDate");
                l_objNSFProperties.FollowUpTime = readDates(p_objCurrentDoc, "FollowUpTime");

                try
                {
                    // Created is cast to DateTime. A value of any other type throws and leaves
                    // DocCreatedDate unset.
                    l_objNSFProperties.DocCreatedDate = (DateTime)p_objCurrentDoc.Created;
                }
                catch (Exception exc)
                {
                    m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [CreatedDates] :", exc);
                }
                //Internet Field
                string strReceived = readAttribute(p_objCurrentDoc, "Received");
                string strReceivedDate = string.Empty;
                // The date is taken from the last ';' segment of Received. With a '-', the piece
                // before the last one is kept: "a;b-c-d" gives "c". Otherwise the part after the
                // last '+' is kept: "a;b+c" gives "c". With neither character, the whole segment
                // is kept.
                if(!String.IsNullOrEmpty(strReceived))
                {
                    string[] Receivedstr = null;
                    Receivedstr = strReceived.Split(';');
                    String date =Receivedstr[Receivedstr.Length-1];
                    if(date.Contains("-"))
                    {
                        Receivedstr =date.Split('-');
                        strReceivedDate =Receivedstr[Receivedstr.Length-2];
                    }
                    else 
                    {
                        Receivedstr =date.Split('+');
                        strReceivedDate =Receivedstr[Receivedstr.Length-1];
                    }
                }
                else
                {
                    strReceivedDate=strReceived;
                }

                l_objNSFProperties.Received = strReceivedDate;

                string strEnterDeliveryPriority = string.Empty;
                strEnterDeliveryPriority = readAttribute(p_objCurrentDoc, "DeliveryPriority");
                l_objNSFProperties.DeliveryPriority = strEnterDeliveryPriority;

                string strEnterImportance = readAttribute(p_objCurrentDoc, "Importance");
                string strEnterFollowUpStatus = readAttribute(p_objCurrentDoc, "FollowUpStatus");
                // Notes importance maps in reverse: "1" becomes 2, "2" becomes 1, "3" becomes 0. A
                // missing value counts as 1, the same as "2". Any other value leaves the property
                // at its default.
                if (string.IsNullOrEmpty(strEnterImportance))
                {
                    l_objNSFProperties.Importance = 1;
                }
                else
                {
                    switch (strEnterImportance)
                    {
                        case "1":
                            l_objNSFProperties.Importance = 2;
                            break;

                        case "2":
                            l_objNSFProperties.Importance = 1;
                            break;

                        case "3":
                            l_objNSFProperties.Importance = 0;
                            break;

                        default:
                            break;
                    }
                }

                bool bReturnStatus = false;
                string strEnterReturnReceipt = readAttribute(p_objCurrentDoc, "ReturnReceipt");

                // Only "1" requests a return receipt. Any other value, including an empty one,
                // leaves it false.
                switch (strEnterReturnReceipt)
                {
                    case "0":
                        bReturnStatus = false;
                        break;

                    case "1":
                        bReturnStatus = true;
                        break;

                    default:
                        break;
                }

                l_objNSFProperties.ReturnReceiptStatus = bReturnStatus;
                string strMessageId = readAttribute(p_objCurrentDoc, "$MessageID");
                l_objNSFProperties.MessageId = strMessageId;

                string l_stritemvalue = "";
                ArrayList l_objITemList = new ArrayList();
                object[] a_Items;

                try
                {

                    a_Items = (object[])p_objCurrentDoc.Items;
                    Boolean bFirstItemWritten = false;
                    for (int j = 0; j < a_Items.Length; j++)
                    {
                        NotesItem objItem = (NotesItem)a_Items[j];

                        string stritemname = objItem.Name.ToString();
                        ArrayList labelValue = new ArrayList();


                        if (bFirstItemWritten == false)
                        {
                            if (objItem.Name == "Received")
                            {

                                NotesDocument objParentDoc = objItem.Parent;
                                if (objParentDoc != null)
                                {
                                    // GetReceivedItemText returns one entry per Received hop.
                                    // Entries are added to l_objITemList to drop duplicates, and
                                    // each is written as its own "Received:" header line.
                                    object[] arrReceived = (object[])objParentDoc.GetReceivedItemText();

                                    foreach (object objReceived in arrReceived)
                                    {
                                        if (!l_objITemList.Contains(objReceived))
                                        {
                                            l_objITemList.Add(objReceived);
                                            labelValue.Add(objReceived);
                                            l_stritemvalue = l_stritemvalue + objItem.Name + ":" + objReceived + "\r\n";
                                        }

                                    }

                                }
                                bFirstItemWritten = true;
                            }

                            if (!data_header.ContainsKey(objItem.Name))
                            {
                                // data_header is a field that outlives this call, and Add throws
                                // on an existing key, so every insert is guarded. Until the first
                                // "Received" item is seen, each item name is registered under its
                                // raw name. labelValue is the same list that is appended to at
                                // 678, so the entry also picks up the item text added below.
                                data_header.Add(objItem.Name, labelValue);
                            }

                        }

                        // l_objITemList holds both Received texts and names already written, so a
                        // repeated item name is written only once. The first "Received" item is
                        // not in it yet, so it also passes here and adds its own line. Body and
                        // $File are never treated as headers.
                        if (!String.IsNullOrEmpty(objItem.Name.ToString()) && objItem.Name.ToString().ToLower() != "body" && objItem.Name.ToString().ToLower() != "$file" && !l_objITemList.Contains(objItem.Name.ToString()))
                        {
                            string strlabel = string.Empty;
                            // Notes item names are mapped to header labels. "$MessageID" becomes
                            // "MessageID" and then "Message-ID". "$MIMETrack" becomes
                            // "X-MIMETrack". "InetSendTo" becomes "InetTo", because the SendTo
                            // replacement is a substring match.
                            strlabel = objItem.Name.ToString().Replace("_", "-");
                            strlabel = strlabel.Replace("$", "");
                            strlabel = strlabel.Replace("SendTo", "To");
                            strlabel = strlabel.Replace("MessageID", "Message-ID");
                            strlabel = strlabel.Replace("MIMETrack", "X-MIMETrack");
                            strlabel = strlabel.Replace("PostedDate", "Date");
                            labelValue.Add(objItem.Text);
                            // Items whose text is null, empty or "." are not written and not
                            // recorded, so a later item with the same name can still be written.
                            if (objItem.Text != null && objItem.Text != "" && objItem.Text != ".")
                            {
                                l_stritemvalue = l_stritemvalue + strlabel + ":" + objItem.Text + "\r\n";
                                if (!data_header.ContainsKey(strlabel))
                                {
                                    data_header.Add(strlabel, labelValue);
                                }

                                l_objITemList.Add(objItem.Name.ToString());

                            }


                        }


                    }
                    l_objNSFProperties.InetHeader = l_stritemvalue;
                    l_objMail.TransportMessageHeader = l_stritemvalue;

                }
                catch (Exception exval)
                {
                    m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [Internet Field with MIME Content] :", exval);
                }
                finally
                {
                    if (l_objITemList != null)
                        l_objITemList = null;

                }
                l_objMail.m_objMailID = mailId;
                #region DocLink


                if (p_objCurrentDoc.HasItem("$Links"))
                {
                    // Doc links are read only when $Links exists. Otherwise l_objAttachList stays
                    // null when passed to createEml.
                    readDocLinkMails(p_objCurrentDoc, l_objNSFProperties.Subject, p_strAttachPath, out l_objAttachList);
                }
                string strConvertEML = string.Empty;
                strConvertEML = createEml(p_bIsHtml, l_objNSFProperties, l_objAttachList, p_objFolderId, mailId.m_strMailID, objAttachFilter);
                objConversion = new Conversion(m_strNSFName, m_strEmlFolder );
                // The size is read before the replacement and put back at the end, so the value
                // taken from the Notes document survives the conversion.
                int iSize = l_objMail.Size;
                // This replaces the Mail built so far with a new object parsed from the EML file.
                // The old object is not passed in, so sender, recipients, size and unread state
                // set above do not carry over; only the fields reassigned below come back from it.
                l_objMail = objConversion.EmlToMailObject(strConvertEML, mailId.GetUniqueID(), p_AttachFilter);
                



                // Recipients and sender are copied from the properties onto the converted mail,
                // with leading and trailing dots trimmed. For example, "." becomes "" and ".;Bob"
                // becomes ";Bob".
                l_objNSFProperties.SendTo = l_objNSFProperties.SendTo.Trim('.');;
                l_objMail.To = l_objNSFProperties.SendTo ;
                
                l_objNSFProperties.From = l_objNSFProperties.From.Trim('.');
                l_objMail.SenderName = l_objNSFProperties.From ;
                
                l_objNSFProperties.FromAddr = l_objNSFProperties.FromAddr.Trim('.'); 
                l_objMail.SenderEmailAddress = l_objNSFProperties.FromAddr ;

                l_objNSFProperties.CopyTo = l_objNSFProperties.CopyTo.Trim('.');
                l_objMail.CC = l_objNSFProperties.CopyTo ;
                
                l_objNSFProperties.BlindCopyTo = l_objNSFProperties.BlindCopyTo.Trim('.');
                l_objMail.BCC = l_objNSFProperties.BlindCopyTo ;
                l_objMail.Size = iSize;

                #endregion //DocLink 

                #endregion

                #endregion

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [Main Method] :", ex);
                m_objLogFile.LogDebug("Subject Name :: " + strSubject.ToString());

            }

            // Any exception is logged and this return still runs. Before the conversion it returns
            // the partly filled original object; after it, it returns the converted object with
            // only some fields reapplied.
            return l_objMail;
        }
        #endregion
    }
}
