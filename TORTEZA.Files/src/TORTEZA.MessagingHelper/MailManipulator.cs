/*
 * Two helpers for mail and calendar items. GetMD5Value joins a mail's identifying fields with
 * newlines and hashes them, so mails with equal fields give the same lowercase hex string and can
 * be matched as duplicates. SetRecurrenceString builds an English sentence from an appointment's
 * recurrence pattern, range and dates, stores it on the appointment and returns it. GetInterval
 * and GetWeekDays supply the interval and day phrases for that sentence.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    /// <summary>The duplicate-mail hash of a mail and the readable text of an appointment's recurrence.</summary>
    public class MailManipulator
    {
        /// <summary>
        /// Sunday-first, like DayOfWeek's numeric values; the day indexes from ParseWeekDays are
        /// used directly as indexes.
        /// </summary>
        private static readonly string[] m_arrWeekDays = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
        /// <summary>
        /// Ordinal words for week numbers 1 to 5; GetWeekDays gives other positive numbers no
        /// ordinal.
        /// </summary>
        private static readonly string[] m_arrWeeks = { "first", "second", "third", "fourth", "fifth" };

        /// <summary>MD5 (hex) of the fields that identify a mail: sender, recipients, subject, sent date and body.</summary>
        public string GetMD5Value(Mail p_objMail)
        {
            // The plain-text body is hashed when present; the HTML body is used only when the text
            // body is null or empty.
            string l_strBody = string.IsNullOrEmpty(p_objMail.Body) ? p_objMail.HTMLBody : p_objMail.Body;
            // Null fields join as empty strings. SentOn is formatted to the second with the
            // invariant culture, so the hash does not depend on the machine's culture settings.
            string l_strHashval = string.Join("\n", new string[] { p_objMail.SenderName, p_objMail.SenderEmailAddress, p_objMail.To, p_objMail.CC, p_objMail.BCC,
                p_objMail.Subject, p_objMail.SentOn.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture), l_strBody });
            using (MD5 l_objCrypt = MD5.Create())
            {
                // MD5 gives 16 bytes; formatting each with "x2" gives a 32-character lowercase hex
                // string.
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
        /// e.g. "Occurs every 1 week(s) on Monday, Wednesday effective 03/01/2024 until 03/29/2024" (the culture's dates).</summary>
        public string SetRecurrenceString(ref AppointmentItem p_objAppointment)
        {
            Recurrence l_objRec = p_objAppointment.RecurrenceObject;
            if (l_objRec == null)
            {
                // With no recurrence object, the appointment's existing RecurrenceString is
                // returned unchanged.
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
                    string l_strDays = l_objRec.WeeklyRecurrence == null ? null : GetWeekDays(l_objRec.WeeklyRecurrence.WeekDays, 0);
                    // When no week days parse, the start date's weekday name is used instead, e.g.
                    // "on Monday".
                    l_objText.Append(" on " + (string.IsNullOrEmpty(l_strDays) ? l_objRec.RecurrenceStartDate.DayOfWeek.ToString() : l_strDays));
                    break;
                case RecType.Monthly:
                    Monthly l_objMonthly = l_objRec.MonthlyRecurrence;
                    l_objRange = l_objMonthly;
                    l_objText.Append("every " + GetInterval(l_objRange) + " month(s) on ");
                    if (l_objMonthly != null && l_objMonthly.RecSubType == RecSubType.WEEKDAY && !string.IsNullOrEmpty(l_objMonthly.Week_Day))
                    {
                        // Week day together with week number, e.g. "the second Monday".
                        l_objText.Append("the " + GetWeekDays(l_objMonthly.Week_Day, l_objMonthly.Week));
                    }
                    else
                    {
                        string l_strDay = l_objMonthly == null || string.IsNullOrEmpty(l_objMonthly.DayOfMonth) ? l_objRec.RecurrenceStartDate.Day.ToString() : l_objMonthly.DayOfMonth;
                        // Falls back to the start date's day number. ';' becomes ', ' and "-1"
                        // becomes "last", so "1;-1" reads "day 1, last".
                        l_objText.Append("day " + l_strDay.Replace("-1", "last").Replace(";", ", "));
                    }
                    break;
                case RecType.Yearly:
                    Yearly l_objYearly = l_objRec.YearlyRecurrence;
                    l_objRange = l_objYearly;
                    bool l_bByDate = l_objYearly != null && l_objYearly.MonthOfYearEnum != Months.ERROR && !string.IsNullOrEmpty(l_objYearly.DayOfMonth);
                    // The by-date branch prints the Months enum name as it stands. The fallback
                    // prints the invariant-culture English month name and day of the start date.
                    l_objText.Append("every " + GetInterval(l_objRange) + " year(s) on "
                        + (l_bByDate ? l_objYearly.MonthOfYearEnum + " " + l_objYearly.DayOfMonth
                                     : CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(l_objRec.RecurrenceStartDate.Month) + " " + l_objRec.RecurrenceStartDate.Day));
                    break;
                default:
                    string l_strDates = l_objRec.GetCustomDates();
                    // Custom dates are listed as given, and the method returns here, so no
                    // "effective" or "until" text is added.
                    l_objText.Append("on " + (l_strDates ?? "").Replace(",", ", "));
                    p_objAppointment.RecurrenceString = l_objText.ToString();
                    return p_objAppointment.RecurrenceString;
            }
            // DateTime.MinValue counts as unset. ToShortDateString follows the current culture, so
            // the date format varies with the machine.
            if (l_objRec.RecurrenceStartDate != DateTime.MinValue)
            {
                l_objText.Append(" effective " + l_objRec.RecurrenceStartDate.ToShortDateString());
            }
            // An end date wins over an occurrence count; with neither, the sentence has no end
            // clause.
            if (l_objRec.RecurrenceEndDate != DateTime.MinValue)
            {
                l_objText.Append(" until " + l_objRec.RecurrenceEndDate.ToShortDateString());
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
            // A missing range or an interval of zero or less reads as 1, so the text never says
            // "every 0".
            return p_objRange == null || p_objRange.Interval <= 0 ? 1 : p_objRange.Interval;
        }

        // Notes week days -> "Monday, Wednesday" or "second Monday, last Friday"
        private static string GetWeekDays(string p_strWeekDays, int p_iWeek)
        {
            // Any negative week value reads as "last", 1 to 5 as "first" to "fifth", and anything
            // else, including 0, as the day alone. For example, (2, 1) gives "second Monday" and
            // (-1, 5) gives "last Friday".
            return string.Join(", ", Recurrence.ParseWeekDays(p_strWeekDays, p_iWeek).ConvertAll(d =>
                (d[0] < 0 ? "last " : d[0] >= 1 && d[0] <= 5 ? m_arrWeeks[d[0] - 1] + " " : "") + m_arrWeekDays[d[1]]).ToArray());
        }
    }
}
