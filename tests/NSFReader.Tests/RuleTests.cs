// The rules the reader's calls rest on: filters, exclusions, duplicates, folder mapping, SMTP addresses, recurrence kinds,
// time-zone offsets, delivery priority, the demo version's cap and the factory's refusals.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TORTEZA.MailExaminerCommon;
using TORTEZA.NSFReader;
using TORTEZA.Reader.Reader2;
using TORTEZA.SysMessagingItems;
using Xunit;

namespace NSFReader.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ItemTypeFilter_ReadsOnlyTheCheckedTypes()
        {
            FilterOption filter = Host.Filter();
            filter.ObjChkItemType = new ItemTypeCheck { bCkhContact = true };
            Host contacts = Host.Read(filter);
            Assert.Empty(contacts.Mails);
            Assert.Empty(contacts.Calendars);
            Assert.Empty(contacts.Tasks);
            Assert.Empty(contacts.Journals);
            Assert.Equal(2, contacts.Contacts.Count);
            Assert.Single(contacts.Groups);

            filter.ObjChkItemType = new ItemTypeCheck { bCkhMail = true, bCkhJournal = true };
            Host mails = Host.Read(filter);
            Assert.Equal(7, mails.Mails.Count);
            Assert.Single(mails.Journals);
            Assert.Empty(mails.Contacts);
            Assert.Empty(mails.Groups);
        }

        [Fact]
        public void DateFilters_KeepOnlyItemsInTheirRange()
        {
            FilterOption filter = Host.Filter();
            filter.bIsEmailFilter = filter.bIsCalFilter = filter.bIsTaskFilter = filter.bIsJournalFilter = true;
            filter.ObjDateMailFrom = new DateTime(2024, 3, 2);
            filter.ObjDateMailTo = new DateTime(2024, 3, 6);
            filter.ObjDateCalFrom = new DateTime(2024, 3, 5);
            filter.ObjDateTaskFrom = new DateTime(2024, 3, 1);
            filter.ObjDateTaskTo = new DateTime(2024, 3, 31);
            filter.ObjJournalTo = new DateTime(2024, 3, 1);
            Host host = Host.Read(filter);

            Assert.Equal(new[] { "Agenda for the status meeting", "Re: Q1 sales figures" }, host.Mails.Select(m => m.Subject).OrderBy(s => s));
            Assert.Empty(host.Calendars);
            Assert.Single(host.Tasks);
            Assert.Empty(host.Journals);
            Assert.Equal(2, host.Contacts.Count);
        }

        [Fact]
        public void ExcludeDeletedAndSent_LeavesTrashAndSentOut()
        {
            FilterOption filter = Host.Filter();
            filter.bExcludeDelItem = true;
            filter.bExcludeSentItem = true;
            Host host = Host.Read(filter);

            Assert.DoesNotContain(host.Mails, m => m.Subject == "Canteen menu for next week" || m.Subject == "Re: Q1 sales figures");
            Assert.Equal(5, host.Mails.Count);
            Assert.Contains(Host.Read().Mails, m => m.Subject == "Canteen menu for next week");
        }

        [Fact]
        public void DuplicateContacts_AreLeftOutWhenAsked()
        {
            FilterOption filter = Host.Filter();
            filter.bIsExcludeDupContacts = true;
            Assert.Single(Host.Read(filter).Contacts);

            // the same name and fax, another office (primary) phone: not a duplicate
            filter.DupContactFields = new ArrayList { "FullName", "PrimaryPhoneNumber" };
            string database = Host.CopyOfSample(xml => Host.SetText(xml, "91C", "OfficePhoneNumber", "+49 30 7777777"));
            Assert.Equal(2, Host.Read(filter, database).Contacts.Count);
        }

        [Fact]
        public void FolderMapping_RenamesTheMappedFolder()
        {
            FilterOption filter = Host.Filter();
            filter.bIsFolderMapping = true;
            filter.objMapFoldDictionary["Inbox"] = "Received";
            Host host = Host.Create(Host.Sample).Scan(filter);

            Assert.Equal(@"\\Mailbox.nsf\Received\", host.Folder("Received").m_folderPath);
            Assert.DoesNotContain(host.Folders, f => f.m_strFolderName == "Inbox");
        }

        [Theory]
        [InlineData(null, null, null, "CN=John Smith/O=Acme")]
        [InlineData("", "acme.com", null, "John.Smith@acme.com")]
        [InlineData("F.I.LastName", "acme.com", null, "JSmith@acme.com")]
        [InlineData(null, null, "CN=John Smith/O=Acme", "john@corp.example")]
        public void NotesNames_BecomeSmtpAddresses_ByFormatDomainOrCsv(string p_strFormat, string p_strDomain, string p_strCsvName, string p_strExpected)
        {
            FilterOption filter = Host.Filter();
            filter.bIsSetSMTP = p_strDomain != null;
            filter.SMTPFormat = p_strFormat;
            filter.DomainName = p_strDomain;
            filter.bIsAddCSV = p_strCsvName != null;
            if (filter.bIsAddCSV)
            {
                filter.CSVDictionary[p_strCsvName] = "john@corp.example";
            }
            Host host = Host.Read(filter);

            Assert.Equal(p_strExpected, host.Mail("Q1 sales figures").SenderEmailAddress);
            Assert.Equal(p_strExpected, host.Calendars.Single().Organizer);
        }

        [Theory]
        [InlineData("D", "1", 0, "Occurs every 1 day(s)", "FREQ=DAILY")]
        [InlineData("W", "1", 1, "Occurs every 1 week(s) on Monday", "FREQ=WEEKLY;BYDAY=MO")]
        [InlineData("MD", "4", 2, "Occurs every 1 month(s) on day 4", "FREQ=MONTHLY;BYMONTHDAY=4")]
        [InlineData("MP", "1.1", 2, "Occurs every 1 month(s) on the first Monday", "FREQ=MONTHLY;BYDAY=1MO")]
        [InlineData("Y", "1", 3, "Occurs every 1 year(s) on March 4", "FREQ=YEARLY")]
        [InlineData("", "1", 4, "Occurs on", "RDATE")]
        public void Recurrence_EachKindGivesItsPatternTextAndRule(string p_strUnit, string p_strAdjust, int p_iType, string p_strText, string p_strRule)
        {
            string database = Host.CopyOfSample(xml =>
            {
                Host.SetText(xml, "910", "RepeatUnit", p_strUnit);
                Host.SetText(xml, "910", "RepeatAdjust", p_strAdjust);
            });
            AppointmentItem appt = Host.Read(null, database).Calendars.Single();

            Assert.Equal(p_iType, appt.RecurrenceType);
            Assert.StartsWith(p_strText, appt.RecurrenceString);
            Assert.Contains(p_strRule, File.ReadAllText(appt.ICSPath));
        }

        [Fact]
        public void AllDayCustomRepeat_EndsOnTheNextDayAndKeepsEveryDate()
        {
            string database = Host.CopyOfSample(xml =>
            {
                Host.SetText(xml, "910", "AppointmentType", "2");
                Host.SetText(xml, "910", "RepeatUnit", "");
            });
            AppointmentItem appt = Host.Read(null, database).Calendars.Single();

            string ics = File.ReadAllText(appt.ICSPath);
            Assert.Contains("DTSTART;VALUE=DATE:20240304\r\nDTEND;VALUE=DATE:20240305\r\n", ics);
            Assert.Contains("RDATE;VALUE=DATE:20240304,20240311,20240318,20240325\r\n", ics);
            Assert.Equal(4, appt.RecurrenceString.Split(',').Length);
            Assert.Contains(new DateTime(2024, 3, 25, 10, 0, 0).ToString(), appt.RecurrenceString);
        }

        [Theory]
        [InlineData("(UTC+01:00) Amsterdam, Berlin", "+0100", 1, 0)]
        [InlineData("(UTC-03:30) Newfoundland", "-0330", 3, 30)]
        [InlineData("(GMT+05:45) Kathmandu", "+0545", 5, 45)]
        [InlineData("(UTC) Coordinated Universal Time", "0000", 0, 0)]
        public void TimeZoneOffset_IsParsedFromTheDisplayName(string p_strDisplay, string p_strOffset, int p_iHours, int p_iMinutes)
        {
            TORTEZA.NSFReader.NSFReader.StructTimeZone zone = new TORTEZA.NSFReader.NSFReader.StructTimeZone();
            zone.f_strdisplayname = p_strDisplay;
            zone.getoffset();

            Assert.Equal(p_strOffset, zone.f_strofsetname);
            Assert.Equal(p_iHours, zone.f_inthroffset);
            Assert.Equal(p_iMinutes, zone.f_intminoffset);
        }

        [Fact]
        public void DeliveryPriority_GivesTheMailsImportance_ElseTheImportanceItem()
        {
            Host host = Host.Read();

            Assert.Equal(2, host.Mail("Agenda for the status meeting").Importance); // H
            Assert.Equal(1, host.Mail("Q1 sales figures").Importance);              // N
            Assert.Equal(0, host.Mail("Salary review 2024").Importance);            // L
            Assert.Equal(1, host.Mail("Project kick-off 2024").Importance);         // no priority, Importance "2"
        }

        [Fact]
        public void DemoVersion_ReadsAtMost25ItemsAFolder()
        {
            string database = Host.CopyOfSample(xml =>
            {
                XmlElement inbox = (XmlElement)xml.SelectSingleNode("/database/view[@name='($Inbox)']");
                for (int i = 0; i < 30; i++)
                {
                    XmlElement copy = (XmlElement)Host.Document(xml, "8F4").CloneNode(true);
                    copy.SetAttribute("noteid", (0xA00 + i).ToString("X"));
                    xml.DocumentElement.AppendChild(copy);
                    ((XmlElement)inbox.AppendChild(xml.CreateElement("noteref"))).SetAttribute("noteid", (0xA00 + i).ToString("X"));
                }
            });
            Host host = Host.Create(database).Scan();

            Assert.Equal(25u, host.Reader.GetFolderItems(host.Params, host.Folder("Inbox").m_objFolderID));
            Assert.Equal(25, host.Mails.Count);
        }

        [Fact]
        public void Factory_RefusesAnEmptyKeyAndAMissingSource_AndLogsTheRefusal()
        {
            NSFFactory factory = new NSFFactory();
            NSFCreateParam param = new NSFCreateParam { m_strSourcePath = Host.Sample, m_strDestinationPath = Host.NewDir(), m_IsDemoVersion = true };

            Assert.Null(factory.CreateInstance(param, ""));
            string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TORTEZA_Logs", "NSFReader.log"));
            Assert.Contains("NSFFactory Class ->  CreateInstance(): Value cannot be null", log);
            Assert.Throws<ArgumentNullException>(() => factory.CreateInstance(Host.Sample, Host.NewDir(), ""));
            param.m_strSourcePath = Path.Combine(Host.NewDir(), "missing.nsf");
            Assert.Null(factory.CreateInstance(param, Host.Key));
            Assert.Null(factory.CreateInstance(param.m_strSourcePath, Host.NewDir(), Host.Key));
        }
    }
}
