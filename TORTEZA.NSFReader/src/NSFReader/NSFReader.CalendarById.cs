/*
 * Converts one Notes calendar document into an AppointmentItem, and, in ICS mode, also writes it
 * out as an ICS file. A document goes through only if its Form is Appointment, Notice, Reply or
 * Memo. Cancel notices and documents whose ApptUNID is already in m_objListOfAppt give null.
 * Header fields and address lists are read with readAttribute and normalised with
 * checkLDAPAddress. Start and end come from several date and time items, then reminder and all-day
 * handling are applied. For repeating entries a Recurrence is filled, passed to SetRecurrence and
 * turned into text by MailManipulator. Attachments come from getAttachments, and any failure is
 * logged while the item built so far is still returned.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Domino;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using TORTEZA.ICSWriter;
using System.Reflection;


using TORTEZA.MessagingHelper;

using log4net;
using log4net.Config;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        /// <summary>
        /// NoInlining keeps this method in its own frame. It returns null for other forms, cancel
        /// notices and repeated ApptUNIDs; otherwise it returns the item, which may be partly
        /// filled if a later step threw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        private AppointmentItem addCalendarTableData(NotesDocument p_objCalendarDoc, string p_strAttachPath, FolderID p_objFolderID, Mode p_objMode)
        {
            // Tag written into every log entry from this method, so errors from its inner try
            // blocks can be told apart by the bracketed suffix added to it.
            string METHOD_NAME = "addCalendarTableData()";

            #region Variables

            // Stays null unless the Form check passes, so any other kind of document falls through
            // to the final return as null.
            AppointmentItem objApptItem = null;
            // Pairs the owning folder with the document's NoteID; that NoteID is later one of the
            // keys given to getAttachments.
            AppointmentID objApptID = null;
            // Created only when Repeats (or OrgRepeat) is "1"; a non-repeating entry keeps null,
            // so SetRecurrence is skipped and RecurrenceObject is set to null.
            Recurrence objRecurrence = null;
            // Used only when p_objMode is GENERATEICS.
            ConvertToICS objConvertToICS = null;

            // Set when RepeatUnit is one of the known unit codes, or is empty and therefore
            // treated as custom; only then are the recurrence start, duration and end worked out.
            bool bHasRepeatUnit = false;
            // Count of occurrences handed to SetRecurrence. It comes from the number of
            // RepeatInstanceDates values, then RepeatDates, then the RepeatFor number, whichever
            // is first non-zero.
            int appLength = 0;

            #endregion

            #region Calendar

            // One try covers the whole conversion: an exception is logged in the catch below and
            // objApptItem is still returned in whatever state it reached.
            try
            {
                // Only the first value of the Form item is compared; each comparison fetches the
                // item again.
                if (p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Appointment" ||
                    p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Notice" ||
                    p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Reply" ||
                    p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Memo")
                {
                    // Created before the notice check, but the early return below drops it, so a
                    // cancel notice still yields null.
                    objApptItem = new AppointmentItem();

                    // A NOTICETYPE of "C", compared case-insensitively, ends the conversion before
                    // anything is added to m_objListOfAppt.
                    string noticeType = readAttribute(p_objCalendarDoc, "NOTICETYPE");

                    if (noticeType.ToUpper() == "C")
                    {
                        return null;
                    }

                    #region AppointmentIDLogic
                    // The ID takes the caller's folder and this document's NoteID; strCalendarID
                    // is reused as the attachment key further down.
                    objApptID = new AppointmentID();
                    objApptID.m_objFolderID = p_objFolderID;

                    objApptID.strCalendarID = p_objCalendarDoc.NoteID;

                    objApptItem.Appointment_ID = objApptID;
                    //IPM Class type
                    objApptItem.m_objIPMClassType = IPMClassType.IPM_APPOINTMENT;

                    //folder path
                    if (p_objCalendarDoc.ParentView != null)
                        objApptItem.FolderPath = p_objCalendarDoc.ParentView.Name;

                    //Subject 
                    objApptItem.Subject = readAttribute(p_objCalendarDoc, "Subject");

                    //Body
                    objApptItem.Body = readAttribute(p_objCalendarDoc, "Body");

                    //Organizer
                    objApptItem.Organizer = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCalendarDoc, "Chair"));

                    //Resources
                    objApptItem.Resources = readAttribute(p_objCalendarDoc, "Resources");

                    //Location
                    objApptItem.Location = readAttribute(p_objCalendarDoc, "Location");

                    //Free/Busy Status = $Busy
                    string strFreeBudyStatus = readAttribute(p_objCalendarDoc, "$BusyPriority");

                    // $BusyPriority above and $PublicAccess here are kept as strings and parsed as
                    // integers a few lines on.
                    string strSensitivity = readAttribute(p_objCalendarDoc, "$PublicAccess");

                    // Size is read inside its own guard so a failure here does not stop the
                    // conversion; it is assigned again near the end without a guard.
                    try
                    {
                        objApptItem.Size = p_objCalendarDoc.Size;
                    }
                    catch (Exception) { }

                    // Convert.ToInt32 throws on a non-numeric value, which sends control to the
                    // outer catch; an empty value leaves BusyStatus and Sensitivity at their
                    // defaults.
                    if (!string.IsNullOrEmpty(strFreeBudyStatus))
                    { objApptItem.BusyStatus = Convert.ToInt32(strFreeBudyStatus); }

                    if (!string.IsNullOrEmpty(strSensitivity))
                    { objApptItem.Sensitivity = Convert.ToInt32(strSensitivity); }

                    //IsOnlineMeeting
                    string strOLMeeting = readAttribute(p_objCalendarDoc, "OnlineMeeting");
                    // Any non-empty OnlineMeeting value counts as an online meeting, whatever its
                    // content.
                    if (string.IsNullOrEmpty(strOLMeeting))
                    { objApptItem.IsOnlineMeeting = false; }

                    else
                    { objApptItem.IsOnlineMeeting = true; }

                    //Appointment UNID
                    string strApptUNID = readAttribute(p_objCalendarDoc, "ApptUNID");
                    // m_objListOfAppt holds ApptUNIDs already turned into items, shared across
                    // calls on this reader. A document whose UNID was recorded earlier gives null,
                    // so one meeting is exported once. UNIDs are added only after timed
                    // non-repeating, all-day or repeating entries are built.
                    if (m_objListOfAppt.Contains(strApptUNID))
                    {
                        return null;
                    }


                    //Categories
                    string strCategories = string.Empty;
                    // Categories are joined with commas, skipping empty values: for values "Work",
                    // "" and "Travel" the result is "Work,Travel". If the first value is empty or
                    // not a string, that first value alone is used.
                    string strCategory = string.Empty;
                    if (p_objCalendarDoc.GetItemValue("Categories").Length > 0)
                    {
                        //Handled in if loop
                        strCategory = p_objCalendarDoc.GetItemValue("Categories")[0] as string;
                        // Only a non-empty string as first value starts the join loop; the else
                        // branch below takes the first value as it stands.
                        if (!string.IsNullOrEmpty(strCategory))
                        {
                            for (int k = 0; k < p_objCalendarDoc.GetItemValue("Categories").Length; k++)
                            {
                                strCategory = p_objCalendarDoc.GetItemValue("Categories")[k] as string;
                                if (!string.IsNullOrEmpty(strCategory))
                                {
                                    strCategories += strCategory + ",";
                                }
                            }

                            if (!string.IsNullOrEmpty(strCategories))
                            {
                                // Drops the one trailing comma the loop always leaves after the
                                // last category.
                                strCategories = strCategories.Remove(strCategories.Length - 1);
                            }
                            else
                            {
                                strCategories = "";
                            }
                        }
                        else
                        {
                            strCategories = p_objCalendarDoc.GetItemValue("Categories")[0] as string;
                        }
                    }
                    objApptItem.Categories = strCategories;

                    //Conference Call Info
                    string strConferenceCall = readAttribute(p_objCalendarDoc, "ConferenceCallInfo");

                    //Alarm
                    string strDispAlarm = readAttribute(p_objCalendarDoc, "dispAlarms");

                    //Reminder
                    string strDispReminder = readAttribute(p_objCalendarDoc, "dispAlarmsRd");

                    //dispAppointmentType
                    string strAppntSubType = readAttribute(p_objCalendarDoc, "dispAppointmentType");

                    // The value read here is not kept.
                    readAttribute(p_objCalendarDoc, "dispDuration_1");

                    //dispRepeateAdjust
                    string strDispRepeatAdjust = readAttribute(p_objCalendarDoc, "dispRepeatAdjust");

                    //dispRepeateDateList
                    readAttribute(p_objCalendarDoc, "dispRepeatDateList");

                    //dispRepeateDates
                    string strDispRepeateDates = readAttribute(p_objCalendarDoc, "dispRepeateDates");

                    //dispRepeatText
                    string strDispRepeatText = readAttribute(p_objCalendarDoc, "dispRepeateText");

                    //dispRestrictAttendence
                    string strRestrictAttendance = readAttribute(p_objCalendarDoc, "dispRestrictAttendence");

                    //Encrypt
                    string strEncrypt = readAttribute(p_objCalendarDoc, "Encrypt");

                    //EnterBlindCopy
                    string strEnterBCC = readAttribute(p_objCalendarDoc, "EnterBlindCopyTo");

                    //EnterCopyTo
                    string strEnterCopyTo = readAttribute(p_objCalendarDoc, "EnterCopyTo");

                    //EnterSendTo
                    string strEnterSendTo = readAttribute(p_objCalendarDoc, "EnterSendTo");

                    //Form
                    string strForm = readAttribute(p_objCalendarDoc, "Form");

                    //Notes
                    string strNotes = readAttribute(p_objCalendarDoc, "Notes");

                    //OnlineLocation
                    string strOnlineLocation = readAttribute(p_objCalendarDoc, "OnlineLocation");

                    //OnlinePlace
                    string strOLPlace = readAttribute(p_objCalendarDoc, "OnlinePlace");

                    // ReturnReceipt, DeliveryReport, BlindCopyTo, CopyTo and the other items read
                    // in this stretch are only held in locals.
                    string strReturnReceipt = readAttribute(p_objCalendarDoc, "ReturnReceipt");


                    string strDeliveryReport = readAttribute(p_objCalendarDoc, "DeliveryReport");

                    string strBlindCopyTo = readAttribute(p_objCalendarDoc, "BlindCopyTo");

                    string strCopyTo = readAttribute(p_objCalendarDoc, "CopyTo");

                    string displayRepeatDateList = readAttribute(p_objCalendarDoc, "dispRepeateDateList");

                    string strDispNum = readAttribute(p_objCalendarDoc, "dispNum");

                    string strINetBlindCopyTo = readAttribute(p_objCalendarDoc, "INetBlindCopyTo");

                    string strINetCopyTo = readAttribute(p_objCalendarDoc, "INetCopyTo");

                    string strINetSendTo = readAttribute(p_objCalendarDoc, "INetSendTo");

                    //IsExternal
                    string strIsExternal = readAttribute(p_objCalendarDoc, "IsExternal");

                    // MeetingPassword"
                    string strMeetingPassword = readAttribute(p_objCalendarDoc, "MeetingPassword");

                    //MeetingType
                    string strMeetingType = readAttribute(p_objCalendarDoc, "Presenters");

                    // MeetingType is parsed inside its own try, so a non-numeric value is logged
                    // and leaves NetMeetingType unset instead of ending the conversion.
                    try
                    {
                        string strNetMeetingType = readAttribute(p_objCalendarDoc, "MeetingType");
                        if (!string.IsNullOrEmpty(strNetMeetingType))
                        {
                            objApptItem.NetMeetingType = Convert.ToInt32(strNetMeetingType);
                        }
                    }
                    catch (Exception ex) { m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, "MeetingType : " + ex.Message); }

                    //Sender name
                    objApptItem.SenderName = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCalendarDoc, "From"));


                    //To
                    objApptItem.To = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCalendarDoc, "SendTo"));


                    //BCC
                    string strBCC = string.Empty;
                    // BCC comes from AltFYINames. Each value is passed through checkLDAPAddress
                    // and the non-empty results are joined with ";", then the trailing separator
                    // is removed.
                    string strBCCName = string.Empty;
                    string strTemp = string.Empty;

                    // An empty AltFYINames item leaves BCC as the empty string.
                    if (p_objCalendarDoc.GetItemValue("AltFYINames").Length > 0)
                    {
                        strBCCName = p_objCalendarDoc.GetItemValue("AltFYINames")[0] as string;
                        // When the first name is empty or not a string, the first value alone is
                        // normalised and used.
                        if (!string.IsNullOrEmpty(strBCCName))
                        {
                            for (int k = 0; k < p_objCalendarDoc.GetItemValue("AltFYINames").Length; k++)
                            {
                                strTemp = p_objCalendarDoc.GetItemValue("AltFYINames")[k] as string;
                                // Each name is normalised before the empty check, so a name that
                                // checkLDAPAddress turns into an empty string is left out of the
                                // list.
                                strTemp = m_objSetSMTPFormat.checkLDAPAddress(strTemp);
                                if (!string.IsNullOrEmpty(strTemp))
                                {
                                    strBCC += strTemp + ";";
                                }
                            }

                            if (!string.IsNullOrEmpty(strBCC))
                            {
                                // Removes the one ";" that follows the last address.
                                strBCC = strBCC.Remove(strBCC.Length - 1);
                            }
                            else
                            {
                                strBCC = "";
                            }
                        }
                        else
                        {
                            strBCC = p_objCalendarDoc.GetItemValue("AltFYINames")[0] as string;
                            strBCC = m_objSetSMTPFormat.checkLDAPAddress(strBCC);
                        }
                    }
                    objApptItem.BCC = strBCC;

                    //Optional
                    string strOptAttendees = string.Empty;
                    // Optional attendees follow the same pattern as BCC, using AltOptionalNames
                    // and ";" as separator.
                    string strOptName = string.Empty;
                    strTemp = string.Empty;
                    if (p_objCalendarDoc.GetItemValue("AltOptionalNames").Length > 0)
                    {
                        strOptName = p_objCalendarDoc.GetItemValue("AltOptionalNames")[0] as string;
                        // A first value that is empty or not a string sends control to the
                        // single-value branch.
                        if (!string.IsNullOrEmpty(strOptName))
                        {
                            for (int k = 0; k < p_objCalendarDoc.GetItemValue("AltOptionalNames").Length; k++)
                            {
                                strTemp = p_objCalendarDoc.GetItemValue("AltOptionalNames")[k] as string;
                                strTemp = m_objSetSMTPFormat.checkLDAPAddress(strTemp);
                                if (!string.IsNullOrEmpty(strTemp))
                                {
                                    strOptAttendees += strTemp + ";";
                                }
                            }
                            if (!string.IsNullOrEmpty(strOptAttendees))
                            {
                                // Strips the separator left after the last optional attendee.
                                strOptAttendees = strOptAttendees.Remove(strOptAttendees.Length - 1);
                            }
                            else
                            {
                                strOptAttendees = "";
                            }
                        }
                        else
                        {
                            strOptAttendees = p_objCalendarDoc.GetItemValue("AltOptionalNames")[0] as string;
                            strOptAttendees = m_objSetSMTPFormat.checkLDAPAddress(strOptAttendees);
                        }
                    }
                    objApptItem.OptionalAttendees = strOptAttendees;

                    //Required
                    string strReqAttendees = string.Empty;
                    // Required attendees are taken from AltRequiredNames; only if that yields
                    // nothing is RequiredAttendees tried with the same join.
                    string strReqName = string.Empty;
                    strTemp = string.Empty;
                    if (p_objCalendarDoc.GetItemValue("AltRequiredNames").Length > 0)
                    {
                        strReqName = p_objCalendarDoc.GetItemValue("AltRequiredNames")[0] as string;
                        if (!string.IsNullOrEmpty(strReqName))
                        {
                            for (int k = 0; k < p_objCalendarDoc.GetItemValue("AltRequiredNames").Length; k++)
                            {
                                strTemp = p_objCalendarDoc.GetItemValue("AltRequiredNames")[k] as string;
                                strTemp = m_objSetSMTPFormat.checkLDAPAddress(strTemp);
                                if (!string.IsNullOrEmpty(strTemp))
                                {
                                    strReqAttendees += strTemp + ";";
                                }
                            }

                            if (!string.IsNullOrEmpty(strReqAttendees))
                            {
                                // TrimEnd drops the trailing ";" added by the loop.
                                strReqAttendees = strReqAttendees.TrimEnd(';');
                            }
                            else
                            {
                                strReqAttendees = "";
                            }
                        }
                        else
                        {
                            // In this single-value branch the first AltRequiredNames value is used
                            // as it stands.
                            strReqAttendees = p_objCalendarDoc.GetItemValue("AltRequiredNames")[0] as string;
                        }
                    }

                    // Fallback used when AltRequiredNames is missing or produced an empty list.
                    if (string.IsNullOrEmpty(strReqAttendees) && p_objCalendarDoc.GetItemValue("RequiredAttendees").Length > 0)
                    {
                        strReqName = p_objCalendarDoc.GetItemValue("RequiredAttendees")[0] as string;
                        if (!string.IsNullOrEmpty(strReqName))
                        {
                            for (int k = 0; k < p_objCalendarDoc.GetItemValue("RequiredAttendees").Length; k++)
                            {
                                strTemp = p_objCalendarDoc.GetItemValue("RequiredAttendees")[k] as string;
                                strTemp = m_objSetSMTPFormat.checkLDAPAddress(strTemp);
                                if (!string.IsNullOrEmpty(strTemp))
                                {
                                    strReqAttendees += strTemp + ";";
                                }
                            }

                            if (!string.IsNullOrEmpty(strReqAttendees))
                            {
                                // TrimEnd drops the trailing ";" added by the loop.
                                strReqAttendees = strReqAttendees.TrimEnd(';');
                            }
                            else
                            {
                                strReqAttendees = "";
                            }
                        }
                        else
                        {
                            // The single RequiredAttendees value is normalised like the loop
                            // entries.
                            strReqAttendees = p_objCalendarDoc.GetItemValue("RequiredAttendees")[0] as string;
                            strReqAttendees = m_objSetSMTPFormat.checkLDAPAddress(strReqAttendees);
                        }
                    }
                    objApptItem.RequiredAttendees = strReqAttendees;

                    // The repeat flag comes from Repeats, or from OrgRepeat when Repeats is empty.
                    string strRepeats = readAttribute(p_objCalendarDoc, "Repeats");
                    if (string.IsNullOrEmpty(strRepeats))
                    {
                        strRepeats = readAttribute(p_objCalendarDoc, "OrgRepeat");
                    }

                    // Only the exact value "1" marks the entry as recurring; the Recurrence object
                    // made here is filled in the repeat sections further down.
                    if (strRepeats == "1")
                    {
                        objApptItem.IsRecurring = true;
                        //RecurringObject
                        objRecurrence = new Recurrence();
                    }
                    else
                    {
                        objApptItem.IsRecurring = false;
                    }

                    //StartTimeZone
                    string strStartTimeZone = readAttribute(p_objCalendarDoc, "StartTimeZone");

                    //EndTimeZone
                    string strEndTimeZone = readAttribute(p_objCalendarDoc, "EndTimeZone").ToString();

                    // Time zones are applied only when both start and end zones are present;
                    // GetFormattedTimeZone writes onto the item through the ref parameter.
                    if (!string.IsNullOrEmpty(strStartTimeZone) && !string.IsNullOrEmpty(strEndTimeZone))
                    {
                        GetFormattedTimeZone(strStartTimeZone, strEndTimeZone, ref objApptItem);
                    }

                    //CalendarDateTime
                    DateTime dtCaledarDateTime = DateTime.MinValue;
                    // Used further on as the last fallback for the recurrence start date.
                    dtCaledarDateTime = readDates(p_objCalendarDoc, "CalendarDateTime");

                    int calDateTimeLength = 0;

                    DateTime dtCalDateTime = DateTime.MinValue;

                    // Index of the last CalendarDateTime value, so dtCalDateTime holds the final
                    // date of a multi-valued item.
                    calDateTimeLength = p_objCalendarDoc.GetItemValue("CalendarDateTime").Length - 1;

                    // A DBNull last value leaves dtCalDateTime at MinValue; an empty text value
                    // sets it to MinValue explicitly. It becomes the recurrence end in the
                    // single-day case.
                    if (!p_objCalendarDoc.GetItemValue("CalendarDateTime")[calDateTimeLength].Equals(DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("CalendarDateTime")[calDateTimeLength].ToString()))
                        {
                            dtCalDateTime = (DateTime)p_objCalendarDoc.GetItemValue("CalendarDateTime")[calDateTimeLength];
                        }
                        else
                        {
                            dtCalDateTime = DateTime.MinValue;
                        }
                    }

                    //recurranceDates

                    DateTime recurranceDates = new DateTime();
                    // This value of RepeatInstanceDates is the second choice for the recurrence
                    // start, used when RepeatStartDate is absent.
                    recurranceDates = readDates(p_objCalendarDoc, "RepeatInstanceDates");

                    //Processing Recurrance dates

                    int strRecurranceDatesLength = 0;

                    //RecurranceDates

                    DateTime dtRecInsDate = DateTime.MinValue;

                    // Index of the last RepeatInstanceDates value; dtRecInsDate holds the final
                    // instance and is used as RecurrenceEndDate below.
                    strRecurranceDatesLength = p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length - 1;

                    // A DBNull last value keeps dtRecInsDate at MinValue.
                    if (!p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[strRecurranceDatesLength].Equals(DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[strRecurranceDatesLength].ToString()))
                        {
                            dtRecInsDate = (DateTime)p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[strRecurranceDatesLength];
                        }
                        else
                        {
                            dtRecInsDate = DateTime.MinValue;
                        }
                    }

                    //Last Date 
                    DateTime dtLastDate = DateTime.MinValue;
                    // lastDate decides the third end-date case in the "repeat until" section.
                    dtLastDate = readDates(p_objCalendarDoc, "lastDate");

                    //Recurrance End Date
                    DateTime dtRecurranceEndDate = DateTime.MinValue;
                    // RepeatUntil, when present, selects the first end-date case in the "repeat
                    // until" section.
                    dtRecurranceEndDate = readDates(p_objCalendarDoc, "RepeatUntil");

                    //Recurrance Start date
                    DateTime dtRecurranceStartDate = new DateTime();
                    // RepeatStartDate drives the recurrence start; its time of day may be replaced
                    // by the start time below.
                    dtRecurranceStartDate = readDates(p_objCalendarDoc, "RepeatStartDate");

                    //Processing Start dates to start date and end date
                    DateTime dtStartDate = DateTime.MinValue;
                    // StartDate and EndDate are only used for all-day entries, AppointmentType
                    // "2", further down.
                    if (!p_objCalendarDoc.GetItemValue("StartDate")[0].Equals(DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("StartDate")[0].ToString()))
                        {
                            try
                            {
                                // The direct cast works when the value is already a DateTime; any
                                // other value falls to the catch and is parsed as text.
                                dtStartDate = (DateTime)p_objCalendarDoc.GetItemValue("StartDate")[0];
                            }
                            catch
                            {
                                // Text fallback: the value is split on '-' and read as year, month
                                // and day in that order. A value without three numeric parts
                                // throws from here to the outer catch.
                                string strStartDate = p_objCalendarDoc.GetItemValue("StartDate")[0].ToString();
                                string[] stStartDate = strStartDate.Split('-');

                                dtStartDate = new DateTime(
                                    Convert.ToInt32(stStartDate[0]),
                                    Convert.ToInt32(stStartDate[1]),
                                    Convert.ToInt32(stStartDate[2])
                                    );
                            }
                        }
                        else
                        {
                            // An empty text value keeps the start date at MinValue.
                            dtStartDate = DateTime.MinValue;
                        }
                    }

                    DateTime dtEndDate = DateTime.MinValue;
                    if (!p_objCalendarDoc.GetItemValue("EndDate")[0].Equals(DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("EndDate")[0].ToString()))
                        {
                            try
                            {
                                // Same handling as StartDate: cast first, then parse the text as
                                // year-month-day parts.
                                dtEndDate = (DateTime)p_objCalendarDoc.GetItemValue("EndDate")[0];
                            }
                            catch
                            {
                                // Text fallback for EndDate, split on '-' into year, month and
                                // day.
                                string strEndDate = p_objCalendarDoc.GetItemValue("EndDate")[0].ToString();
                                string[] stEndDate = strEndDate.Split('-');

                                dtEndDate = new DateTime(
                                    Convert.ToInt32(stEndDate[0]),
                                    Convert.ToInt32(stEndDate[1]),
                                    Convert.ToInt32(stEndDate[2])
                                    );
                            }
                        }
                        else
                        {
                            dtEndDate = DateTime.MinValue;
                        }
                    }

                    //Processing start and end timings (Time)

                    //Start Date Time
                    DateTime dtStartDateTime = DateTime.MinValue;
                    // STARTDATETIME and EndDateTime supply the calendar day; StartTime and EndTime
                    // supply the time of day combined with it below.
                    dtStartDateTime = readDates(p_objCalendarDoc, "STARTDATETIME");

                    //End Date Time

                    DateTime dtEndDateTime = DateTime.MinValue;
                    dtEndDateTime = readDates(p_objCalendarDoc, "EndDateTime");

                    //Start time
                    DateTime dtStartTime = DateTime.MinValue;

                    // StartTime is accepted only when its first value is an actual DateTime at run
                    // time; any other type or an empty value leaves MinValue.
                    if (!p_objCalendarDoc.GetItemValue("StartTime")[0].Equals(DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("StartTime")[0].ToString()) && p_objCalendarDoc.GetItemValue("StartTime")[0].GetType().ToString().Equals("System.DateTime"))
                        {
                            dtStartTime = (DateTime)p_objCalendarDoc.GetItemValue("StartTime")[0];
                        }
                        else
                        {
                            dtStartTime = DateTime.MinValue;
                        }
                    }

                    //End time

                    DateTime dtEndTime = DateTime.MinValue;
                    // EndTime is read with readDates, unlike StartTime.
                    dtEndTime = readDates(p_objCalendarDoc, "EndTime");


                    // Repeating entries take the StartDateTime and EndDateTime values as they are.
                    if (strRepeats.Equals("1"))
                    {
                        objApptItem.Start = dtStartDateTime;
                        objApptItem.End = dtEndDateTime;
                    }
                    else
                    {
                        // Builds a candidate from the StartDateTime day plus the StartTime clock
                        // time; new DateTime keeps whole seconds only.
                        DateTime dtStart = new DateTime(dtStartDateTime.Year, dtStartDateTime.Month, dtStartDateTime.Day, dtStartTime.Hour, dtStartTime.Minute, dtStartTime.Second);

                        DateTime dtEnd = new DateTime(dtEndDateTime.Year, dtEndDateTime.Month, dtEndDateTime.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);

                        // The candidate is used only when StartTime falls on the same day as
                        // StartDateTime. Example: StartDateTime day D at 09:00 and StartTime day D
                        // at 10:30 give Start D 10:30. If StartTime is on another day, or is
                        // MinValue, Start stays StartDateTime.
                        if (dtStartDateTime.Day != dtStartTime.Day || dtStartDateTime.Month != dtStartTime.Month || dtStartDateTime.Year != dtStartTime.Year)
                        {
                            objApptItem.Start = dtStartDateTime;
                        }
                        else
                        {
                            objApptItem.Start = dtStart;
                        }

                        // Same rule for the end: the EndTime clock time is used only when EndTime
                        // and EndDateTime share a calendar day.
                        if (dtEndDateTime.Day != dtEndTime.Day || dtEndDateTime.Month != dtEndTime.Month || dtEndDateTime.Year != dtEndTime.Year)
                        {
                            objApptItem.End = dtEndDateTime;
                        }
                        else
                        {
                            objApptItem.End = dtEnd;
                        }

                        // Records the UNID so later documents of the same meeting are skipped by
                        // the check above; an empty UNID is never stored.
                        if (!string.IsNullOrEmpty(strApptUNID))
                        {
                            m_objListOfAppt.Add(strApptUNID);
                        }
                    }


                    // Duration is taken from Start and End as they stand here, before the all-day
                    // override below changes them; the same value is passed to SetRecurrence.
                    int intDuration = 0;
                    calculateTimeDuration(objApptItem.Start, objApptItem.End, out intDuration);

                    objApptItem.Duration = intDuration;


                    //Alarm Check
                    string strAlarms = string.Empty;
                    // Alarms is checked first and $Alarm only when Alarms gives nothing. If the
                    // first Alarms value is not a string, the as-cast yields null and $Alarm is
                    // consulted.
                    if (p_objCalendarDoc.GetItemValue("Alarms")[0] != null && p_objCalendarDoc.GetItemValue("Alarms")[0].ToString() != string.Empty)
                    {
                        strAlarms = p_objCalendarDoc.GetItemValue("Alarms")[0] as string;
                    }
                    if (string.IsNullOrEmpty(strAlarms))
                    {
                        if (p_objCalendarDoc.GetItemValue("$Alarm")[0] != null && p_objCalendarDoc.GetItemValue("$Alarm")[0].ToString() != string.Empty)
                        {
                            strAlarms = p_objCalendarDoc.GetItemValue("$Alarm")[0].ToString();
                        }
                    }


                    //is Alarm set
                    if (strAlarms.Equals("1"))
                    {
                        // Only the exact value "1" turns the reminder on; any other value leaves
                        // it off.
                        objApptItem.ReminderSet = true;
                    }
                    else
                    {
                        objApptItem.ReminderSet = false;
                    }

                    //get alarm offset

                    string strAlarmOffset = "";
                    int iAlarmOffset = 0;

                    // $AlarmOffset is trimmed and parsed as a whole number; a DBNull or empty
                    // value leaves the offset at 0.
                    if (!p_objCalendarDoc.GetItemValue("$AlarmOffset")[0].Equals(DBNull.Value))
                    {
                        strAlarmOffset = p_objCalendarDoc.GetItemValue("$AlarmOffset")[0].ToString();
                        if (!string.IsNullOrEmpty(strAlarmOffset))
                        {
                            strAlarmOffset = strAlarmOffset.Trim();
                            iAlarmOffset = Convert.ToInt32(strAlarmOffset);
                        }
                    }
                    int iReminderMinutes = 0;

                    // The reminder uses the offset's magnitude in either branch: an offset of -15
                    // and an offset of 15 both give 15 minutes before start.
                    if (iAlarmOffset < 0)
                    {
                        iReminderMinutes = Math.Abs(iAlarmOffset);
                    }
                    else
                    {
                        iReminderMinutes = Math.Abs(iAlarmOffset);
                    }

                    objApptItem.ReminderMinutesBeforeStart = iReminderMinutes;

                    // AppointmentType "2" is handled as an all-day event and replaces the Start
                    // and End set above.
                    string strAppType = readAttribute(p_objCalendarDoc, "AppointmentType");

                    if (strAppType == "2")
                    {
                        // Start is the StartDate value and End is one day after EndDate, an
                        // exclusive end. Example: StartDate and EndDate both on day D give Start D
                        // and End D+1. A missing EndDate stays MinValue with no day added.
                        objApptItem.Start = dtStartDate;
                        DateTime tempEndDate = dtEndDate;
                        if (tempEndDate != DateTime.MinValue)
                        {
                            tempEndDate = tempEndDate.AddDays(1);
                        }
                        objApptItem.End = tempEndDate;
                        objApptItem.AppoinmentType = AppoinmentType.OUTLOOK_APPT_ALLDAYEVENT;

                        // All-day entries record their UNID here, whether or not they repeat.
                        if (!string.IsNullOrEmpty(strApptUNID))
                        {
                            m_objListOfAppt.Add(strApptUNID);
                        }
                    }

                    string strRepeatDateList = string.Empty;
                    DateTime dtFirstRepeatDate = DateTime.MinValue;
                    DateTime dtRepeatDate = DateTime.MinValue;

                    // Builds the comma-separated list of occurrence dates for a repeating entry.
                    // Timed entries try RepeatInstanceDates first; all-day entries, and timed ones
                    // whose list comes out empty, use RepeatDates.
                    if (strRepeats.Equals("1"))
                    {
                        if (strAppType != "2")
                        {
                            // appLength is the number of RepeatInstanceDates values, even when the
                            // first of them is empty or DBNull.
                            appLength = p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length;
                            if (p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length > 0)
                            {
                                if (!p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[0].Equals(DBNull.Value))
                                {
                                    if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[0].ToString()))
                                    {
                                        // Each value is cast to DateTime and written with
                                        // DateTime.ToString(), so the list text follows the
                                        // current culture's date format; MinValue entries are left
                                        // out.
                                        dtFirstRepeatDate = ((DateTime)p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[0]);

                                        for (int k = 0; k < p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length; k++)
                                        {
                                            dtRepeatDate = ((DateTime)p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[k]);
                                            if (dtRepeatDate != DateTime.MinValue)
                                            {
                                                strRepeatDateList = strRepeatDateList + dtRepeatDate.ToString() + ",";
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(strRepeatDateList))
                                        {
                                            // TrimEnd removes the trailing comma left by the loop.
                                            strRepeatDateList = strRepeatDateList.TrimEnd(',');
                                        }
                                        else
                                        {
                                            strRepeatDateList = "";
                                        }
                                    }

                                }//For Null
                                else
                                {
                                    strRepeatDateList = "";
                                }
                            }//for Empty
                        }


                        // When RepeatInstanceDates had no values, or for all-day entries, the
                        // occurrence count comes from RepeatDates.
                        if (appLength == 0)
                        {
                            appLength = p_objCalendarDoc.GetItemValue("RepeatDates").Length;
                        }

                        // RepeatDates is used only when no instance list was built, so the two
                        // sources are never mixed.
                        if (string.IsNullOrEmpty(strRepeatDateList) && p_objCalendarDoc.GetItemValue("RepeatDates").Length > 0)
                        {
                            if (!p_objCalendarDoc.GetItemValue("RepeatDates")[0].Equals(DBNull.Value))
                            {
                                if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatDates")[0].ToString()))
                                {
                                    dtFirstRepeatDate = ((DateTime)p_objCalendarDoc.GetItemValue("RepeatDates")[0]);

                                    for (int k = 0; k < p_objCalendarDoc.GetItemValue("RepeatDates").Length; k++)
                                    {
                                        dtRepeatDate = ((DateTime)p_objCalendarDoc.GetItemValue("RepeatDates")[k]);
                                        if (dtRepeatDate != DateTime.MinValue)
                                        {
                                            strRepeatDateList = strRepeatDateList + dtRepeatDate.ToString() + ",";
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(strRepeatDateList))
                                    {
                                        // Removes the comma after the last RepeatDates entry.
                                        strRepeatDateList = strRepeatDateList.Remove(strRepeatDateList.Length - 1);
                                    }
                                    else
                                    {
                                        strRepeatDateList = "";
                                    }
                                }

                            }//For Null
                            else
                            {
                                strRepeatDateList = "";
                            }
                        }//for Empty

                        // The list is stored on the Recurrence here and also passed to
                        // SetRecurrence below.
                        objRecurrence.RepeatDates = strRepeatDateList;
                    }

                    //RepeateSkipDates

                    string strRepeateSkipDates = string.Empty;

                    // These locals are reset before being reused for RepeatEndDates.
                    dtFirstRepeatDate = DateTime.MinValue;
                    dtRepeatDate = DateTime.MinValue;

                    // RepeatEndDates values are joined into the skip-date list with commas, the
                    // same way as the repeat dates, for every entry, repeating or not; MinValue
                    // entries are left out.
                    if (p_objCalendarDoc.GetItemValue("RepeatEndDates").Length > 0)
                    {
                        if (!p_objCalendarDoc.GetItemValue("RepeatEndDates")[0].Equals(DBNull.Value))
                        {
                            if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatEndDates")[0].ToString()))
                            {
                                dtFirstRepeatDate = ((DateTime)p_objCalendarDoc.GetItemValue("RepeatEndDates")[0]);

                                for (int k = 0; k < p_objCalendarDoc.GetItemValue("RepeatEndDates").Length; k++)
                                {
                                    dtRepeatDate = ((DateTime)p_objCalendarDoc.GetItemValue("RepeatEndDates")[k]);
                                    if (dtRepeatDate != DateTime.MinValue)
                                    {
                                        strRepeateSkipDates = strRepeateSkipDates + dtRepeatDate.ToString() + ",";
                                    }
                                }

                                if (!string.IsNullOrEmpty(strRepeateSkipDates))
                                {
                                    // Removes the comma after the last skip date.
                                    strRepeateSkipDates = strRepeateSkipDates.Remove(strRepeateSkipDates.Length - 1);
                                }
                                else
                                {
                                    strRepeateSkipDates = "";
                                }
                            }

                        }//For Null
                        else
                        {
                            strRepeateSkipDates = "";
                        }
                    }

                    string strRepeatAdjustmentList = string.Empty;
                    string strRepeatAdjust = string.Empty;

                    // For repeating entries the RepeatAdjust values are joined with ";";
                    // non-string and empty values are left out.
                    if (strRepeats.Equals("1"))
                    {
                        for (int k = 0; k < p_objCalendarDoc.GetItemValue("RepeatAdjust").Length; k++)
                        {
                            strRepeatAdjust = p_objCalendarDoc.GetItemValue("RepeatAdjust")[k] as string;
                            if (!string.IsNullOrEmpty(strRepeatAdjust))
                            {
                                strRepeatAdjustmentList = strRepeatAdjustmentList + strRepeatAdjust + ";";
                            }
                        }

                        if (!string.IsNullOrEmpty(strRepeatAdjustmentList))
                        {
                            // TrimEnd drops the trailing ";".
                            strRepeatAdjustmentList = strRepeatAdjustmentList.TrimEnd(';');
                        }
                    }

                    //Repeat

                    string strRepeatUnit = string.Empty;
                    string strRepeatForUnit = string.Empty;
                    string strRepeatHow = string.Empty;
                    string strRepeatInterval = string.Empty;
                    int iRepeatInterval = 0;
                    string strRepeatWeekEnds = string.Empty;

                    //YearlyDayNumber
                    bool bNoEndDate = false;

                    // The repeat rule fields below are read only for repeating entries; for any
                    // other entry they stay empty or zero when passed on.
                    if (strRepeats == "1")
                    {
                        string strDispDuration = readAttribute(p_objCalendarDoc, "DispDuration");
                        if (string.IsNullOrEmpty(strDispDuration))
                        {
                            strDispDuration = readAttribute(p_objCalendarDoc, "DispDuration_1");
                        }

                        strRepeatUnit = readAttribute(p_objCalendarDoc, "RepeatUnit");

                        strRepeatForUnit = readAttribute(p_objCalendarDoc, "RepeatForUnit");

                        strRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow");

                        strRepeatInterval = readAttribute(p_objCalendarDoc, "RepeatInterval");

                        if (!string.IsNullOrEmpty(strRepeatInterval))
                        {
                            // RepeatInterval must be numeric or Convert.ToInt32 throws to the
                            // outer catch; an empty value keeps 0.
                            iRepeatInterval = Convert.ToInt32(strRepeatInterval);
                        }

                        //strRepeatWeekEnds 
                        strRepeatWeekEnds = readAttribute(p_objCalendarDoc, "RepeatWeekends");

                        // Maps the RepeatWeekends code to how an occurrence on a weekend moves:
                        // "D" no change, "F" preceding, "M" following, "N" nearest weekday. Any
                        // other code leaves MoveRecurrence at its default.
                        switch (strRepeatWeekEnds)
                        {
                            case "D":
                                objRecurrence.MoveRecurrence = MoveRecurrence.NoChange;
                                break;

                            case "F":
                                objRecurrence.MoveRecurrence = MoveRecurrence.Preceding;
                                break;

                            case "M":
                                objRecurrence.MoveRecurrence = MoveRecurrence.Following;
                                break;

                            case "N":
                                objRecurrence.MoveRecurrence = MoveRecurrence.Move_to_Nearest_Weekday;
                                break;
                        }

                        int iRepeatForUnit = 0;
                        // An empty first RepeatFor value counts as 0; any other value must convert
                        // to an integer.
                        if (p_objCalendarDoc.GetItemValue("RepeatFor")[0].ToString() == "")
                        {
                            iRepeatForUnit = 0;
                        }
                        else
                        {
                            iRepeatForUnit = Convert.ToInt32(p_objCalendarDoc.GetItemValue("RepeatFor")[0]);
                        }

                        // RepeatFor is the last source of the occurrence count. Example: no
                        // instance or repeat dates and RepeatFor "5" give appLength 5.
                        if (appLength == 0)
                        {
                            appLength = iRepeatForUnit;
                        }

                        // Repeating entries record their UNID here so other documents of the same
                        // series are skipped.
                        if (!string.IsNullOrEmpty(strApptUNID))
                        {
                            m_objListOfAppt.Add(strApptUNID);
                        }

                        // Known unit codes mark the rule as usable; an unknown non-empty code
                        // leaves bHasRepeatUnit false, so the start, duration and end steps below
                        // are skipped.
                        if (strRepeatUnit == "D" || strRepeatUnit == "YD" || strRepeatUnit == "W" || strRepeatUnit == "MD" || strRepeatUnit == "MP" || strRepeatUnit == "Y" || strRepeatUnit == "M")
                        {
                            bHasRepeatUnit = true;
                        }

                        // A repeating entry with no RepeatUnit is treated as a custom pattern,
                        // coded "C".
                        if (strRepeats == "1" && strRepeatUnit == "")
                        {
                            bHasRepeatUnit = true;
                            strRepeatUnit = "C";
                        }

                        // "D" maps to daily, "W" to weekly, "Y" and "YD" to yearly, "M", "MD" and
                        // "MP" to monthly, and "C" to custom; any other code leaves the pattern
                        // unset.
                        switch (strRepeatUnit)
                        {

                            case "D":
                                objRecurrence.RecurrencePattern = RecType.Daily;
                                break;

                            case "W":
                                objRecurrence.RecurrencePattern = RecType.Weekly;
                                break;

                            case "YD":
                            case "Y":
                                objRecurrence.RecurrencePattern = RecType.Yearly;
                                break;

                            case "M":
                            case "MD":
                            case "MP":
                                objRecurrence.RecurrencePattern = RecType.Monthly;
                                break;

                            case "C":
                                objRecurrence.RecurrencePattern = RecType.Custom;
                                break;
                        }

                        if (bHasRepeatUnit)
                        {
                            //Start date combining timings
                            DateTime dtRecTimeOnly = DateTime.MinValue;

                            // dtRecTimeOnly, the recurrence start with its time of day, is the
                            // base day for the duration steps below.
                            DateTime dtRecurranceTimeEnd = DateTime.MinValue;

                            DateTime dtRecurrence = DateTime.MinValue;

                            // Setting the start is guarded on its own so a bad value is logged
                            // under "[Set Recurrence]" and the end-date logic still runs.
                            try
                            {
                                // Without RepeatStartDate the start is the readDates value of
                                // RepeatInstanceDates, or CalendarDateTime when that is also
                                // MinValue. dtRecTimeOnly is not set on this path and keeps
                                // MinValue for the duration steps below.
                                if (DateTime.MinValue == dtRecurranceStartDate)
                                {
                                    if (DateTime.MinValue == recurranceDates)
                                    {
                                        objRecurrence.RecurrenceStartDate = dtCaledarDateTime;
                                    }
                                    else
                                    {
                                        objRecurrence.RecurrenceStartDate = recurranceDates;
                                    }
                                }
                                else
                                {
                                    // When RepeatStartDate's clock time differs from
                                    // StartDateTime's, the RepeatStartDate day is combined with
                                    // the entry's start time. Example: RepeatStartDate day D at
                                    // 00:00 and StartDateTime at 09:30 give D 09:30.
                                    if (dtRecurranceStartDate.Hour != dtStartDateTime.Hour || dtRecurranceStartDate.Minute != dtStartDateTime.Minute || dtRecurranceStartDate.Second != dtStartDateTime.Second)
                                    {
                                        // If StartDateTime is MinValue, the StartTime clock time
                                        // is used instead.
                                        if (dtStartDateTime == DateTime.MinValue && dtStartDateTime.Hour == 0 && dtStartDateTime.Minute == 0 && dtStartDateTime.Second == 0)
                                        {
                                            dtRecTimeOnly = new DateTime(dtRecurranceStartDate.Year, dtRecurranceStartDate.Month, dtRecurranceStartDate.Day,
                                                                    dtStartTime.Hour, dtStartTime.Minute, dtStartTime.Second);
                                        }
                                        else
                                        {
                                            dtRecTimeOnly = new DateTime(dtRecurranceStartDate.Year, dtRecurranceStartDate.Month, dtRecurranceStartDate.Day,
                                                                    dtStartDateTime.Hour, dtStartDateTime.Minute, dtStartDateTime.Second);
                                        }
                                    }
                                    else
                                    {
                                        // Matching clock times keep RepeatStartDate unchanged.
                                        dtRecTimeOnly = dtRecurranceStartDate;
                                    }

                                    objRecurrence.RecurrenceStartDate = dtRecTimeOnly;

                                }

                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [Set Recurrence] :", ex);
                            }


                            // Recur Until end date (CalendarDateTime/End time - Start time) + Recur until
                            if (strRepeatHow == "U")
                            {
                                int intTimeDiff = 0;

                                bNoEndDate = false;

                                try
                                {
                                    // RepeatUntil present: the end clock time comes from
                                    // EndDateTime, or from EndTime when EndDateTime is MinValue.
                                    if (DateTime.MinValue != dtRecurranceEndDate)
                                    {
                                        if (dtEndDateTime == DateTime.MinValue && dtEndDateTime.Hour == 0 && dtEndDateTime.Minute == 0 && dtEndDateTime.Second == 0)
                                        {
                                            dtRecurranceTimeEnd = new DateTime(dtRecurranceEndDate.Year, dtRecurranceEndDate.Month, dtRecurranceEndDate.Day,
                                                                    dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);

                                            // dtRecurrence is the first occurrence's day with the
                                            // end clock time. Example: dtRecTimeOnly D 09:00 and
                                            // end time 10:30 give D 10:30, and the duration is
                                            // measured between them.
                                            dtRecurrence = new DateTime(dtRecTimeOnly.Year, dtRecTimeOnly.Month, dtRecTimeOnly.Day,
                                                                    dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                                        }
                                        else
                                        {
                                            dtRecurranceTimeEnd = new DateTime(dtRecurranceEndDate.Year, dtRecurranceEndDate.Month, dtRecurranceEndDate.Day,
                                                                        dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);

                                            dtRecurrence = new DateTime(dtRecTimeOnly.Year, dtRecTimeOnly.Month, dtRecTimeOnly.Day,
                                                                    dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                        }

                                        calculateTimeDuration(dtRecTimeOnly, dtRecurrence, out intTimeDiff);

                                        objRecurrence.Duration = intTimeDiff;

                                        // The series end is the last RepeatInstanceDates value,
                                        // not the RepeatUntil value read above.
                                        objRecurrence.RecurrenceEndDate = dtRecInsDate;
                                    }
                                    //single day usecase
                                    else if (DateTime.MinValue == dtLastDate)
                                    {

                                        // With no lastDate and no instance dates, the last
                                        // CalendarDateTime value closes the series.
                                        if (DateTime.MinValue == dtRecInsDate)
                                        {
                                            objRecurrence.RecurrenceEndDate = dtCalDateTime;
                                        }
                                        else
                                        {
                                            // When instance dates exist, the duration is measured
                                            // from the start to the end clock time on the same
                                            // day, and the last instance date ends the series.
                                            if (dtEndDateTime == DateTime.MinValue && dtEndDateTime.Hour == 0 && dtEndDateTime.Minute == 0 && dtEndDateTime.Second == 0)
                                            {
                                                dtRecurranceTimeEnd = new DateTime(dtRecInsDate.Year, dtRecInsDate.Month, dtRecInsDate.Day,
                                                                        dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);

                                                dtRecurrence = new DateTime(dtRecTimeOnly.Year, dtRecTimeOnly.Month, dtRecTimeOnly.Day,
                                                                        dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                                            }
                                            else
                                            {
                                                dtRecurrence = new DateTime(dtRecTimeOnly.Year, dtRecTimeOnly.Month, dtRecTimeOnly.Day,
                                                                        dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);

                                                dtRecurrence = new DateTime(dtRecTimeOnly.Year, dtRecTimeOnly.Month, dtRecTimeOnly.Day,
                                                                        dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                            }

                                            calculateTimeDuration(dtRecTimeOnly, dtRecurrence, out intTimeDiff);

                                            objRecurrence.Duration = intTimeDiff;

                                            objRecurrence.RecurrenceEndDate = dtRecInsDate;
                                        }
                                    }
                                    else
                                    {
                                        // lastDate present: the same end-time choice applies, with
                                        // EndTime used when EndDateTime is MinValue.
                                        if (dtEndDateTime == DateTime.MinValue && dtEndDateTime.Hour == 0 && dtEndDateTime.Minute == 0 && dtEndDateTime.Second == 0)
                                        {
                                            dtRecurranceTimeEnd = new DateTime(dtLastDate.Year, dtLastDate.Month, dtLastDate.Day,
                                                                    dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);

                                            dtRecurrence = new DateTime(dtRecTimeOnly.Year, dtRecTimeOnly.Month, dtRecTimeOnly.Day,
                                                                    dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                                        }
                                        else
                                        {
                                            dtRecurranceTimeEnd = new DateTime(dtLastDate.Year, dtLastDate.Month, dtLastDate.Day,
                                                                        dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);

                                            dtRecurrence = new DateTime(dtRecTimeOnly.Year, dtRecTimeOnly.Month, dtRecTimeOnly.Day,
                                                                    dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);

                                        }

                                        calculateTimeDuration(dtRecTimeOnly, dtRecurrence, out intTimeDiff);

                                        objRecurrence.Duration = intTimeDiff;

                                        // As in the other cases, RecurrenceEndDate is the last
                                        // RepeatInstanceDates value.
                                        objRecurrence.RecurrenceEndDate = dtRecInsDate;
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // A failure while working out the end is logged under "[Set
                                    // Recurrance End Date]", and the partly filled recurrence
                                    // still goes to SetRecurrence.
                                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [Set Recurrance End Date] :", ex);
                                }
                            }
                            else
                            {
                                // Any RepeatHow other than "U" marks the series as open-ended for
                                // SetRecurrence.
                                bNoEndDate = true;
                            }
                        }
                    }

                    if (objRecurrence != null)
                    {
                        // SetRecurrence receives the adjust list, unit codes, interval, occurrence
                        // count, open-ended flag, date lists and the appointment duration, and
                        // updates the recurrence through ref.
                        SetRecurrence(ref objRecurrence, strRepeatAdjustmentList, strRepeatForUnit, iRepeatInterval, strRepeatUnit, appLength, bNoEndDate, strRepeatDateList, strRepeateSkipDates, intDuration);
                    }

                    // Non-repeating entries get a null recurrence here.
                    objApptItem.RecurrenceObject = objRecurrence;

                    // SetRecurrenceString runs after RecurrenceObject is assigned, so it works
                    // from the recurrence built above.
                    MailManipulator objManipulator = new MailManipulator();
                    objManipulator.SetRecurrenceString(ref objApptItem);

                    ArrayList attachmentList = null;

                    // getAttachments runs only when the document has a $File item, and is keyed by
                    // folder ID, mailbox ID and the NoteID; otherwise Attachments is null.
                    if (p_objCalendarDoc.HasItem("$File"))
                    {
                        attachmentList = getAttachments(p_objCalendarDoc, p_strAttachPath, p_objFolderID.m_strFolderID, p_objFolderID.m_objMailboxId.m_strMailboxID, objApptID.strCalendarID, IPMClassType.IPM_APPOINTMENT);
                    }

                    objApptItem.Attachments = attachmentList;

                    // Importance is always set to 1, and Size is read again here without the guard
                    // used earlier.
                    objApptItem.Importance = 1;
                    objApptItem.Size = p_objCalendarDoc.Size;

                    // In GENERATEICS mode the item is also written as an ICS file in a
                    // TORTEZA_Temp folder beside the executing assembly, and the file path is
                    // stored on the item.
                    if (p_objMode == Mode.GENERATEICS)
                    {
                        string strExportFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TORTEZA_Temp");

                        // The folder is created on first use; CreateDirectory does nothing if it
                        // already exists.
                        if (!System.IO.Directory.Exists(strExportFilePath))
                        {
                            System.IO.Directory.CreateDirectory(strExportFilePath);
                        }

                        objConvertToICS = new ConvertToICS(objApptItem);
                        string icsFilePath = objConvertToICS.CreateICSText(strExportFilePath);

                        objApptItem.ICSPath = icsFilePath;


                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any failure not caught by an inner guard is logged here, and the partly built
                // item is returned, not null.
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + " [Main Method] :", ex);
            }
            finally
            {
                // The finally block also runs for the early null returns, so a full collection is
                // forced after every document this method handles.
                GC.Collect();
            }
            #endregion

            // Returns null for forms that were not handled; otherwise the item as far as it was
            // built.
            return objApptItem;
        }
    }
}
