/*
 * Builds an iCalendar text for one appointment and writes it to a new file. CreateICSText collects
 * the lines in order into one list, and the static helpers each append to that list. At the end
 * the list is joined with CRLF. FormatDate writes times as floating local or date-only values, and
 * EscapeText escapes text values. GetCalAddress turns people into ORGANIZER and ATTENDEE lines.
 * AddRecurrence adds either one RRULE line or one RDATE line. The only state is the appointment
 * stored at construction and a read-only table of day codes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.ICSWriter
{
    /// <summary>Writes an appointment as an iCalendar (RFC 5545) .ics file: one VEVENT with its times, texts, organizer,
    /// attendees and an RRULE (or RDATEs for custom repeats).</summary>
    public class ConvertToICS
    {
        /// <summary>
        /// RFC 5545 weekday codes in Sunday-first order, so DateTime.DayOfWeek's numeric value
        /// indexes this table directly; the day indexes returned by Recurrence.ParseWeekDays are
        /// also used as indexes into it.
        /// </summary>
        private static readonly string[] m_arrDays = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };
        private readonly AppointmentItem m_objAppointment;

        public ConvertToICS(AppointmentItem p_objAppointment)
        {
            m_objAppointment = p_objAppointment;
        }

        /// <summary>Writes the appointment as a new .ics file in p_strFolder (created if missing) and returns its path.</summary>
        public string CreateICSText(string p_strFolder)
        {
            AppointmentItem l_objAppt = m_objAppointment;
            // An event counts as all-day if either the flag or the type says so. That one choice
            // makes DTSTART, DTEND, RDATE and UNTIL all date-only.
            bool l_bAllDay = l_objAppt.AllDayEvent || l_objAppt.AppoinmentType == AppoinmentType.AllDayEvent;
            List<string> l_lstLines = new List<string>();
            l_lstLines.Add("BEGIN:VCALENDAR");
            l_lstLines.Add("VERSION:2.0");
            l_lstLines.Add("PRODID:-//TORTEZA//NSFReader//EN");
            l_lstLines.Add("METHOD:PUBLISH");
            l_lstLines.Add("BEGIN:VEVENT");
            // Each call makes a new random UID, so writing the same appointment twice gives two
            // separate events rather than an update of one.
            l_lstLines.Add("UID:" + Guid.NewGuid().ToString("N") + "@TORTEZA");
            // DTSTAMP is the only value written in UTC, with the trailing 'Z'; every other time
            // goes through FormatDate.
            l_lstLines.Add("DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture));
            if (l_bAllDay)
            {
                // the reader hands over the next day's midnight as an all-day event's End
                DateTime l_dtEnd = l_objAppt.End.Date > l_objAppt.Start.Date ? l_objAppt.End.Date : l_objAppt.Start.Date.AddDays(1);
                // DTEND of a date value is exclusive. If Start is on day D and End is on D or
                // earlier, DTEND becomes D+1, a one-day event. An End on D+2 stays D+2, covering D
                // and D+1.
                l_lstLines.Add("DTSTART;VALUE=DATE:" + FormatDate(l_objAppt.Start, true));
                l_lstLines.Add("DTEND;VALUE=DATE:" + FormatDate(l_dtEnd, true));
            }
            else
            {
                l_lstLines.Add("DTSTART:" + FormatDate(l_objAppt.Start, false));
                // An End before Start is clamped to Start, so the written event never has a
                // negative duration.
                l_lstLines.Add("DTEND:" + FormatDate(l_objAppt.End < l_objAppt.Start ? l_objAppt.Start : l_objAppt.End, false));
            }
            // AddText skips null and empty values, so a property with no value is left out rather
            // than written empty.
            AddText(l_lstLines, "SUMMARY", l_objAppt.Subject);
            AddText(l_lstLines, "LOCATION", l_objAppt.Location);
            AddText(l_lstLines, "DESCRIPTION", l_objAppt.Body);
            AddText(l_lstLines, "CATEGORIES", l_objAppt.Categories);
            if (!string.IsNullOrEmpty(l_objAppt.Organizer))
            {
                // GetCalAddress returns text starting with ';' or ':', so it is appended directly
                // after the property name.
                l_lstLines.Add("ORGANIZER" + GetCalAddress(l_objAppt.Organizer));
            }
            // Each list is one ';'-separated string. The third argument holds the role or type
            // parameters that go before the address.
            AddAttendees(l_lstLines, l_objAppt.RequiredAttendees, ";ROLE=REQ-PARTICIPANT");
            AddAttendees(l_lstLines, l_objAppt.OptionalAttendees, ";ROLE=OPT-PARTICIPANT");
            AddAttendees(l_lstLines, l_objAppt.Resources, ";CUTYPE=RESOURCE;ROLE=NON-PARTICIPANT");
            // Recurrence lines go after the attendees and before END:VEVENT. Without a recurrence
            // object the event has a single occurrence.
            if (l_objAppt.RecurrenceObject != null)
            {
                AddRecurrence(l_lstLines, l_objAppt.RecurrenceObject, l_bAllDay, l_objAppt.Start);
            }
            l_lstLines.Add("END:VEVENT");
            l_lstLines.Add("END:VCALENDAR");

            // CreateDirectory does nothing when the folder already exists. The file name uses a
            // second fresh GUID, so repeated calls do not overwrite each other's files.
            Directory.CreateDirectory(p_strFolder);
            string l_strPath = Path.Combine(p_strFolder, "Appointment_" + Guid.NewGuid().ToString("N") + ".ics");
            // Lines are joined with CRLF, including a final CRLF after END:VCALENDAR, and written
            // as UTF-8 without a byte-order mark.
            File.WriteAllText(l_strPath, string.Join("\r\n", l_lstLines.ToArray()) + "\r\n", new UTF8Encoding(false));
            return l_strPath;
        }

        /// <summary>
        /// Picks the pattern's range object and base FREQ, then adds BYDAY, BYMONTHDAY or BYMONTH
        /// parts, then INTERVAL, then either UNTIL or COUNT. Any pattern other than the four named
        /// ones is read as custom dates and returns early with an RDATE line instead of an RRULE.
        /// </summary>
        private static void AddRecurrence(List<string> p_lstLines, Recurrence p_objRec, bool p_bAllDay, DateTime p_dtStart)
        {
            RecurrenceRange l_objRange;
            string l_strRule;
            switch (p_objRec.RecurrencePattern)
            {
                case RecType.Daily:
                    l_objRange = p_objRec.DailyRecurrence;
                    l_strRule = "FREQ=DAILY";
                    break;
                case RecType.Weekly:
                    l_objRange = p_objRec.WeeklyRecurrence;
                    l_strRule = "FREQ=WEEKLY";
                    string l_strDays = p_objRec.WeeklyRecurrence == null ? "" : GetByDay(p_objRec.WeeklyRecurrence.WeekDays, 0);
                    // Weekly rules always get a BYDAY part. If the stored week days are missing or
                    // parse to nothing, the start date's own weekday is used; for example, a
                    // Wednesday start gives BYDAY=WE.
                    l_strRule += ";BYDAY=" + (l_strDays.Length > 0 ? l_strDays : m_arrDays[(int)p_dtStart.DayOfWeek]);
                    break;
                case RecType.Monthly:
                    Monthly l_objMonthly = p_objRec.MonthlyRecurrence;
                    l_objRange = l_objMonthly;
                    l_strRule = "FREQ=MONTHLY";
                    // Only the WEEKDAY sub-type uses week plus day, e.g. week 2 with Monday gives
                    // 2MO. Otherwise, or if that yields nothing, the day-of-month list is used
                    // with ';' turned into ',' and spaces removed, e.g. "1; 15" gives
                    // BYMONTHDAY=1,15. If neither applies, no BY part is written and the rule
                    // follows DTSTART's day.
                    string l_strByDay = l_objMonthly != null && l_objMonthly.RecSubType == RecSubType.WEEKDAY ? GetByDay(l_objMonthly.Week_Day, l_objMonthly.Week) : "";
                    if (l_strByDay.Length > 0)
                    {
                        l_strRule += ";BYDAY=" + l_strByDay;
                    }
                    else if (l_objMonthly != null && !string.IsNullOrEmpty(l_objMonthly.DayOfMonth))
                    {
                        l_strRule += ";BYMONTHDAY=" + l_objMonthly.DayOfMonth.Replace(";", ",").Replace(" ", "");
                    }
                    break;
                case RecType.Yearly:
                    Yearly l_objYearly = p_objRec.YearlyRecurrence;
                    l_objRange = l_objYearly;
                    l_strRule = "FREQ=YEARLY";
                    // Month and day are written only when both are known; BYMONTH is the Months
                    // enum's numeric value. Otherwise the yearly rule follows DTSTART's month and
                    // day.
                    if (l_objYearly != null && l_objYearly.MonthOfYearEnum != Months.ERROR && !string.IsNullOrEmpty(l_objYearly.DayOfMonth))
                    {
                        l_strRule += ";BYMONTH=" + (int)l_objYearly.MonthOfYearEnum + ";BYMONTHDAY=" + l_objYearly.DayOfMonth;
                    }
                    break;
                default:
                    // Custom dates arrive as a comma-separated string. Entries that
                    // DateTime.TryParse cannot read under the current culture are dropped, and if
                    // none parse no line is written.
                    string l_strDates = p_objRec.GetCustomDates();
                    List<string> l_lstDates = new List<string>();
                    foreach (string l_strDate in (l_strDates ?? "").Split(','))
                    {
                        DateTime l_dtDate;
                        if (DateTime.TryParse(l_strDate.Trim(), out l_dtDate))
                        {
                            l_lstDates.Add(FormatDate(l_dtDate, p_bAllDay));
                        }
                    }
                    if (l_lstDates.Count > 0)
                    {
                        p_lstLines.Add("RDATE" + (p_bAllDay ? ";VALUE=DATE:" : ":") + string.Join(",", l_lstDates.ToArray()));
                    }
                    return;
            }
            // INTERVAL is written only when above 1, since 1 is the iCalendar default.
            if (l_objRange != null && l_objRange.Interval > 1)
            {
                l_strRule += ";INTERVAL=" + l_objRange.Interval;
            }
            // An end date takes precedence over an occurrence count, so only one of UNTIL and
            // COUNT is ever written. DateTime.MinValue is what this check treats as no end date.
            if (p_objRec.RecurrenceEndDate != DateTime.MinValue)
            {
                // For timed events UNTIL is 23:59:59 on the end date, so an occurrence later that
                // same day is still included. All-day events use the end date itself.
                l_strRule += ";UNTIL=" + (p_bAllDay ? FormatDate(p_objRec.RecurrenceEndDate, true) : FormatDate(p_objRec.RecurrenceEndDate.Date.AddDays(1).AddSeconds(-1), false));
            }
            else if (l_objRange != null && l_objRange.Occurrence > 0)
            {
                l_strRule += ";COUNT=" + l_objRange.Occurrence;
            }
            p_lstLines.Add("RRULE:" + l_strRule);
        }

        // Notes week days -> "MO,WE" or "2MO,-1FR"
        private static string GetByDay(string p_strDays, int p_iWeek)
        {
            // Each parsed entry is a pair. A non-zero first value becomes a signed week ordinal
            // before the day code: (2, 1) gives 2MO and (-1, 5) gives -1FR. A zero first value
            // writes the day code alone.
            return string.Join(",", Recurrence.ParseWeekDays(p_strDays, p_iWeek).ConvertAll(d => (d[0] != 0 ? d[0].ToString(CultureInfo.InvariantCulture) : "") + m_arrDays[d[1]]).ToArray());
        }

        /// <summary>
        /// The value is formatted as it stands; its Kind is not looked at and no time-zone
        /// conversion is done.
        /// </summary>
        private static string FormatDate(DateTime p_dtValue, bool p_bDateOnly)
        {
            if (p_bDateOnly)
            {
                return p_dtValue.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            }
            // the appointment's own local time, written as RFC 5545's floating time (no 'Z')
            return p_dtValue.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
        }

        private static void AddText(List<string> p_lstLines, string p_strName, string p_strValue)
        {
            if (!string.IsNullOrEmpty(p_strValue))
            {
                p_lstLines.Add(p_strName + ":" + EscapeText(p_strValue));
            }
        }

        private static string EscapeText(string p_strValue)
        {
            // Backslash is escaped first, so the backslashes added for ';' and ',' are not
            // doubled. CRLF is replaced before lone LF and CR, so a Windows line break becomes one
            // \n instead of two.
            return p_strValue.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
        }

        private static void AddAttendees(List<string> p_lstLines, string p_strAttendees, string p_strParams)
        {
            // The split drops empty entries and the trim check drops whitespace-only ones. Each
            // remaining entry becomes its own ATTENDEE line.
            foreach (string l_strAttendee in (p_strAttendees ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (l_strAttendee.Trim().Length > 0)
                {
                    p_lstLines.Add("ATTENDEE" + p_strParams + GetCalAddress(l_strAttendee));
                }
            }
        }

        // "Name <a@b.com>", "a@b.com" or a Notes name -> ";CN=\"Name\":mailto:a@b.com"
        private static string GetCalAddress(string p_strValue)
        {
            string l_strValue = p_strValue.Trim();
            string l_strName = l_strValue;
            string l_strAddress = l_strValue;
            int l_iOpen = l_strValue.IndexOf('<');
            // The search for '>' starts after '<'. With no '<', IndexOf returns -1 and the search
            // starts at 0, but the check below still requires '<' to be found first.
            int l_iClose = l_strValue.IndexOf('>', l_iOpen + 1);
            if (l_iOpen >= 0 && l_iClose > l_iOpen)
            {
                l_strAddress = l_strValue.Substring(l_iOpen + 1, l_iClose - l_iOpen - 1).Trim();
                l_strName = l_strValue.Substring(0, l_iOpen).Trim().Trim('"');
            }
            else if (l_strValue.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
            {
                // a Notes name: CN=John Smith/OU=Sales/O=Acme -> John Smith, John.Smith/Sales/Acme
                int l_iSlash = l_strValue.IndexOf('/');
                l_strName = l_iSlash < 0 ? l_strValue.Substring(3) : l_strValue.Substring(3, l_iSlash - 3);
                // Labels are removed only at the start or right after a '/', so an '=' inside a
                // value is kept.
                l_strAddress = Regex.Replace(l_strValue, @"(^|/)(CN|OU|O|C)=", "$1", RegexOptions.IgnoreCase).Replace(' ', '.');
            }
            return (l_strName.Length == 0 || l_strName == l_strAddress ? "" : ";CN=\"" + l_strName.Replace("\"", "'") + "\"") + ":mailto:" + l_strAddress.Replace(" ", "");
        }
    }
}
