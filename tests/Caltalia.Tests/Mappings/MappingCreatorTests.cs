using System;
using System.Linq;
using AutoMapper;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers.TaskStatus;
using Caltalia.NET.Mappings;
using Caltalia.NET.Settings;
using Caltalia.NET.ViewModels;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.NET.ViewModels.Timetable;
using Caltalia.NET.WebHelpers.DTO;
using Caltalia.XF.Helpers;
using Xunit;
using From = Caltalia.NET.WebHelpers.From;
using TaskResponse = Caltalia.NET.Domain.TaskResponse;

namespace Caltalia.Tests.Mappings
{
    /// <summary>
    /// AutoMapper's own validity check cannot pass here: every map leaves destination members to
    /// other maps or to the code. So each pair the app maps is run in the order its caller runs
    /// it, and the members the app reads afterwards are checked.
    /// </summary>
    public class MappingCreatorTests
    {
        private readonly IMapper _mapper = MappingCreator.CreateMap();

        [Fact]
        public void EveryMapCompiles()
        {
            _mapper.ConfigurationProvider.CompileMappings();
        }

        /// <summary>
        /// SyncManager.SyncTasks: a task with one child's responses becomes the task row, its
        /// class, the child's recipient row and the response history, which ChildModel and the
        /// responses page look up by child.
        /// </summary>
        [Fact]
        public void TaskSyncKeepsEachResponseUnderItsChild()
        {
            var child = new Setter { Guid = "C1", Name = "Ann" };
            var dto = new TaskDTO
            {
                Id = "T1", Title = "Essay", Setter = new Setter { Guid = "S1", Name = "Mr S" },
                SetDate = new DateTime(2024, 1, 2, 8, 0, 0), DueDate = new DateTime(2024, 1, 9),
                DescriptionDetails = new DescriptionDetails { HtmlContent = "<p>x</p>", IsSimpleDescription = true },
                TotalMarkOutOf = 20, Source = "caltalia",
                PageAttachments = new[] { new PageAttachmentDTO { PageId = 5, TitleLong = "Page" } },
                FileAttachments = new[] { new FileAttachmentDTO { ResourceId = 7, FileName = "a.pdf", FileType = "pdf" } },
                RecipientsResponses = new[] { new RecipientsResponse { Principal = child, Responses = new[]
                {
                    new Response { AuthorGuid = "S1", AuthorName = "Mr S", EventType = "comment", EventGuid = "E1", VersionId = 1,
                        Message = "Well done", Mark = 15, CreatedTimestamp = new DateTime(2024, 1, 3), LatestRead = true },
                } } },
            };

            var task = _mapper.Map<TaskDomain>(dto);
            Assert.Equal(("T1", "Mr S", true, "<p>x</p>", true), (task.Id, task.SetterName, task.HasDescription, task.DescriptionHtml, task.SimpleDescription));

            var taskClass = _mapper.Map<TaskClass>(dto);
            _mapper.Map(new Addressee { IsGroup = true, Principal = new Setter { Name = "7A" } }, taskClass);
            Assert.Equal(("T1", "caltalia", "7A"), (taskClass.TaskId, taskClass.Source, taskClass.Name));

            var page = _mapper.Map<PageAttachment[]>(dto.PageAttachments).Single();
            _mapper.Map(dto, page);
            var file = _mapper.Map<FileAttachment[]>(dto.FileAttachments).Single();
            _mapper.Map(dto, file);
            Assert.Equal(("T1", 5L, "T1-5"), (page.TaskId, page.PageId, page.CompoundId));
            Assert.Equal(("T1", 7L, "a.pdf"), (file.TaskId, file.ResourceId, file.FileName));

            var response = _mapper.Map<TaskResponse[]>(dto.RecipientsResponses[0].Responses).Single();
            _mapper.Map(dto, response);
            _mapper.Map(child, response);
            Assert.Equal(("C1", "S1", "T1", "Well done", 15d, 20d), (response.ChildGuid, response.AuthorGuid, response.TaskId, response.MarkComment, response.MarkMark, response.MarkOutOf));
            Assert.Equal("T1-C1-1-E1", response.CompoundId);

            var details = _mapper.Map<Caltalia.NET.Helpers.TaskStatus.TaskResponse[]>(dto.RecipientsResponses[0].Responses).Single();
            Assert.Equal((TaskResponseType.Comment, "S1"), (details.Type, details.AuthorGuid));

            var recipient = _mapper.Map<TaskRecipient>(child);
            _mapper.Map(dto, recipient);
            _mapper.Map(new TaskStatusResult { FlagComplete = true, CompletionConfirmer = "Mum", FlagMarked = true, MarkMark = 15 }, recipient);
            Assert.Equal(("C1", "T1", true, "Mum", true, 15d, true), (recipient.ChildGuid, recipient.TaskId, recipient.Complete, recipient.MarkedAsCompleteBy, recipient.Marked, recipient.MarkMark, recipient.LatestRead));

            var status = _mapper.Map<TaskRecipient>(child);
            _mapper.Map(new RecipientStatus { IsDone = true, IsExcused = true }, status);
            Assert.Equal(("C1", true, true), (status.ChildGuid, status.Complete, status.Excused));
        }

