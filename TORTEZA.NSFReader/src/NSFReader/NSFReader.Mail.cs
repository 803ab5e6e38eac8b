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
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TORTEZA.SysMessagingItems.Mail AddMailTableData(string p_strAttachPath,
        NotesDocument p_objCurrentDoc,
        NotesSession p_objLotusSession,
        Filter p_objFilter,
        TORTEZA.SysMessagingItems.FolderID p_objFolderId,
        TORTEZA.MailExaminerCommon.AttachFilterOptions p_AttachFilter,
        SysToolsInternalLib.LotusNotesReaderClass p_objNotesReader)
        {
            AttachFilterOptions m_objAttachFilter;
            string METHOD_NAME = "AddMailTableData";
            string p_strSubjectName = "";
            ArrayList m_arrDocLinks = null;
            bool bSavesHasChanges = false;
            NSFProperties m_objMeetings1 = new NSFProperties();
            Mail m_objMail1 = new Mail();
            short p_readStatus = 0;
            bool p_objFilter_isHTML = p_objFilter.bIsHTML;
            try
            {
                MailID p_objMailID;
                object[] p_arrTableVal;
                ReadDXLClass m_objDXLAttachment, m_objMyAttachment;
                string readerId = Guid.NewGuid().ToString();
                m_objMail1.m_objCustomPropertiesHash = new Hashtable();
                m_objMail1.m_objIPMClassType = TORTEZA.SysMessagingItems.IPMClassType.Appointment;
                m_objAttachFilter = p_AttachFilter;
                p_objMailID = new MailID(p_objFolderId.m_objMailboxId.m_strReaderID, p_objFolderId.m_objMailboxId.m_strMailboxID, p_objFolderId.m_strFolderID, readerId);
                string p_strNoteId = p_objCurrentDoc.NoteID;
                m_objMail1.m_objMailID = p_objMailID;
                Domino.NotesItem p_objItem;
                /// Mail subject
                m_objMeetings1.Subject = readAttribute(p_objCurrentDoc, "Subject");
                p_strSubjectName = m_objMeetings1.Subject;
                m_objMail1.Subject = m_objMeetings1.Subject;
                /// Fetching IsDelated value
                try
                {
                    bSavesHasChanges = p_objCurrentDoc.IsDeleted;
                    m_objMeetings1.IsDeleted = bSavesHasChanges;
                }
                catch (Exception e3)
                {
                    m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + "[IsDeleted] :", e3);
                }
                /// Sender Mail
                string p_strSenderTemp = null;
                if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "From")))
                {
                    p_strSenderTemp = readAttribute(p_objCurrentDoc, "From");
                }
                else if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "INetFrom")))
                {
                    p_strSenderTemp = readAttribute(p_objCurrentDoc, "INetFrom");
                }
                else if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "AltFrom")))
                {
                    p_strSenderTemp = readAttribute(p_objCurrentDoc, "AltFrom");
                }
                if (!string.IsNullOrEmpty(p_strSenderTemp))
                {
                    if (!p_strSenderTemp.Contains("CN=") && p_strSenderTemp.Contains("<") && p_strSenderTemp.Contains(">"))
                    {
                        m_objMail1.SenderEmailAddress = getFormattedID(p_strSenderTemp);
                        m_objMail1.SenderName = p_strSenderTemp.Replace("<" + m_objMail1.SenderEmailAddress + ">", "");
                        m_objMeetings1.From = m_objMail1.SenderName;
                        m_objMeetings1.FromAddr = m_objMail1.SenderEmailAddress;
                    }
                    else
                    {
                        p_strSenderTemp = getFormattedID(p_strSenderTemp);
                        p_strSenderTemp = m_objSetSMTPFormat.checkLDAPAddress(p_strSenderTemp);
                        m_objMeetings1.From = p_strSenderTemp;
                        m_objMeetings1.FromAddr = p_strSenderTemp;
                        m_objMail1.SenderEmailAddress = p_strSenderTemp;
                    }
                }
                /// Confidential Tag
                string p_strConfidential = string.Empty;
                p_strConfidential = readAttribute(p_objCurrentDoc, "ConfidentialString");
                m_objMeetings1.ConfidentialString = p_strConfidential;
                m_objMail1.m_objCustomPropertiesHash.Add("ConfidentialString", p_strConfidential);

                string p_strTemp = null;
                string p_strSendToTemp = "", p_Inetsendto = null, p_Sendto = null, p_AltSendto = null, p_EnterSendTo = null;
                try
                {
                    if (((object[])p_objCurrentDoc.GetItemValue("InetSendTo")).Length > 0)
                    {
                        System.Object p_obj = p_objCurrentDoc.GetItemValue("InetSendTo");
                        p_Inetsendto = ((object[])p_obj)[0] as string;
                        if (!string.IsNullOrEmpty(p_Inetsendto) && p_Inetsendto != ".")
                        {
                            for (int arr_counter = 0; arr_counter < ((object[])p_obj).Length; arr_counter++)
                            {
                                p_strTemp = ((object[])p_objCurrentDoc.GetItemValue("InetSendTo"))[arr_counter] as string;
                                if (!string.IsNullOrEmpty(p_strTemp) && p_strTemp != ".")
                                {
                                    p_strTemp = getFormattedID(p_strTemp);
                                    p_strTemp = m_objSetSMTPFormat.checkLDAPAddress(p_strTemp);
                                    p_strSendToTemp += p_strTemp + ";";
                                }
                                p_strTemp = null;
                            }
                            if (!string.IsNullOrEmpty(p_strSendToTemp))
                            {
                                p_strSendToTemp = p_strSendToTemp.TrimEnd(';');
                            }
                        }
                        else
                        {
                            p_strTemp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "InetSendTo"));
                            p_strSendToTemp = p_strTemp;
                        }
                    }
                    if (string.IsNullOrEmpty(p_strSendToTemp) || p_strSendToTemp == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("SendTo")).Length > 0)
                        {
                            object p_obj1 = p_objCurrentDoc.GetItemValue("SendTo");
                            p_Sendto = ((object[])p_obj1)[0] as string;
                            if (!string.IsNullOrEmpty(p_Sendto) && p_Sendto != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])p_obj1).Length; arr_counter++)
                                {
                                    p_strTemp = ((object[])p_objCurrentDoc.GetItemValue("SendTo"))[arr_counter] as string;
                                    if (p_strTemp != null)
                                    {
                                        p_strTemp = getFormattedID(p_strTemp);
                                        p_strTemp = m_objSetSMTPFormat.checkLDAPAddress(p_strTemp);
                                        p_strSendToTemp += p_strTemp + ";";
                                    }
                                    p_strTemp = null;
                                }
                                if (!string.IsNullOrEmpty(p_strSendToTemp))
                                {
                                    p_strSendToTemp = p_strSendToTemp.TrimEnd(';');
                                }
                            }
                            else
                            {
                                p_strSendToTemp = getFormattedID(readAttribute(p_objCurrentDoc, "SendTo"));
                                p_strSendToTemp = m_objSetSMTPFormat.checkLDAPAddress(p_strSendToTemp);
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(p_strSendToTemp) || p_strSendToTemp == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("AltSendTo")).Length > 0)
                        {
                            System.Object p_obj2 = p_objCurrentDoc.GetItemValue("AltSendTo");
                            p_AltSendto = ((object[])p_obj2)[0] as string;
                            if (!string.IsNullOrEmpty(p_AltSendto) && p_AltSendto != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])p_obj2).Length; arr_counter++)
                                {
                                    p_strTemp = ((object[])p_objCurrentDoc.GetItemValue("AltSendTo"))[arr_counter] as string;
                                    if (!string.IsNullOrEmpty(p_strTemp) && p_strTemp != ".")
                                    {
                                        p_strTemp = getFormattedID(p_strTemp);
                                        p_strTemp = m_objSetSMTPFormat.checkLDAPAddress(p_strTemp);
                                        p_strSendToTemp += p_strTemp + ";";
                                    }
                                    p_strTemp = null;
                                }
                                if (!string.IsNullOrEmpty(p_strSendToTemp))
                                {
                                    p_strSendToTemp = p_strSendToTemp.TrimEnd(';');
                                }
                            }
                            else
                            {
                                p_strTemp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "AltSendTo"));
                                p_strSendToTemp = p_strTemp;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(p_strSendToTemp) || p_strSendToTemp == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("EnterSendTo")).Length > 0)
                        {
                            System.Object p_obj3 = p_objCurrentDoc.GetItemValue("EnterSendTo");
                            p_EnterSendTo = ((object[])p_obj3)[0] as string;
                            if (!string.IsNullOrEmpty(p_EnterSendTo) && p_EnterSendTo != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])p_obj3).Length; arr_counter++)
                                {
                                    p_strTemp = ((object[])p_objCurrentDoc.GetItemValue("EnterSendTo"))[arr_counter] as string;
                                    if (!string.IsNullOrEmpty(p_strTemp) && p_strTemp != ".")
                                    {
                                        p_strTemp = getFormattedID(p_strTemp);
                                        p_strTemp = m_objSetSMTPFormat.checkLDAPAddress(p_strTemp);
                                        p_strSendToTemp += p_strTemp + ";";
                                    }
                                    p_strTemp = null;
                                }
                                if (!string.IsNullOrEmpty(p_strSendToTemp))
                                {
                                    p_strSendToTemp = p_strSendToTemp.TrimEnd(';');
                                }
                            }
                            else
                            {
                                p_strTemp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "EnterSendTo"));
                                p_strSendToTemp = p_strTemp;
                            }
                        }
                    }
                    m_objMeetings1.SendTo = p_strSendToTemp;
                    m_objMail1.To = p_strSendToTemp;
                }
                catch (Exception e5)
                {
                    m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + "[SendTo] :", e5);
                }
                string p_strCopyTo = "", p_temp = null, p_strCopy = null;
                try
                {
                    if (((object[])p_objCurrentDoc.GetItemValue("InetCopyTo")).Length > 0)
                    {
                        System.Object p_obj4 = p_objCurrentDoc.GetItemValue("InetCopyTo");
                        p_strCopy = ((object[])p_obj4)[0] as string;
                        if (!string.IsNullOrEmpty(p_strCopy) && p_strCopy != ".")
                        {
                            for (int arr_counter = 0; arr_counter < ((object[])p_obj4).Length; arr_counter++)
                            {
                                p_temp = ((object[])p_objCurrentDoc.GetItemValue("InetCopyTo"))[arr_counter] as string;
                                if (!string.IsNullOrEmpty(p_temp) && p_temp != ".")
                                {
                                    p_temp = getFormattedID(p_temp);
                                    p_temp = m_objSetSMTPFormat.checkLDAPAddress(p_temp);
                                    p_strCopyTo += p_temp + ";";
                                }
                                p_temp = null;
                            }
                            if (!string.IsNullOrEmpty(p_strCopyTo))
                            {
                                p_strCopyTo = p_strCopyTo.TrimEnd(';');
                            }
                        }
                        else
                        {
                            p_temp = getFormattedID(readAttribute(p_objCurrentDoc, "InetCopyTo"));
                            p_temp = m_objSetSMTPFormat.checkLDAPAddress(p_temp);
                            p_strCopyTo = p_temp;
                        }
                    }
                    if (string.IsNullOrEmpty(p_strCopyTo) || p_strCopyTo == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("CopyTo")).Length > 0)
                        {
                            System.Object p_obj5 = p_objCurrentDoc.GetItemValue("CopyTo");
                            p_strCopy = ((object[])p_obj5)[0] as string;
                            if (!string.IsNullOrEmpty(p_strCopy) && p_strCopy != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])p_obj5).Length; arr_counter++)
                                {
                                    p_temp = ((object[])p_objCurrentDoc.GetItemValue("CopyTo"))[arr_counter] as string;
                                    if (p_temp != null)
                                    {
                                        p_temp = getFormattedID(p_temp);
                                        p_temp = m_objSetSMTPFormat.checkLDAPAddress(p_temp);
                                        p_strCopyTo += p_temp + ";";
                                    }
                                    p_temp = null;
                                }
                                if (p_strCopyTo != null && p_strCopyTo != "")
                                {
                                    p_strCopyTo = p_strCopyTo.TrimEnd(';');
                                }
                            }
                            else
                            {
                                p_temp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "CopyTo"));
                                p_strCopyTo = p_temp;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(p_strCopyTo) || p_strCopyTo == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("AltCopyTo")).Length > 0)
                        {
                            System.Object p_obj6 = p_objCurrentDoc.GetItemValue("AltCopyTo");
                            p_strCopy = ((object[])p_obj6)[0] as string;
                            if (!string.IsNullOrEmpty(p_strCopy) && p_strCopy != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])p_obj6).Length; arr_counter++)
                                {
                                    p_temp = ((object[])p_objCurrentDoc.GetItemValue("AltCopyTo"))[arr_counter] as string;
                                    if (!string.IsNullOrEmpty(p_temp) && p_temp != ".")
                                    {
                                        p_temp = m_objSetSMTPFormat.checkLDAPAddress(p_temp);
                                        p_strCopyTo += p_temp + ";";
                                    }
                                    p_temp = null;
                                }
                                if (!string.IsNullOrEmpty(p_strCopyTo))
                                {
                                    p_strCopyTo = p_strCopyTo.TrimEnd(';');
                                }
                            }
                            else
                            {
                                p_temp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "AltCopyTo"));
                                p_strCopyTo = p_temp;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(p_strCopyTo) || p_strCopyTo == ".")
                    {
                        if (((object[])p_objCurrentDoc.GetItemValue("EnterCopyTo")).Length > 0)
                        {
                            System.Object p_obj7 = p_objCurrentDoc.GetItemValue("EnterCopyTo");
                            p_strCopy = ((object[])p_obj7)[0] as string;
                            if (!string.IsNullOrEmpty(p_strCopy) && p_strCopy != ".")
                            {
                                for (int arr_counter = 0; arr_counter < ((object[])p_obj7).Length; arr_counter++)
                                {
                                    p_temp = ((object[])p_objCurrentDoc.GetItemValue("EnterCopyTo"))[arr_counter] as string;
                                    if (!string.IsNullOrEmpty(p_temp) && p_temp != ".")
                                    {
                                        p_temp = m_objSetSMTPFormat.checkLDAPAddress(p_temp);
                                        p_strCopyTo += p_temp + ";";
                                    }
                                    p_temp = null;
                                }
                                if (!string.IsNullOrEmpty(p_strCopyTo))
                                {
                                    p_strCopyTo = p_strCopyTo.TrimEnd(';');
                                }
                            }
                            else
                            {
                                p_temp = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCurrentDoc, "EnterCopyTo"));
                                p_strCopyTo = p_temp;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(p_strCopyTo))
                    {
                        p_strCopyTo = p_strCopyTo.Trim('.');
                    }
                    m_objMeetings1.CopyTo = p_strCopyTo;
                    m_objMail1.CC = p_strCopyTo;
                }
                catch (Exception e6)
                {
                    m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + "[CopyTo] :", e6);
                }
                /// BCC Mail
                string p_bCopyTo = null;
                string p_bccTo = null, p_bccto1 = null;

                try
                {
                    if (((object[])p_objCurrentDoc.GetItemValue("BlindCopyTo")).Length > 0)
                    {
                        System.Object p_obj8 = p_objCurrentDoc.GetItemValue("BlindCopyTo");
                        p_bccTo = ((object[])p_obj8)[0] as string;
                        if (!string.IsNullOrEmpty(p_bccTo) && p_bccTo != ".")
                        {
                            for (int arr_counter = 0; arr_counter < ((object[])p_obj8).Length; arr_counter++)
                            {
                                p_bccto1 = ((object[])p_objCurrentDoc.GetItemValue("BlindCopyTo"))[arr_counter] as string;
                                if (!string.IsNullOrEmpty(p_bccto1) && p_bccto1 != ".")
                                {
                                    p_bccto1 = m_objSetSMTPFormat.checkLDAPAddress(p_bccto1);
                                    p_bCopyTo += p_bccto1 + ";";
                                }
                                p_bccto1 = null;
                            }
                            if (!string.IsNullOrEmpty(p_bCopyTo))
                            {
                                p_bCopyTo = p_bCopyTo.TrimEnd(';');
                            }
                            else
                            {
                                p_bCopyTo = "";
                            }
                        }
                        else
                        {
                            p_bCopyTo = readAttribute(p_objCurrentDoc, "EnterBlindCopyTo");
                            if (!string.IsNullOrEmpty(p_bCopyTo) && p_bCopyTo != ".")
                            {
                                p_bCopyTo = "";
                                for (int arr_counter = 0; arr_counter < ((object[])p_objCurrentDoc.GetItemValue("EnterBlindCopyTo")).Length; arr_counter++)
                                {
                                    p_bccto1 = ((object[])p_objCurrentDoc.GetItemValue("EnterBlindCopyTo"))[arr_counter] as string;
                                    if (!string.IsNullOrEmpty(p_bccto1) && p_bccto1 != ".")
                                    {
                                        p_bccto1 = m_objSetSMTPFormat.checkLDAPAddress(p_bccto1);
                                        p_bCopyTo += p_bccto1 + ";";
                                    }
                                    p_bccto1 = null;
                                }
                                if (!string.IsNullOrEmpty(p_bCopyTo))
                                {
                                    p_bCopyTo = p_bCopyTo.TrimEnd(';');
                                }
                                else
                                {
                                    p_bCopyTo = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        p_bCopyTo = "";
                    }
                    m_objMeetings1.BlindCopyTo = p_bCopyTo;
                    m_objMeetings1.EnterBlindCopyTo = p_bCopyTo;
                    m_objMail1.BCC = p_bCopyTo;
                }
                catch (Exception e7)
                {
                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + "[BlindCopyTo] :", e7);
                }
                /// Size
                int p_sizeKB;
                try
                {
                    m_objMeetings1.Size = p_objCurrentDoc.Size + " KB";///Mails to show in Kb
                    m_objMail1.Size = p_objCurrentDoc.Size;
                }
                catch (System.Exception e8)
                {
                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + "[Size] :", e8);
                }

                string p_BodyItem = string.Empty, m_strBody = string.Empty;
                Object p_isTruncated = 0;
                object[] p_arrTemp1;
                p_arrTemp1 = (object[])p_objLotusSession.Evaluate("@IsDocTruncated", p_objCurrentDoc);
                string m_flag = "";
                try
                {
                    m_flag = System.Configuration.ConfigurationManager.AppSettings["DXLAttachment"].ToString();
                }
                catch
                {
                    m_flag = "";
                }
                if (m_objMail1.Size >= 100000000 && p_objCurrentDoc.HasItem("$File"))
                {
                    p_objFilter.bIsHTML = false;
                }
                ArrayList ar_attachment = null;
                if (p_objCurrentDoc.HasItem("$File"))
                {
                    if (!p_objFilter.bIsHTML)
                    {
                        p_arrTableVal = p_objCurrentDoc.Items as object[];
                        p_objItem = p_arrTableVal[0] as Domino.NotesItem;
                        if (p_objItem != null)
                        {
                            ar_attachment = getAttachments(p_objCurrentDoc,
                                                                p_strAttachPath,
                                                                p_objFolderId.m_strFolderID,
                                                                p_objFolderId.m_objMailboxId.m_strMailboxID,
                                                                p_objMailID.m_strMailID,
                                                                TORTEZA.SysMessagingItems.IPMClassType.IPM_Note);
                        }
                        else if (ar_attachment == null || ar_attachment.Count == 0)
                        {
                            m_objDXLAttachment = new ReadDXLClass();
                            ar_attachment = m_objDXLAttachment.SaveAttachment(p_objLotusSession,
                                                                                p_objCurrentDoc,
                                                                                p_strAttachPath,
                                                                                p_strSubjectName);
                        }
                    }
                    else
                    {
                        if (p_arrTemp1[0].ToString() == p_isTruncated.ToString() && m_flag.ToLower().Equals("true"))
                        {
                            m_objMyAttachment = new ReadDXLClass();
                            ar_attachment = m_objMyAttachment.SaveAttachment(p_objLotusSession, p_objCurrentDoc, p_strAttachPath, p_strSubjectName);
                        }
                    }
                }
                m_objMeetings1.Attachmentlist = ar_attachment;
  
                if (p_objFilter.bIsHTML)
                {
                    /// IsHtml
                    try
                    {
                        string m_strnoteid = p_objCurrentDoc.NoteID;
                        int m_intnoteid = Int32.Parse(m_strnoteid, NumberStyles.HexNumber);
                        try
                        {
                            p_objNotesReader.AddBodyNAttachments(m_intnoteid);
                        }
                        catch (Exception e9)
                        {
                            if (!string.IsNullOrEmpty(m_objMeetings1.Subject))
                            {
                                m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + "AddBodyNAttachments: " + m_objMeetings1.Subject + "-> ", e9);
                            }
                            else
                            {
                                m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + "AddBodyNAttachments: -> ", e9);
                            }
                        }
                        try
                        {
                            p_objNotesReader.GetUnReadStatus(m_intnoteid, ref p_readStatus);
                        }
                        catch (Exception)
                        {
                        }
                        if (!string.IsNullOrEmpty(p_objNotesReader.ErrorMsg))
                        {
                            m_objLogFile.LogDebug(METHOD_NAME + p_objNotesReader.ErrorMsg);
                        }
                        m_objMeetings1.EmlPath = p_objNotesReader.EmlPath;
                    }
                    catch (Exception e10)
                    {
                        m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [HTML formatting] :", e10);
                        m_objLogFile.LogDebug("[HTML formatting] :: " + p_strSubjectName.ToString());
                    }
                }
                else
                {
                    /// Read Status
                    string m_strnoteid = p_objCurrentDoc.NoteID;
                    int m_intnoteid = Int32.Parse(m_strnoteid, NumberStyles.HexNumber);
                    try
                    {
                        if (p_objNotesReader != null)
                        {
                            try
                            {
                                p_objNotesReader.GetUnReadStatus(m_intnoteid, ref p_readStatus);
                            }
                            catch (Exception e11)
                            {
                                m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + " [Read Status] :", e11);
                                m_objLogFile.LogDebug("[Read Status] :: " + p_strSubjectName.ToString());
                            }
                        }
                    }
                    catch (Exception e11)
                    {
                        m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + " [Read Status] :", e11);
                        m_objLogFile.LogDebug("[Read Status] :: " + p_strSubjectName.ToString());
                    }

                    /// Body
                    m_strBody = readAttribute(p_objCurrentDoc, "Body");
                    if (m_strBody == "")
                    {
                        m_strBody = readAttribute(p_objCurrentDoc, "$Body");
                    }
                    if (m_strBody == null)
                    {
                        p_BodyItem = "";
                    }
                    else
                    {
                        p_BodyItem = m_strBody;
                    }
                    m_objMeetings1.Body = p_BodyItem;                  
                }

                /// Date
                m_objMeetings1.DeliveredDate = readDates(p_objCurrentDoc, "DeliveredDate");
                m_objMeetings1.PostedDate = readDates(p_objCurrentDoc, "PostedDate");
                m_objMeetings1.ForwardedDate = readDates(p_objCurrentDoc, "ForwardedDate");
                m_objMeetings1.OriginalModTime = readDates(p_objCurrentDoc, "OriginalModTime");
                m_objMeetings1.SentToRepositoryDate = readDates(p_objCurrentDoc, "SentToRepository");
                m_objMeetings1.RevisionsDate = readDates(p_objCurrentDoc, "$Revisions");
                m_objMeetings1.DisplayDate = readDates(p_objCurrentDoc, "DisplayDate");
                m_objMeetings1.FollowUpDate = readDates(p_objCurrentDoc, "FollowUpDate");
                m_objMeetings1.FollowUpTime = readDates(p_objCurrentDoc, "FollowUpTime");
                try
                {
                    m_objMeetings1.DocCreatedDate = (DateTime)p_objCurrentDoc.Created;
                }
                catch (Exception e12)
                {
                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [CreatedDates] :", e12);
                }
                string inetReceived = readAttribute(p_objCurrentDoc, "Received");
                string received = string.Empty;
                if (!string.IsNullOrEmpty(inetReceived))
                {
                    string[] receivedArray = null;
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
                    received = inetReceived;
                }
                m_objMeetings1.Received = received;
                /// Importance
                string inetImportance = string.Empty;
                string importance = "";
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
                    switch (importance)
                    {
                        case "1":
                            m_objMeetings1.Importance = 2;
                            break;
                        case "2":
                            m_objMeetings1.Importance = 1;
                            break;
                        case "3":
                            m_objMeetings1.Importance = 0;
                            break;
                        default:
                            m_objMeetings1.Importance = 1;
                            break;
                    }
                }

                /// Return Reciept
                bool rtnReceipt = false;
                string rtnreceipt = readAttribute(p_objCurrentDoc, "ReturnReceipt");
                switch (rtnreceipt)
                {
                    case "0":
                        rtnReceipt = false;
                        break;
                    case "1":
                        rtnReceipt = true;
                        break;
                }
                m_objMeetings1.ReturnReceiptStatus = rtnReceipt;
                /// Message Id
                string messageID = readAttribute(p_objCurrentDoc, "$MessageID");
                m_objMeetings1.MessageId = messageID;

                /// InternetHeader
                string p_names, values;
                ArrayList p_headerArray = new ArrayList();
                string inetAllvalues = "";
                if (p_objFilter.bInternetHeader)
                {
                    try
                    {
                        Object vHeader;
                        vHeader = p_objCurrentDoc.Items;
                        data_header = new Dictionary<string, ArrayList>();
                        bool rcvd = false;
                        for (int itemCount = 0; itemCount < ((object[])vHeader).Length; itemCount++)
                        {
                            NotesItem p_item2 = (NotesItem)(((object[])vHeader)[itemCount]);
                            string p_name = p_item2.Name.ToString();
                            ArrayList p_array = new ArrayList();
                            if (rcvd == false)
                            {
                                if (p_item2.Name == "Received")
                                {
                                    NotesDocument parent_node = null;
                                    parent_node = p_item2.Parent;
                                    if (parent_node != null)
                                    {
                                        object inetRcvd = (object[])parent_node.GetReceivedItemText();
                                        foreach (var m_item in (object[])inetRcvd)
                                        {
                                            if (!p_headerArray.Contains(m_item))
                                            {
                                                p_headerArray.Add(m_item);
                                                p_array.Add(m_item);
                                                inetAllvalues += p_item2.Name + ":" + m_item + "\r\n";
                                            }
                                        }
                                    }
                                }

                                if (!data_header.ContainsKey(p_item2.Name))
                                {
                                    data_header.Add(p_item2.Name, p_array);
                                    rcvd = true;
                                }
                            }
                            if (!string.IsNullOrEmpty(p_item2.Name) && p_item2.Name.ToLower() != "body" && p_item2.Name.ToLower() != "$file" && p_item2.Name.ToLower() != "$storageto" && p_item2.Name.ToLower() != "$storagecc"
                                && !p_headerArray.Contains(p_item2.Name))
                            {
                                p_names = string.Empty;
                                p_names = p_item2.Name.Replace("_", "-");
                                p_names = p_names.Replace("$", "");
                                p_names = p_names.Replace("SendTo", "To");
                                p_names = p_names.Replace("MessageID", "Message-ID");
                                p_names = p_names.Replace("MIMETrack", "X-MIMETrack");
                                p_names = p_names.Replace("PostedDate", "Date");
                                values = GetValue(p_names, p_item2.Text);
                                p_array.Add(values);
                                if (values != null && values != "" && values != ".")
                                {
                                    inetAllvalues = inetAllvalues + p_names + ":" + values + "\r\n";
                                    if (!data_header.ContainsKey(p_item2.Name))
                                    {
                                        data_header.Add(p_names, p_array);
                                    }
                                    p_headerArray.Add(p_item2.Name);
                                }
                            }
                        }
                        m_objMeetings1.InetHeader = inetAllvalues;
                        m_objMail1.TransportMessageHeader = inetAllvalues;
                    }
                    catch (Exception e17)
                    {
                        m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [Internet Field with MIME Content] :", e17);
                    }
                    finally
                    {
                        if (p_headerArray != null)
                        {
                            p_headerArray = null;
                        }
                    }
                }

                //*********************************Read DocLINK ***********************************************
                if (p_objFilter.bIsDockLink)
                {
                    if (p_objCurrentDoc.HasItem("$Links"))
                    {
                        readDocLinkMails(p_objCurrentDoc,
                            p_strSubjectName, p_strAttachPath, out m_arrDocLinks);
                    }
                }
                #region For EML
                m_objMail1.m_objMailID = p_objMailID;
                p_sizeKB = m_objMail1.Size;
                string emlpath = createEml(p_objFilter.bIsHTML, m_objMeetings1, m_arrDocLinks,
                    p_objFolderId, p_objMailID.m_strMailID, m_objAttachFilter);
                ///Below Function Used For EML to Mail Object, Read Properties From EML File.
                Conversion p_objRead = new Conversion(this.m_strNSFName, this.m_strEmlFolder);

                m_objMail1 = p_objRead.EMlToMailObject(emlpath, p_objMailID.GetUniqueID(), p_AttachFilter);
                m_objMeetings1.SendTo = m_objMeetings1.SendTo.Trim('.');
                m_objMail1.To = m_objMeetings1.SendTo;
                m_objMeetings1.From = m_objMeetings1.From.Trim('.');
                m_objMail1.SenderName = m_objMeetings1.From;
                m_objMeetings1.FromAddr = m_objMeetings1.FromAddr.Trim('.');
                m_objMail1.SenderEmailAddress = m_objMeetings1.FromAddr;
                m_objMeetings1.CopyTo = m_objMeetings1.CopyTo.Trim('.');
                m_objMail1.CC = m_objMeetings1.CopyTo;
                m_objMeetings1.BlindCopyTo = m_objMeetings1.BlindCopyTo.Trim('.');
                m_objMail1.BCC = m_objMeetings1.BlindCopyTo;

                if (p_readStatus == 1)
                {
                    m_objMail1.UnRead = false;
                }
                else
                {
                    m_objMail1.UnRead = true;
                }
                m_objMail1.Size = p_sizeKB;

                #endregion
            }
            catch (Exception e22)
            {
                m_objLogFile.LogError(this.CLASS_NAME, METHOD_NAME + " [Main Method] :", e22);
                m_objLogFile.LogDebug("Subject Name :: " + p_strSubjectName.ToString());
            }
            finally
            {
                p_objFilter.bIsHTML = p_objFilter_isHTML;
                System.GC.Collect();
            }
            return m_objMail1;
        }
    }
}
