/*
 * Turns Notes documents into migration structures: doclinks in a mail body become .ndl files that
 * are listed as attachments, time zone names from calendar fields are resolved against a table
 * loaded from the Windows registry, recurrence settings are copied into per-pattern objects, and
 * task documents are mapped to TaskItem objects. GetAllTimeZones fills the shared
 * m_objHashTimeZone table, and TimezoneConversion and GetFormattedTimeZone only find entries after
 * it has run. readDocLinkMails passes each doclink to createNDLFile, which also overwrites the
 * shared m_strAttachmentPath field. Each method wraps its body in a try/catch that logs through
 * m_objLogFile and does not rethrow, so callers get partial or default results instead of
 * exceptions.
 */
using System;
using System.IO;
using Domino;
using System.Xml.Serialization;
using CheckLDAP;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using TORTEZA.SysMessagingItems;
using System.Data;

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// This class has the code for collecting all NSF data and storing it into respective structure
    /// </summary>
    public partial class NSFReader
    {
        #region :-- readDocLinkMails() :-- 

        /// <summary>
        /// Read the DocLink Mails during NSF migration.
        /// This will read the Inbox folder Mail and will also extract the DocLink attachment
        /// </summary>
        /// <param name="CurDocInbox"></param>
        /// <param name="Subject"></param>
        /// <param name="p_AttachmentPath"></param>
        /// <param name="NDLPathList"></param>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readDocLinkMails(NotesDocument CurDocInbox, string Subject, string p_AttachmentPath, out ArrayList NDLPathList)
        {
            // The doclink fields are declared outside the loop and overwritten on each pass, so
            // only the current link's values are passed to createNDLFile.
            NotesRichTextItem RtDocLinkItemBody;
            NotesRichTextNavigator RtNav = null;
            NotesRichTextDoclink RtDocLink = null;
            string ServerHint = null;
            string DisplayComment = null;
            string DBReplicaID = null;
            string ViewUNID = null;
            string DocUNID = null;
            NDLPathList = null;


            // The out list is created before the try, so the caller always gets a non-null list.
            // It is empty when the body has no doclinks or when reading fails before the first
            // link is added.
            NDLPathList = new ArrayList();

            try
            {
                // If Body is missing or is not rich text, the cast or the CreateNavigator call
                // throws into the outer catch, and the list stays empty.
                RtDocLinkItemBody = (NotesRichTextItem)CurDocInbox.GetFirstItem("Body");
                RtNav = RtDocLinkItemBody.CreateNavigator();

                // FindFirstElement only reports whether any doclink exists. GetFirstElement then
                // fetches the first one, and the navigator's position is the point that
                // GetNextElement advances from.
                bool foundHotspot = RtNav.FindFirstElement(RT_ELEM.RTELEM_TYPE_DOCLINK);

                if (foundHotspot)
                {
                    RtDocLink = (NotesRichTextDoclink)RtNav.GetFirstElement(RT_ELEM.RTELEM_TYPE_DOCLINK);

                    while (RtDocLink != null)
                    {
                        Attachment NDLPath = null;

                        // An empty server hint is written as Local into the .ndl file. Any other
                        // hint is passed through unchanged.
                        if (RtDocLink.ServerHint == "")
                        {
                            ServerHint = "Local";
                        }
                        else
                        {
                            ServerHint = RtDocLink.ServerHint;
                        }

                        DisplayComment = RtDocLink.DisplayComment;
                        DBReplicaID = RtDocLink.DBReplicaID;
                        ViewUNID = RtDocLink.ViewUNID;
                        DocUNID = RtDocLink.DocUNID;

                        //This method using to create 
                        createNDLFile(ServerHint, DBReplicaID, ViewUNID, DocUNID, DisplayComment, p_AttachmentPath, out NDLPath);
                        // createNDLFile gives null when the file could not be written, so only
                        // links that produced a file are listed. A failed link does not stop the
                        // loop.
                        if (NDLPath != null)
                            NDLPathList.Add(NDLPath);

                        try
                        {

                            // The argument 1 asks for the doclink after the current position. The
                            // loop ends when this yields null or throws. A throw is swallowed
                            // without logging, and the links already collected are kept.
                            RtDocLink = (NotesRichTextDoclink)RtNav.GetNextElement(RT_ELEM.RTELEM_TYPE_DOCLINK, 1);
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // The mail subject is logged with the error so the failing document can be found.
                // Entries added before the failure stay in NDLPathList.
                m_objLogFile.LogError("NsfToPstConversion class ->", "readDocLinkMails() : ", exp.Message);
                m_objLogFile.LogDebug("Subject Name :: " + Subject);
            }
        }
        #endregion

        #region  :-- createNDLFile() :--
        /// <summary>
        /// This method is using during NDL Attachment.
        /// This method is using during NDL Migration.
        /// This method is create a NDL AttachmentFile
        /// <param name="ServerHint"></param>
        /// <param name="DBReplicaID"></param>
        /// <param name="ViewUNID"></param>
        /// <param name="DocUNID"></param>
        /// <param name="DisplayComment"></param>
        /// <param name="p_attachmentPath"></param>
        /// <param name="NDLPath"></param>
        /// </summary>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createNDLFile(string ServerHint, string DBReplicaID, string ViewUNID, string DocUNID, string DisplayComment, string p_attachmentPath, out Attachment NDLPath)
        {
            NDLPath = null;
            // Overwrites the shared m_strAttachmentPath field with this call's folder, so after
            // the call it holds the last folder used.
            m_strAttachmentPath = p_attachmentPath;
            string strAttachmentName = null;

            // The Attachment is created before the try and is reset to null in the catch. A
            // non-null result therefore means that every write step finished.
            NDLPath = new Attachment();

            try
            {
                // The file name uses the raw DocUNID, taken before the colon and -ON formatting
                // below. Two links to the same document in one folder therefore map to one file,
                // and the last one written wins.
                strAttachmentName = DocUNID + ".ndl";

                // Inserts a colon after the first 8 characters. For example, a 16-character ID
                // ABCDEFGH12345678 becomes ABCDEFGH:12345678. An ID shorter than 8 characters
                // makes Insert throw, which ends in the catch with a null result.
                DBReplicaID = DBReplicaID.Insert(8, ":");

                // Three inserts split a 32-character UNID into four groups of 8. Each index counts
                // in the already modified string: after the colon at 8, the second group fills
                // 9-16, -ON goes at 17, the third group fills 20-27, and the last colon lands at
                // 28. For example, AAAAAAAABBBBBBBBCCCCCCCCDDDDDDDD becomes
                // AAAAAAAA:BBBBBBBB-ONCCCCCCCC:DDDDDDDD.
                ViewUNID = ViewUNID.Insert(8, ":");
                ViewUNID = ViewUNID.Insert(17, "-ON");
                ViewUNID = ViewUNID.Insert(28, ":");

                // These are the same three inserts as for the view UNID. They must run in this
                // order, because each index assumes the earlier inserts are already in place.
                DocUNID = DocUNID.Insert(8, ":");
                DocUNID = DocUNID.Insert(17, "-ON");
                DocUNID = DocUNID.Insert(28, ":");

                // Path.Combine adds a directory separator between folder and name when the folder
                // does not end with one.
                NDLPath.PathName = Path.Combine(m_strAttachmentPath, strAttachmentName);

                // A StreamWriter built from just a path overwrites an existing file of that name
                // rather than appending to it.
                StreamWriter NDLFile = new StreamWriter(NDLPath.PathName);

                // The file is plain text: an NDL element holding replica, view and note lines,
                // plus the display comment inside a REM element. The comment text is written as
                // is, with no escaping.
                NDLFile.WriteLine("<NDL>");
                NDLFile.WriteLine("<REPLICA " + DBReplicaID + ">");
                NDLFile.WriteLine("<VIEW OF" + ViewUNID + ">");
                NDLFile.WriteLine("<NOTE OF" + DocUNID + ">");
                NDLFile.WriteLine("<REM>" + DisplayComment + "</REM>");
                NDLFile.WriteLine("</NDL>");

                NDLFile.Flush();
                NDLFile.Close();

            }

            catch (Exception e)
            {

                m_objLogFile.LogError(CLASS_NAME, "createNDLFile() :", e.Message);
                // Reset to null so readDocLinkMails leaves this link out of its list. A file
                // already created before the failure is not deleted here.
                NDLPath = null;


            }

        }
        #endregion

        #region :-- GetAllTimeZones() : --

        /// <summary>
        /// This method using to collect all time zones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetAllTimeZones()
        {
            string strMethodName = "getAllTimeZones() :";

            try
            {
                int intKeyCnt = 0;
                // Opens the Windows time zone list under the local machine hive. If the key cannot
                // be opened, OpenSubKey returns null and GetSubKeyNames throws into the catch,
                // leaving the table unfilled.
                using (RegistryKey objRKLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Time Zones"))
                {
                    string[] strSubKeyNames = objRKLocalMachine.GetSubKeyNames();
                    foreach (string strKeyName in strSubKeyNames)
                    {
                        // A new StructTimeZone is built for each subkey. The subkey name becomes
                        // the standard name and the lookup key, the Display value becomes the
                        // display name, and getoffset is called after both are set.
                        StructTimeZone objTimeZone = new StructTimeZone();
                        RegistryKey objRKTimezone = objRKLocalMachine.OpenSubKey(strKeyName);
                        using (objRKTimezone)
                        {
                            // GetValue returns null when a subkey has no Display value, so the
                            // display name can be null.
                            string strDisplayName = (string)objRKTimezone.GetValue("Display");

                            objTimeZone.f_strdisplayname = strDisplayName;
                            objTimeZone.f_strstandardname = strKeyName;
                            objTimeZone.getoffset();

                            // Keyed by the registry subkey name, which is the string
                            // TimezoneConversion looks up. Add throws on an existing key, so a
                            // second call on an already filled table fails at its first zone. Any
                            // exception ends the whole loop, keeping only the zones added before
                            // it.
                            m_objHashTimeZone.Add(strKeyName, objTimeZone);
                        }

                        intKeyCnt++;
                    }
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, exp);
            }
        }
        #endregion

        #region :-- GetFormattedTimeZone() : --

        /// <summary>
        /// This method using to get formatted Timzone from source Timezone
        /// </summary>
        /// <param name="p_strStartTimeZone"></param>
        /// <param name="p_strEndTimeZone"></param>
        /// <param name="p_objAppointment"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetFormattedTimeZone(string p_strStartTimeZone, string p_strEndTimeZone, ref AppointmentItem p_objAppointment)
        {
            string strMethodName = "GetFormattedTimeZone() :";
            // The time zone strings are split on the ZN= marker, and the zone name is taken from
            // the text that follows it.
            string[] strTokens = { "ZN=" };
            string strStartTimeZoneName = string.Empty;
            string strEndTimeZoneName = string.Empty;
            string strTimeZoneType = string.Empty;

            try
            {
                // Both strings must be non-empty. If either is null or empty, the appointment is
                // left untouched.
                if (!string.IsNullOrEmpty(p_strStartTimeZone) && !string.IsNullOrEmpty(p_strEndTimeZone))
                {
                    // RemoveEmptyEntries drops the empty piece before a leading ZN=, so ZN=X
                    // yields one token and is treated as having no name. For example, A ZN=B
                    // splits into the tokens 'A ' and B, and the start name becomes B.
                    string[] strTokenArray = p_strStartTimeZone.Split(strTokens, StringSplitOptions.RemoveEmptyEntries);

                    if (strTokenArray.Length > 1)
                    {
                        // The start name comes from the last token.
                        p_strStartTimeZone = strTokenArray[strTokenArray.Length - 1];
                    }
                    else
                    {
                        p_strStartTimeZone = "";
                    }

                    strTokenArray = null;
                    strTokenArray = p_strEndTimeZone.Split(strTokens, StringSplitOptions.RemoveEmptyEntries);

                    if (strTokenArray.Length > 1)
                    {
                        // The end name comes from the second token rather than the last. With a
                        // single ZN= marker after leading text, the two choices give the same
                        // result.
                        p_strEndTimeZone = strTokenArray[1];
                    }
                    else
                    {
                        p_strEndTimeZone = "";
                    }

                    StructTimeZone objStructTZ = new StructTimeZone();

                    // A name without Standard Time gets it appended before lookup; for example,
                    // Pacific is looked up as Pacific Standard Time. An emptied name is looked up
                    // as ' Standard Time', and a miss returns the default StructTimeZone.
                    if (p_strStartTimeZone.Contains("Standard Time"))
                    {
                        objStructTZ = TimezoneConversion(p_strStartTimeZone);
                    }
                    else
                    {
                        objStructTZ = TimezoneConversion(p_strStartTimeZone + " Standard Time");
                    }

                    // TimeZone, which holds the zone key, is taken from the start side only. The
                    // end side sets just EndTimeZone and EndTimeZoneOffset.
                    p_objAppointment.StartTimeZone = objStructTZ.f_strdisplayname;
                    p_objAppointment.StartTimeZoneOffset = objStructTZ.f_strofsetname;
                    p_objAppointment.TimeZone = objStructTZ.f_strstandardname;

                    if (p_strEndTimeZone.Contains("Standard Time"))
                    {
                        objStructTZ = TimezoneConversion(p_strEndTimeZone);
                    }
                    else
                    {
                        objStructTZ = TimezoneConversion(p_strEndTimeZone + " Standard Time");
                    }

                    p_objAppointment.EndTimeZone = objStructTZ.f_strdisplayname;
                    p_objAppointment.EndTimeZoneOffset = objStructTZ.f_strofsetname;
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, exp);
            }
        }
        #endregion

        #region :-- TimezoneConversion() : --

        /// <summary>
        /// This method using to Get Timezone Conversion structure Instance
        /// </summary>
        /// <param name="p_strTimeZoneName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StructTimeZone TimezoneConversion(string p_strTimeZoneName)
        {
            string strMethodName = "TimezoneConversion() :";
            // This is the result for a miss: a freshly constructed StructTimeZone, so callers
            // never get null back.
            StructTimeZone objStructTZ = new StructTimeZone();

            try
            {
                // Hits occur only after GetAllTimeZones has filled m_objHashTimeZone; before that,
                // every call returns the default. A null name makes ContainsKey throw, and that is
                // logged with the default returned.
                if (m_objHashTimeZone.ContainsKey(p_strTimeZoneName))
                {
                    return ((StructTimeZone)m_objHashTimeZone[p_strTimeZoneName]);
                }

            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, exp);
            }

            return objStructTZ;
        }
        #endregion

        #region :-- SetRecurrence() -- :

        /// <summary>
        /// Set recurrence pattern into recurrence stuct instance
        /// </summary>
        /// <param name="p_objRecurrence"></param>
        /// <param name="p_strRepeatAdjust"></param>
        /// <param name="p_strRepeatForUnit"></param>
        /// <param name="p_intRepeatInterval"></param>
        /// <param name="p_strRepeatUnit"></param>
        /// <param name="p_intOccurrence"></param>
        /// <param name="p_bNoEndDate"></param>
        /// <param name="p_strStartDate"></param>
        /// <param name="p_strEndDates"></param>
        /// <param name="p_intDuration"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetRecurrence(ref Recurrence p_objRecurrence, string p_strRepeatAdjust, string p_strRepeatForUnit, int p_intRepeatInterval, string p_strRepeatUnit,
                                   int p_intOccurrence, bool p_bNoEndDate, string p_strStartDate, string p_strEndDates, int p_intDuration)
        {
            string strMethodName = "SetRecurrence()";

            try
            {
                // The pattern must already be set on p_objRecurrence. This method only fills the
                // matching sub-object and leaves the others as they were. A pattern matching none
                // of the cases changes nothing.
                switch (p_objRecurrence.RecurrencePattern)
                {
                    case RecType.DAILY:

                        // Daily recurrences store the interval, the occurrence count, the
                        // no-end-date flag and the repeat-for unit.
                        Daily objDaily = new Daily();

                        objDaily.Interval = p_intRepeatInterval;
                        objDaily.Occurrence = p_intOccurrence;
                        objDaily.NoEndDate = p_bNoEndDate;
                        objDaily.RepeatforUnit = p_strRepeatForUnit;
                        p_objRecurrence.DailyRecurrence = objDaily;
                        break;

                    case RecType.WEEKLY:

                        Weekly objWeekly = new Weekly();

                        objWeekly.Interval = p_intRepeatInterval;
                        objWeekly.Occurrence = p_intOccurrence;
                        objWeekly.NoEndDate = p_bNoEndDate;
                        objWeekly.RepeatforUnit = p_strRepeatForUnit;
                        // For weekly patterns, the repeat-adjust string is stored as the weekday
                        // list.
                        objWeekly.WeekDays = p_strRepeatAdjust;
                        p_objRecurrence.WeeklyRecurrence = objWeekly;
                        break;
                    case RecType.MONTHLY:
                        Monthly objMonthly = new Monthly();

                        objMonthly.Interval = p_intRepeatInterval;
                        objMonthly.Occurrence = p_intOccurrence;
                        objMonthly.NoEndDate = p_bNoEndDate;
                        objMonthly.RepeatforUnit = p_strRepeatForUnit;

                        // MP selects a weekday-of-month rule and MD a day-of-month rule, and each
                        // stores the repeat-adjust string. Any other unit leaves RecSubType at its
                        // default and stores neither. A null unit throws here, so
                        // MonthlyRecurrence is not assigned.
                        if (p_strRepeatUnit.Equals("MP"))
                        {
                            objMonthly.RecSubType = RecSubType.WEEKDAY;
                            objMonthly.Week_Day = p_strRepeatAdjust;
                        }
                        else if (p_strRepeatUnit.Equals("MD"))
                        {
                            objMonthly.RecSubType = RecSubType.MONTH;
                            objMonthly.DayOfMonth = p_strRepeatAdjust;
                        }

                        p_objRecurrence.MonthlyRecurrence = objMonthly;

                        break;
                    case RecType.YEARLY:
                        Yearly objYearly = new Yearly();

                        objYearly.Interval = p_intRepeatInterval;
                        objYearly.Occurrence = p_intOccurrence;
                        objYearly.NoEndDate = p_bNoEndDate;
                        objYearly.RepeatforUnit = p_strRepeatForUnit;
                        // Yearly recurrences always get RecSubType.NONE, and the repeat-adjust
                        // string is not used.
                        objYearly.RecSubType = RecSubType.NONE;
                        p_objRecurrence.YearlyRecurrence = objYearly;
                        break;
                    case RecType.CUSTOM:
                        Custom objCustom = new Custom();
                        // Custom recurrences keep only the start and end date strings and the
                        // duration. The interval, occurrence count and end flag are ignored.
                        objCustom.RepeatStartDates = p_strStartDate;
                        objCustom.RepeatEndDates = p_strEndDates;
                        objCustom.Duration = p_intDuration;
                        p_objRecurrence.CustomRecurrence = objCustom;
                        break;
                }
            }
            catch (Exception exp)
            {

                m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Main Method] :", exp);
            }
        }
        #endregion

        #region :-- calculateTimeDuration() :--

        /// <summary>
        /// This method using to calculate time duration between Start date and End date.
        /// </summary>
        /// <param name="p_objStartDate"></param>
        /// <param name="p_objEndDate"></param>
        /// <param name="Duration"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void calculateTimeDuration(DateTime p_objStartDate, DateTime p_objEndDate, out int Duration)
        {
            // Set before the try so the out value is 0 when the calculation fails.
            Duration = 0;
            string strMethodName = "calculateTimeDuration()";

            try
            {
                TimeSpan objTimeSpan = p_objEndDate.Subtract(p_objStartDate);

                // Convert.ToInt32 rounds the fractional minutes to the nearest whole number, with
                // halves going to even. It throws OverflowException outside the Int32 range; for
                // example, DateTime.MinValue to DateTime.MaxValue is about 5.3 billion minutes.
                // That case is logged and leaves Duration at 0.
                Duration = Convert.ToInt32(objTimeSpan.TotalMinutes);

                // A negative span, where end is before start, is subtracted from one day. For
                // example, end 01:00 and start 03:00 on the same day give -120, then 1440 - 120 =
                // 1320. If end is more than a day before start, the result stays negative.
                if (Duration < 0)
                {
                    Duration = Math.Abs(Duration);
                    Duration = 1440 - Duration;

                }

            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, exp);
            }

        }
        #endregion

        #region :-- addToDoTableData() : --

        /// <summary>
        /// This method using to todo data
        /// </summary>
        /// <param name="p_objTodoDoc"></param>
        /// <param name="p_strAttachPath"></param>
        /// <param name="p_objFolderID"></param>
        /// <returns></returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TaskItem addToDoTableData(NotesDocument p_objTodoDoc, string p_strAttachPath, FolderID p_objFolderID)
        {
            #region :-- PropertyNames : -- (only for reference)

            /*
            Attachment
            Body
            Categories
            ClientDeletedRecurSet
            ClientSupportsAltName
            ConfirmDelivery (Max num 1)
            DefaultMailSaveOptions
            dispDuplicateEntry
            dispReadRepeatDateList
            dispRepeatAdjust
            dispRepeatDateList
            dispRepeatText
            dspAlarmDays
            dspDueDate
            dspGroupOwnership
            dspHistory
            dspOptions
            DueDate1
            DueDate_1
            Encrypt (Max num 1)
            ExcludeFromView
            Form (Max num 1)*
            From (Max num 1)
            GUID
            HistoryEntry (Max num 1)
            Importance (Max num 1)
            ImportanceLabel (Max num 1)
            Location (Max num 1)
            MailOptions (Max num 1)
            MessageID
            NamePreference
            Origin
            OriginalAssistMailFlag
            OriginalReplicaID
            OriginalSentToAssistantName
            Priority
            Readers
            ReplicaID
            ReplyWith
            RequestCertificate
            RequestForReply (Max num 1)
            Reserved
            ReturnReceiptOption
            SaveOptions
            Sign
            SMTPKeepNotesItems
            StartDate1
            StartDate_1
            Subject (Max num 1)
            Type
            UniqueOID
            UniqueOIDTimeDate
            Importance_1
            $AlarmNextOccurance
            $AlarmNextOccuranceDST
            $UpdatedBy
            $AssistFlag
            $Revisions
            ChairUNID
            RequiredUNID
            OptionalUNID
            $AlarmLastRemoteUpdate
            $AlarmLastRemoteUpdateDST
            $AttachmentModifyTime
            $AttachmentModifyTime_1
            Status
            DisplayStatus
            DueState
            AltChair
            Chair
            ApptUNID
            xPriority
            $Host
            $AlarmOffset
            $AlarmOffset_DST
            $StartDateTime
            InetBlindCopyTo
            EnterBlindCopyTo
            InetCopyTo
            EnterCopyTo
            InetSendTo
            EnterSendTo
            CORPORATE_ID
            DUE_DATETIME
            DUE_DATETIME_dt_0
            DUE_DATETIME_dt_1
            TaskType
            ExternalDocID
            PU_STATE
            ACCESS_LOCK
            CompleteDateTime
            COMPLETEDDATETIME
            STARTDATETIME
            STARTDATETIME_dt_0
            STARTDATETIME_dt_1
            AssignedUNID
            $AlarmSendDailySummary
            $AlarmLastNotify
            $AlarmLastNotifyDST
            RequiredOptionalComputed
            Comments
            Alarm
            $Alarm
            Alarms
            $AreaType
            AssignedTo
            AssignedFlag
            AutoUpdateCompleted
            AutoFile
            AutoNotify
            AutoRemove
            CategorizeBy
            CategorizeSort
            CheckedCLFlag
            Company
            CompletedByUNID
            PU_CPUSED
            PU_CLASS
            PU_NAME
            PU_ORIGAPPTUNID
            PU_TIMESTAMP
            PU_VERSION
            RepeatAdjust
            RepeatCount
            RepeatUnit
            RepeatDates
            RepeatDayOfMonth
            RepeatDayOfMonthOption
            RepeatDays
            RepeatMonth
            RepeatWeek
            RepeatWeeks
            RepeatNoEndDate
            RepeatsForUnit
            SentToAssistantName
            ToDoCategory
            ToDoSubCategory
            $AlarmIcalTriggerString
            AutoProcessed
            PresetFields
            ConfirmationProxy
            ConfirmDeliveryAddress
            ConvertTime
            ConvertTime_1
            ConvertTime_2
            ConvertTime_3
            Date_1
            dispInheritSecFlag
            dispParticipants
            dispOptionalParticipants
            DoNotDelete
            Expires
            Folder_Option
            FolderPurge
            FYI
            IncludeAttachment
            xImportBody
            ListSortOrder
            MailOptionsFolder
            Maintain_LTMH
            noSendToDirectory
            Options
            Profile
            PriorityFlag
            Profile
            ProfileDescription
            Recipient1
            Recipients1
            RecipientUNIDs1
            ReminderSet
            RemovalUNID
            RepeatType
            RFC822items
            RFC822PlainText
            RFC822Text
            ScheduleFlag
            SenderRFC822Address
            SendTo
            SentTo
            $Seq
            $SeqTime
            SignFlag
            StartDate
            StorageOption
            Title
            To
            xPriority
            $PublicAccess
             */
            #endregion

            string strMethodName = "addToDoTableData()";

            // Stays null unless Form names a task, so callers get null for other documents and for
            // failures before the item is created.
            TaskItem objTaskItem = null;

            TaskID objTaskID = null;

            try
            {
                // Notes item values are read as object arrays, and the first element of Form
                // decides whether the document is mapped at all.
                string strItemForm = ((object[])p_objTodoDoc.GetItemValue("Form"))[0].ToString();

                // The comparison is on the lower-cased value, so Task, TASK and TaskNotice all
                // qualify.
                if (strItemForm.ToLower() == "task" || strItemForm.ToLower() == "tasknotice")
                {
                    objTaskItem = new TaskItem();
                    objTaskItem.m_objCustomPropertiesHash = new Hashtable();
                    objTaskID = new TaskID();

                    objTaskID.m_objFolderID = p_objFolderID;
                    // The document's NoteID becomes the task ID, which is also passed to
                    // getAttachments below.
                    objTaskID.strTaskID = p_objTodoDoc.NoteID;

                    objTaskItem.Task_ID = objTaskID;
                    objTaskItem.m_objIPMClassType = IPMClassType.TASK;

                    // FolderPath is set to the database file name, a backslash and the view name
                    // only when the document came through a view; otherwise it stays unset.
                    if (p_objTodoDoc.ParentView != null)
                        objTaskItem.FolderPath = p_objTodoDoc.ParentDatabase.FileName + "\\" + p_objTodoDoc.ParentView.Name;
                    objTaskItem.Body = ((object[])p_objTodoDoc.GetItemValue("Body"))[0].ToString();
                    objTaskItem.Subject = ((object[])p_objTodoDoc.GetItemValue("Subject"))[0] as string;
                    // Each address item passes through checkLDAPAddress on m_objSetSMTPFormat.
                    // Only the first value of each item is used, so multi-valued recipient lists
                    // contribute just their first entry.
                    objTaskItem.CC = m_objSetSMTPFormat.checkLDAPAddress(((object[])p_objTodoDoc.GetItemValue("CopyTo"))[0] as string);
                    objTaskItem.To = m_objSetSMTPFormat.checkLDAPAddress(((object[])p_objTodoDoc.GetItemValue("SendTo"))[0] as string);
                    objTaskItem.SenderName = m_objSetSMTPFormat.checkLDAPAddress(((object[])p_objTodoDoc.GetItemValue("From"))[0] as string);
                    objTaskItem.BCC = m_objSetSMTPFormat.checkLDAPAddress(((object[])p_objTodoDoc.GetItemValue("BlindCopyTo"))[0] as string);


                    #region :--Reading Importance field and set it to priority

                    // Importance has its own try, so a bad value is logged and the rest of the
                    // task is still read.
                    try
                    {
                        string strImpValue = ((object[])p_objTodoDoc.GetItemValue("Importance"))[0] as string;

                        if (!string.IsNullOrEmpty(strImpValue))
                        {
                            // Notes values 1, 2 and 3 map to 2, 1 and 0 for both Importance and
                            // Priority; for example, 1 gives 2. Any other non-empty value, and an
                            // empty value, sets Importance to 1 and leaves Priority unset.
                            switch (strImpValue)
                            {

                                case "1": objTaskItem.Importance = 2;
                                    objTaskItem.Priority = 2;
                                    break;
                                case "2": objTaskItem.Importance = 1;
                                    objTaskItem.Priority = 1;
                                    break;
                                case "3": objTaskItem.Importance = 0;
                                    objTaskItem.Priority = 0;
                                    break;
                                default:
                                    objTaskItem.Importance = 1;
                                    break;
                            }
                        }
                        else
                        {
                            objTaskItem.Importance = 1;
                        }

                    }
                    catch (Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Importance] :", exp);
                    }
                    #endregion :-

                    #region :-- Reading Task Type field and set it to Custom Properties --:

                    string strTaskType = ((object[])p_objTodoDoc.GetItemValue("TaskType"))[0] as string;
                    // TaskType is kept as a custom property, and a null value is stored under that
                    // key as null.
                    objTaskItem.m_objCustomPropertiesHash.Add("TaskType", strTaskType);

                    #endregion : --

                    #region **--Reading Chair field--**
                    var Chair = ((object[])p_objTodoDoc.GetItemValue("Chair"))[0];
                    #endregion

                    #region **--Reading AltChair field--**
                    var AltChair = ((object[])p_objTodoDoc.GetItemValue("AltChair"))[0];
                    #endregion

                    #region **--Reading ApptUNID field--**
                    var ApptUNID = ((object[])p_objTodoDoc.GetItemValue("ApptUNID"))[0];
                    #endregion


                    #region :--Reading Categories field and set it to Categories

                    string strCategories = "";
                    // Codes H, V, P, C, PC and T are expanded to names, other values are kept as
                    // written, and non-empty values are joined with commas. For example, H, Work,
                    // PC gives Holiday,Work,Phone Calls.
                    if (((object[])p_objTodoDoc.GetItemValue("Categories")).Length > 0)
                    {
                        string strFirstCategory = ((object[])p_objTodoDoc.GetItemValue("Categories"))[0] as string;

                        string strCat = "";
                        // Expansion runs only when the first value is non-empty. Otherwise the
                        // first value itself, null or empty, becomes the result, even when later
                        // values exist.
                        if (!string.IsNullOrEmpty(strFirstCategory))
                        {
                            for (int intCatLoopCnt = 0; intCatLoopCnt < ((object[])p_objTodoDoc.GetItemValue("Categories")).Length; intCatLoopCnt++)
                            {
                                strCat = ((object[])p_objTodoDoc.GetItemValue("Categories"))[intCatLoopCnt] as string;

                                if (!string.IsNullOrEmpty(strCat))
                                {
                                    switch (strCat)
                                    {
                                        case "H":
                                            strCat = "Holiday";
                                            break;
                                        case "V":
                                            strCat = "Vacation";
                                            break;
                                        case "P":
                                            strCat = "Projects";
                                            break;
                                        case "C":
                                            strCat = "Clients";
                                            break;
                                        case "PC":
                                            strCat = "Phone Calls";
                                            break;
                                        case "T":
                                            strCat = "Travel";
                                            break;
                                    }

                                    strCategories = strCategories + strCat + ",";
                                }
                            }

                            if (!string.IsNullOrEmpty(strCategories))
                            {
                                // Removes the trailing comma left by the loop.
                                strCategories = strCategories.Remove((strCategories.Length - 1));
                            }
                            else
                            {
                                strCategories = "";
                            }
                        }
                        else
                        {
                            strCategories = ((object[])p_objTodoDoc.GetItemValue("Categories"))[0] as string;
                        }

                    }
                    // Categories is an empty string when the item has no values.
                    objTaskItem.Categories = strCategories;

                    #endregion :--

                    #region :--Reading Alarm field and set it to ReminderSet
                    // ReminderSet is true only for the exact string 1. A null first value makes
                    // Equals throw, which ends the mapping through the outer catch, and the item
                    // is returned filled up to this step.
                    string strAlarms = ((object[])p_objTodoDoc.GetItemValue("Alarms"))[0] as string;

                    if (strAlarms.Equals("1"))
                    {
                        objTaskItem.ReminderSet = true;
                    }
                    else
                    {
                        objTaskItem.ReminderSet = false;
                    }

                    string strAlarmOffset = string.Empty;
                    int intOffset = 0;
                    if (objTaskItem.ReminderSet)
                    {
                        // A DBNull first value marks an unset offset. In that case, or for an
                        // empty string, the offset stays 0.
                        if (!((object[])p_objTodoDoc.GetItemValue("$AlarmOffset"))[0].Equals(DBNull.Value))
                        {
                            strAlarmOffset = ((object[])p_objTodoDoc.GetItemValue("$AlarmOffset"))[0].ToString();
                            if (!string.IsNullOrEmpty(strAlarmOffset))
                            {
                                strAlarmOffset = strAlarmOffset.Trim();
                                // Non-integer text such as 1.5 makes Convert.ToInt32 throw, and
                                // that failure also goes to the outer catch.
                                intOffset = Convert.ToInt32(strAlarmOffset);
                            }
                        }


                        int intAlarmOffset = 0;
                        // The sign is dropped, so offsets of -15 and 15 both give a 15-minute
                        // reminder.
                        if (intOffset < 0)
                        {
                            intAlarmOffset = Math.Abs(intOffset);
                        }
                        else
                        {
                            intAlarmOffset = Math.Abs(intOffset);
                        }

                        objTaskItem.ReminderMinutesBeforeStart = intAlarmOffset;
                    }

                    #endregion :--

                    #region :--Reading Other Notes Specific Properties

                    var ClientSupportsAltName = ((object[])p_objTodoDoc.GetItemValue("ClientSupportsAltName"))[0];

                    var DefaultMailSaveOptions = ((object[])p_objTodoDoc.GetItemValue("DefaultMailSaveOptions"))[0];

                    var dispDuplicateEntry = ((object[])p_objTodoDoc.GetItemValue("dispDuplicateEntry"))[0];

                    var dispReadRepeatDateList = ((object[])p_objTodoDoc.GetItemValue("dispReadRepeatDateList"))[0];

                    var dispRepeatAdjust = ((object[])p_objTodoDoc.GetItemValue("dispRepeatAdjust"))[0];

                    var dispRepeatDateList = ((object[])p_objTodoDoc.GetItemValue("dispRepeatDateList"))[0];

                    var dispRepeatText = ((object[])p_objTodoDoc.GetItemValue("dispRepeatText"))[0];

                    var dspAlarmDays = ((object[])p_objTodoDoc.GetItemValue("dspAlarmDays"))[0];

                    var dspGroupOwnership = ((object[])p_objTodoDoc.GetItemValue("dspGroupOwnership"))[0];

                    var dspGroupOwnership_1 = ((object[])p_objTodoDoc.GetItemValue("dspGroupOwnership_1"))[0];

                    var DspHistory = ((object[])p_objTodoDoc.GetItemValue("DspHistory"))[0];

                    var dspOptions = ((object[])p_objTodoDoc.GetItemValue("dspOptions"))[0];

                    var DueDate1 = ((object[])p_objTodoDoc.GetItemValue("DueDate1"))[0];

                    var DueDate_1 = ((object[])p_objTodoDoc.GetItemValue("DueDate_1"))[0];

                    var Encrypt = ((object[])p_objTodoDoc.GetItemValue("Encrypt"))[0];

                    var ExcludeFromView = ((object[])p_objTodoDoc.GetItemValue("ExcludeFromView"))[0];

                    var EnterBlindCopyTo = ((object[])p_objTodoDoc.GetItemValue("EnterBlindCopyTo"))[0];

                    var EnterCopyTo = ((object[])p_objTodoDoc.GetItemValue("EnterCopyTo"))[0];

                    var EnterSendTo = ((object[])p_objTodoDoc.GetItemValue("EnterSendTo"))[0];

                    var InetBlindCopyTo = ((object[])p_objTodoDoc.GetItemValue("InetBlindCopyTo"))[0];

                    var InetCopyTo = ((object[])p_objTodoDoc.GetItemValue("InetCopyTo"))[0];

                    var InetSendTo = ((object[])p_objTodoDoc.GetItemValue("InetSendTo"))[0];

                    var LanguagePreference = ((object[])p_objTodoDoc.GetItemValue("LanguagePreference"))[0];

                    var MailOptions = ((object[])p_objTodoDoc.GetItemValue("MailOptions"))[0];

                    var NamePreference = ((object[])p_objTodoDoc.GetItemValue("NamePreference"))[0];

                    var Sign = ((object[])p_objTodoDoc.GetItemValue("Sign"))[0];

                    var SMTPKeepNotesItems = ((object[])p_objTodoDoc.GetItemValue("SMTPKeepNotesItems"))[0];

                    var StartDate1 = ((object[])p_objTodoDoc.GetItemValue("StartDate1"))[0];

                    var StartDate_1 = ((object[])p_objTodoDoc.GetItemValue("StartDate_1"))[0];

                    var Importance_1 = ((object[])p_objTodoDoc.GetItemValue("Importance_1"))[0];


                    #endregion

                    #region **--Reading DisplayStatus field--**
                    var DisplayStatus = ((object[])p_objTodoDoc.GetItemValue("DisplayStatus"))[0];
                    #endregion

                    #region :--Reading and Set Status

                    // DueState 0 and 1 map to NotStarted, 2 to InProgress, 9 to Completed, and any
                    // other value to NotStarted. A null or empty value counts as 0.
                    int intDueState = 0;

                    if (((object[])p_objTodoDoc.GetItemValue("DueState"))[0] != null && ((object[])p_objTodoDoc.GetItemValue("DueState"))[0].ToString() != "")
                    {
                        // Convert.ToInt32 accepts numbers or integer text. Other text throws into
                        // the outer catch, leaving Status and the fields after it unset.
                        intDueState = Convert.ToInt32(((object[])p_objTodoDoc.GetItemValue("DueState"))[0]);
                    }

                    switch (intDueState)
                    {
                        case 0:
                        case 1:
                            objTaskItem.Status = Status.NotStarted;
                            break;
                        case 9:
                            objTaskItem.Status = Status.Completed;
                            break;
                        case 2:
                            objTaskItem.Status = Status.InProgress;
                            break;
                        default:
                            objTaskItem.Status = Status.NotStarted;
                            break;
                    }
                    #endregion :--

                    #region :--Reading Date Fields

                    DateTime objStartDate = DateTime.MinValue;
                    // Each date comes from readDates with the item name. StartDate, EndDate and
                    // COMPLETEDDATETIME are copied straight onto the task.
                    objStartDate = readDates(p_objTodoDoc, "StartDate");
                    objTaskItem.StartDate = objStartDate;

                    DateTime objStartDateTime = DateTime.MinValue;
                    objStartDateTime = readDates(p_objTodoDoc, "STARTDATETIME");

                    DateTime objAppendStartTime = DateTime.MinValue;
                    objAppendStartTime = readDates(p_objTodoDoc, "AppendStartTime");

                    DateTime objEndDate = DateTime.MinValue;
                    objEndDate = readDates(p_objTodoDoc, "EndDate");
                    objTaskItem.EndDate = objEndDate;

                    DateTime objAppendEndTime = DateTime.MinValue;
                    objAppendEndTime = readDates(p_objTodoDoc, "AppendEndTime");

                    DateTime objDueDate = DateTime.MinValue;
                    objDueDate = readDates(p_objTodoDoc, "DueDate");
                    objTaskItem.DueDate = objDueDate;

                    // When DueDate yields DateTime.MinValue, DueDateTime is read instead. Its
                    // result replaces DueDate even when it is MinValue too.
                    if (objDueDate == DateTime.MinValue)
                    {
                        DateTime objDueDateTime = DateTime.MinValue;
                        objDueDateTime = readDates(p_objTodoDoc, "DueDateTime");
                        objTaskItem.DueDate = objDueDateTime;
                    }

                    DateTime objCompletedDateTime = DateTime.MinValue;
                    objCompletedDateTime = readDates(p_objTodoDoc, "COMPLETEDDATETIME");
                    objTaskItem.DateCompleted = objCompletedDateTime;

                    #endregion :--

                    #region :--Read Attachment


                    ArrayList lstAttachments = null;


                    // Attachments are gathered only when the document has a $File item.
                    if (p_objTodoDoc.HasItem("$File"))
                    {
                        object[] items = p_objTodoDoc.Items as object[];
                        // getAttachments runs only when the first entry of the document's Items
                        // array is a NotesItem.
                        var objFirstItem = items[0] as NotesItem;

                        if (objFirstItem != null)
                        {
                            lstAttachments = getAttachments(p_objTodoDoc, p_strAttachPath, p_objFolderID.m_strFolderID, p_objFolderID.m_objMailboxId.m_strMailboxID, objTaskID.strTaskID, IPMClassType.TASK);
                        }
                        // When getAttachments was skipped or returned no entries,
                        // ReadDXLClass.SaveAttachment is tried with the session and the same
                        // folder.
                        if (lstAttachments == null || lstAttachments.Count == 0)
                        {
                            ReadDXLClass objReadDXLClass = new ReadDXLClass();
                            lstAttachments = objReadDXLClass.SaveAttachment(m_lotusNotesSession, p_objTodoDoc, p_strAttachPath, "");
                        }
                    }

                    // Attachments stays null when the document has no $File item.
                    objTaskItem.Attachments = lstAttachments;

                    #endregion

                }
            }
            catch (Exception exp)
            {
                // An exception after the item is created still returns that item, filled only up
                // to the failing step. A failure before that returns null.
                m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Main Method] :", exp);
            }
            finally
            {
                // Forces a full garbage collection after every call, including calls for non-task
                // documents and calls that failed.
                GC.Collect();
            }
            return objTaskItem;
        }
        #endregion
    }
}