        /// <summary>
        /// SyncManager's rubric steps: the rubric with its criteria and levels, and a child's marked
        /// rubric with the assessment of each criterion, keyed by its event.
        /// </summary>
        [Fact]
        public void RubricSyncKeepsCriteriaAndAssessments()
        {
            var rubric = _mapper.Map<Rubric>(new RubricDTO
            {
                Id = 3, Title = "Essay rubric", AssessmentType = "overall-mark",
                RubricLevels = new[] { new RubricLevelDTO { Id = 1, Title = "Good" } },
                RubricCriteria = new[] { new RubricCriterionDTO { Id = 2, Title = "Spelling", MarkMax = 5, CriteriaLevels = new[] { new RubricCriteriaLevelDTO { Descriptor = "No errors" } } } },
            });
            Assert.Equal((3L, "Essay rubric", "Good", "Spelling", 5L, "No errors"),
                (rubric.Id, rubric.Title, rubric.RubricLevels.Single().Title, rubric.RubricCriteria.Single().Title, rubric.RubricCriteria.Single().MarkMax, rubric.RubricCriteria.Single().CriteriaLevels.Single().Descriptor));

            var marked = _mapper.Map<MarkedRubric[]>(new[] { new MarkedRubricDTO
            {
                EventGuid = "E2", Mark = 4, Feedback = "Fine",
                CriteriaAssessment = new[] { new CriteriaAssessmentDTO { Id = 2, Mark = 4, LevelId = 1, Feedback = "ok" } },
            } }).Single();
            var assessment = marked.CriteriaAssessment.Single();
            Assert.Equal(("E2", 4L, "Fine", 2L, 4d, 1L, "ok"), (marked.EventGuid, marked.Mark, marked.Feedback, assessment.Id, assessment.Mark, assessment.LevelId, assessment.Feedback));
        }

        /// <summary>
        /// The startup and settings syncs: bookmarks, messages, children, branding, site
        /// configuration and school posts as the dashboards and lists read them.
        /// </summary>
        [Fact]
        public void StartupSyncFillsTheStoredRows()
        {
            var bookmark = _mapper.Map<Bookmark>(new BookmarkDTO { Guid = "B1", SimpleUrl = "u", Title = "Trip", IsForm = true, From = new From { Guid = "F1", Name = "Office" }, Created = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero) });
            Assert.Equal(("B1", "u", "Trip", true, "F1", "Office", 2024), (bookmark.Guid, bookmark.SimpleUrl, bookmark.Title, bookmark.IsForm, bookmark.FromGuid, bookmark.FromName, bookmark.Created.Year));

