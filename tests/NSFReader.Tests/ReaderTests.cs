// The reader's calls and events, each started as the host starts it: through NSFFactory, on the sample database.
using System;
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
    public class ReaderTests
    {
        [Fact]
        public void CreateReader_LocalWithPasswordAndOnDominoServer_EachReadsTheInbox()
        {
            Action<NSFCreateParam>[] setups =
            {
                p => { },
                p => p.DominoClientPassword = "secret",
                p => { p.IsDominoServer = true; p.DominoSereverName = "mail01/Acme"; p.DominoClientPassword = "secret"; },
            };
            foreach (Action<NSFCreateParam> setup in setups)
            {
                Host host = Host.Create(Host.Sample, setup).Scan();
                host.Reader.GetFolderItems(host.Params, host.Folder("Inbox").m_objFolderID);
                Assert.Equal(new[] { "Agenda for the status meeting", "Q1 sales figures", "Salary review 2024" }, host.Mails.Select(m => m.Subject).OrderBy(s => s));
            }
        }

        [Fact]
        public void QuickScan_ReportsMailboxAndFolderTree()
        {
            Host host = Host.Create(Host.Sample).Scan();

            Assert.True(host.ScanResult);
            Assert.Equal("Mailbox.nsf", host.Mailboxes.Single().m_strMailboxName);
            Assert.Equal(FolderType.Email, host.Folder("Inbox").m_FolderType);
            Assert.Equal(FolderType.Calendar, host.Folder("Calendar").m_FolderType);
            Assert.Equal(FolderType.Contact, host.Folder("Contacts").m_FolderType);
            Assert.Equal(FolderType.Task, host.Folder("ToDo").m_FolderType);
            Assert.Equal(FolderType.Journal, host.Folder("Journal").m_FolderType);
            Assert.Equal(FolderType.ContactGroup, host.Folder("Groups").m_FolderType);
            Assert.True(host.Folder("Sent Items").m_isSystemFolder);
            Assert.False(host.Folder("Projects").m_isSystemFolder);
            Assert.Equal(@"\\Mailbox.nsf\Projects\2024\", host.Folder("2024").m_folderPath);
            Assert.Equal(host.Folder("Projects").m_objFolderID.m_strFolderID, host.Folder("2024").m_parentFolderID);
            Assert.DoesNotContain(host.Folders, f => f.m_strFolderName == "All");
        }

        [Fact]
        public void FolderItems_Mails_ComeWithSmtpAddressesEmlAndAttachment()
        {
            FilterOption filter = Host.Filter();
            filter.bIsSetSMTP = true;
            filter.SMTPFormat = "";
            filter.DomainName = "acme.com";
            Host host = Host.Read(filter);

            Mail mail = host.Mail("Q1 sales figures");
            Assert.Equal(@"\\Mailbox.nsf\Inbox\", mail.m_strFolderPath);
            Assert.Equal("John.Smith@acme.com", mail.SenderEmailAddress);
            Assert.Equal("Jane.Doe@acme.com;Peter.Miller@acme.com", mail.To);
            Assert.Equal("Sales.Archive@acme.com", mail.BCC);
            string eml = File.ReadAllText(mail.m_strEMLFilePath);
            Assert.Contains("Subject: Q1 sales figures", eml);
            Assert.Contains("filename=report.txt", eml);
            Assert.Equal("report.txt", mail.Attachments.Cast<Attachment>().Single().FileName);
            Assert.True(host.Mail("Agenda for the status meeting").UnRead);
            Assert.False(mail.UnRead);
            Assert.Contains(host.Mail("Agenda for the status meeting").Attachments.Cast<Attachment>(), a => a.FileName.EndsWith(".ndl"));
        }

        [Fact]
        public void FolderItems_Mails_AttachmentNamedWithFoldersStaysInTheAttachmentFolder_DocLinkFileIsRemovedOnceAttached()
        {
            string dest = Host.NewDir();
            string database = Host.CopyOfSample(xml => ((XmlElement)xml.SelectSingleNode("//file[@name='report.txt']")).SetAttribute("name", @"..\report.txt"));
            Host host = Host.Create(database, p => p.m_strDestinationPath = dest).Scan();
            host.Reader.GetFolderItems(host.Params, host.Folder("Inbox").m_objFolderID);

            Assert.Equal(@"..\report.txt", host.Mail("Q1 sales figures").Attachments.Cast<Attachment>().Single().FileName);
            Assert.False(File.Exists(Path.Combine(dest, "report.txt")));
            Assert.Empty(Directory.GetFiles(Path.Combine(dest, "AttachFolder"), "*.ndl"));
        }

        [Fact]
        public void FolderItems_ThroughTheFirstReaderContract_ReadsTheFolderWithTheDefaultFilter()
        {
            Host host = Host.Create(Host.Sample).Scan();

            Assert.Equal(3u, host.Reader.GetFolderItems(host.Folder("Inbox").m_objFolderID));
            Assert.Equal(3, host.Mails.Count);
        }

        [Fact]
        public void FolderItems_PlainPath_ReadsMailWithoutTheNotesToEmlReader()
        {
            FilterOption filter = Host.Filter();
            filter.bIsHTML = false;
            Host host = Host.Read(filter);

            Mail mail = host.Mail("Q1 sales figures");
            Assert.Contains("the Q1 figures are attached", mail.Body);
            Assert.Contains("filename=report.txt", File.ReadAllText(mail.m_strEMLFilePath));
        }

        [Fact]
        public void FolderItems_Calendar_HasRecurrenceTimeZoneAndIcs()
        {
            AppointmentItem appt = Host.Read().Calendars.Single();

            Assert.Equal("Weekly project status", appt.Subject);
            Assert.True(appt.IsRecurring);
            Assert.Equal(1, appt.RecurrenceType);
            Assert.StartsWith("Occurs every 1 week(s) on Monday", appt.RecurrenceString);
            Assert.Equal("(UTC+01:00) Amsterdam, Berlin, Bern, Rome, Stockholm, Vienna", appt.StartTimeZone);
            Assert.Equal("+0100", appt.StartTimeZoneOffset);
            Assert.Equal(15, appt.ReminderMinutesBeforeStart);
            Assert.EndsWith("effective " + new DateTime(2024, 3, 4).ToShortDateString() + " until " + new DateTime(2024, 3, 25).ToShortDateString(), appt.RecurrenceString);
            string ics = File.ReadAllText(appt.ICSPath);
            Assert.Contains("SUMMARY:Weekly project status", ics);
            Assert.Contains("DTSTART:20240304T100000\r\nDTEND:20240304T110000\r\n", ics);
            Assert.Contains("RRULE:FREQ=WEEKLY;BYDAY=MO;UNTIL=20240325T235959\r\n", ics);
        }

        [Fact]
        public void FolderItems_TaskContactsGroupAndJournal()
        {
            Host host = Host.Read();

            TaskItem task = host.Tasks.Single();
            Assert.Equal("Prepare board slides", task.Subject);
            Assert.Equal(Status.InProgress, task.Status);
            Assert.Equal(new DateTime(2024, 3, 15), task.DueDate.Date);
            Assert.Equal(2, host.Contacts.Count);
            ContactItem contact = host.Contacts[0];
            Assert.Equal("Anna Schmidt", contact.FullName);
            Assert.Equal("anna.schmidt@partner.example", contact.Email1Address);
            Assert.Equal("Partner GmbH", contact.CompanyName);
            Assert.Equal(@"Mailbox.nsf\($People)", contact.FolderPath);
            Assert.Equal(new[] { "anna.schmidt@partner.example", "robert.brown@partner.example" },
                host.Groups.Single().Members.Cast<DistListEntry>().Select(e => e.EmailID));
            JournalItem journal = host.Journals.Single();
            Assert.Equal("Notes from the customer visit", journal.Subject);
            Assert.Equal(new DateTime(2024, 3, 6), journal.Start.Date);
        }

        [Fact]
        public void AdvancedScan_ThenFolderMailsFromSavedEmls_WithTheirNotesNameRecipients_AndGetMail()
        {
            Host host = Host.Create(Host.Sample).Scan(null, ScanType.AdvancedScan);
            Assert.True(host.ScanResult);
            Mail scanned = host.Mail("Q1 sales figures");
            host.Mails.Clear();

            Assert.Equal(3u, host.Reader.GetFolderItems(host.Params, host.Folder("Inbox").m_objFolderID));
            Mail fromEml = host.Mail("Q1 sales figures");
            Assert.Equal("CN=Jane Doe/O=Acme, CN=Peter Miller/OU=Sales/O=Acme", fromEml.To);
            Assert.Equal("CN=Maria Garcia/O=Acme", fromEml.CC);
            Assert.Equal("CN=Sales Archive/O=Acme", fromEml.BCC);
            Assert.Equal("Q1 sales figures", host.Reader.GetMail(host.Params, scanned.m_objMail_ID).Subject);
            host.Mails.Clear();
            Assert.Equal(1u, host.Reader.GetMailList(host.Params, new[] { scanned.m_objMail_ID }));
            Assert.Equal("Q1 sales figures", host.Mails.Single().Subject);
        }

        [Fact]
        public void GetAttachment_GivesTheAttachmentsExactBytes_LineEndsToo()
        {
            byte[] file = System.Text.Encoding.ASCII.GetBytes("step;owner\n1;Liu\n2;Hank\n");
            string database = Host.CopyOfSample(xml => xml.SelectSingleNode("//file[@name='report.txt']/filedata").InnerText = Convert.ToBase64String(file));
            Host host = Host.Create(database).Scan(null, ScanType.AdvancedScan);
            Attachment scanned = host.Mail("Q1 sales figures").Attachments.Cast<Attachment>().Single();
            AttachmentID id = scanned.Attachment_ID;

            Attachment attachment = host.Reader.GetAttachment(id);
            Assert.Equal(file.Length, scanned.FileSize);
            Assert.Equal("report.txt", attachment.FileName);
            Assert.Equal(file, attachment.AsArray);
            Assert.Equal(1u, host.Reader.GetAttachmentsFromAttachmentIds(new[] { id }));
            Assert.Equal(attachment.AsArray, host.Attachments.Single().AsArray);
        }

        [Fact]
        public void ItemsById_GiveTheSameItems()
        {
            Host host = Host.Read();
            AppointmentID calendarId = host.Calendars[0].Appointment_ID;
            ContactID contactId = host.Contacts[0].Contact_ID;
            TaskID taskId = host.Tasks[0].Task_ID;
            JournalID journalId = host.Journals[0].Journal_ID;

            Assert.Equal("Weekly project status", host.Reader.GetCalendar(host.Params, calendarId).Subject);
            Assert.Equal("Anna Schmidt", host.Reader.GetContact(host.Params, contactId).FullName);
            Assert.Equal("Prepare board slides", host.Reader.GetTask(host.Params, taskId).Subject);
            Assert.Equal("Notes from the customer visit", host.Reader.GetJournal(host.Params, journalId).Subject);
            host.Calendars.Clear();
            host.Tasks.Clear();
            host.Journals.Clear();
            host.Contacts.Clear();
            Assert.Equal(1u, host.Reader.GetCalendarList(host.Params, new[] { calendarId }));
            Assert.Equal(1u, host.Reader.GetTaskList(host.Params, new[] { taskId }));
            Assert.Equal(1u, host.Reader.GetJournalList(host.Params, new[] { journalId }));
            Assert.Equal(1u, host.Reader.GetContactList(host.Params, new[] { contactId }));
            Assert.Equal("Weekly project status", host.Calendars.Single().Subject);
            Assert.Equal("Prepare board slides", host.Tasks.Single().Subject);
            Assert.Equal("Notes from the customer visit", host.Journals.Single().Subject);
            Assert.Equal("Anna Schmidt", host.Contacts.First().FullName);
        }

        [Fact]
        public void Serialize_ThenReaderFromSavedState_GivesMailboxFoldersAndMails()
        {
            Host first = Host.Create(Host.Sample).Scan(null, ScanType.AdvancedScan);
            string state = Path.Combine(Host.NewDir(), "state.bin");
            Assert.True(first.Reader.Serialize(state));

            Host restored = Host.Create("", p => p.m_strDeSerialiseFilePath = state);
            Assert.Equal(1u, restored.Reader.GetAllMailBoxes());
            Assert.Equal("Mailbox.nsf", restored.Mailboxes.Single().m_strMailboxName);
            restored.Reader.GetAllFolders(restored.Mailboxes[0].m_objMailboxID);
            Assert.Equal(first.Folders.Select(f => f.m_objFolderID.m_strFolderID).OrderBy(s => s),
                restored.Folders.Select(f => f.m_objFolderID.m_strFolderID).OrderBy(s => s));
            Assert.Equal(3u, restored.Reader.GetFolderItems(first.Params, first.Folder("Inbox").m_objFolderID));
        }

        [Fact]
        public void StopProcess_ReadsNothingUntilReset()
        {
            Host host = Host.Create(Host.Sample).Scan();
            FolderID inbox = host.Folder("Inbox").m_objFolderID;

            Assert.True(host.Reader.StopProcess());
            Assert.Equal(0u, host.Reader.GetFolderItems(host.Params, inbox));
            host.Reader.Reset();
            Assert.Equal(3u, host.Reader.GetFolderItems(host.Params, inbox));
        }

        [Fact]
        public void RemoveEncryption_CopyLosesItsSealsAndTheMailIsRead()
        {
            Host sealedRead = Host.Read(null, Host.CopyOfSample());
            Assert.DoesNotContain("salary will be raised", File.ReadAllText(sealedRead.Mail("Salary review 2024").m_strEMLFilePath));

            FilterOption filter = Host.Filter();
            filter.bIsEncryption = true;
            Host host = Host.Read(filter, Host.CopyOfSample());

            Assert.Contains("salary will be raised", File.ReadAllText(host.Mail("Salary review 2024").m_strEMLFilePath));
            string copy = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(typeof(ReadNSF).Assembly.Location), "EncryptFolderName")).OrderBy(File.GetLastWriteTimeUtc).Last();
            Assert.DoesNotContain("$Seal", File.ReadAllText(copy));
        }
    }
}
