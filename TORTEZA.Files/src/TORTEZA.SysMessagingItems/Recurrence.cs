using System;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>Recurrence of an appointment and its daily, weekly, monthly, yearly and custom patterns</summary>
    [Serializable]
    public class Recurrence
    {
        public RecType m_RecurrencePattern;
        /// <summary>Same value as m_RecurrencePattern</summary>
        public RecType RecurrencePattern { get { return m_RecurrencePattern; } set { m_RecurrencePattern = value; } }
        /// <summary>
        /// This is free text, separate from RecurrencePattern; nothing here keeps the two in step.
        /// </summary>
        public string RecurreneType { get; set; }
        public string RepeatDates { get; set; }
        public MoveRecurrence MoveRecurrence { get; set; }
        public DateTime RecurrenceStartDate { get; set; }
        public DateTime RecurrenceEndDate { get; set; }
        public int Duration { get; set; }
        public Daily DailyRecurrence { get; set; }
        public Weekly WeeklyRecurrence { get; set; }
        public Monthly MonthlyRecurrence { get; set; }
        public Yearly YearlyRecurrence { get; set; }
        public Custom CustomRecurrence { get; set; }

        /// <summary>RepeatDates, which holds every date on both readers' paths, else the custom pattern's start dates (comma-separated)</summary>
        internal string GetCustomDates()
        {
            // && binds before ?:, so the custom start dates are used only when RepeatDates is null
            // or empty. If CustomRecurrence is also null, RepeatDates itself (null or empty) is
            // returned.
            return string.IsNullOrEmpty(RepeatDates) && CustomRecurrence != null ? CustomRecurrence.RepeatStartDates : RepeatDates;
        }

        /// <summary>Notes week days (0 = Sunday) as "d" (in week p_iWeek) or "week.day", separated by ';' or ',' -> {week, day} pairs</summary>
        internal static List<int[]> ParseWeekDays(string p_strDays, int p_iWeek)
        {
            List<int[]> l_lstDays = new List<int[]>();
            // Null or empty input gives an empty list, and empty blocks such as those from ";;"
            // are dropped.
            foreach (string l_strBlock in (p_strDays ?? "").Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] l_arrParts = l_strBlock.Trim().Split('.');
                int l_iWeek = p_iWeek;
                int l_iDay;
                // A block is skipped when its week or day part is not a number, or when the day is
                // outside 0..6; the week is not range-checked. With p_iWeek 1, "2.3; 5,x.2,7"
                // gives {2,3} and {1,5}. A three-part block such as "1.2.3" keeps p_iWeek and
                // reads only its last part as the day.
                if ((l_arrParts.Length == 2 && !int.TryParse(l_arrParts[0], out l_iWeek)) || !int.TryParse(l_arrParts[l_arrParts.Length - 1], out l_iDay) || l_iDay < 0 || l_iDay > 6)
                {
                    continue;
                }
                l_lstDays.Add(new int[] { l_iWeek, l_iDay });
            }
            return l_lstDays;
        }
    }

    /// <summary>Interval and range shared by the daily, weekly, monthly and yearly patterns</summary>
    [Serializable]
    public abstract class RecurrenceRange
    {
        public int Interval { get; set; }
        public int Occurrence { get; set; }
        public string RepeatforUnit { get; set; }
        public bool NoEndDate { get; set; }
        public bool EndAfter { get; set; }
        public bool EndBy { get; set; }
    }

    [Serializable]
    public class Daily : RecurrenceRange
    {
    }

    [Serializable]
    public class Weekly : RecurrenceRange
    {
        public string WeekDays { get; set; }
    }

    [Serializable]
    public class Monthly : RecurrenceRange
    {
        public RecSubType RecSubType { get; set; }
        public string DayOfMonth { get; set; }
        public string Week_Day { get; set; }
        public int Week { get; set; }
    }

    [Serializable]
    public class Yearly : RecurrenceRange
    {
        public RecSubType RecSubType { get; set; }
        /// <summary>
        /// Left at Months.ERROR when the month was never set.
        /// </summary>
        public Months MonthOfYearEnum { get; set; }
        public string DayOfMonth { get; set; }
    }

    [Serializable]
    public class Custom
    {
        public string RepeatStartDates { get; set; }
        public string RepeatEndDates { get; set; }
        public int Duration { get; set; }
    }
}
