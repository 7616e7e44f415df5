/*
 * Builds the app's AutoMapper configuration and checks it in two ways: every map must compile, and
 * the task sync's chain of maps must carry the values the app reads later. The sync test maps one
 * TaskDTO holding one child's response into each stored type. Several sources are applied in turn
 * onto the same destination object, each filling the members the others leave unset.
 */
using System;
using System.Linq;
using AutoMapper;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers.TaskStatus;
using Caltalia.NET.Mappings;
using Caltalia.NET.ViewModels;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.NET.ViewModels.Timetable;
using Caltalia.NET.WebHelpers.DTO;
using Xunit;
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
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a freshly built mapper.
        /// </summary>
        private readonly IMapper _mapper = MappingCreator.CreateMap();

        [Fact]
        public void EveryMapCompiles()
        {
            // CompileMappings throws if any map cannot be built, which fails this test without
            // running AutoMapper's full validity check.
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
            // The child is a Setter that serves both as the response's principal and as the source
            // for the recipient row.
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
            // A description with HTML content sets HasDescription, and the flag from
            // IsSimpleDescription carries over to SimpleDescription.
            Assert.Equal(("T1", "Mr S", true, "<p>x</p>", true), (task.Id, task.SetterName, task.HasDescription, task.DescriptionHtml, task.SimpleDescription));

            var taskClass = _mapper.Map<TaskClass>(dto);
            // Mapping a group addressee onto the same TaskClass adds the class name to what came
            // from the task.
            _mapper.Map(new Addressee { IsGroup = true, Principal = new Setter { Name = "7A" } }, taskClass);
            Assert.Equal(("T1", "caltalia", "7A"), (taskClass.TaskId, taskClass.Source, taskClass.Name));

            var page = _mapper.Map<PageAttachment[]>(dto.PageAttachments).Single();
            // The list map fills the page's own fields, and mapping the DTO over it then adds the
            // task id.
            _mapper.Map(dto, page);
            var file = _mapper.Map<FileAttachment[]>(dto.FileAttachments).Single();
            _mapper.Map(dto, file);
            // CompoundId joins the task id and the page id with a hyphen: "T1" and 5 give "T1-5".
            Assert.Equal(("T1", 5L, "T1-5"), (page.TaskId, page.PageId, page.CompoundId));
            Assert.Equal(("T1", 7L, "a.pdf"), (file.TaskId, file.ResourceId, file.FileName));

            // A response gets its fields in three steps: the response itself, then the task's id
            // and mark total, then the child's guid.
            var response = _mapper.Map<TaskResponse[]>(dto.RecipientsResponses[0].Responses).Single();
            _mapper.Map(dto, response);
            _mapper.Map(child, response);
            // MarkOutOf comes from the task's TotalMarkOutOf of 20, and MarkComment from the
            // response's Message.
            Assert.Equal(("C1", "S1", "T1", "Well done", 15d, 20d), (response.ChildGuid, response.AuthorGuid, response.TaskId, response.MarkComment, response.MarkMark, response.MarkOutOf));
            // The id joins task, child, version and event guid: "T1", "C1", 1 and "E1" give
            // "T1-C1-1-E1".
            Assert.Equal("T1-C1-1-E1", response.CompoundId);

            // The status helper has its own TaskResponse type, into which the "comment" event type
            // maps as the Comment enum value.
            var details = _mapper.Map<Caltalia.NET.Helpers.TaskStatus.TaskResponse[]>(dto.RecipientsResponses[0].Responses).Single();
            Assert.Equal((TaskResponseType.Comment, "S1"), (details.Type, details.AuthorGuid));

            var recipient = _mapper.Map<TaskRecipient>(child);
            _mapper.Map(dto, recipient);
            // The computed status result is applied last and fills in the completion and mark
            // members.
            _mapper.Map(new TaskStatusResult { FlagComplete = true, CompletionConfirmer = "Mum", FlagMarked = true, MarkMark = 15 }, recipient);
            Assert.Equal(("C1", "T1", true, "Mum", true, 15d, true), (recipient.ChildGuid, recipient.TaskId, recipient.Complete, recipient.MarkedAsCompleteBy, recipient.Marked, recipient.MarkMark, recipient.LatestRead));

            var status = _mapper.Map<TaskRecipient>(child);
            // A RecipientStatus can be applied on its own, with IsDone mapping to Complete and
            // IsExcused to Excused.
            _mapper.Map(new RecipientStatus { IsDone = true, IsExcused = true }, status);
            Assert.Equal(("C1", true, true), (status.ChildGuid, status.Complete, status.Excused));
        }
    }
}
