// TORTEZA.MessagingHelper.MailManipulator: the duplicate-mail hash of a mail and the readable text of an appointment's recurrence.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    public class MailManipulator
    {
        private static readonly string[] m_arrWeekDays = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
        private static readonly string[] m_arrWeeks = { "first", "second", "third", "fourth", "fifth" };
        private const string DATE_FORMAT = "dd/MM/yyyy";

        /// <summary>MD5 (hex) of the fields that identify a mail: sender, recipients, subject, sent date and body.</summary>
        public string GetMD5Value(Mail p_objMail)
        {
            string l_strBody = string.IsNullOrEmpty(p_objMail.Body) ? p_objMail.HTMLBody : p_objMail.Body;
            string l_strHashval = string.Join("\n", new string[] { p_objMail.SenderName, p_objMail.SenderEmailAddress, p_objMail.To, p_objMail.CC, p_objMail.BCC,
                p_objMail.Subject, p_objMail.SentOn.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture), l_strBody });
            using (MD5 l_objCrypt = MD5.Create())
            {
                byte[] l_arrHash = l_objCrypt.ComputeHash(Encoding.UTF8.GetBytes(l_strHashval));
                StringBuilder l_objBldr = new StringBuilder();
                for (int i = 0; i < l_arrHash.Length; i++)
                {
                    l_objBldr.Append(l_arrHash[i].ToString("x2"));
                }
                return l_objBldr.ToString();
            }
        }

        /// <summary>Sets AppointmentItem.RecurrenceString from its RecurrenceObject,
        /// e.g. "Occurs every 1 week(s) on Monday, Wednesday effective 01/03/2024 until 29/03/2024".</summary>
        public string SetRecurrenceString(ref AppointmentItem p_objAppointment)
        {
            Recurrence l_objRec = p_objAppointment.RecurrenceObject;
            if (l_objRec == null)
            {
                return p_objAppointment.RecurrenceString;
            }
            StringBuilder l_objText = new StringBuilder("Occurs ");
            RecurrenceRange l_objRange = null;
            switch (l_objRec.RecurrencePattern)
            {
                case RecType.Daily:
                    l_objRange = l_objRec.DailyRecurrence;
                    l_objText.Append("every " + GetInterval(l_objRange) + " day(s)");
                    break;
                case RecType.Weekly:
                    l_objRange = l_objRec.WeeklyRecurrence;
                    l_objText.Append("every " + GetInterval(l_objRange) + " week(s)");
                    string l_strDays = l_objRec.WeeklyRecurrence == null ? null : GetDayNames(l_objRec.WeeklyRecurrence.WeekDays);
                    l_objText.Append(" on " + (string.IsNullOrEmpty(l_strDays) ? l_objRec.RecurrenceStartDate.DayOfWeek.ToString() : l_strDays));
                    break;
                case RecType.Monthly:
                    Monthly l_objMonthly = l_objRec.MonthlyRecurrence;
                    l_objRange = l_objMonthly;
                    l_objText.Append("every " + GetInterval(l_objRange) + " month(s) on ");
                    if (l_objMonthly != null && l_objMonthly.RecSubType == RecSubType.WEEKDAY && !string.IsNullOrEmpty(l_objMonthly.Week_Day))
                    {
                        l_objText.Append("the " + GetWeekDays(l_objMonthly.Week_Day, l_objMonthly.Week));
                    }
                    else
                    {
                        string l_strDay = l_objMonthly == null || string.IsNullOrEmpty(l_objMonthly.DayOfMonth) ? l_objRec.RecurrenceStartDate.Day.ToString() : l_objMonthly.DayOfMonth;
                        l_objText.Append("day " + l_strDay.Replace("-1", "last").Replace(";", ", "));
                    }
                    break;
                case RecType.Yearly:
                    Yearly l_objYearly = l_objRec.YearlyRecurrence;
                    l_objRange = l_objYearly;
                    bool l_bByDate = l_objYearly != null && l_objYearly.MonthOfYearEnum != Months.ERROR && !string.IsNullOrEmpty(l_objYearly.DayOfMonth);
                    l_objText.Append("every " + GetInterval(l_objRange) + " year(s) on "
                        + (l_bByDate ? l_objYearly.MonthOfYearEnum + " " + l_objYearly.DayOfMonth
                                     : CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(l_objRec.RecurrenceStartDate.Month) + " " + l_objRec.RecurrenceStartDate.Day));
                    break;
                default:
                    string l_strDates = l_objRec.CustomRecurrence == null || string.IsNullOrEmpty(l_objRec.CustomRecurrence.RepeatStartDates) ? l_objRec.RepeatDates : l_objRec.CustomRecurrence.RepeatStartDates;
                    l_objText.Append("on " + (l_strDates ?? "").Replace(",", ", "));
                    p_objAppointment.RecurrenceString = l_objText.ToString();
                    return p_objAppointment.RecurrenceString;
            }
            if (l_objRec.RecurrenceStartDate != DateTime.MinValue)
            {
                l_objText.Append(" effective " + l_objRec.RecurrenceStartDate.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            }
            if (l_objRec.RecurrenceEndDate != DateTime.MinValue)
            {
                l_objText.Append(" until " + l_objRec.RecurrenceEndDate.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            }
            else if (l_objRange != null && l_objRange.Occurrence > 0)
            {
                l_objText.Append(" for " + l_objRange.Occurrence + " occurrence(s)");
            }
            p_objAppointment.RecurrenceString = l_objText.ToString();
            return p_objAppointment.RecurrenceString;
        }

        private static int GetInterval(RecurrenceRange p_objRange)
        {
            return p_objRange == null || p_objRange.Interval <= 0 ? 1 : p_objRange.Interval;
        }

        // Notes week day numbers (0 = Sunday) separated by ';' -> "Monday, Wednesday"
        private static string GetDayNames(string p_strDays)
        {
            if (string.IsNullOrEmpty(p_strDays))
            {
                return null;
            }
            StringBuilder l_objNames = new StringBuilder();
            foreach (string l_strDay in p_strDays.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int l_iDay;
                if (int.TryParse(l_strDay.Trim(), out l_iDay) && l_iDay >= 0 && l_iDay < 7)
                {
                    l_objNames.Append((l_objNames.Length > 0 ? ", " : "") + m_arrWeekDays[l_iDay]);
                }
            }
            return l_objNames.ToString();
        }

        // "week.day" pairs ("2.1;-1.5") or day numbers with one week number -> "second Monday, last Friday"
        private static string GetWeekDays(string p_strWeekDays, int p_iWeek)
        {
            StringBuilder l_objNames = new StringBuilder();
            foreach (string l_strBlock in p_strWeekDays.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] l_arrParts = l_strBlock.Split('.');
                int l_iWeek = p_iWeek;
                int l_iDay;
                if ((l_arrParts.Length == 2 && !int.TryParse(l_arrParts[0], out l_iWeek)) || !int.TryParse(l_arrParts[l_arrParts.Length - 1], out l_iDay) || l_iDay < 0 || l_iDay > 6)
                {
                    continue;
                }
                string l_strWeek = l_iWeek < 0 ? "last" : (l_iWeek >= 1 && l_iWeek <= 5 ? m_arrWeeks[l_iWeek - 1] : "");
                l_objNames.Append((l_objNames.Length > 0 ? ", " : "") + (l_strWeek.Length > 0 ? l_strWeek + " " : "") + m_arrWeekDays[l_iDay]);
            }
            return l_objNames.ToString();
        }
    }
}
