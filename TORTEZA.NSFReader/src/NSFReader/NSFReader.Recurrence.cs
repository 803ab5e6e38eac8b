/*
 * Translates the repeat items of a Domino calendar NotesDocument into a Recurrence object for
 * daily, weekly, monthly-by-date, monthly-by-day, yearly and custom patterns. Each create method
 * reads string items through readAttribute, sets the pattern type and interval, and flattens the
 * RepeatDates item into a comma-joined string of DateTime.ToString values. Later steps count those
 * values or parse them back to find occurrences and end dates. A RepeatHow of "F" sets EndAfter
 * and derives a count or end date from RepeatFor and RepeatForUnit, while "U" only sets EndBy. The
 * caller must fill RecurrenceStartDate first, because daily and yearly code derive values from it,
 * and every method logs and swallows exceptions, leaving the Recurrence filled only up to the
 * failing step.
 */
using System ;
using System.Collections ;
using Domino ;
using System.Runtime.CompilerServices ;
using TORTEZA.Logger;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.NSFReader
{
     public partial class NSFReader
    {
        #region Methods
        #region DailyRecurrence

        /// <summary>
        /// Fills the daily pattern with its interval. For a counted end ("F") it also sets either
        /// an occurrence count or an end date computed from RepeatFor, chosen by RepeatForUnit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createDailyReccurrance(ref Recurrence p_objReccurence, NotesDocument p_objCalendarDoc)
        {
            string RepeatInterval = "";
            string strRepeatForUnit = "";
            string strRepeatHow = "";
            int RepeatFor = 0;
            // intDayDiff holds the negated interval; the W, M and Y cases add it so the end date
            // lands interval days before start plus the RepeatFor span.
            int intDayDiff = 0;
            DateTime ReadDateTime = DateTime.MinValue;
            DateTime RecurrenceStartDate = DateTime.MinValue;
            try
            {
                // Each item is read twice, once for the null test and once for the value; a null
                // result keeps the empty-string default, which the later string comparisons rely
                // on.
                if (readAttribute(p_objCalendarDoc, "RepeatInterval") != null)
                    RepeatInterval = readAttribute(p_objCalendarDoc, "RepeatInterval");
                if (readAttribute(p_objCalendarDoc, "RepeatUnit") != null)
                    readAttribute(p_objCalendarDoc, "RepeatUnit");
                if (readAttribute(p_objCalendarDoc, "RepeatForUnit") != null)
                    strRepeatForUnit = readAttribute(p_objCalendarDoc, "RepeatForUnit");
                if (readAttribute(p_objCalendarDoc, "RepeatHow") != null)
                    strRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow");
              
                // ReadDateTime is overwritten by the RepeatDates loop; RecurrenceStartDate keeps
                // the caller's start as the base for the W, M and Y end-date arithmetic.
                ReadDateTime = p_objReccurence.RecurrenceStartDate;
                RecurrenceStartDate = p_objReccurence.RecurrenceStartDate;
                p_objReccurence.RecurreneType = RecType.Daily.ToString();
                p_objReccurence.RecurrencePattern = RecType.Daily;
              
                // An empty interval leaves DailyRecurrence.Interval untouched and intDayDiff at 0;
                // a non-numeric one makes Convert.ToInt32 throw, so the catch logs it and nothing
                // after this point is set. Zero is stored as 1; interval 2 gives Interval 2 and
                // intDayDiff -2.
                if (!String.IsNullOrEmpty(RepeatInterval))
                {
                    if (Convert.ToInt32(RepeatInterval) != 0)
                    {
                        p_objReccurence.DailyRecurrence.Interval = Convert.ToInt32(RepeatInterval);
                        intDayDiff = Convert.ToInt32(RepeatInterval);
                        intDayDiff = intDayDiff * (-1);
                    }
                    else
                    {
                        p_objReccurence.DailyRecurrence.Interval = 1;
                        intDayDiff = -1;
                    }
                }
                string[] arrRepeatDates = null;
                string strRepeatDates = "";
                    // read all the repeatdates 
                for (int i = 0; i < ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length; i++)
                {
                    // GetItemValue is called and cast to object[] on each pass, so the item must
                    // hold an array whose entries unbox as DateTime; any other entry type throws
                    // InvalidCastException into the catch. DateTime.MinValue entries are skipped.
                    ReadDateTime = (System.DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[i];
                    if (ReadDateTime != DateTime.MinValue)
                        strRepeatDates = strRepeatDates + ReadDateTime.ToString() + ",";
                }
                // TrimEnd drops the final separator and RemoveEmptyEntries turns an empty string
                // into a zero-length array, so arrRepeatDates is never null after this.
                strRepeatDates = strRepeatDates.TrimEnd(new char[] { ',' });
                arrRepeatDates = strRepeatDates.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (strRepeatHow == "F")
                {
                    // Only the first value of the RepeatFor item is used; Convert.ToInt32 rounds a
                    // fractional double instead of truncating it.
                    RepeatFor = Convert.ToInt32(((object[])p_objCalendarDoc.GetItemValue("RepeatFor"))[0]);
                    int iDays = 0;
                    switch (strRepeatForUnit)
                    {
                        // D: with RepeatFor above zero the count is the number of stored repeat
                        // dates, falling back to RepeatFor when none were stored; with RepeatFor
                        // zero or less Occurrence is not set. The else pairs with the inner if.
                        case "D":
                            if (RepeatFor > 0 && arrRepeatDates!=null)
                                if (arrRepeatDates.Length > 0)
                                    p_objReccurence.DailyRecurrence.Occurrence = arrRepeatDates.Length;
                                else
                                    p_objReccurence.DailyRecurrence.Occurrence = RepeatFor;
                            break;
                        // W: end date = start + RepeatFor weeks + intDayDiff, so a start on day 1
                        // with RepeatFor 2 and interval 1 ends on day 1 + 14 - 1 = day 14.
                        case "W":
                            iDays = RepeatFor * 7;
                            RecurrenceStartDate = RecurrenceStartDate.AddDays(iDays);
                            RecurrenceStartDate = RecurrenceStartDate.AddDays(intDayDiff);
                            p_objReccurence.RecurrenceEndDate = RecurrenceStartDate;
                            break;
                        // M: AddMonths clamps to the last valid day of the target month before the
                        // negative offset is applied; a start on the 10th with RepeatFor 3 and
                        // interval 1 ends on the 9th three months later.
                        case "M":
                            RecurrenceStartDate = RecurrenceStartDate.AddMonths(RepeatFor);
                            RecurrenceStartDate = RecurrenceStartDate.AddDays(intDayDiff);
                            p_objReccurence.RecurrenceEndDate = RecurrenceStartDate;
                            break;
                        // Y: same as M with AddYears; a 29 February start moves to the 28th in a
                        // non-leap target year before the offset.
                        case "Y":
                            RecurrenceStartDate = RecurrenceStartDate.AddYears(RepeatFor);
                            RecurrenceStartDate = RecurrenceStartDate.AddDays(intDayDiff);
                            p_objReccurence.RecurrenceEndDate = RecurrenceStartDate;
                            break;

                    }
                    // EndAfter is set for every F record, including units the switch does not
                    // match, which then get neither a count nor an end date.
                    p_objReccurence.DailyRecurrence.EndAfter = true;
                }
                else if (strRepeatHow == "U")
                {
                    // U only flags EndBy; no end date is computed here, so RecurrenceEndDate keeps
                    // the value it had before the call.
                    p_objReccurence.DailyRecurrence.EndBy = true;
                }

            }
            catch (System.Exception exp)
            {
                // Logs with the method name and does not rethrow, so the caller cannot tell from
                // the return that the Recurrence is incomplete.
                m_objLogFile.LogError(CLASS_NAME, "createDailyReccurrance", exp);
            }
        }
        #endregion
        #region CustomRecurrence
        /// <summary>
        /// Marks the recurrence as custom and replaces CustomRecurrence with a new Custom, then
        /// stores the first StartDateTime and EndDateTime values as strings; RepeatDates is not
        /// read here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setCustomReccurrance(ref Recurrence p_objReccurence, NotesDocument p_objCalendarDoc)
        {
            try
            {
                p_objReccurence.RecurrencePattern = RecType.Custom;
                p_objReccurence.CustomRecurrence = new Custom();
                // Both items are read before either is stored, so a cast failure on either leaves
                // the new Custom object with neither string set.
                System.DateTime repeatStartDate = (System.DateTime)((object[])p_objCalendarDoc.GetItemValue("StartDateTime"))[0];
                System.DateTime repeatEndDate = (System.DateTime)((object[])p_objCalendarDoc.GetItemValue("EndDateTime"))[0];
                // MinValue acts as the skip marker, as in the RepeatDates loops; the stored text
                // uses the current culture's DateTime.ToString format.
                if (repeatStartDate != DateTime.MinValue)
                {
                    p_objReccurence.CustomRecurrence.RepeatStartDates = repeatStartDate.ToString();
                }
                if (repeatEndDate != DateTime.MinValue)
                {
                    p_objReccurence.CustomRecurrence.RepeatEndDates = repeatEndDate.ToString();
                }
            }
            catch (System.Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "setCustomReccurrance", exp);
            }
        }
        #endregion
        #region MonthlyRecurrence

        /// <summary>
        /// Fills the monthly pattern keyed by day of month (Day_Month). It sets the interval and
        /// copies the RepeatAdjust blocks into DayOfMonth; for a counted end it uses the last
        /// stored repeat date as RecurrenceEndDate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createMonthlybyDate(ref Recurrence p_objReccurence, NotesDocument p_objCalendarDoc)
        {
            string RepeatInterval = "";
            string RepeatUnit = "";
            string strRepeatForUnit = "";
            string strRepeatHow = "";
            string strRepeatAdjust = "";
            int RepeatFor = 0;
            int intDayDiff = 0;
            DateTime ReadDateTime = DateTime.MinValue;
            DateTime RecurrenceStartDate = DateTime.MinValue;

            try
            {
                if (readAttribute(p_objCalendarDoc, "RepeatInterval") != null)
                    RepeatInterval = readAttribute(p_objCalendarDoc, "RepeatInterval");
                if (readAttribute(p_objCalendarDoc, "RepeatUnit") != null)
                    RepeatUnit = readAttribute(p_objCalendarDoc, "RepeatUnit");
                if (readAttribute(p_objCalendarDoc, "RepeatForUnit") != null)
                    strRepeatForUnit = readAttribute(p_objCalendarDoc, "RepeatForUnit");
                if (readAttribute(p_objCalendarDoc, "RepeatHow") != null)
                    strRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow");
                if (readAttribute(p_objCalendarDoc, "RepeatAdjust") != null)
                    strRepeatAdjust = readAttribute(p_objCalendarDoc, "RepeatAdjust");

                ReadDateTime = p_objReccurence.RecurrenceStartDate;
                RecurrenceStartDate = p_objReccurence.RecurrenceStartDate;
                p_objReccurence.m_RecurrencePattern = RecType.Monthly;
                p_objReccurence.RecurrencePattern = RecType.Monthly;
                p_objReccurence.MonthlyRecurrence.RecSubType = RecSubType.Day_Month;


                // Same interval rule as the daily pattern: empty leaves Interval unchanged, zero
                // becomes 1, any other number is used as is.
                if (!String.IsNullOrEmpty(RepeatInterval))
                {
                    if (Convert.ToInt32(RepeatInterval) != 0)
                    {
                        p_objReccurence.MonthlyRecurrence.Interval = Convert.ToInt32(RepeatInterval);
                        intDayDiff = Convert.ToInt32(RepeatInterval);
                        intDayDiff = intDayDiff * (-1);
                    }
                    else
                    {
                        p_objReccurence.MonthlyRecurrence.Interval = 1;
                        intDayDiff = -1;
                    }
                }

                string[] arrSplitRepeatDates = null;
                string[] splitWeek_Day = null;
                string day=null;
                string weekday=null;
                // Each ;-separated RepeatAdjust block is appended to DayOfMonth with a trailing
                // ';', whether or not it splits into two parts on '.'; input 1;15 adds 1;15 after
                // the final trim. The text is appended to whatever DayOfMonth already holds, and a
                // null start concatenates as empty.
                if (!string.IsNullOrEmpty(strRepeatAdjust))
                {                   
                    string[] arrStrMultScheduleBlocks = strRepeatAdjust.Split(';');
                    foreach (string strSchedBlock in arrStrMultScheduleBlocks)
                    {
                        splitWeek_Day = strSchedBlock.Split('.');
                        if (splitWeek_Day.Length == 2)
                        {
                            day = splitWeek_Day[0];
                            weekday = splitWeek_Day[1];
                            p_objReccurence.MonthlyRecurrence.DayOfMonth = p_objReccurence.MonthlyRecurrence.DayOfMonth + strSchedBlock + ";";
                        }
                        else
                        {
                            p_objReccurence.MonthlyRecurrence.DayOfMonth = p_objReccurence.MonthlyRecurrence.DayOfMonth + strSchedBlock + ";";
                        }
                    }
                    p_objReccurence.MonthlyRecurrence.DayOfMonth = p_objReccurence.MonthlyRecurrence.DayOfMonth.TrimEnd(new char[] { ';' });
                }

				string[] strArrRepeatDateList = null;
				string strRepeatDates = "";
                // read all the repeatdates 
                for (int i = 0; i < ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length; i++)
                {
                    // The local RecurrenceStartDate is reused as the loop variable, so afterwards
                    // it holds the last entry read rather than the start date; the trailing comma
                    // is trimmed only in the F branch.
                    RecurrenceStartDate = (System.DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[i];
                    if (RecurrenceStartDate != DateTime.MinValue)
                        strRepeatDates = strRepeatDates + RecurrenceStartDate.ToString() + ",";
                }
                // For F, only the M and Y units set an end date, both times as the last stored
                // repeat date parsed back with DateTime.Parse in the culture that formatted it;
                // EndAfter is set for any unit.
                if (strRepeatHow == "F")
                {
                    int RepeatFormonth = Convert.ToInt32(((object[])p_objCalendarDoc.GetItemValue("RepeatFor"))[0]);
                    switch (strRepeatForUnit)
                    {                            
                        case "M":
                            strRepeatDates = strRepeatDates.TrimEnd(new char[] { ',' });
                            strArrRepeatDateList = strRepeatDates.Split(new char[] { ',' });
                            // With dates a,b,c the end date is c. With no stored dates the list is
                            // one empty string, so DateTime.Parse throws FormatException, the
                            // catch logs it and EndAfter stays unset.
                            p_objReccurence.RecurrenceEndDate = System.DateTime.Parse(strArrRepeatDateList[(strArrRepeatDateList.Length) - 1]);
                            break;
                        case "Y":
                            strRepeatDates = strRepeatDates.TrimEnd(new char[] { ',' });
                            strArrRepeatDateList = strRepeatDates.Split(new char[] { ',' });
                            p_objReccurence.RecurrenceEndDate = System.DateTime.Parse(strArrRepeatDateList[(strArrRepeatDateList.Length) - 1]);
                            break;

                    }
                    p_objReccurence.MonthlyRecurrence.EndAfter = true;
                }
                else if (strRepeatHow == "U")
                {
                    p_objReccurence.MonthlyRecurrence.EndBy = true;
                }
            }
            catch (System.Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "createMonthlybyDate", exp);
            }
        }

        #endregion
        #region YearlyRecurrence
        /// <summary>
        /// Fills the yearly pattern with its interval and sub-type. When RepeatUnit is YD or Y it
        /// also takes month and day from RecurrenceStartDate, otherwise only Month_Day is set; for
        /// a counted end with unit Y it sets an occurrence count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateYearlyReccurrence(ref Recurrence p_objReccurence, NotesDocument p_objCalendarDoc)
        {
            string RepeatInterval = "";
            string RepeatUnit = "";
            string strRepeatForUnit = "";
            string strRepeatHow = "";
            int RepeatFor = 0;
            DateTime ReadDateTime = DateTime.MinValue;
            DateTime RecurrenceStartDate = DateTime.MinValue;
            try
            {
                if (readAttribute(p_objCalendarDoc, "RepeatInterval") != null)
                    RepeatInterval = readAttribute(p_objCalendarDoc, "RepeatInterval");
                if (readAttribute(p_objCalendarDoc, "RepeatUnit") != null)
                    RepeatUnit = readAttribute(p_objCalendarDoc, "RepeatUnit");
                if (readAttribute(p_objCalendarDoc, "RepeatForUnit") != null)
                    strRepeatForUnit = readAttribute(p_objCalendarDoc, "RepeatForUnit");
                if (readAttribute(p_objCalendarDoc, "RepeatHow") != null)
                    strRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow");
                
                ReadDateTime = p_objReccurence.RecurrenceStartDate;
                RecurrenceStartDate = p_objReccurence.RecurrenceStartDate;
				string[] arrRepeatDates = null;
                string strRepeatDates = "";
                // read all the repeatdates 
                for (int i = 0; i < ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length; i++)
                {
                    RecurrenceStartDate = (System.DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[i];
                    if (RecurrenceStartDate != DateTime.MinValue)
                        strRepeatDates = strRepeatDates + RecurrenceStartDate.ToString() + ",";
                }
                // Unlike the monthly methods, the list is split with RemoveEmptyEntries, so no
                // stored dates gives an empty array and the count falls back to RepeatFor.
                strRepeatDates = strRepeatDates.TrimEnd(new char[] { ',' });
                arrRepeatDates = strRepeatDates.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                p_objReccurence.m_RecurrencePattern = RecType.Yearly;
                p_objReccurence.RecurrencePattern = RecType.Yearly;
            

                // Same interval rule as the daily pattern, but no day offset is computed.
                if (!String.IsNullOrEmpty(RepeatInterval))
                {
                    if (Convert.ToInt32(RepeatInterval) != 0)
                    {
                        p_objReccurence.YearlyRecurrence.Interval = Convert.ToInt32(RepeatInterval);
                    }
                    else
                    {
                        p_objReccurence.YearlyRecurrence.Interval = 1;
                    }
                }

                // Month and day come from the caller's start date, not from RepeatDates: a start
                // in March on day 17 gives MonthOfYearEnum March and DayOfMonth "17". Months.ERROR
                // would only remain for a month outside 1 to 12, which a DateTime month never is.
                if (RepeatUnit == "YD" || RepeatUnit == "Y")
                {
                    Months p_oMonth = Months.ERROR;
                    setMonthValue(p_objReccurence.RecurrenceStartDate.Month, ref p_oMonth);
                    p_objReccurence.YearlyRecurrence.MonthOfYearEnum = p_oMonth;
                    p_objReccurence.YearlyRecurrence.DayOfMonth = Convert.ToString(p_objReccurence.RecurrenceStartDate.Day);
                    p_objReccurence.YearlyRecurrence.RecSubType = RecSubType.Day_Month;

                }
                else
                {
                    p_objReccurence.YearlyRecurrence.RecSubType = RecSubType.Month_Day;

                }
                if (strRepeatHow == "F")
                {
                    RepeatFor = Convert.ToInt32(((object[])p_objCalendarDoc.GetItemValue("RepeatFor"))[0]);

                    // Only the Y unit sets Occurrence: the stored-date count when at least one
                    // date was stored, otherwise RepeatFor, and only when RepeatFor is above zero.
                    switch (strRepeatForUnit)
                    {
                        case "Y":
                            if (RepeatFor > 0 && arrRepeatDates != null)
                                if (arrRepeatDates.Length > 0)
                                    p_objReccurence.YearlyRecurrence.Occurrence = arrRepeatDates.Length;
                                else
                                    p_objReccurence.YearlyRecurrence.Occurrence = RepeatFor;
                            break;
                    }
                    p_objReccurence.YearlyRecurrence.EndAfter = true;
                }
                else if (strRepeatHow == "U")
                {
                    p_objReccurence.YearlyRecurrence.EndBy = true;
                }
            }
            catch (System.Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "CreateYearlyReccurrence", exp);
            }
        }

        /// <summary>
        /// Maps a month number 1 to 12 onto the matching Months member through the ref argument;
        /// any other number leaves the argument as the caller set it, which is why the yearly code
        /// seeds it with Months.ERROR.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setMonthValue(int p_iMonth, ref Months p_oMonth)
        {
            try
            {
                switch (p_iMonth )
                {
                    case 1:
                        p_oMonth = Months.January;
                        break;
                    case 2:
                        p_oMonth = Months.February;
                        break;
                    case 3:
                        p_oMonth = Months.March;
                        break;
                    case 4:
                        p_oMonth = Months.April;
                        break;
                    case 5:
                        p_oMonth = Months.May;
                        break;
                    case 6:
                        p_oMonth = Months.June;
                        break;
                    case 7:
                        p_oMonth = Months.July;
                        break;
                    case 8:
                        p_oMonth = Months.August;
                        break;
                    case 9:
                        p_oMonth = Months.September;
                        break;
                    case 10:
                        p_oMonth = Months.October;
                        break;
                    case 11:
                        p_oMonth = Months.November;
                        break;
                    case 12:
                        p_oMonth = Months.December;
                        break;
                }

            }
            catch (System.Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "setMonthValue():", exp);
            }
        }

        #endregion
        #region MonthlyRecurrenceByDay
        /// <summary>
        /// Fills the monthly pattern keyed by weekday (Month_Day). RepeatAdjust blocks of the form
        /// week.weekday set Week and collect weekdays into Week_Day; the end handling matches
        /// createMonthlybyDate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createMonthlybyDay(ref Recurrence p_objReccurence, NotesDocument p_objCalendarDoc)
        {
            string RepeatInterval = "";
            string RepeatUnit = "";
            string strRepeatForUnit = "";
            string strRepeatHow = "";
            string strRepeatAdjust = "";
          
            int RepeatFor = 0;
            int intDayDiff = 0;
            DateTime ReadDateTime = DateTime.MinValue;
            DateTime RecurrenceStartDate = DateTime.MinValue;
            try
            {

                if (readAttribute(p_objCalendarDoc, "RepeatInterval") != null)
                    RepeatInterval = readAttribute(p_objCalendarDoc, "RepeatInterval");
                if (readAttribute(p_objCalendarDoc, "RepeatUnit") != null)
                    RepeatUnit = readAttribute(p_objCalendarDoc, "RepeatUnit");
                if (readAttribute(p_objCalendarDoc, "RepeatForUnit") != null)
                    strRepeatForUnit = readAttribute(p_objCalendarDoc, "RepeatForUnit");
                if (readAttribute(p_objCalendarDoc, "RepeatHow") != null)
                    strRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow");
                if (readAttribute(p_objCalendarDoc, "RepeatAdjust") != null)
                    strRepeatAdjust = readAttribute(p_objCalendarDoc, "RepeatAdjust");


                ReadDateTime = p_objReccurence.RecurrenceStartDate;
                RecurrenceStartDate = p_objReccurence.RecurrenceStartDate;
                p_objReccurence.m_RecurrencePattern = RecType.Monthly;
                p_objReccurence.RecurrencePattern = RecType.Monthly;
                p_objReccurence.MonthlyRecurrence.RecSubType = RecSubType.Month_Day;


                if (!String.IsNullOrEmpty(RepeatInterval))
                {
                    if (Convert.ToInt32(RepeatInterval) != 0)
                    {
                        p_objReccurence.MonthlyRecurrence.Interval = Convert.ToInt32(RepeatInterval);
                        intDayDiff = Convert.ToInt32(RepeatInterval);
                        intDayDiff = intDayDiff * (-1);
                    }
                    else
                    {
                        p_objReccurence.MonthlyRecurrence.Interval = 1;
                        intDayDiff = -1;
                    }
                }


                string[] arrStrMultScheduleBlocks = null;
                string[] arrScheduleDays = null;
                string WeekNo = null;
                string weekday = null;
                string day = null;

                // strRepeatAdjust starts as an empty string, so Split never sees null; an empty
                // RepeatAdjust yields one empty block, which the test below skips.
                string[] arrSplitRepeatDates = strRepeatAdjust.Split(';');
                {
                    foreach (string repeatOnDate in arrSplitRepeatDates)
                    {
                        if (repeatOnDate != "" && repeatOnDate != null)
                        {
                            arrStrMultScheduleBlocks = repeatOnDate.Split('.');
                            
                                // A two-part block sets Week from its first part and appends the
                                // second to Week_Day. Each such block overwrites Week, so 2.3;4.5
                                // leaves Week at 4 and adds 3;5 to Week_Day. A block with one
                                // part, or more than two, appends only its first part; a
                                // non-numeric week throws into the catch.
                                if (arrStrMultScheduleBlocks.Length == 2)
                                {
                                    WeekNo = arrStrMultScheduleBlocks[0];
                                    weekday = arrStrMultScheduleBlocks[1];
                                    p_objReccurence.MonthlyRecurrence.Week = Convert.ToInt32(WeekNo);
                                    p_objReccurence.MonthlyRecurrence.Week_Day = p_objReccurence.MonthlyRecurrence.Week_Day + weekday + ";";
                                }
                                else
                                {
                                    weekday = arrStrMultScheduleBlocks[0];
                                    p_objReccurence.MonthlyRecurrence.Week_Day = p_objReccurence.MonthlyRecurrence.Week_Day + weekday + ";";
                                }
                            
                        }

                    }
                    // Trimmed only when something was collected, since TrimEnd on a null Week_Day
                    // would throw NullReferenceException.
                    if (!string.IsNullOrEmpty(p_objReccurence.MonthlyRecurrence.Week_Day))
                    {
                        p_objReccurence.MonthlyRecurrence.Week_Day = p_objReccurence.MonthlyRecurrence.Week_Day.TrimEnd(new char[] { ';' });
                    }

					string[] strArrRepeatDateList = null;
					string strRepeatDates = "";
                    // read all the repeatdates 
                    for (int i = 0; i < ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length; i++)
                    {
                        RecurrenceStartDate = (System.DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[i];
                        if (RecurrenceStartDate != DateTime.MinValue)
                            strRepeatDates = strRepeatDates + RecurrenceStartDate.ToString() + ",";
                    }
                    // Same end logic as createMonthlybyDate: the last stored date becomes the end
                    // for M and Y. The FormatException when no dates were stored skips EndAfter.
                    if (strRepeatHow == "F")
                    {
                        int RepeatFormonth = Convert.ToInt32(((object[])p_objCalendarDoc.GetItemValue("RepeatFor"))[0]);
                        switch (strRepeatForUnit)
                        {
                            case "M":
                                strRepeatDates = strRepeatDates.TrimEnd(new char[] { ',' });
                                strArrRepeatDateList = strRepeatDates.Split(new char[] { ',' });
                                p_objReccurence.RecurrenceEndDate = System.DateTime.Parse(strArrRepeatDateList[(strArrRepeatDateList.Length) - 1]);
                                break;
                            case "Y":
                                strRepeatDates = strRepeatDates.TrimEnd(new char[] { ',' });

                                strArrRepeatDateList = strRepeatDates.Split(new char[] { ',' });

                                p_objReccurence.RecurrenceEndDate = System.DateTime.Parse(strArrRepeatDateList[(strArrRepeatDateList.Length) - 1]);

                                break;

                        }
                        p_objReccurence.MonthlyRecurrence.EndAfter = true;
                    }
                    else if (strRepeatHow == "U")
                    {
                        p_objReccurence.MonthlyRecurrence.EndBy = true;
                    }
                }

            }
            catch (System.Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "createMonthlybyDay", exp);
            }
        }
        #endregion
        #region WeeklyRecurrence
        /// <summary>
        /// Fills the weekly pattern. Weekdays come from the RepeatAdjust item or, when it is empty,
        /// from the weekdays of the stored repeat dates; for a counted end the count and end date
        /// derive from RepeatFor, those weekdays and the last stored date.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createWeeklyReccurrence(ref Recurrence p_objReccurence, NotesDocument p_objCalendarDoc)
        {
            string RepeatInterval = "";
            string strRepeatUnit = "";
            string strRepeatForUnit = "";
            string strRepeatHow = "";
            string strDispRepeatDateList = "";

            int RepeatFor = 0;
            int intDayDiff = 0;
            int iDayduration = 0;
            DateTime ReadDateTime = DateTime.MinValue;
            DateTime RecurrenceStartDate = DateTime.MinValue;
            string[] arrWeekDays = null;

            try
            {
                if (readAttribute(p_objCalendarDoc, "RepeatInterval") != null)
                    RepeatInterval = readAttribute(p_objCalendarDoc, "RepeatInterval");
                if (readAttribute(p_objCalendarDoc, "RepeatUnit") != null)
                    strRepeatUnit = readAttribute(p_objCalendarDoc, "RepeatUnit");
                if (readAttribute(p_objCalendarDoc, "RepeatForUnit") != null)
                    strRepeatForUnit = readAttribute(p_objCalendarDoc, "RepeatForUnit");
                if (readAttribute(p_objCalendarDoc, "RepeatHow") != null)
                    strRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow");

                // RepeatAdjust is read as a raw value array rather than through readAttribute;
                // each entry must cast to string, and empty entries are dropped before joining
                // with ';'.
                for (int i = 0; i < ((object[])p_objCalendarDoc.GetItemValue("RepeatAdjust")).Length; i++)
                {
                    string strRepeatAdjust = (string)((object[])p_objCalendarDoc.GetItemValue("RepeatAdjust"))[i];
                    if (!string.IsNullOrEmpty(strRepeatAdjust)) strDispRepeatDateList = strDispRepeatDateList + strRepeatAdjust + ";";
                }
                strDispRepeatDateList = strDispRepeatDateList.TrimEnd(new char[] { ';' });
              
                ReadDateTime = p_objReccurence.RecurrenceStartDate;
                RecurrenceStartDate = p_objReccurence.RecurrenceStartDate;
                string strRepeatDates = "";
                // read all the repeatdates 
                for (int i = 0; i < ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length; i++)
                {
                    // After this loop RecurrenceStartDate holds the last entry read, even a
                    // MinValue one, so the fallback end dates below start from it; it keeps the
                    // caller's start only when RepeatDates has no entries.
                    RecurrenceStartDate = (System.DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[i];
                    if (RecurrenceStartDate != DateTime.MinValue)
                        strRepeatDates = strRepeatDates + RecurrenceStartDate.ToString() + ",";
                }
                strRepeatDates = strRepeatDates.TrimEnd(new char[] { ',' });
                intDayDiff = 0;
                p_objReccurence.m_RecurrencePattern = RecType.Weekly;
                p_objReccurence.RecurrencePattern = RecType.Weekly;

                // Same interval rule as the daily pattern; intDayDiff becomes -7 times the
                // interval, but is overwritten below when weekdays must be derived from the dates.
                if (!String.IsNullOrEmpty(RepeatInterval))
                {
                    if (Convert.ToInt32(RepeatInterval) != 0)
                    {
                        p_objReccurence.WeeklyRecurrence.Interval = Convert.ToInt32(RepeatInterval);
                        intDayDiff = Convert.ToInt32(RepeatInterval);
                        intDayDiff = intDayDiff * (-7);
                    }
                    else
                    {
                        p_objReccurence.WeeklyRecurrence.Interval = 1;
                        intDayDiff = -7;
                    }
                }
                if (strDispRepeatDateList != null && strDispRepeatDateList != "")
                {
                    arrWeekDays = strDispRepeatDateList.Split(new char[] { ';' });
                }
                // When RepeatAdjust gave nothing, the weekdays are rebuilt from the stored dates;
                // that call also resets intDayDiff to 0 through its out parameter.
                if (arrWeekDays == null || arrWeekDays.Length == 0)
                {
                    if (strRepeatDates != "" && strRepeatDates != null)
                    {
                        calculateDayDuration(strRepeatDates, out intDayDiff, out arrWeekDays);
                    }
                }
                if (strRepeatHow == "F")
                {
                    RepeatFor = Convert.ToInt32(((object[])p_objCalendarDoc.GetItemValue("RepeatFor"))[0]);
                    DateTime dt = DateTime.MinValue;
                    string[] arrStrRepeatDates = null;
                    // arrStrRepeatDates stays null when no dates were stored, and the cases below
                    // test that to choose between the last stored date and a computed one.
                    if (strRepeatDates != null && strRepeatDates != "") arrStrRepeatDates = strRepeatDates.Split(new char[] { ',' });
                    switch (strRepeatForUnit)
                    {
                        case "W":
                            // W: the count is RepeatFor times the number of weekdays, so RepeatFor
                            // 4 with weekdays 1;3 gives 8. The end date is the last stored date,
                            // or RecurrenceStartDate when none was stored; with RepeatFor zero or
                            // less neither is set.
                            if (RepeatFor > 0)
                            {
                                if (arrWeekDays != null && arrWeekDays.Length > 0)
                                    RepeatFor = RepeatFor * arrWeekDays.Length;
                                p_objReccurence.WeeklyRecurrence.Occurrence = RepeatFor;
                                if (arrStrRepeatDates != null)
                                {
                                    dt = Convert.ToDateTime(arrStrRepeatDates[arrStrRepeatDates.Length - 1]);
                                    p_objReccurence.RecurrenceEndDate = dt;
                                }
                                else
                                    p_objReccurence.RecurrenceEndDate = RecurrenceStartDate;
                            }
                            break;
                        case "M":
                            // M: the reference date moves forward RepeatFor months and is then
                            // pulled back by the day count from the last stored date to it; with
                            // last date D, RepeatFor 1 and a 31-day month the shift is 31 days,
                            // back to D.
                            RecurrenceStartDate = RecurrenceStartDate.AddMonths(RepeatFor);

                            if (arrStrRepeatDates != null)
                                dt = Convert.ToDateTime(arrStrRepeatDates[arrStrRepeatDates.Length - 1]);
                            if (dt != DateTime.MinValue)
                            {
                                int dateDiff = 0;
                                calculateDayDuration(dt, RecurrenceStartDate, out dateDiff);
                                if (dateDiff > 0)
                                {
                                    dateDiff = dateDiff * (-1);
                                    RecurrenceStartDate = RecurrenceStartDate.AddDays(dateDiff);
                                }
                            }

                            // A stored last date then becomes the end date; only without stored
                            // dates does the month-shifted reference date become
                            // RecurrenceEndDate.
                            if (arrStrRepeatDates != null)
                            {
                                dt = Convert.ToDateTime(arrStrRepeatDates[arrStrRepeatDates.Length - 1]);
                                p_objReccurence.RecurrenceEndDate = dt;
                            }
                            else
                                p_objReccurence.RecurrenceEndDate = RecurrenceStartDate;
                            break;
                        case "Y":
                            // Y: same steps as M, using AddYears.
                            RecurrenceStartDate = RecurrenceStartDate.AddYears(RepeatFor);
                            if (arrStrRepeatDates != null)
                                dt = Convert.ToDateTime(arrStrRepeatDates[arrStrRepeatDates.Length - 1]);

                            if (dt != DateTime.MinValue)
                            {
                                int dateDiff = 0;
                                calculateDayDuration(dt, RecurrenceStartDate, out dateDiff);
                                if (dateDiff > 0)
                                {
                                    dateDiff = dateDiff * (-1);
                                    RecurrenceStartDate = RecurrenceStartDate.AddDays(dateDiff);
                                }
                            }

                            if (arrStrRepeatDates != null)
                            {
                                dt = Convert.ToDateTime(arrStrRepeatDates[arrStrRepeatDates.Length - 1]);
                                p_objReccurence.RecurrenceEndDate = dt;
                            }
                            else
                                p_objReccurence.RecurrenceEndDate = RecurrenceStartDate;
                            break;

                    }
                    // EndAfter is set for any F record, whatever the unit.
                    p_objReccurence.WeeklyRecurrence.EndAfter = true;
                }
                else if (strRepeatHow == "U")
                {
                    p_objReccurence.WeeklyRecurrence.EndBy = true;
                }
            }
            catch (System.Exception exp)
            {

                m_objLogFile.LogError(CLASS_NAME, "createWeeklyReccurrence", exp);
            }

        }
        #endregion
        #region WeekDayDifference

        /// <summary>
        /// Returns the whole days from p_StartDate to p_EndDate: Convert.ToInt32 rounds TotalDays
        /// to the nearest integer, a tie such as 2.5 going to the even 2. Any result of zero or
        /// less becomes 1, so callers get at least 1 unless an exception is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void calculateDayDuration(DateTime p_StartDate, DateTime p_EndDate, out int p_DayDuration)
        {
            p_DayDuration = 0;
            try
            {
                TimeSpan temp = p_EndDate.Subtract(p_StartDate);
                p_DayDuration = Convert.ToInt32(temp.TotalDays);
                if (p_DayDuration <= 0) p_DayDuration = 1;
            }
            catch (System.Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "calculateDayDuration", exp);
            }
        }
        /// <summary>
        /// Derives the distinct weekdays of a comma-separated list of formatted dates as strings 0
        /// (Sunday) to 6 (Saturday), in first-seen order; p_DayDuration is only ever set to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void calculateDayDuration(string p_strDispRepeatDateList, out int p_DayDuration, out string[] p_ArrWeekDays)
        {
            p_DayDuration = 0;
            p_ArrWeekDays = null;
            ArrayList arrWeekDays = new ArrayList();
            DateTime StartDate = DateTime.MinValue;
            DateTime EndDate = DateTime.MinValue;
            string WeekDay = "";
            try
            {
                string[] arrDispRepeatDate = p_strDispRepeatDateList.Split(new char[] { ',' });
                for (int i = 0; i < arrDispRepeatDate.Length; i++)
                {
                    // Each entry goes through DateTime.Parse with the current culture, matching
                    // the ToString that built the list; one unparsable entry throws into the catch
                    // and leaves p_ArrWeekDays null.
                    StartDate = DateTime.Parse((arrDispRepeatDate[i]).ToString());
                    // Each case yields the DayOfWeek enum's own numeric value, and Contains keeps
                    // duplicates out, so dates on a Wednesday, a Friday and the next Wednesday
                    // give 3 and 5.
                    switch (StartDate.DayOfWeek)
                    {

                        case System.DayOfWeek.Sunday:
                            WeekDay = Convert.ToString(0);
                            if (!arrWeekDays.Contains(WeekDay))
                                arrWeekDays.Add(WeekDay);
                            break;
                        case System.DayOfWeek.Monday:
                            WeekDay = Convert.ToString(1);
                            if (!arrWeekDays.Contains(WeekDay))
                                arrWeekDays.Add(WeekDay);
                            break;
                        case System.DayOfWeek.Tuesday:
                            WeekDay = Convert.ToString(2);
                            if (!arrWeekDays.Contains(WeekDay))
                                arrWeekDays.Add(WeekDay);
                            break;
                        case System.DayOfWeek.Wednesday:
                            WeekDay = Convert.ToString(3);
                            if (!arrWeekDays.Contains(WeekDay))
                                arrWeekDays.Add(WeekDay);
                            break;
                        case System.DayOfWeek.Thursday:
                            WeekDay = Convert.ToString(4);
                            if (!arrWeekDays.Contains(WeekDay))
                                arrWeekDays.Add(WeekDay);
                            break;
                        case System.DayOfWeek.Friday:
                            WeekDay = Convert.ToString(5);
                            if (!arrWeekDays.Contains(WeekDay))
                                arrWeekDays.Add(WeekDay);
                            break;
                        case System.DayOfWeek.Saturday:
                            WeekDay = Convert.ToString(6);
                            if (!arrWeekDays.Contains(WeekDay))
                                arrWeekDays.Add(WeekDay);
                            break;
                    }
                }
                // The ArrayList is joined with ';' and split back to produce a string[]; an empty
                // list would yield one empty string rather than an empty array.
                string strMinList = "";
                for (int u = 0; u < arrWeekDays.Count; u++)
                {
                    string strMinInterval = arrWeekDays[u].ToString();
                    strMinList = strMinList + strMinInterval + ";";

                }
                strMinList = strMinList.TrimEnd(new char[] { ';' });

                p_ArrWeekDays = strMinList.Split(new char[] { ';' });

            }
            catch (System.Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, "calculateDayDuration", exp);
            }
        }
        #endregion WeeklyRecurrence 
        #endregion
    }
}
