// Stand-in for the school's web server and the directory host: the school's data, which every answer is computed from.
using System.Text;

namespace Stubs.School
{
    /// <summary>
    /// A person of the school: the parent, a child or a teacher.
    /// </summary>
    public class Person
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public string SortKey { get; set; }
        /// <summary>Guids of the person's children (the parent only).</summary>
        public List<string> Children { get; set; } = new List<string>();
        /// <summary>The profile picture, a PNG.</summary>
        public byte[] Picture { get; set; }
    }

    /// <summary>
    /// A class or another group. Classes (IsClass) have lessons and a personal colour.
    /// </summary>
    public class SchoolClass
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public string SortKey { get; set; }
        public string Colour { get; set; }
        public bool IsClass { get; set; } = true;
        /// <summary>Guids of the members (students, or the parent for a parents' group).</summary>
        public List<string> Members { get; set; } = new List<string>();
    }

    /// <summary>
    /// One lesson of a class; times are local clock times.
    /// </summary>
    public class Lesson
    {
        public string Guid { get; set; }
        public string ClassGuid { get; set; }
        public string TeacherGuid { get; set; }
        public string Subject { get; set; }
        public string Location { get; set; }
        public string Description { get; set; } = "";
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public class Bookmark
    {
        public string Guid { get; set; }
        public string Title { get; set; }
        /// <summary>"Recommended" or "Personal".</summary>
        public string Type { get; set; }
        /// <summary>A path on the school's site; the page there is the bookmark's page.</summary>
        public string SimpleUrl { get; set; }
        public string FromGuid { get; set; }
        public string Breadcrumb { get; set; }
        public bool Read { get; set; }
        public bool Deletable { get; set; }
        public int Position { get; set; }
        public bool IsForm { get; set; }
        public bool FormAnswered { get; set; }
        public DateTime Created { get; set; }
        public string Html { get; set; }
    }

    /// <summary>
    /// A message of the school's own message system, to the parent.
    /// </summary>
    public class Message
    {
        public long Id { get; set; }
        public string FromGuid { get; set; }
        public string SingleToGuid { get; set; }
        public string AllRecipients { get; set; }
        public DateTime Sent { get; set; }
        public bool Read { get; set; }
        public bool Archived { get; set; }
        public string Body { get; set; }
    }

    /// <summary>
    /// A SchoolPost message; it counts as read once ViewedAt is set (its page was opened).
    /// </summary>
    public class SchoolPostMessage
    {
        public long PubId { get; set; }
        public DateTime PublishDate { get; set; }
        public string FromGuid { get; set; }
        public string Title { get; set; }
        public string TextIntro { get; set; }
        public string Html { get; set; }
        public int DocumentsCount { get; set; }
        public bool IsImportant { get; set; }
        public DateTime? ViewedAt { get; set; }
        public string ResponseType { get; set; } = "none";
    }

    /// <summary>
    /// A file: a task attachment or a file a student sent.
    /// </summary>
    public class SchoolFile
    {
        public long ResourceId { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string Etag { get; set; }
        public DateTime Created { get; set; }
        public byte[] Content { get; set; }
    }

    /// <summary>
    /// A page of the school's site, shown at /page.aspx?id={Id}.
    /// </summary>
    public class WebPage
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Html { get; set; }
    }

    /// <summary>
    /// A mark for one rubric criterion within a mark-and-grade event.
    /// </summary>
    public class CriterionMark
    {
        public long CriterionId { get; set; }
        public double? Mark { get; set; }
        public string Grade { get; set; }
        public string Feedback { get; set; }
        public long? LevelId { get; set; }
    }

    /// <summary>
    /// One event in a student's task history ("set-task", "mark-as-done", "add-file",
    /// "mark-and-grade", "request-resubmission", "confirm-student-is-excused", ...).
    /// </summary>
    public class TaskEvent
    {
        public string Guid { get; set; }
        public long VersionId { get; set; }
        public string Type { get; set; }
        public string StudentGuid { get; set; }
        public string AuthorGuid { get; set; }
        /// <summary>Local clock time; the newest one of a task is its last change.</summary>
        public DateTime Created { get; set; }
        public bool Released { get; set; } = true;
        public bool Read { get; set; }
        public string Message { get; set; }
        public double? Mark { get; set; }
        public long? OutOf { get; set; }
        public string Grade { get; set; }
        public SchoolFile File { get; set; }
        public List<CriterionMark> Criteria { get; set; } = new List<CriterionMark>();
    }

    public class SchoolTask
    {
        /// <summary>A string of digits.</summary>
        public string Id { get; set; }
        public string Source { get; set; } = "FF";
        public string Title { get; set; }
        public string SetterGuid { get; set; }
        public List<string> CoOwners { get; set; } = new List<string>();
        /// <summary>Local midnight of the day it was set.</summary>
        public DateTime SetDate { get; set; }
        /// <summary>Local midnight of the day it is due, or null.</summary>
        public DateTime? DueDate { get; set; }
        public string Description { get; set; } = "";
        /// <summary>When set, the description is that page (a complex one, with questions).</summary>
        public long? DescriptionPageId { get; set; }
        public bool Archived { get; set; }
        public bool Draft { get; set; }
        public bool Deleted { get; set; }
        public bool HiddenFromParentPortal { get; set; }
        public long? TotalMarkOutOf { get; set; }
        public long? RubricId { get; set; }
        /// <summary>Guids of the classes it is set to.</summary>
        public List<string> Classes { get; set; } = new List<string>();
        /// <summary>Guids of the students it is set to.</summary>
        public List<string> Recipients { get; set; } = new List<string>();
        public List<SchoolFile> Files { get; set; } = new List<SchoolFile>();
        /// <summary>Ids of the pages attached.</summary>
        public List<long> Pages { get; set; } = new List<long>();
        public List<TaskEvent> Events { get; set; } = new List<TaskEvent>();
        /// <summary>Set to the time of a change that adds no event (a new title, hiding it).</summary>
        public DateTime? Modified { get; set; }

        /// <summary>
        /// The newest of the set date, Modified and the events' times: what the watermark is
        /// compared with.
        /// </summary>
        public DateTime LastModified
        {
            get
            {
                var last = Modified.HasValue && Modified.Value > SetDate ? Modified.Value : SetDate;
                foreach (var e in Events)
                {
                    if (e.Created > last)
                    {
                        last = e.Created;
                    }
                }
                return last;
            }
        }

        /// <summary>
        /// Adds an event to one student's history with the next version id.
        /// </summary>
        public TaskEvent AddEvent(string type, string studentGuid, string authorGuid, DateTime created)
        {
            var e = new TaskEvent
            {
                VersionId = Events.Count == 0 ? 1 : Events.Max(x => x.VersionId) + 1,
                Type = type,
                StudentGuid = studentGuid,
                AuthorGuid = authorGuid,
                Created = created
            };
            e.Guid = "EV-" + Id + "-" + e.VersionId;
            Events.Add(e);
            return e;
        }
    }

    public class RubricCriterion
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public long? MarkMax { get; set; }
        /// <summary>One descriptor per rubric level, in the levels' order.</summary>
        public List<string> Descriptors { get; set; } = new List<string>();
    }

    public class RubricLevel
    {
        public long Id { get; set; }
        public string Title { get; set; }
    }

    public class Rubric
    {
        public long Id { get; set; }
        public string Title { get; set; }
        /// <summary>"overall-mark", "overall-grade" or another kind.</summary>
        public string AssessmentType { get; set; }
        public string CreatedBy { get; set; }
        public DateTime Created { get; set; }
        public List<RubricCriterion> Criteria { get; set; } = new List<RubricCriterion>();
        public List<RubricLevel> Levels { get; set; } = new List<RubricLevel>();
    }

    public class AppStyle
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// A token handed out by gettoken; it works while it is in SchoolData.Tokens.
    /// </summary>
    public class IssuedToken
    {
        public string Secret { get; set; }
        public string DeviceId { get; set; }
        public string UserGuid { get; set; }
        /// <summary>The push id last sent with updatetoken.</summary>
        public string PushId { get; set; }
    }

    /// <summary>
    /// The whole school: a public, changeable model. Requests are answered under lock (this), so
    /// a test that changes it while the app syncs takes the same lock.
    /// </summary>
    public class SchoolData
    {
        public const string SchoolPostCapability = "schoolpost-messaging";
        public const string TaskListingCapability = "task-listing-mobile-all";

        /// <summary>The school code typed into the app.</summary>
        public string Code { get; set; } = "oakfield";
        public string Name { get; set; } = "Oakfield School";
        /// <summary>The school's host, the app's BaseUrl.</summary>
        public string Address { get; set; } = "oakfield.schools.example";
        public string InstallationId { get; set; } = "inst-oakfield-1";
        public bool Enabled { get; set; } = true;

        /// <summary>The one parent account that the sign-in page signs in.</summary>
        public string ParentGuid { get; set; }
        public List<Person> People { get; set; } = new List<Person>();
        public List<SchoolClass> Classes { get; set; } = new List<SchoolClass>();
        public List<Lesson> Lessons { get; set; } = new List<Lesson>();
        public List<Bookmark> Bookmarks { get; set; } = new List<Bookmark>();
        public List<Message> Messages { get; set; } = new List<Message>();
        public List<SchoolPostMessage> SchoolPostMessages { get; set; } = new List<SchoolPostMessage>();
        public List<SchoolTask> Tasks { get; set; } = new List<SchoolTask>();
        public List<Rubric> Rubrics { get; set; } = new List<Rubric>();
        public List<WebPage> Pages { get; set; } = new List<WebPage>();
        public List<AppStyle> Styles { get; set; } = new List<AppStyle>();
        /// <summary>The logo, served at "/" + the value of the "parent-logo" style.</summary>
        public byte[] Logo { get; set; }

        public List<string> Capabilities { get; set; } = new List<string> { TaskListingCapability };
        public string WeekStartDay { get; set; } = "Monday";
        public List<string> WeekendDays { get; set; } = new List<string> { "Saturday", "Sunday" };
        public string NoticeGroupGuid { get; set; } = "GPARENTS";
        public string NetMediaUrl { get; set; } = "";
        /// <summary>Path of SchoolPost on the school's site; configuration sends it as a full URL.</summary>
        public string SchoolPostPath { get; set; } = "/schoolpost";
        /// <summary>The SchoolPost mailbox, below SchoolPostPath.</summary>
        public string SchoolPostMailbox { get; set; } = "/inbox";

        public List<IssuedToken> Tokens { get; set; } = new List<IssuedToken>();

        /// <summary>The switch for the SchoolPost capability.</summary>
        public bool SchoolPost
        {
            get { return Capabilities.Contains(SchoolPostCapability); }
            set
            {
                Capabilities.Remove(SchoolPostCapability);
                if (value)
                {
                    Capabilities.Add(SchoolPostCapability);
                }
            }
        }

        /// <summary>
        /// Makes every token stop working: the next call with one gets a 401.
        /// </summary>
        public void RevokeTokens()
        {
            Tokens.Clear();
        }

        public Person Person(string guid)
        {
            return People.FirstOrDefault(p => p.Guid == guid);
        }

        public Person Parent
        {
            get { return Person(ParentGuid); }
        }

        public SchoolTask Task(string id)
        {
            return Tasks.FirstOrDefault(t => t.Id == id);
        }

        /// <summary>
        /// A small school, with every date relative to today.
        /// </summary>
        public SchoolData()
        {
            var today = DateTime.Today;
            DateTime Day(int days, int hour = 0, int minute = 0) => today.AddDays(days).AddHours(hour).AddMinutes(minute);

            ParentGuid = "U1001";
            People.Add(new Person { Guid = "U1001", Name = "Helen Lee", SortKey = "Lee Helen", Children = { "U2001", "U2002" }, Picture = Png.Solid(96, 96, 0x8E, 0x6C, 0xB0) });
            People.Add(new Person { Guid = "U2001", Name = "Ann Lee", SortKey = "Lee Ann", Picture = Png.Solid(96, 96, 0xE0, 0x7A, 0x5F) });
            People.Add(new Person { Guid = "U2002", Name = "Tom Lee", SortKey = "Lee Tom", Picture = Png.Solid(96, 96, 0x3D, 0x85, 0xC6) });
            People.Add(new Person { Guid = "U3001", Name = "Mr Price", SortKey = "Price David" });
            People.Add(new Person { Guid = "U3002", Name = "Ms Khan", SortKey = "Khan Sara" });
            People.Add(new Person { Guid = "U3003", Name = "Mr Brook", SortKey = "Brook Ali" });
            People.Add(new Person { Guid = "U3004", Name = "Jo Head", SortKey = "Head Jo" });

            Classes.Add(new SchoolClass { Guid = "G7A", Name = "7A", SortKey = "07A", Colour = "Blue", Members = { "U2001" } });
            Classes.Add(new SchoolClass { Guid = "G7MA", Name = "7 Maths", SortKey = "07MA", Colour = "Orange", Members = { "U2001" } });
            Classes.Add(new SchoolClass { Guid = "G9B", Name = "9B", SortKey = "09B", Colour = "Green", Members = { "U2002" } });
            Classes.Add(new SchoolClass { Guid = "G9SC", Name = "9 Science", SortKey = "09SC", Colour = "Violet", Members = { "U2002" } });
            Classes.Add(new SchoolClass { Guid = "GPARENTS", Name = "Parents", SortKey = "Parents", Colour = "Disabled", IsClass = false, Members = { "U1001" } });

            // A week of lessons around today, every day, so today always has some.
            for (var d = -3; d <= 3; d++)
            {
                Lessons.Add(new Lesson { Guid = "L7A" + (d + 3), ClassGuid = "G7A", TeacherGuid = "U3001", Subject = "English", Location = "E1", Start = Day(d, 9), End = Day(d, 10) });
                Lessons.Add(new Lesson { Guid = "L7MA" + (d + 3), ClassGuid = "G7MA", TeacherGuid = "U3002", Subject = "Maths", Location = "M2", Start = Day(d, 10), End = Day(d, 11) });
                Lessons.Add(new Lesson { Guid = "L9B" + (d + 3), ClassGuid = "G9B", TeacherGuid = "U3001", Subject = "History", Location = "H1", Start = Day(d, 11, 15), End = Day(d, 12, 15) });
                Lessons.Add(new Lesson { Guid = "L9SC" + (d + 3), ClassGuid = "G9SC", TeacherGuid = "U3003", Subject = "Science", Location = "S1", Start = Day(d, 13), End = Day(d, 14) });
            }

            Bookmarks.Add(new Bookmark { Guid = "B1", Title = "Year 7 reading list", Type = "Recommended", SimpleUrl = "/resources/reading-list", FromGuid = "U3001", Breadcrumb = "Home > Year 7", Position = 0, Created = Day(-2, 10), Html = "<p>Books for this term.</p>" });
            Bookmarks.Add(new Bookmark { Guid = "B2", Title = "Science fair form", Type = "Recommended", SimpleUrl = "/forms/science-fair", FromGuid = "U3003", Breadcrumb = "Home > Forms", Position = 1, IsForm = true, Read = true, Created = Day(-5, 9), Html = "<p>Sign up for the science fair.</p>" });
            Bookmarks.Add(new Bookmark { Guid = "B3", Title = "School calendar", Type = "Personal", SimpleUrl = "/calendar", FromGuid = "U1001", Breadcrumb = "Home", Position = 2, Deletable = true, Read = true, Created = Day(-20, 18), Html = "<p>Term dates and events.</p>" });
            Bookmarks.Add(new Bookmark { Guid = "B4", Title = "Lunch menu", Type = "Personal", SimpleUrl = "/resources/lunch-menu", FromGuid = "U1001", Breadcrumb = "Home > Catering", Position = 3, Deletable = true, Created = Day(-1, 19), Html = "<p>This week's menu.</p>" });

            Messages.Add(new Message { Id = 501, FromGuid = "U3001", SingleToGuid = "U1001", AllRecipients = "Helen Lee", Sent = Day(-1, 15, 30), Body = "Ann read very well in class today. The reading list is here: https://" + Address + "/page.aspx?id=7" });
            Messages.Add(new Message { Id = 502, FromGuid = "U3002", AllRecipients = "Parents of 7 Maths", Sent = Day(-3, 12), Read = true, Body = "The Maths test is next week." });
            Messages.Add(new Message { Id = 503, FromGuid = "U3004", AllRecipients = "All parents", Sent = Day(-9, 8), Read = true, Archived = true, Body = "Welcome back to the new term." });

            SchoolPostMessages.Add(new SchoolPostMessage { PubId = 9001, PublishDate = Day(-1, 10), FromGuid = "U3004", Title = "Science museum trip", TextIntro = "Year 9 visit the science museum next Friday.", Html = "<p>Year 9 visit the science museum next Friday. Please send a packed lunch.</p>", IsImportant = true });
            SchoolPostMessages.Add(new SchoolPostMessage { PubId = 9002, PublishDate = Day(-4, 9), FromGuid = "U3004", Title = "Term dates", TextIntro = "The term dates for next year.", Html = "<p>The term dates for next year.</p>", DocumentsCount = 1, ViewedAt = Day(-3, 20) });
            SchoolPostMessages.Add(new SchoolPostMessage { PubId = 9003, PublishDate = Day(-8, 16), FromGuid = "U3001", Title = "Parents' evening", TextIntro = "Book a time to see the teachers.", Html = "<p>Book a time to see the teachers.</p>", ResponseType = "form" });

            Pages.Add(new WebPage { Id = 7, Title = "Fractions help", Html = "<p>Halves, quarters and eighths, with examples.</p>" });
            Pages.Add(new WebPage { Id = 55, Title = "Algebra test questions", Html = "<p>1. Solve 2x + 3 = 11.</p><p>2. Expand 3(x - 2).</p>" });

            Styles.Add(new AppStyle { Name = "parent-colour-primary", Value = "#1F5FA8", Type = "colour" });
            Styles.Add(new AppStyle { Name = "parent-colour-secondary", Value = "#E8F0FA", Type = "colour" });
            Styles.Add(new AppStyle { Name = "parent-colour-schoolname", Value = "#FFFFFF", Type = "colour" });
            Styles.Add(new AppStyle { Name = "parent-logo", Value = "img/logo.png", Type = "image" });
            Logo = Png.Solid(120, 40, 0x1F, 0x5F, 0xA8);

            Rubrics.Add(new Rubric
            {
                Id = 42, Title = "Algebra test rubric", AssessmentType = "overall-mark", CreatedBy = "U3002", Created = Day(-30),
                Criteria =
                {
                    new RubricCriterion { Id = 1, Title = "Method", MarkMax = 10, Descriptors = { "Few steps shown", "Most steps shown", "Every step shown" } },
                    new RubricCriterion { Id = 2, Title = "Accuracy", MarkMax = 10, Descriptors = { "Many slips", "Some slips", "No slips" } }
                },
                Levels = { new RubricLevel { Id = 11, Title = "Developing" }, new RubricLevel { Id = 12, Title = "Secure" }, new RubricLevel { Id = 13, Title = "Excelling" } }
            });

            // Ann (7A, 7 Maths): overdue, due today (with attachments), done, marked with a rubric.
            var t = SetTask("101", "Persuasive letter", "U3001", "G7A", "U2001", Day(-7), Day(-2));
            t.Description = "<p>Write a letter persuading the council to build a skate park.</p>";

            t = SetTask("102", "Fractions worksheet", "U3002", "G7MA", "U2001", Day(-3), today);
            t.Description = "<p>Do questions 1 to 10 of the sheet.</p>";
            t.Files.Add(new SchoolFile { ResourceId = 5, FileName = "fractions-sheet.txt", FileType = "text/plain", Etag = "e5", Created = Day(-3, 8), Content = Encoding.UTF8.GetBytes("Fractions worksheet\n1. 1/2 + 1/4 =\n2. 3/4 - 1/8 =\n") });
            t.Pages.Add(7);

            t = SetTask("103", "Book review", "U3001", "G7A", "U2001", Day(-10), Day(-3));
            t.Description = "<p>Review the last book you read in 200 words.</p>";
            t.AddEvent("mark-as-done", "U2001", "U2001", Day(-4, 17));

            t = SetTask("104", "Algebra test", "U3002", "G7MA", "U2001", Day(-14), Day(-7));
            t.DescriptionPageId = 55;
            t.TotalMarkOutOf = 20;
            t.RubricId = 42;
            t.AddEvent("mark-as-done", "U2001", "U2001", Day(-8, 18));
            var mark = t.AddEvent("mark-and-grade", "U2001", "U3002", Day(-5, 14));
            mark.Mark = 15;
            mark.OutOf = 20;
            mark.Grade = "B";
            mark.Message = "Good work on the equations.";
            mark.Criteria.Add(new CriterionMark { CriterionId = 1, Mark = 8, LevelId = 12, Feedback = "Clear working." });
            mark.Criteria.Add(new CriterionMark { CriterionId = 2, Mark = 7, LevelId = 12, Feedback = "Check your signs." });

            // Tom (9B, 9 Science): resubmission asked after a sent file, excused, set with no history, set.
            t = SetTask("105", "Plant cell diagram", "U3003", "G9SC", "U2002", Day(-6), Day(-1));
            t.Description = "<p>Draw and label a plant cell.</p>";
            var sent = t.AddEvent("add-file", "U2002", "U2002", Day(-2, 19));
            sent.File = new SchoolFile { ResourceId = 9, FileName = "cell-diagram.png", FileType = "image/png", Etag = "e9", Created = Day(-2, 19), Content = Png.Solid(64, 48, 0x4C, 0xAF, 0x50) };
            t.AddEvent("request-resubmission", "U2002", "U3003", Day(-1, 10)).Message = "Please label the nucleus.";

            t = SetTask("106", "History timeline", "U3001", "G9B", "U2002", Day(-5), Day(5));
            t.Description = "<p>Make a timeline of the Tudors.</p>";
            t.AddEvent("confirm-student-is-excused", "U2002", "U3001", Day(-2, 9));

            t = SetTask("107", "Science quiz", "U3003", "G9SC", "U2002", Day(-1), Day(3));
            t.Source = "GC";
            t.Events.Clear();

            t = SetTask("108", "Reading log", "U3001", "G9B", "U2002", Day(-2), Day(7));
            t.Description = "<p>Read for 20 minutes each day and log it.</p>";
        }

        /// <summary>
        /// Adds a task set to one class and one student, with its set-task event at 08:00 of
        /// the set day.
        /// </summary>
        private SchoolTask SetTask(string id, string title, string setter, string classGuid, string student, DateTime setDate, DateTime dueDate)
        {
            var task = new SchoolTask { Id = id, Title = title, SetterGuid = setter, SetDate = setDate, DueDate = dueDate, Classes = { classGuid }, Recipients = { student } };
            task.AddEvent("set-task", student, setter, setDate.AddHours(8));
            Tasks.Add(task);
            return task;
        }
    }
}
