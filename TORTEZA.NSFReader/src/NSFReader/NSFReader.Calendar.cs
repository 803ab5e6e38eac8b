/*
 * Turns one Domino calendar document into an AppointmentItem, or returns null when the document is
 * not a calendar form, has NOTICETYPE "C", or repeats an ApptUNID already recorded. The method
 * reads items from the NotesDocument through readAttribute, readDates and GetItemValue. It
 * normalises addresses with m_objSetSMTPFormat.checkLDAPAddress and fills subject, attendees,
 * times, reminder, all-day and recurrence fields in a fixed sequence. Recurring entries get a
 * Recurrence object whose pattern part is filled by the create helpers before MailManipulator
 * builds the recurrence string. Attachments come from getAttachments with a DXL fallback, and in
 * EML mode an ICS file is written to a temp folder; the instance fields m_objListOfAppt and
 * m_folderCount carry state from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

//****** DOMINO Specific 
using Domino;
using System.Reflection;
using log4net;
using System.Collections.Concurrent;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using TORTEZA.ICSWriter;
using TORTEZA.MessagingHelper;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        /// <summary>
        /// Builds the AppointmentItem step by step from one NotesDocument and returns it, or
        /// returns null for skipped documents. p_objFolderID goes into the appointment ID and, with
        /// its mailbox ID, into attachment extraction. p_strAttachPath is where attachments are
        /// saved, and p_objMode decides whether an ICS file is produced. Exceptions raised after
        /// the AppointmentItem is created are logged by the outer catch, and the partly filled
        /// object is still returned, so callers can receive an appointment whose later fields are
        /// unset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private AppointmentItem addCalendarTableData_new(NotesDocument p_objCalendarDoc, string p_strAttachPath, FolderID p_objFolderID, Mode p_objMode)
        {
            // Passed to every LogError call in this method so that each log line names the method
            // it came from.
            const string METHOD_NAME = "addCalendarTableData_new";
            // Stays null until the Form check passes, so a document of any other form makes the
            // method return null.
            AppointmentItem objAppt = null;

            AppointmentID objApptId = null;
            // Created only when the entry repeats; otherwise it stays null and is stored as null
            // in RecurrenceObject near the end.
            Recurrence objApptRec = null;
            // Created only in EML mode, where it writes the ICS file for the finished appointment.
            ConvertToICS objConv2ics = null;
            // Set when RepeatUnit names one of the listed patterns or is empty; only then are the
            // recurrence start date, the pattern object and the end date computed.
            bool bRecurrenceRange = false;
            // Occurrence count handed to the pattern objects. It is taken first from the number of
            // RepeatInstanceDates values, then from RepeatDates if that gave zero, and finally
            // from RepeatFor if the count is still zero.
            int numSchedEvent = 0;

            try
            {
                // Only the Appointment, Notice, Reply and Memo forms are converted. The test uses
                // the first value of Form, compares case-sensitively, and fetches the item again
                // for each comparison.
                if (((object[])p_objCalendarDoc.GetItemValue("Form"))[0].ToString() == "Appointment"
                    || ((object[])p_objCalendarDoc.GetItemValue("Form"))[0].ToString() == "Notice"
                    || ((object[])p_objCalendarDoc.GetItemValue("Form"))[0].ToString() == "Reply"
                    || ((object[])p_objCalendarDoc.GetItemValue("Form"))[0].ToString() == "Memo")
                {
                    // Created before the remaining checks, so any exception thrown from here on
                    // reaches the outer catch with objAppt non-null, and that object is what the
                    // method returns.
                    objAppt = new AppointmentItem();

                    string strGetNoticeType = readAttribute(p_objCalendarDoc, "NOTICETYPE");
                    // Entries whose NOTICETYPE is "c" or "C" are dropped before anything else is
                    // read or recorded; ToUpper makes the test case-insensitive.
                    if (strGetNoticeType.ToUpper() == "C")
                    {
                        return null;
                    }

                    // The calendar ID is the document's NoteID, which getAttachments later
                    // receives when it saves the files.
                    objApptId = new AppointmentID();
                    objApptId.m_objFolderID = p_objFolderID;
                    objApptId.strCalendarID = p_objCalendarDoc.NoteID;
                    objAppt.Appointment_ID = objApptId;
                    objAppt.m_objIPMClassType = IPMClassType.Appointment;

                    // Documents reached through the ($Meetings) view are filed under "Calendar";
                    // any other parent view name becomes the folder path unchanged.
                    if (!(p_objCalendarDoc.ParentView.Name == "($Meetings)"))
                        objAppt.FolderPath = p_objCalendarDoc.ParentView.Name;
                    else
                        objAppt.FolderPath = "Calendar";

                    objAppt.Subject = readAttribute(p_objCalendarDoc, "Subject");

                    objAppt.Body = readAttribute(p_objCalendarDoc, "Body");
                    // The Chair item goes through checkLDAPAddress, as the attendee and sender
                    // fields below do, before it becomes the organizer.
                    objAppt.Organizer = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCalendarDoc, "Chair"));
                    objAppt.Resources = readAttribute(p_objCalendarDoc, "Resources");
                    objAppt.Location = readAttribute(p_objCalendarDoc, "Location");
                    string strBusyPriority = readAttribute(p_objCalendarDoc, "$BusyPriority");
                    string strSensitivity = readAttribute(p_objCalendarDoc, "$PublicAccess");
                    // Size is read in its own try so that a failure here does not end processing
                    // of the document. Size is assigned again near the end of the method without
                    // this guard.
                    try
                    {
                        objAppt.Size = p_objCalendarDoc.Size;
                    }
                    catch (Exception)
                    {
                    }

                    #region SetBusyStatus
                    // torteza_upd_prb00018771_calender appointment getting exported as opaque
                    if (!string.IsNullOrEmpty(strBusyPriority))
                    {
                        // $BusyPriority must hold an integer string when present; a non-numeric
                        // value throws and ends processing through the outer catch.
                        objAppt.BusyStatus = Convert.ToInt32(strBusyPriority);
                    }
                    #endregion SetBusyStatus

                    #region SetSensitivity
                    if (!string.IsNullOrEmpty(strSensitivity))
                    {
                        // $PublicAccess is parsed the same way, so it too must hold an integer
                        // string when it is not empty.
                        objAppt.Sensitivity = Convert.ToInt32(strSensitivity);
                    }
                    #endregion SetSensitivity

                    string strIsOnlineMeeting = readAttribute(p_objCalendarDoc, "OnlineMeeting");
                    // Any non-empty OnlineMeeting value marks the appointment as online; the
                    // content of the value is not inspected.
                    if (string.IsNullOrEmpty(strIsOnlineMeeting))
                        objAppt.IsOnlineMeeting = false;
                    else
                        objAppt.IsOnlineMeeting = true;

                    string strApptID = readAttribute(p_objCalendarDoc, "ApptUNID");
                    // m_objListOfAppt holds ApptUNIDs recorded further down in this method. A
                    // match is logged, m_folderCount is reduced by one and null is returned. Empty
                    // UNIDs are never added to the list, so documents without an ApptUNID only
                    // match if m_objListOfAppt already holds an empty string.
                    if (m_objListOfAppt.Contains(strApptID))
                    {
                        m_folderCount--;
                        m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, " Duplicate Calender ApptUNID:: " + strApptID + ".  Subject:: " + objAppt.Subject);
                        return null;
                    }

                    string strCategory = string.Empty;
                    string strCat = string.Empty;
                    // Categories values are joined with commas, and empty or non-string entries
                    // are skipped; for example, ["Work", "", "Team"] gives "Work,Team". When the
                    // first value is empty or not a string, the loop is skipped and that first
                    // value alone is used.
                    if (((object[])p_objCalendarDoc.GetItemValue("Categories")).Length > 0)
                    {
                        #region Setting Category

                        strCat = ((object[])p_objCalendarDoc.GetItemValue("Categories"))[0] as string;
                        if (!string.IsNullOrEmpty(strCat))
                        {
                            for (int cnt = 0; cnt < ((object[])p_objCalendarDoc.GetItemValue("Categories")).Length; cnt++)
                            {
                                strCat = ((object[])p_objCalendarDoc.GetItemValue("Categories"))[cnt] as string;
                                if (!string.IsNullOrEmpty(strCat))
                                {
                                    strCategory += strCat + ",";
                                }
                            }

                            if (!string.IsNullOrEmpty(strCategory))
                            {
                                // Drops the single trailing comma that the loop leaves after the
                                // last category.
                                strCategory = strCategory.Remove(strCategory.Length - 1);
                            }
                            else
                            {
                                strCategory = "";
                            }
                        }
                        else
                        {
                            strCategory = ((object[])p_objCalendarDoc.GetItemValue("Categories"))[0] as string;
                        }
                        #endregion
                    }

                    // Categories can be null here when the first value of the item is not a
                    // string, because of the as cast.
                    objAppt.Categories = strCategory;

                    string strAttendee = readAttribute(p_objCalendarDoc, "ConferenceCallInfo");
                    strAttendee = readAttribute(p_objCalendarDoc, "dispAlarms");
                    strAttendee = readAttribute(p_objCalendarDoc, "dispAlarmsRd");
                    strAttendee = readAttribute(p_objCalendarDoc, "dispAppointmentType");
                    strAttendee = readAttribute(p_objCalendarDoc, "dispDuration_1");
                    strAttendee = readAttribute(p_objCalendarDoc, "dispRepeatAdjust");
                    strAttendee = readAttribute(p_objCalendarDoc, "dispRepeatDateList");
                    strAttendee = readAttribute(p_objCalendarDoc, "dispRepeateDates");
                    strAttendee = readAttribute(p_objCalendarDoc, "dispRepeateText");
                    strAttendee = readAttribute(p_objCalendarDoc, "dispRestrictAttendence");
                    strAttendee = readAttribute(p_objCalendarDoc, "Encrypt");
                    strAttendee = readAttribute(p_objCalendarDoc, "EnterBlindCopyTo");
                    strAttendee = readAttribute(p_objCalendarDoc, "EnterCopyTo");
                    strAttendee = readAttribute(p_objCalendarDoc, "EnterSendTo");
                    strAttendee = readAttribute(p_objCalendarDoc, "Form");
                    strAttendee = readAttribute(p_objCalendarDoc, "Notes");
                    strAttendee = readAttribute(p_objCalendarDoc, "OnlineLocation");
                    strAttendee = readAttribute(p_objCalendarDoc, "OnlinePlace");
                    strAttendee = readAttribute(p_objCalendarDoc, "ReturnReceipt");
                    strAttendee = readAttribute(p_objCalendarDoc, "DeliveryReport");
                    strAttendee = readAttribute(p_objCalendarDoc, "BlindCopyTo");
                    strAttendee = readAttribute(p_objCalendarDoc, "CopyTo");

                    strAttendee = readAttribute(p_objCalendarDoc, "dispRepeateDateList");
                    strAttendee = readAttribute(p_objCalendarDoc, "dispNum");

                    strAttendee = readAttribute(p_objCalendarDoc, "INetBlindCopyTo");
                    strAttendee = readAttribute(p_objCalendarDoc, "INetCopyTo");
                    strAttendee = readAttribute(p_objCalendarDoc, "INetSendTo");
                    strAttendee = readAttribute(p_objCalendarDoc, "IsExternal");
                    strAttendee = readAttribute(p_objCalendarDoc, "MeetingPassword");
                    strAttendee = readAttribute(p_objCalendarDoc, "Presenters");
                    try
                    {
                        // MeetingType is parsed in its own try, so a non-numeric value is logged
                        // and processing continues with NetMeetingType left at its default.
                        string strMeetingType = readAttribute(p_objCalendarDoc, "MeetingType");
                        if (!string.IsNullOrEmpty(strMeetingType))
                        {
                            objAppt.NetMeetingType = Convert.ToInt32(strMeetingType);
                        }
                    }
                    catch (Exception exec)
                    {
                        m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, "MeetingType : " + exec.Message);
                    }

                    #region SENDERTO
                    // From is normalised like the other addresses and stored as the sender name.
                    objAppt.SenderName = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCalendarDoc,"From"));

                    string strSendTo = null;
                    string strValue = null;
                    string strNetSendTo = null;

                    // SendTo values are joined into a semicolon list when the first value is
                    // usable. If the first value is empty or a lone ".", the code falls back to
                    // readAttribute's reading of the whole item, formatted the same way.
                    if (((object[])p_objCalendarDoc.GetItemValue("SendTo")).Length > 0)
                    {
                        strValue = ((object[])p_objCalendarDoc.GetItemValue("SendTo"))[0] as string;

                        if (!string.IsNullOrEmpty(strValue) && strValue != ".")
                        {
                            for (int cnt = 0; cnt < ((object[])p_objCalendarDoc.GetItemValue("SendTo")).Length; cnt++)
                            {
                                // Each non-null value goes through getFormattedID first and
                                // checkLDAPAddress second. For example, two values produce "x;y;",
                                // which the trim below turns into "x;y".
                                strNetSendTo = ((object[])p_objCalendarDoc.GetItemValue("SendTo"))[cnt] as string;
                                
                                if (strNetSendTo != null)
                                {
                                    strNetSendTo = getFormattedID(strNetSendTo);
                                    strNetSendTo = m_objSetSMTPFormat.checkLDAPAddress(strNetSendTo);
                                    strSendTo = strSendTo + strNetSendTo + ";";
                                }
                                
                                strNetSendTo = null;
                            }
                        }
                        else
                        {
                            strSendTo = getFormattedID(readAttribute(p_objCalendarDoc, "SendTo"));
                            strSendTo = m_objSetSMTPFormat.checkLDAPAddress(strSendTo);
                        }

                        // To is assigned only when something was collected, so an empty result
                        // leaves it at its default. TrimEnd removes every trailing semicolon, not
                        // just one.
                        if (!string.IsNullOrEmpty(strSendTo))
                        {
                            strSendTo = strSendTo.TrimEnd(';');
                            objAppt.To = strSendTo;
                        }
                    }

                    #endregion SENDERTO

                    #region AltFYINames
                    // fyi contacts added to bcc
                    string strAltFYINames = string.Empty;
                    string strFirstFYI = string.Empty;
                    string strAlt = string.Empty;

                    // AltFYINames is tried first, and FYIAttendees is read only when AltFYINames
                    // yields nothing; the result becomes BCC. Each value goes through
                    // checkLDAPAddress and is kept only when the result is non-empty.
                    if (((object[])p_objCalendarDoc.GetItemValue("AltFYINames")).Length > 0)
                    {
                        strFirstFYI = ((object[])p_objCalendarDoc.GetItemValue("AltFYINames"))[0] as string;
                        if (!string.IsNullOrEmpty(strFirstFYI))
                        {
                            for (int cnt = 0; cnt < ((object[])p_objCalendarDoc.GetItemValue("AltFYINames")).Length; cnt++)
                            {
                                strAlt = ((object[])p_objCalendarDoc.GetItemValue("AltFYINames"))[cnt] as string;

                                strAlt = m_objSetSMTPFormat.checkLDAPAddress(strAlt);
                                if (!string.IsNullOrEmpty(strAlt))
                                {
                                    strAltFYINames = strAltFYINames + strAlt + ";";
                                }
                            }

                            if (!string.IsNullOrEmpty(strAltFYINames))
                            {
                                // Removes the final semicolon; for example, "a;b;" becomes "a;b".
                                strAltFYINames = strAltFYINames.Remove(strAltFYINames.Length - 1);
                            }
                            else
                            {
                                strAltFYINames = "";
                            }
                        }
                        else
                        {
                            strAltFYINames = ((object[])p_objCalendarDoc.GetItemValue("AltFYINames"))[0] as string;
                            strAltFYINames = m_objSetSMTPFormat.checkLDAPAddress(strAltFYINames);
                        }
                    }

                    // Fallback source, reached whenever the AltFYINames pass produced an empty or
                    // null string.
                    if (string.IsNullOrEmpty(strAltFYINames))
                    {
                        if (((object[])p_objCalendarDoc.GetItemValue("FYIAttendees")).Length > 0)
                        {
                            strFirstFYI = ((object[])p_objCalendarDoc.GetItemValue("FYIAttendees"))[0] as string;
                            if (!string.IsNullOrEmpty(strFirstFYI))
                            {
                                for (int cnt = 0; cnt < ((object[])p_objCalendarDoc.GetItemValue("FYIAttendees")).Length; cnt++)
                                {
                                    strAlt = ((object[])p_objCalendarDoc.GetItemValue("FYIAttendees"))[cnt] as string;
                                    strAlt = m_objSetSMTPFormat.checkLDAPAddress(strAlt);
                                    if (!string.IsNullOrEmpty(strAlt))
                                    {
                                        strAltFYINames = strAltFYINames + strAlt + ";";
                                    }
                                }

                                if (!string.IsNullOrEmpty(strAltFYINames))
                                {
                                    strAltFYINames = strAltFYINames.Remove(strAltFYINames.Length - 1);
                                }
                                else
                                {
                                    strAltFYINames = "";
                                }
                            }
                            else
                            {
                                strAltFYINames = ((object[])p_objCalendarDoc.GetItemValue("FYIAttendees"))[0] as string;
                                strAltFYINames = m_objSetSMTPFormat.checkLDAPAddress(strAltFYINames);
                            }
                        }
                    }

                    // BCC can end up empty or null when both items give nothing usable.
                    objAppt.BCC = strAltFYINames;

                    #endregion

                    #region AltOptionalNames
                    string strAlternateOptionalNames = string.Empty;
                    strValue = string.Empty;
                    string strAlternateOptional = string.Empty;

                    // Optional attendees follow the same scheme: AltOptionalNames first, then
                    // OptionalAttendees as the fallback, with the values semicolon-joined after
                    // checkLDAPAddress.
                    if (((object[])p_objCalendarDoc.GetItemValue("AltOptionalNames")).Length > 0)
                    {
                        strValue = ((object[])p_objCalendarDoc.GetItemValue("AltOptionalNames"))[0] as string;
                        if (!string.IsNullOrEmpty(strValue))
                        {
                            for (int cnt = 0; cnt < ((object[])p_objCalendarDoc.GetItemValue("AltOptionalNames")).Length; cnt++)
                            {
                                strAlternateOptional = ((object[])p_objCalendarDoc.GetItemValue("AltOptionalNames"))[cnt] as string;
                                strAlternateOptional = m_objSetSMTPFormat.checkLDAPAddress(strAlternateOptional);
                                if (!string.IsNullOrEmpty(strAlternateOptional))
                                {
                                    strAlternateOptionalNames = strAlternateOptionalNames + strAlternateOptional + ";";
                                }
                            }
                            if (!string.IsNullOrEmpty(strAlternateOptionalNames))
                            {
                                strAlternateOptionalNames = strAlternateOptionalNames.Remove(strAlternateOptionalNames.Length - 1);
                            }
                            else
                            {
                                strAlternateOptionalNames = "";
                            }
                        }
                        else
                        {
                            strAlternateOptionalNames = ((object[])p_objCalendarDoc.GetItemValue("AltOptionalNames"))[0] as string;
                            strAlternateOptionalNames = m_objSetSMTPFormat.checkLDAPAddress(strAlternateOptionalNames);
                        }
                    }

                    if (string.IsNullOrEmpty(strAlternateOptionalNames))
                    {
                        if (((object[])p_objCalendarDoc.GetItemValue("OptionalAttendees")).Length > 0)
                        {
                            strAlternateOptional = ((object[])p_objCalendarDoc.GetItemValue("OptionalAttendees"))[0] as string;
                            if (!string.IsNullOrEmpty(strAlternateOptional))
                            {
                                for (int cnt = 0; cnt < ((object[])p_objCalendarDoc.GetItemValue("OptionalAttendees")).Length; cnt++)
                                {
                                    strAlternateOptional = ((object[])p_objCalendarDoc.GetItemValue("OptionalAttendees"))[cnt] as string;
                                    strAlternateOptional = m_objSetSMTPFormat.checkLDAPAddress(strAlternateOptional);
                                    if (!string.IsNullOrEmpty(strAlternateOptional))
                                    {
                                        strAlternateOptionalNames = strAlternateOptionalNames + strAlternateOptional + ";";
                                    }
                                }
                                if (!string.IsNullOrEmpty(strAlternateOptionalNames))
                                {
                                    strAlternateOptionalNames =
                                        strAlternateOptionalNames.Remove(strAlternateOptionalNames.Length - 1);
                                }
                                else
                                {
                                    strAlternateOptionalNames = "";
                                }
                            }
                            else
                            {
                                strAlternateOptionalNames = ((object[])p_objCalendarDoc.GetItemValue("OptionalAttendees"))[0] as string;
                                strAlternateOptionalNames = m_objSetSMTPFormat.checkLDAPAddress(strAlternateOptionalNames);
                            }
                        }
                    }

                    objAppt.OptionalAttendees = strAlternateOptionalNames;

                    #endregion

                    #region RequiredAlt
                    string strRequiredAlt = string.Empty;
                    strValue = string.Empty;
                    string strAltRequiredNames = string.Empty;

                    // Required attendees use AltRequiredNames with RequiredAttendees as the
                    // fallback. Here strAltRequiredNames holds each single value and
                    // strRequiredAlt accumulates the list, and TrimEnd strips the trailing
                    // semicolons.
                    if (((object[])p_objCalendarDoc.GetItemValue("AltRequiredNames")).Length > 0)
                    {
                        strValue = ((object[])p_objCalendarDoc.GetItemValue("AltRequiredNames"))[0] as string;
                        if (!string.IsNullOrEmpty(strValue))
                        {
                            for (int cnt = 0; cnt < ((object[])p_objCalendarDoc.GetItemValue("AltRequiredNames")).Length; cnt++)
                            {
                                strAltRequiredNames = ((object[])p_objCalendarDoc.GetItemValue("AltRequiredNames"))[cnt] as string;
                                strAltRequiredNames = m_objSetSMTPFormat.checkLDAPAddress(strAltRequiredNames);
                                if (!string.IsNullOrEmpty(strAltRequiredNames))
                                {
                                    strRequiredAlt = strRequiredAlt + strAltRequiredNames + ";";
                                }
                            }
                            if (!string.IsNullOrEmpty(strRequiredAlt))
                            {
                                strRequiredAlt = strRequiredAlt.TrimEnd(';');
                            }
                            else
                            {
                                strRequiredAlt = "";
                            }
                        }
                        else
                        {
                            strRequiredAlt = ((object[])p_objCalendarDoc.GetItemValue("AltRequiredNames"))[0] as string;
                        }
                    }
                    if (string.IsNullOrEmpty(strRequiredAlt))
                    {
                        if (((object[])p_objCalendarDoc.GetItemValue("RequiredAttendees")).Length > 0)
                        {
                            strValue = ((object[])p_objCalendarDoc.GetItemValue("RequiredAttendees"))[0] as string;
                            if (!string.IsNullOrEmpty(strValue))
                            {
                                for (int cnt = 0; cnt < ((object[])p_objCalendarDoc.GetItemValue("RequiredAttendees")).Length; cnt++)
                                {
                                    strAltRequiredNames = ((object[])p_objCalendarDoc.GetItemValue("RequiredAttendees"))[cnt] as string;
                                    strAltRequiredNames = m_objSetSMTPFormat.checkLDAPAddress(strAltRequiredNames);
                                    if (!string.IsNullOrEmpty(strAltRequiredNames))
                                    {
                                        strRequiredAlt = strRequiredAlt + strAltRequiredNames + ";";
                                    }
                                }
                                if (!string.IsNullOrEmpty(strRequiredAlt))
                                {
                                    strRequiredAlt = strRequiredAlt.TrimEnd(';');
                                }
                                else
                                {
                                    strRequiredAlt = "";
                                }
                            }
                            else
                            {
                                strRequiredAlt = ((object[])p_objCalendarDoc.GetItemValue("RequiredAttendees"))[0] as string;
                                strRequiredAlt = m_objSetSMTPFormat.checkLDAPAddress(strRequiredAlt);
                            }
                        }
                    }
                    objAppt.RequiredAttendees = strRequiredAlt;

                    #endregion

                    #region Duration
                    // Repeats decides whether the entry recurs, and OrgRepeat is read only when
                    // Repeats is empty. Only the exact value "1" counts as recurring, and every
                    // later recurrence block tests the same string, so objApptRec is non-null
                    // wherever those blocks use it.
                    string strRepeats = readAttribute(p_objCalendarDoc, "Repeats");

                    if (string.IsNullOrEmpty(strRepeats))
                    {
                        strRepeats = readAttribute(p_objCalendarDoc, "OrgRepeat");
                    }

                    if (strRepeats == "1")
                    {
                        objAppt.IsRecurring = true;
                        objApptRec = new Recurrence();
                    }
                    else
                        objAppt.IsRecurring = false;

                    string strStartTimeZone = readAttribute(p_objCalendarDoc, "StartTimeZone");
                    string strEndTimeZone = readAttribute(p_objCalendarDoc, "EndTimeZone").ToString();
                    // Both zone items must be present for GetFormattedTimeZone to fill the zone
                    // fields on objAppt. Otherwise the machine's own standard zone name is
                    // converted through TimezoneConversion and used for both the start and the
                    // end.
                    if (!string.IsNullOrEmpty(strStartTimeZone) && !string.IsNullOrEmpty(strEndTimeZone))
                    {
                        GetFormattedTimeZone(strStartTimeZone, strEndTimeZone, ref objAppt);
                    }
                    else
                    {
                        try
                        {
                            // TimeZone.CurrentTimeZone reflects the computer running the export,
                            // not the document. A conversion failure is swallowed and leaves all
                            // four zone fields unset.
                            string strNetTimeZone = TimeZone.CurrentTimeZone.StandardName;
                            StructTimeZone objTimeZoneValue = TimezoneConversion(strNetTimeZone);
                            objAppt.StartTimeZone = objTimeZoneValue.f_strdisplayname;
                            objAppt.StartTimeZoneOffset = objTimeZoneValue.f_strofsetname;

                            objAppt.EndTimeZone = objTimeZoneValue.f_strdisplayname;
                            objAppt.EndTimeZoneOffset = objTimeZoneValue.f_strofsetname;
                        }
                        catch (Exception)
                        {

                        }
                    }

                    DateTime dtCalendarDateTime = DateTime.MinValue;
                    // dtCalendarDateTime serves only as the last fallback for the recurrence start
                    // date below.
                    dtCalendarDateTime = readDates(p_objCalendarDoc, "CalendarDateTime");

                    int intCalendarLength = 0;
                    DateTime dtStartTime = DateTime.MinValue;
                    // The last CalendarDateTime value becomes dtStartTime; for example, three
                    // values give index 2. A DBNull there leaves MinValue in place.
                    intCalendarLength = ((object[])p_objCalendarDoc.GetItemValue("CalendarDateTime")).Length - 1;
                    if (!((object[])p_objCalendarDoc.GetItemValue("CalendarDateTime"))[intCalendarLength].Equals(DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(((object[])p_objCalendarDoc.GetItemValue("CalendarDateTime"))[intCalendarLength].ToString()))
                        {
                            dtStartTime = (DateTime)((object[])p_objCalendarDoc.GetItemValue("CalendarDateTime"))[intCalendarLength];
                        }
                        else
                        {
                            dtStartTime = DateTime.MinValue;
                        }
                    }

                    DateTime dtEndTime = DateTime.MinValue;
                    // dtEndTime is used below only as a candidate for the recurrence start date
                    // when RepeatStartDate is missing.
                    dtEndTime = readDates(p_objCalendarDoc, "RepeatInstanceDates");

                    int intInstanceLength = 0;
                    DateTime dtInstanceTime = DateTime.MinValue;
                    // The last RepeatInstanceDates value becomes dtInstanceTime, which later
                    // supplies the recurrence end date.
                    intInstanceLength = ((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates")).Length - 1;
                    if (!((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates"))[intInstanceLength].Equals(DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates"))[intInstanceLength].ToString()))
                        {
                            dtInstanceTime = (DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates"))[intInstanceLength];
                        }
                        else
                        {
                            dtInstanceTime = DateTime.MinValue;
                        }
                    }
                    DateTime LastDate = DateTime.MinValue;
                    // lastDate, RepeatUntil and RepeatStartDate choose the recurrence start and
                    // end branches further down, and those branches treat MinValue as no date.
                    LastDate = readDates(p_objCalendarDoc, "lastDate");
                    DateTime RepeatUntil = DateTime.MinValue;
                    RepeatUntil = readDates(p_objCalendarDoc, "RepeatUntil");

                    DateTime RepeatStart = DateTime.MinValue;
                    RepeatStart = readDates(p_objCalendarDoc, "RepeatStartDate");

                    // BUG 19109 - Start date is populating the date too in the Individual appointments
                    DateTime RecurStartDate = DateTime.MinValue;
                    // StartDate supplies the all-day start. A DateTime value is taken directly.
                    // When the cast fails, the text is split on '-' and read as year, month and
                    // day, so "2011-1-23" gives 23 January 2011; text in any other shape throws to
                    // the outer catch.
                    if (!((object[])p_objCalendarDoc.GetItemValue("StartDate"))[0].Equals(DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(((object[])p_objCalendarDoc.GetItemValue("StartDate"))[0].ToString()))
                        {
                            try
                            {
                                RecurStartDate = (DateTime)((object[])p_objCalendarDoc.GetItemValue("StartDate"))[0];
                            }
                            catch
                            {
                                string strDate = ((object[])p_objCalendarDoc.GetItemValue("StartDate"))[0].ToString();
                                string[] arrDateParts = strDate.Split('-');
                                RecurStartDate = new DateTime(Convert.ToInt32(arrDateParts[0]), Convert.ToInt32(arrDateParts[1]), Convert.ToInt32(arrDateParts[2]));
                            }
                        }
                        else
                        {
                            RecurStartDate = DateTime.MinValue;
                        }
                    }

                    DateTime RecurEndDate = DateTime.MinValue;
                    // EndDate is parsed the same way and supplies the all-day end before one day
                    // is added.
                    if (!((object[])p_objCalendarDoc.GetItemValue("EndDate"))[0].Equals(DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(((object[])p_objCalendarDoc.GetItemValue("EndDate"))[0].ToString()))
                        {
                            try
                            {
                                RecurEndDate = (DateTime)((object[])p_objCalendarDoc.GetItemValue("EndDate"))[0];
                            }
                            catch
                            {
                                string strDate = ((object[])p_objCalendarDoc.GetItemValue("EndDate"))[0].ToString();
                                string[] arrDateParts = strDate.Split('-');
                                RecurEndDate = new DateTime(Convert.ToInt32(arrDateParts[0]), Convert.ToInt32(arrDateParts[1]), Convert.ToInt32(arrDateParts[2]));
                            }
                        }
                        else
                        {
                            RecurEndDate = DateTime.MinValue;
                        }
                    }

                    DateTime dtStartDateTime = DateTime.MinValue;
                    DateTime dtEndDateTime = DateTime.MinValue;

                    // STARTDATETIME and EndDateTime give the full start and end for recurring
                    // entries and the date part for one-off entries.
                    dtStartDateTime = readDates(p_objCalendarDoc, "STARTDATETIME");
                    dtEndDateTime = readDates(p_objCalendarDoc, "EndDateTime");

                    DateTime dtStartTimeItem = DateTime.MinValue;
                    if (!((object[])p_objCalendarDoc.GetItemValue("StartTime"))[0].Equals(DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(((object[])p_objCalendarDoc.GetItemValue("StartTime"))[0].ToString()))
                        {
                            // StartTime is used only when its runtime type is DateTime. Otherwise
                            // dtStartTimeItem stays MinValue, whose time of day is 00:00:00.
                            if (((object[])p_objCalendarDoc.GetItemValue("StartTime"))[0].GetType().ToString().Equals("System.DateTime"))
                                dtStartTimeItem = (DateTime)((object[])p_objCalendarDoc.GetItemValue("StartTime"))[0];
                        }
                        else
                        {
                            dtStartTimeItem = DateTime.MinValue;
                        }
                    }

                    DateTime dtEndTimeItem = DateTime.MinValue;
                    dtEndTimeItem = readDates(p_objCalendarDoc, "EndTime");

                    // Recurring entries take STARTDATETIME and EndDateTime whole, while one-off
                    // entries combine those dates with the time of day from StartTime and EndTime.
                    if (strRepeats.Equals("1"))
                    {
                        objAppt.Start = dtStartDateTime;
                        objAppt.End = dtEndDateTime;
                    }
                    else
                    {
                        // For example, STARTDATETIME 23 Jan 2011 and StartTime 23 Jan 2011 10:30
                        // give dtStartTrue 23 Jan 2011 10:30, with milliseconds dropped. The
                        // combined value replaces STARTDATETIME when StartTime shares its day,
                        // month or year; otherwise STARTDATETIME is used as read, and the end is
                        // handled the same way.
                        DateTime dtStartTrue = new DateTime(dtStartDateTime.Year, dtStartDateTime.Month, dtStartDateTime.Day, dtStartTimeItem.Hour, dtStartTimeItem.Minute, dtStartTimeItem.Second);
                        DateTime dtEndTrue = new DateTime(dtEndDateTime.Year, dtEndDateTime.Month, dtEndDateTime.Day, dtEndTimeItem.Hour, dtEndTimeItem.Minute, dtEndTimeItem.Second);

                        // BUG 19096 - Checking in alldayevent is populating date too
                        if ((dtStartDateTime.Day == dtStartTimeItem.Day || dtStartDateTime.Month == dtStartTimeItem.Month || dtStartDateTime.Year == dtStartTimeItem.Year))
                        {
                            objAppt.Start = dtStartTrue;
                        }
                        else
                        {
                            objAppt.Start = dtStartDateTime;
                        }

                        if ((dtEndDateTime.Day == dtEndTimeItem.Day || dtEndDateTime.Month == dtEndTimeItem.Month || dtEndDateTime.Year == dtEndTimeItem.Year))
                        {
                            objAppt.End = dtEndTrue;
                        }
                        else
                        {
                            objAppt.End = dtEndDateTime;
                        }

                        // One-off entries register their UNID here, so later documents with the
                        // same ApptUNID are rejected by the duplicate check above.
                        if (!string.IsNullOrEmpty(strApptID))
                        {
                            m_objListOfAppt.Add(strApptID);
                        }
                    }

                    Int32 intCalculateDuration = 0;
                    // The duration comes from the Start and End just set. The all-day branch below
                    // replaces Start and End afterwards and does not recompute it.
                    calculateTimeDuration(objAppt.Start, objAppt.End, out intCalculateDuration);
                    objAppt.Duration = intCalculateDuration;

                    #region Reminder Set

                    string strGetReminder = string.Empty;
                    // Alarms is checked first, and $Alarm only when Alarms gives nothing; only the
                    // value "1" turns the reminder on. Alarms is taken with an as cast, so a
                    // non-string first value counts as nothing and the code falls through to
                    // $Alarm.
                    if (((((object[])p_objCalendarDoc.GetItemValue("Alarms"))[0]) != null) && ((((object[])p_objCalendarDoc.GetItemValue("Alarms"))[0]).ToString() != string.Empty))
                    {
                        strGetReminder = ((object[])p_objCalendarDoc.GetItemValue("Alarms"))[0] as string;
                    }

                    if (string.IsNullOrEmpty(strGetReminder))
                    {
                        if (((((object[])p_objCalendarDoc.GetItemValue("$Alarm"))[0]) != null) && ((((object[])p_objCalendarDoc.GetItemValue("$Alarm"))[0]).ToString() != string.Empty))
                        {
                            strGetReminder = ((object[])p_objCalendarDoc.GetItemValue("$Alarm"))[0].ToString();
                        }
                    }

                    if (strGetReminder.Equals("1"))
                        objAppt.ReminderSet = true;
                    else
                        objAppt.ReminderSet = false;

                    #endregion reminderset

                    #region ReminderBeforeMinutes

                    string strReminderMinutes = "";
                    int intReminderMinute = 0;
                    // $AlarmOffset is trimmed and parsed as an integer, and its absolute value
                    // becomes the minutes before start; for example, "-15" gives 15. Text that is
                    // not an integer throws to the outer catch.
                    if (!((object[])p_objCalendarDoc.GetItemValue("$AlarmOffset"))[0].Equals(DBNull.Value))
                    {
                        strReminderMinutes = ((object[])p_objCalendarDoc.GetItemValue("$AlarmOffset"))[0].ToString();
                        if (!string.IsNullOrEmpty(strReminderMinutes))
                        {
                            strReminderMinutes = strReminderMinutes.Trim();
                            intReminderMinute = Convert.ToInt32(strReminderMinutes);
                        }
                    }

                    Int32 intReminderBeforeMinute = 0;
                    if (intReminderMinute < 0)
                    {
                        intReminderBeforeMinute = Math.Abs(intReminderMinute);
                    }
                    else
                    {
                        intReminderBeforeMinute = Math.Abs(intReminderMinute);
                    }

                    objAppt.ReminderMinutesBeforeStart = intReminderBeforeMinute;

                    #endregion ReminderMinutes

                    #region AppointmentType
                    // AppointmentType "2" marks an all-day event: Start and End are replaced by
                    // StartDate and EndDate, overriding the values set above.
                    string strAppType = readAttribute(p_objCalendarDoc, "AppointmentType");
                    if (strAppType == "2")
                    {
                        objAppt.Start = RecurStartDate; //Replaced dtStartTime with RecurStartDate to fix bug id 20789
                        DateTime dtEventEnd = RecurEndDate;

                        // Notes considers end time as mid-night 12:00 AM of previous day
                        // while exchange system; server's view takes it as next day 12:00 AM
                        // eg. schedule event from 23.1.2011 ystdDate => exchange service exports end time to 24.1.2011 12:00AM in UTC _ its ok, all day event ideally starts in one day & ends next day midnight 12:00 AM.
                        // In notes when the event is created, end_time is saved as 23.1.2011 12:00 AM => _ its ok

                        // while bringing up data _ notes has end time as 23.1.2011 12:00AM, make it to next day 12:00AM.

                        if (dtEventEnd != DateTime.MinValue)
                        {
                            // The MinValue test keeps a missing EndDate at MinValue instead of
                            // moving it one day forward.
                            dtEventEnd = dtEventEnd.AddDays(1);
                        }

                        objAppt.End = dtEventEnd;
                        objAppt.AppoinmentType = AppoinmentType.AllDayEvent;
                        objAppt.AllDayEvent = true;
                        // All-day entries register their UNID here as well, so later documents
                        // with the same ApptUNID are rejected.
                        if (!string.IsNullOrEmpty(strApptID))
                        {
                            m_objListOfAppt.Add(strApptID);
                        }
                    }
                    #endregion AppointmentType

                    #region RepeatDates

                    string dispRepeateDates = string.Empty;
                    DateTime dtCurr = DateTime.MinValue;
                    DateTime dtNext = DateTime.MinValue;
                    // Builds objApptRec.RepeatDates as a comma-separated list of the ToString text
                    // of each non-MinValue date; that text follows the current culture.
                    if (strRepeats.Equals("1"))
                    {
                        // All-day repeating entries skip RepeatInstanceDates, so for them both the
                        // list and numSchedEvent come from RepeatDates.
                        if (strAppType != "2")
                        {
                            // numSchedEvent counts every RepeatInstanceDates value, including
                            // MinValue entries that are left out of the text.
                            numSchedEvent = ((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates")).Length;

                            if (((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates")).Length > 0)
                            {
                                if (!((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates"))[0].Equals(DBNull.Value))
                                {
                                    if (!string.IsNullOrEmpty(((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates"))[0].ToString()))
                                    {
                                        dtCurr = (DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates"))[0];
                                        // Each value is cast to DateTime. For example, two
                                        // instances give "d1,d2,", and TrimEnd then removes the
                                        // trailing comma.
                                        for (int repeatIndex = 0; repeatIndex < ((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates")).Length; repeatIndex++)
                                        {
                                            dtNext = (DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatInstanceDates"))[repeatIndex];
                                            if (dtNext != DateTime.MinValue)
                                            {
                                                dispRepeateDates = dispRepeateDates + dtNext.ToString() + ",";
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(dispRepeateDates))
                                        {
                                            dispRepeateDates = dispRepeateDates.TrimEnd(',');
                                        }
                                        else
                                        {
                                            dispRepeateDates = "";
                                        }
                                    }
                                }
                                else
                                {
                                    dispRepeateDates = "";
                                }
                            }
                        }

                        // When no instance dates were counted, RepeatDates supplies the count.
                        if (numSchedEvent == 0)
                        {
                            numSchedEvent = ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length;

                        }

                        // RepeatDates is also the fallback for the text when RepeatInstanceDates
                        // gave none, and in that case its length overrides numSchedEvent.
                        if (string.IsNullOrEmpty(dispRepeateDates))
                        {
                            if (((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length > 0)
                            {
                                numSchedEvent = ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length;
                                if (!((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[0].Equals(DBNull.Value))
                                {
                                    if (!string.IsNullOrEmpty(((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[0].ToString()))
                                    {
                                        dtCurr = (DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[0];
                                        for (int repeatIndex = 0; repeatIndex < ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length; repeatIndex++)
                                        {
                                            dtNext = (DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[repeatIndex];
                                            if (dtNext != DateTime.MinValue)
                                            {
                                                dispRepeateDates = dispRepeateDates + dtNext.ToString() + ",";
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(dispRepeateDates))
                                        {
                                            dispRepeateDates = dispRepeateDates.Remove(dispRepeateDates.Length - 1);
                                        }
                                        else
                                        {
                                            dispRepeateDates = "";
                                        }
                                    }
                                }
                                else
                                {
                                    dispRepeateDates = "";
                                }
                            }
                        }

                        // Only recurring entries reach this point, so objApptRec is non-null here.
                        objApptRec.RepeatDates = dispRepeateDates;
                    }

                    string dispRepeateEndDates = string.Empty;
                    dtCurr = DateTime.MinValue;
                    dtNext = DateTime.MinValue;
                    // RepeatEndDates is collected into the same comma-separated form as the repeat
                    // dates, skipping MinValue entries.
                    if (((object[])p_objCalendarDoc.GetItemValue("RepeatEndDates")).Length > 0)
                    {
                        if (!((object[])p_objCalendarDoc.GetItemValue("RepeatEndDates"))[0].Equals(DBNull.Value))
                        {
                            if (!string.IsNullOrEmpty(((object[])p_objCalendarDoc.GetItemValue("RepeatEndDates"))[0].ToString()))
                            {
                                dtCurr = (DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatEndDates"))[0];
                                for (int repeatindex = 0; repeatindex < ((object[])p_objCalendarDoc.GetItemValue("RepeatEndDates")).Length; repeatindex++)
                                {
                                    dtNext = (DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatEndDates"))[repeatindex];
                                    if (dtNext != DateTime.MinValue)
                                    {
                                        dispRepeateEndDates = dispRepeateEndDates + dtNext.ToString() + ",";
                                    }
                                }
                                if (!string.IsNullOrEmpty(dispRepeateEndDates))
                                {
                                    dispRepeateEndDates = dispRepeateEndDates.Remove(dispRepeateEndDates.Length - 1);
                                }
                                else
                                {
                                    dispRepeateEndDates = "";
                                }
                            }
                        }
                        else
                        {
                            dispRepeateEndDates = "";
                        }
                    }

                    #endregion RepeatDates

                    #endregion Duration

                    #region Repeater
                    string strRepeat = string.Empty;
                    string strRepeatAdjust = string.Empty;
                    // RepeatAdjust values of recurring entries are joined with semicolons, with
                    // empty values skipped; the result is passed to the weekly pattern as
                    // WeekDays.
                    if (strRepeats.Equals("1"))
                    {
                        for (int cnt = 0; cnt < ((object[])p_objCalendarDoc.GetItemValue("RepeatAdjust")).Length; cnt++)
                        {
                            strRepeatAdjust = ((object[])p_objCalendarDoc.GetItemValue("RepeatAdjust"))[cnt] as string;
                            if (!string.IsNullOrEmpty(strRepeatAdjust))
                            {
                                strRepeat = strRepeat + strRepeatAdjust + ";";
                            }
                        }

                        if (!string.IsNullOrEmpty(strRepeat))
                        {
                            strRepeat = strRepeat.TrimEnd(';');
                        }
                    }

                    #endregion

                    #region Recurrence 
                    string strRepeatUnit = string.Empty;
                    string strRecurrFor = string.Empty;
                    string strRecurrHow = string.Empty;
                    string strRecurrInt = string.Empty;
                    string strRecurrWeek = string.Empty;
                    Boolean bNoEndDate = false;
                    if (strRepeats == "1")
                    {
                        string strRptFor = readAttribute(p_objCalendarDoc, "DispDuration");

                        if (string.IsNullOrEmpty(strRptFor))
                        {
                            strRptFor = readAttribute(p_objCalendarDoc, "DispDuration_1");
                        }
                        // These items drive the pattern. RepeatUnit picks the pattern type,
                        // RepeatForUnit is copied into it, RepeatHow decides how the end date is
                        // found, and RepeatWeekends sets weekend handling.
                        strRepeatUnit = readAttribute(p_objCalendarDoc, "RepeatUnit");
                        strRecurrFor = readAttribute(p_objCalendarDoc, "RepeatForUnit");
                        strRecurrHow = readAttribute(p_objCalendarDoc, "RepeatHow");
                        strRecurrInt = readAttribute(p_objCalendarDoc, "RepeatInterval");
                        // RepeatInterval must parse as an integer when present; a non-numeric
                        // value throws to the outer catch.
                        if (!string.IsNullOrEmpty(strRecurrInt))
                        {
                            Convert.ToInt32(strRecurrInt);
                        }
                        strRecurrWeek = readAttribute(p_objCalendarDoc, "RepeatWeekends");

                        // Maps the RepeatWeekends letter to MoveRecurrence; for example, "F" moves
                        // an occurrence to the preceding weekday. Any other value leaves
                        // MoveRecurrence at its default.
                        switch (strRecurrWeek)
                        {
                            case "D":
                                objApptRec.MoveRecurrence = MoveRecurrence.Don_t_Move;
                                break;
                            case "F":
                                objApptRec.MoveRecurrence = MoveRecurrence.Move_to_Preceding_Weekday;
                                break;
                            case "M":
                                objApptRec.MoveRecurrence = MoveRecurrence.Move_to_Following_Weekday;
                                break;
                            case "N":
                                objApptRec.MoveRecurrence = MoveRecurrence.Move_to_Nearest_Weekday;
                                break;
                            default:
                                break;
                        }

                        int numRecurr = 0;

                        // RepeatFor is the last source for the count. An empty first value means
                        // 0; otherwise the value is converted to an integer. It is used only when
                        // both date lists gave no count.
                        if (((object[])p_objCalendarDoc.GetItemValue("RepeatFor"))[0].ToString() == "")
                        {
                            numRecurr = 0;
                        }
                        else
                        {
                            numRecurr = Convert.ToInt32(((object[])p_objCalendarDoc.GetItemValue("RepeatFor"))[0]);
                        }
                        if (numSchedEvent == 0)
                        {
                            numSchedEvent = numRecurr;
                        }

                        // Recurring entries register their UNID here, before the pattern is built,
                        // so a failure further down still leaves the UNID recorded.
                        if (!string.IsNullOrEmpty(strApptID))
                        {
                            m_objListOfAppt.Add(strApptID);
                        }

                        // The listed units enable recurrence processing. An empty unit on a
                        // repeating entry is set to "C", which falls into the custom default
                        // branch of the switch. Any other unit text leaves bRecurrenceRange false,
                        // so no start date, pattern or end date is set.
                        if (strRepeatUnit == "D" || strRepeatUnit == "YD" || strRepeatUnit == "W" || strRepeatUnit == "MD" || strRepeatUnit == "MP" || strRepeatUnit == "Y" || strRepeatUnit == "M")
                        {
                            bRecurrenceRange = true;
                        }
                        if (strRepeats == "1" && strRepeatUnit == "")
                        {
                            bRecurrenceRange = true;
                            strRepeatUnit = "C";
                        }

                        if (bRecurrenceRange)
                        {
                            DateTime objRecurStartDateTime = DateTime.MinValue;
                            DateTime dtRecurEnd = DateTime.MinValue;

                            try
                            {
                                // Without RepeatStartDate, the recurrence start is dtEndTime when
                                // present and CalendarDateTime otherwise. objRecurStartDateTime
                                // stays MinValue on this path, and the end and duration
                                // calculations below read it.
                                if (DateTime.MinValue == RepeatStart)
                                {
                                    if (DateTime.MinValue == dtEndTime)
                                    {
                                        objApptRec.RecurrenceStartDate = dtCalendarDateTime;
                                    }
                                    else
                                    {
                                        objApptRec.RecurrenceStartDate = dtEndTime;
                                    }
                                }
                                else
                                {
                                    // RECURRENCE START DATE NEED NOT BE CONFUSED WITH ACTUAL APPOINTMENT START DATE - IT IS STARTING DATE OF FIRST RECURRING EVENT
                                    if (RepeatStart.Hour != dtStartDateTime.Hour || RepeatStart.Minute != dtStartDateTime.Minute || RepeatStart.Second != dtStartDateTime.Second)
                                    {
                                        // When the time of day of RepeatStartDate differs from
                                        // that of STARTDATETIME, the start keeps the date of
                                        // RepeatStartDate and takes its time from STARTDATETIME,
                                        // or from StartTime when STARTDATETIME is MinValue. For
                                        // example, RepeatStartDate 23 Jan 2011 00:00 with
                                        // STARTDATETIME 20 Jan 2011 09:30 gives 23 Jan 2011 09:30.
                                        if (dtStartDateTime == DateTime.MinValue && dtStartDateTime.Hour == 0 && dtStartDateTime.Minute == 0 && dtStartDateTime.Second == 0)
                                        {
                                            objRecurStartDateTime = new DateTime(RepeatStart.Year, RepeatStart.Month, RepeatStart.Day, dtStartTimeItem.Hour, dtStartTimeItem.Minute, dtStartTimeItem.Second);
                                        }
                                        else
                                        {
                                            objRecurStartDateTime = new DateTime(RepeatStart.Year, RepeatStart.Month, RepeatStart.Day, dtStartDateTime.Hour, dtStartDateTime.Minute, dtStartDateTime.Second);
                                        }
                                    }
                                    else
                                    {
                                        objRecurStartDateTime = RepeatStart;
                                    }

                                    objApptRec.RecurrenceStartDate = objRecurStartDateTime;

                                }
                            }
                            catch (Exception execTime)
                            {
                                // Errors while setting the start date are logged, and the pattern
                                // is still built.
                                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [Set Recurrence] :", execTime);
                            }

                            // Each case sets RecurrenceType, creates the matching pattern object,
                            // and copies RepeatForUnit, NoEndDate and numSchedEvent into it. It
                            // then passes the Recurrence by ref, together with the document, to a
                            // helper that reads the rest. The custom branch copies none of those
                            // three values.
                            switch (strRepeatUnit)
                            {
                                /////////////DAILY
                                case ("D"):
                                    objAppt.RecurrenceType = (int)RecType.DAILY;
                                    objApptRec.DailyRecurrence = new Daily();
                                    objApptRec.DailyRecurrence.RepeatforUnit = strRecurrFor;
                                    objApptRec.DailyRecurrence.NoEndDate = bNoEndDate;
                                    objApptRec.DailyRecurrence.Occurrence = numSchedEvent;
                                    createDailyReccurrance(ref objApptRec, p_objCalendarDoc);
                                    break;

                                // YD and YP share the yearly handling with Y.
                                case ("YD"):
                                case ("YP"):

                                    objAppt.RecurrenceType = (int)RecType.YEARLY;
                                    objApptRec.YearlyRecurrence = new Yearly();
                                    objApptRec.YearlyRecurrence.RepeatforUnit = strRecurrFor;
                                    objApptRec.YearlyRecurrence.Occurrence = numSchedEvent;
                                    objApptRec.YearlyRecurrence.NoEndDate = bNoEndDate;
                                    CreateYearlyReccurrence(ref objApptRec, p_objCalendarDoc);
                                    break;

                                ////////////WEEKLY
                                case ("W"):
                                    objAppt.RecurrenceType = (int)RecType.WEEKLY;
                                    objApptRec.WeeklyRecurrence = new Weekly();
                                    objApptRec.WeeklyRecurrence.RepeatforUnit = strRecurrFor;
                                    objApptRec.WeeklyRecurrence.NoEndDate = bNoEndDate;
                                    objApptRec.WeeklyRecurrence.Occurrence = numSchedEvent;
                                    // Weekly is the only pattern that receives the RepeatAdjust
                                    // list.
                                    objApptRec.WeeklyRecurrence.WeekDays = strRepeat;
                                    createWeeklyReccurrence(ref objApptRec, p_objCalendarDoc);
                                    break;

                                //////////MONTHLY
                                case ("MD"):
                                    objAppt.RecurrenceType = (int)RecType.MONTHLY;
                                    objApptRec.MonthlyRecurrence = new Monthly();
                                    // MD and MP both build a Monthly pattern; they differ in
                                    // RecSubType and helper, by date versus by day.
                                    objApptRec.MonthlyRecurrence.RecSubType = RecSubType.Monthly_by_Date;
                                    objApptRec.MonthlyRecurrence.RepeatforUnit = strRecurrFor;

                                    objApptRec.MonthlyRecurrence.NoEndDate = bNoEndDate;
                                    objApptRec.MonthlyRecurrence.Occurrence = numSchedEvent;
                                    createMonthlybyDate(ref objApptRec, p_objCalendarDoc);
                                    break;

                                case ("MP"):
                                    objAppt.RecurrenceType = (int)RecType.MONTHLY;
                                    objApptRec.MonthlyRecurrence = new Monthly();
                                    objApptRec.MonthlyRecurrence.RecSubType = RecSubType.Monthly_by_Day;
                                    objApptRec.MonthlyRecurrence.RepeatforUnit = strRecurrFor;
                                    objApptRec.MonthlyRecurrence.NoEndDate = bNoEndDate;

                                    objApptRec.MonthlyRecurrence.Occurrence = numSchedEvent;
                                    createMonthlybyDay(ref objApptRec, p_objCalendarDoc);
                                    break;

                                ////////////YEARLY
                                case ("Y"):
                                    objAppt.RecurrenceType = (int)RecType.YEARLY;
                                    objApptRec.YearlyRecurrence = new Yearly();
                                    objApptRec.YearlyRecurrence.RepeatforUnit = strRecurrFor;
                                    objApptRec.YearlyRecurrence.Occurrence = numSchedEvent;
                                    objApptRec.YearlyRecurrence.NoEndDate = bNoEndDate;
                                    CreateYearlyReccurrence(ref objApptRec, p_objCalendarDoc);
                                    break;

                                ////////////CUSTOM
                                default:
                                    // Unknown units, and the "C" set above for an empty unit, end
                                    // up here as custom recurrence.
                                    objAppt.RecurrenceType = (int)RecType.CUSTOM;
                                    objApptRec.CustomRecurrence = new Custom();
                                    setCustomReccurrance(ref objApptRec, p_objCalendarDoc);
                                    break;
                            }


                            // With RepeatHow "U", the pattern's duration and end date are
                            // computed. Any other value only copies lastDate as the end date when
                            // one is present.
                            if (strRecurrHow == "U")
                            {
                                int intDuration = 0;
                                bNoEndDate = false;
                                try
                                {
                                    // When RepeatUntil is present, the occurrence end is the date
                                    // of objRecurStartDateTime with the time of day from
                                    // EndDateTime, or from EndTime if EndDateTime is MinValue. The
                                    // duration runs from the recurrence start to that end; for
                                    // example, a start of 23 Jan 2011 09:30 and an EndDateTime at
                                    // 10:15 give an end of 23 Jan 2011 10:15. The end date itself
                                    // is the last RepeatInstanceDates value.
                                    if (DateTime.MinValue != RepeatUntil)
                                    {
                                        if (dtEndDateTime == DateTime.MinValue && dtEndDateTime.Hour == 0 && dtEndDateTime.Minute == 0 && dtEndDateTime.Second == 0)
                                        {
                                            DateTime OccurrenceDate = new DateTime(RepeatUntil.Year, RepeatUntil.Month, RepeatUntil.Day, dtEndTimeItem.Hour, dtEndTimeItem.Minute, dtEndTimeItem.Second);
                                            dtRecurEnd = new DateTime(objRecurStartDateTime.Year, objRecurStartDateTime.Month, objRecurStartDateTime.Day, dtEndTimeItem.Hour, dtEndTimeItem.Minute, dtEndTimeItem.Second);
                                        }
                                        else
                                        {
                                            DateTime OccurrenceDate = new DateTime(RepeatUntil.Year, RepeatUntil.Month, RepeatUntil.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                            dtRecurEnd = new DateTime(objRecurStartDateTime.Year, objRecurStartDateTime.Month, objRecurStartDateTime.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                        }
                                        calculateTimeDuration(objRecurStartDateTime, dtRecurEnd, out intDuration);
                                        objApptRec.Duration = intDuration;
                                        objApptRec.RecurrenceEndDate = dtInstanceTime;
                                    }
                                    else if (DateTime.MinValue == LastDate)
                                    {
                                        // Without RepeatUntil or lastDate and with no instance
                                        // dates, the last CalendarDateTime value becomes the end
                                        // date and no duration is set.
                                        if (DateTime.MinValue == dtInstanceTime)
                                        {
                                            objApptRec.RecurrenceEndDate = dtStartTime;
                                        }
                                        else
                                        {
                                            if (dtEndDateTime == DateTime.MinValue &&
                                                dtEndDateTime.Hour == 0 &&
                                                dtEndDateTime.Minute == 0 && dtEndDateTime.Second == 0)
                                            {
                                                DateTime OccurrenceDate = new DateTime(dtInstanceTime.Year, dtInstanceTime.Month, dtInstanceTime.Day, dtEndTimeItem.Hour, dtEndTimeItem.Minute, dtEndTimeItem.Second);
                                                dtRecurEnd = new DateTime(objRecurStartDateTime.Year, objRecurStartDateTime.Month, objRecurStartDateTime.Day, dtEndTimeItem.Hour, dtEndTimeItem.Minute, dtEndTimeItem.Second);
                                            }
                                            else
                                            {
                                                dtRecurEnd = new DateTime(objRecurStartDateTime.Year, objRecurStartDateTime.Month, objRecurStartDateTime.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                            }

                                            calculateTimeDuration(objRecurStartDateTime, dtRecurEnd, out intDuration);

                                            objApptRec.Duration = intDuration;
                                            objApptRec.RecurrenceEndDate = dtInstanceTime;
                                        }
                                    }
                                    else
                                    {
                                        // When lastDate is present, the same duration rule
                                        // applies, and the end date again comes from the last
                                        // RepeatInstanceDates value.
                                        if (dtEndDateTime == DateTime.MinValue &&
                                            dtEndDateTime.Hour == 0 &&
                                            dtEndDateTime.Minute == 0 && dtEndDateTime.Second == 0)
                                        {

                                            DateTime OccurrenceDate = new DateTime(LastDate.Year, LastDate.Month, LastDate.Day, dtEndTimeItem.Hour, dtEndTimeItem.Minute, dtEndTimeItem.Second);
                                            dtRecurEnd = new DateTime(objRecurStartDateTime.Year, objRecurStartDateTime.Month, objRecurStartDateTime.Day, dtEndTimeItem.Hour, dtEndTimeItem.Minute, dtEndTimeItem.Second);
                                        }
                                        else
                                        {
                                            DateTime OccurrenceDate = new DateTime(LastDate.Year, LastDate.Month, LastDate.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                            dtRecurEnd = new DateTime(objRecurStartDateTime.Year, objRecurStartDateTime.Month, objRecurStartDateTime.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                        }

                                        calculateTimeDuration(objRecurStartDateTime, dtRecurEnd, out intDuration);
                                        objApptRec.Duration = intDuration;
                                        objApptRec.RecurrenceEndDate = dtInstanceTime;
                                    }
                                }
                                catch (Exception execendDate)
                                {
                                    // Failures while setting the end date are logged, and the
                                    // appointment continues with whatever end fields were already
                                    // set.
                                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [Set Recurrance End Date] :", execendDate);
                                }
                            }
                            else
                            {
                                if (LastDate != DateTime.MinValue)
                                {
                                    objApptRec.RecurrenceEndDate = LastDate;
                                }
                            }
                        }
                    }
                    #endregion recurrance

                    // Null for one-off entries, since objApptRec is created only when Repeats is
                    // "1".
                    objAppt.RecurrenceObject = objApptRec;

                    #region RecurrencePattern

                    // Runs after RecurrenceObject is attached, because it receives the whole
                    // appointment by ref.
                    MailManipulator setRecurrence = new MailManipulator();
                    setRecurrence.SetRecurrenceString(ref objAppt);

                    #endregion RecurrencePattern

                    #region Attachment

                    ArrayList attachment = null;

                    // Attachments are looked for only when a $File item exists; otherwise
                    // Attachments stays null.
                    if (p_objCalendarDoc.HasItem("$File"))
                    {
                        // getAttachments runs only if the document's first item is a NotesItem. It
                        // receives the folder and mailbox IDs and the NoteID for placing the saved
                        // files.
                        object[] varItem = p_objCalendarDoc.Items as object[];
                        NotesItem item = varItem[0] as NotesItem;
                        if (item != null)
                        {
                            attachment = getAttachments(p_objCalendarDoc, p_strAttachPath, p_objFolderID.m_strFolderID, p_objFolderID.m_objMailboxId.m_strMailboxID, objApptId.strCalendarID, IPMClassType.Appointment);
                        }
                        // If that yields nothing, ReadDXLClass.SaveAttachment is tried with the
                        // session, saving under the same path and passing the subject.
                        if (attachment == null || attachment.Count == 0)
                        {
                            ReadDXLClass objReadDXLClass;
                            objReadDXLClass = new ReadDXLClass();
                            attachment = objReadDXLClass.SaveAttachment(m_lotusNotesSession, p_objCalendarDoc, p_strAttachPath, objAppt.Subject);
                        }
                    }

                    objAppt.Attachments = attachment;

                    #endregion Attachment

                    // Importance is fixed at 1 for every appointment.
                    objAppt.Importance = 1;

                    // This second Size read is not guarded, so a failure here goes to the outer
                    // catch after everything else has been filled.
                    objAppt.Size = p_objCalendarDoc.Size;

                    #region Creating ICS File
                    // In EML mode an ICS file is written from the finished appointment, so this
                    // must stay the last step; its path is kept in ICSPath.
                    if (p_objMode == Mode.EML)
                    {
                        // The temp folder sits next to the executing assembly and is created on
                        // first use.
                        string tempPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TORTEZA_Temp");
                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                        }
                        objConv2ics = new ConvertToICS(objAppt);
                        string getPath = objConv2ics.CreateICSText(tempPath);
                        objAppt.ICSPath = getPath;
                    }


                    #endregion

                }
            }
            catch (Exception exec)
            {
                // Exceptions are logged here. If objAppt was already created, it is returned
                // complete or not; otherwise the method returns null.
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exec);
            }
            finally
            {
                // Runs on every exit, including the early returns of null for skipped documents.
                GC.Collect();
            }
            // Null when the form was not accepted or the document was skipped; otherwise the
            // appointment as filled so far.
            return objAppt;

        }
    }
}
