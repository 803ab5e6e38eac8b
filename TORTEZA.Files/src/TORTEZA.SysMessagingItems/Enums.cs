namespace TORTEZA.SysMessagingItems
{
    /// <summary>Kind of a folder (view) of a mailbox; names that mean the same thing (one per caller's vocabulary) share one value</summary>
    public enum FolderType
    {
        /// <summary>
        /// Each alias has the same value as its partner, so ToString() returns one name for both. A
        /// switch can list only one name of each pair; case labels for both Email and
        /// FolderTypeGeneric do not compile.
        /// </summary>
        Email = 0,
        FolderTypeGeneric = Email,
        Calendar = 1,
        CalenderFolder = Calendar,
        Contact = 2,
        ContactFolder = Contact,
        ContactGroup = 3,
        GroupFolder = ContactGroup,
        Task = 4,
        TaskFolder = Task,
        Journal = 5,
        JournalFolder = Journal
    }

    /// <summary>Message class of an item</summary>
    public enum IPMClassType
    {
        /// <summary>
        /// Email and IPM_RECORD_TYPE_MESSAGE both equal IPM_Note, so an item whose class was never
        /// set (0) reads as a mail.
        /// </summary>
        IPM_Note = 0,
        Email = IPM_Note,
        IPM_RECORD_TYPE_MESSAGE = IPM_Note,
        Appointment = 1,
        IPM_APPOINTMENT = Appointment,
        TASK = 2,
        Journal = 3,
        DL = 4
    }

    /// <summary>Recurrence pattern; the values match AppointmentItem.RecurrenceType (mixed-case names last, so ToString() gives them)</summary>
    public enum RecType
    {
        DAILY = 0,
        Daily = DAILY,
        WEEKLY = 1,
        Weekly = WEEKLY,
        MONTHLY = 2,
        Monthly = MONTHLY,
        YEARLY = 3,
        Yearly = YEARLY,
        CUSTOM = 4,
        Custom = CUSTOM
    }

    /// <summary>Monthly/yearly sub-pattern: by date of the month or by week day of the month</summary>
    public enum RecSubType
    {
        NONE = 0,
        MONTH = 1,
        Monthly_by_Date = MONTH,
        Day_Month = MONTH,
        WEEKDAY = 2,
        Monthly_by_Day = WEEKDAY,
        Month_Day = WEEKDAY
    }

    /// <summary>Notes RepeatWeekends option, one value per letter (D, F, M, N)</summary>
    public enum MoveRecurrence
    {
        Don_t_Move = 0,
        NoChange = Don_t_Move,
        Move_to_Preceding_Weekday = 1,
        Preceding = Move_to_Preceding_Weekday,
        Move_to_Following_Weekday = 2,
        Following = Move_to_Following_Weekday,
        NextWorkingDay = Move_to_Following_Weekday,
        Move_to_Nearest_Weekday = 3
    }

    /// <summary>Kind of an appointment</summary>
    public enum AppoinmentType
    {
        None = 0,
        AllDayEvent = 1,
        OUTLOOK_APPT_ALLDAYEVENT = AllDayEvent
    }

    public enum Months
    {
        /// <summary>
        /// ERROR = 0 means an unset value (default(Months)) is never read as January. The other
        /// members equal the month number, so (Months)date.Month casts directly.
        /// </summary>
        ERROR = 0,
        January = 1,
        February = 2,
        March = 3,
        April = 4,
        May = 5,
        June = 6,
        July = 7,
        August = 8,
        September = 9,
        October = 10,
        November = 11,
        December = 12
    }

    /// <summary>Status of a task</summary>
    public enum Status
    {
        /// <summary>
        /// NotStarted is 0, so a TaskItem whose Status was never set reads as not started.
        /// </summary>
        NotStarted = 0,
        InProgress = 1,
        Completed = 2
    }
}