            var message = _mapper.Map<Message>(new MessageDTO { Id = 4, Body = "Hi", From = new From { Guid = "F1", Name = "Office" }, SingleTo = new From { Guid = "P1", Name = "Parent" } });
            Assert.Equal((4L, "Hi", "F1", "Office", "P1", "Parent"), (message.Id, message.Body, message.FromGuid, message.FromName, message.SingleToGuid, message.SingleToName));

            var child = _mapper.Map<Child>(new ChildDTO { Guid = "C1", Name = "Ann", SortKey = "1" });
            Assert.Equal(("C1", "Ann", "1"), (child.Guid, child.Name, child.SortKey));

            var styles = _mapper.Map<AppStyles>(new AppStylesDTO { PrimaryColor = "#112233", SchoolLogoFilename = "schoollogo.png", BrandingEnabled = true });
            Assert.Equal(("#112233", "schoollogo.png", true), (styles.PrimaryColor, styles.SchoolLogoLocalPath, styles.BrandingEnabled));

            var config = new SiteConfig();
            _mapper.Map(new SiteConfigDTO { Data = new SiteConfigDataDTO { Configuration = new Configuration { WeekStartDay = "monday", WeekendDays = new[] { "saturday", "sunday" }, NativeAppCapabilities = new[] { "a" }, SchoolPostUrl = "sp" } } }, config);
            Assert.Equal(("monday", "saturday,sunday", "sp"), (config.WeekStartDay, config.WeekendDays, config.SchoolPostUrl));

            var post = _mapper.Map<SchoolPostMessage>(new SchoolPostMessageDTO { PubId = 9, Title = "News", From = new MessageFrom { FirstName = "Jane", LastName = "Smith" }, ViewLog = new MessageLog { Logged = true } });
            Assert.Equal((9L, "News", "Jane Smith", true), (post.PubId, post.Title, post.From, post.Read));
        }

        /// <summary>
        /// The planner: events and attendees as TimetableSyncManager stores them, then a day's
        /// lessons as SingleTimetablePageModel shows them, coloured by the class the lesson is for.
        /// </summary>
        [Fact]
        public void TimetableSyncAndPlannerKeepTheClassOfEachLesson()
        {
            var ev = new EventDTO
            {
                Guid = "EV1", Subject = "Maths", Location = "R1", Start = new DateTime(2024, 1, 8, 9, 0, 0), End = new DateTime(2024, 1, 8, 10, 0, 0),
                Attendees = new[]
                {
                    new AttendeeDTO { Role = "Required", Principal = new Setter { Guid = "G7A", Name = "7A" } },
                    new AttendeeDTO { Role = "Chairperson", Principal = new Setter { Guid = "T1", Name = "Mr T" } },
                },
            };
            var instance = _mapper.Map<ClassInstance>(ev);
            var attendees = _mapper.Map<Attendee[]>(ev.Attendees).Select(a => _mapper.Map(ev, a)).ToArray();
            Assert.Equal(new[] { "G7A/EV1/Required/7A", "T1/EV1/Chairperson/Mr T" }, attendees.Select(a => $"{a.Guid}/{a.EventGuid}/{a.Role}/{a.Name}"));

            instance.Attendees = attendees;
            var lesson = _mapper.Map<ClassModel[]>(new[] { instance }).Single();
            Assert.Equal(("G7A", "Maths", "R1", "Mr T", ev.Start, ev.End), (lesson.ClassGuid, lesson.Subject, lesson.Location, lesson.ChairPerson, lesson.Start, lesson.End));

            var preference = _mapper.Map<ClassPreference>(new ClassPreferenceDTO { Guid = "G7A", Name = "7A", PersonalColour = "blue" });
            Assert.Equal(("G7A", "blue"), (preference.Guid, preference.Color));

            var group = _mapper.Map<GroupModel>(_mapper.Map<Group>(new GroupDTO { Guid = "G7A", Name = "7A", PersonalColor = "blue", SortKey = "1" }));
            Assert.Equal(("G7A", "7A", "blue", "1"), (group.Guid, group.Name, group.PersonalColor, group.SortKey));
        }

        /// <summary>
        /// The screen models: a task row built as StudentTaskListPageModel builds it, a response
        /// as TaskResponsesPageModel builds it, the lists' bookmarks and messages, a child mapped
        /// onto its model through the interface, the settings carried over a forced login, and
        /// the toolbar item copied into the More popup.
        /// </summary>
        [Fact]
        public void ScreenModelsGetWhatTheyShow()
        {
            var domainTask = new TaskDomain { Id = "T1", Title = "Essay", SetterName = "Mr S", DueDate = new DateTime(2024, 1, 9), HasDescription = true, DescriptionHtml = null, SimpleDescription = true };
            var row = _mapper.Map<TaskModel>(domainTask);
            _mapper.Map(new TaskRecipient { MarkedAsCompleteBy = "Mum", FileReceived = true, LatestRead = true, ResubmissionRequester = "Mr S", Complete = true }, row);
            _mapper.Map(new Child { Name = "Ann" }, row);
            Assert.Equal(("T1", "Essay", "Mum", true, true, true, "Ann", true), (row.Id, row.Title, row.MarkedAsDoneName, row.FileReceived, row.Read, row.ResubmissionRequested, row.StudentName, row.Complete));
            Assert.Single(_mapper.Map<TaskModel[]>(new[] { domainTask }.Where(t => t.DueDate.HasValue)));

            var response = new TaskResponseModel(null, null, null, null);
            _mapper.Map(domainTask, response);
            _mapper.Map(new TaskResponse { TaskId = "T1", AuthorName = "Mr S", EventType = "comment", MarkComment = "Well done", MarkMark = 15, Filename = "a.pdf" }, response);
            Assert.Equal(("T1", "Essay", true, "", true, "Mr S", "comment", "Well done", 15d, "a.pdf"),
                (response.TaskId, response.TaskTitle, response.HasDescription, response.TaskDescriptionHtml, response.TaskSimpleDescription, response.AuthorName, response.EventType, response.Description, response.MarkMark, response.Filename));

            var bookmark = _mapper.Map<Caltalia.NET.ViewModels.Bookmarks.Bookmark>(new Bookmark { Guid = "B1", Title = "Trip", SimpleUrl = "u", Read = true, FromName = "Office" });
            Assert.Equal(("B1", "Trip", "u", true, "Office"), (bookmark.Guid, bookmark.Title, bookmark.SimpleUrl, bookmark.Read, bookmark.FromName));

            var sent = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);
            var message = _mapper.Map<Caltalia.NET.ViewModels.Messages.Message>(new Message { Id = 4, Body = "Hi", Sent = sent, Read = true, FromName = "Office" });
            Assert.Equal((4L, "Hi", sent, true, "Office"), (message.Id, message.Body, message.Sent, message.Read, message.FromName));
            var post = _mapper.Map<Caltalia.NET.ViewModels.Messages.Message[]>(new[] { new SchoolPostMessage { PubId = 9, Title = "News", TextIntro = "Intro", From = "Jane Smith", PublishDate = sent.UtcDateTime, Url = "p" } }).Single();
            Assert.Equal((9L, "News", "Intro", "Jane Smith", sent, "p"), (post.Id, post.Title, post.Body, post.FromName, post.Sent, post.Url));

            IAppSettings current = new AppSettings { BaseUrl = "school.example", SchoolName = "School", InstallationId = "I1" }, fresh = new AppSettings();
            _mapper.Map(current, fresh);
            Assert.Equal(("school.example", "School", "I1"), (fresh.BaseUrl, fresh.SchoolName, fresh.InstallationId));

            var tapped = false;
            var hidden = new ToolbarItemModel(() => tapped = true) { Title = "Planner", Icon = "Timetable", Counter = 2, Visible = false };
            var copy = _mapper.Map<ToolbarItemModel>(hidden);
            copy.Visible = true;
            copy.Action();
            Assert.Equal(("Planner", "Timetable", 2, false, true), (copy.Title, copy.Icon, copy.Counter, hidden.Visible, tapped));
        }
    }
}
