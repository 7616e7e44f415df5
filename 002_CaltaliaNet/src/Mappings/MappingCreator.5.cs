using AutoMapper;
using Caltalia.NET.Domain;
using Caltalia.NET.Exceptions;
using Caltalia.NET.Helpers;
using Caltalia.NET.Helpers.TaskStatus;
using Caltalia.NET.ViewModels;
using Caltalia.NET.ViewModels.Bookmarks;
using Caltalia.NET.ViewModels.Messages;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.NET.ViewModels.Timetable;
using Caltalia.NET.WebHelpers.DTO;
using System;
using System.Linq;
using System.Threading.Tasks;
using TaskStatuses = Caltalia.NET.Constants.TaskStatuses;
using Task = Caltalia.NET.Domain.TaskDomain;

namespace Caltalia.NET.Mappings
{
    /// <summary>
    /// All maps are declared in one configuration, so a source and destination pair can appear only
    /// once. Two maps into Attendee and MarkedRubric exist so each can be filled from two sources
    /// in turn.
    /// </summary>
    public static class MappingCreator
    {


        /// <summary>
        /// Building MapperConfiguration compiles every map, so each call repeats that work. The
        /// returned IMapper is meant to be built once and shared.
        /// </summary>
        public static IMapper Create()
        {
            var config = new MapperConfiguration(cfg =>
            {
                // rubric data
                cfg.CreateMap<MarkedRubricDTO, MarkedRubric>()
                    .ForMember(dest => dest.Feedback, m => m.MapFrom(source => source.Feedback))
                    .ForMember(dest => dest.Grade, m => m.MapFrom(source => source.Grade))
                    .ForMember(dest => dest.Mark, m => m.MapFrom(source => source.Mark))
                    .ForMember(dest => dest.CriteriaAssessment, m => m.MapFrom(source => source.CriteriaAssessment))
                    .ForMember(dest => dest.Task, m => m.Ignore());
                // Overlays TaskId onto a MarkedRubric built from MarkedRubricDTO, since the rubric
                // DTO map leaves the id unset. Task is ignored in both maps, so the owning task
                // has to be attached by the caller.
                cfg.CreateMap<TaskClass, MarkedRubric>()
                    .ForMember(dest => dest.TaskId, m => m.MapFrom(source => source.TaskId))
                    .ForMember(dest => dest.Task, m => m.Ignore());
                // MarkedRubric is ignored to avoid a back-reference cycle from each criterion to
                // its rubric; the caller links them.
                cfg.CreateMap<CriteriaAssessmentDTO, CriteriaAssessment>()
                    .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Id))
                    .ForMember(dest => dest.Feedback, m => m.MapFrom(source => source.Feedback))
                    .ForMember(dest => dest.Grade, m => m.MapFrom(source => source.Grade))
                    .ForMember(dest => dest.Mark, m => m.MapFrom(source => source.Mark))
                    .ForMember(dest => dest.LevelId, m => m.MapFrom(source => source.LevelId))
                    .ForMember(dest => dest.MarkedRubric, m => m.Ignore());

                // child model data
                cfg.CreateMap<Child, TaskModel>()
                    .ForMember(dest => dest.ChildName, m => m.MapFrom(source => source.Name));

                // task response data
                cfg.CreateMap<Response, Helpers.TaskStatus.TaskResponse>()
                    .ForMember(dest => dest.Type, m => m.MapFrom(source => MapEventType(source.EventType)))
                    .ForMember(dest => dest.Date, m => m.MapFrom(source => source.CreatedTimestamp))
                    .ForMember(dest => dest.ReleaseState, m => m.MapFrom(source => source.Released ? TaskResponseReleaseState.Released : TaskResponseReleaseState.Unreleased))
                    .ForMember(dest => dest.AuthorGuid, m => m.MapFrom(source => source.AuthorGuid))
                    .ForMember(dest => dest.AuthorName, m => m.MapFrom(source => source.AuthorName))
                    .ForMember(dest => dest.MarkMark, m => m.MapFrom(source => source.Mark))
                    .ForMember(dest => dest.MarkOutOf, m => m.MapFrom(source => source.OutOf))
                    .ForMember(dest => dest.MarkGrade, m => m.MapFrom(source => source.Grade))
                    .ForMember(dest => dest.MarkComment, m => m.MapFrom(source => source.Message))
                    .ForMember(dest => dest.AssessmentMarkMax, m => m.MapFrom(source => source.TaskAssessmentDetails.AssessmentMarkMax));

                // Names on both sides differ, so every member is mapped explicitly.
                // AssessmentMarkMax becomes AssessmentMark, the maximum rather than the awarded
                // mark, which is ResponseMark.
                cfg.CreateMap<Domain.TaskResponse, TaskResponseModel>()
                    .ForMember(dest => dest.ResponseAuthorName, m => m.MapFrom(source => source.AuthorName))
                    .ForMember(dest => dest.ResponseDate, m => m.MapFrom(source => source.Date))
                    .ForMember(dest => dest.ResponseEventType, m => m.MapFrom(source => source.EventType))
                    .ForMember(dest => dest.ResponseEventGuid, m => m.MapFrom(source => source.EventGuid))
                    .ForMember(dest => dest.ResponseFilename, m => m.MapFrom(source => source.Filename))
                    .ForMember(dest => dest.FileResourceId, m => m.MapFrom(source => source.FileResourceId))
                    .ForMember(dest => dest.ResponseFileType, m => m.MapFrom(source => source.FileType))
                    .ForMember(dest => dest.ResponseComment, m => m.MapFrom(source => source.MarkComment))
                    .ForMember(dest => dest.ResponseGrade, m => m.MapFrom(source => source.MarkGrade))
                    .ForMember(dest => dest.ResponseMark, m => m.MapFrom(source => source.MarkMark))
                    .ForMember(dest => dest.ResponseOutOf, m => m.MapFrom(source => source.MarkOutOf))
                    .ForMember(dest => dest.AssessmentMark, m => m.MapFrom(source => source.AssessmentMarkMax));

                // task domain data
                cfg.CreateMap<Task, TaskResponseModel>()
                    .ForMember(dest => dest.TaskId, m => m.MapFrom(source => source.Id))
                    .ForMember(dest => dest.TaskTitle, m => m.MapFrom(source => source.Title))
                    .ForMember(dest => dest.TaskDueDate, m => m.MapFrom(source => source.DueDate))
                    .ForMember(dest => dest.Description, m => m.MapFrom(source => source.HasDescription))
                    .ForMember(dest => dest.DescriptionHtml, m => m.MapFrom(source => string.IsNullOrEmpty(source.DescriptionHtml) ? "" : source.DescriptionHtml))
                    .ForMember(dest => dest.SimpleDescription, m => m.MapFrom(source => source.SimpleDescription))
                    .ForMember(dest => dest.DescriptionContainsQuestions, m => m.MapFrom(source => source.DescriptionContainsQuestions))
                    .ForMember(dest => dest.DescriptionPageUrl, m => m.MapFrom(source => source.DescriptionPageUrl));

                // child model data
                cfg.CreateMap<Child, ChildModel>()
                    .ForMember(dest => dest.ChildGuid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.ChildName, m => m.MapFrom(source => source.Name))
                    .ForMember(dest => dest.ChildSortKey, m => m.MapFrom(source => source.SortKey));

                // bookmarks
                cfg.CreateMap<Domain.Bookmark, ViewModels.Bookmarks.Bookmark>()
                    .ForMember(dest => dest.ResourceGuid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.ResourceTitle, m => m.MapFrom(source => source.Title))
                    .ForMember(dest => dest.ResourceSimpleUrl, m => m.MapFrom(source => source.SimpleUrl))
                    .ForMember(dest => dest.Breadcrumb, m => m.MapFrom(source => source.Breadcrumb))
                    .ForMember(dest => dest.FromName, m => m.MapFrom(source => source.FromName));

                // messages
                cfg.CreateMap<Domain.Message, ViewModels.Messages.Message>()
                    .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Id))
                    .ForMember(dest => dest.Body, m => m.MapFrom(source => source.Body))
                    .ForMember(dest => dest.DateSent, m => m.MapFrom(source => source.Sent))
                    .ForMember(dest => dest.Read, m => m.MapFrom(source => source.Read))
                    .ForMember(dest => dest.Archived, m => m.MapFrom(source => source.Archived))
                    .ForMember(dest => dest.FromName, m => m.MapFrom(source => source.FromName));

                // School posts reuse the message view model: PubId becomes Id and only TextIntro
                // becomes Body, so the full post text is not carried. Archived is not mapped here.
                cfg.CreateMap<SchoolPostMessage, ViewModels.Messages.Message>()
                    .ForMember(dest => dest.Id, m => m.MapFrom(source => source.PubId))
                    .ForMember(dest => dest.Title, m => m.MapFrom(source => source.Title))
                    .ForMember(dest => dest.Body, m => m.MapFrom(source => source.TextIntro))
                    .ForMember(dest => dest.DateSent, m => m.MapFrom(source => source.PublishDate))
                    .ForMember(dest => dest.Read, m => m.MapFrom(source => source.Read))
                    .ForMember(dest => dest.FromName, m => m.MapFrom(source => source.From))
                    .ForMember(dest => dest.Url, m => m.MapFrom(source => source.Url));

                // class instance
                cfg.CreateMap<AttendeeDTO, Attendee>()
                    .ForMember(dest => dest.Role, m => m.MapFrom(source => source.Role))
                    .ForMember(dest => dest.PrincipalGUID, m => m.MapFrom(source => source.Principal.Guid))
                    .ForMember(dest => dest.Name, m => m.MapFrom(source => source.Principal.Name));

                // Only fills EventInstanceID on an Attendee already mapped from an AttendeeDTO,
                // letting one attendee carry both its principal and its event. ClassGUID is
                // ignored so this pass never overwrites it.
                cfg.CreateMap<EventDTO, Attendee>()
                    .ForMember(dest => dest.EventInstanceID, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.ClassGUID, m => m.Ignore());

                cfg.CreateMap<EventDTO, ClassInstance>()
                    .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.Start, m => m.MapFrom(source => source.Start))
                    .ForMember(dest => dest.End, m => m.MapFrom(source => source.End))
                    .ForMember(dest => dest.Location, m => m.MapFrom(source => source.Location))
                    .ForMember(dest => dest.Subject, m => m.MapFrom(source => source.Subject))
                    .ForMember(dest => dest.Description, m => m.MapFrom(source => source.Description));

                // ClassPersonnelName is ignored, so it keeps whatever the destination already
                // holds, or its default on a fresh object.
                cfg.CreateMap<ClassInstance, ClassModel>()
                    .ForMember(dest => dest.ClassGuid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.ClassStart, m => m.MapFrom(source => source.Start))
                    .ForMember(dest => dest.ClassEnd, m => m.MapFrom(source => source.End))
                    .ForMember(dest => dest.ClassLocation, m => m.MapFrom(source => source.Location))
                    .ForMember(dest => dest.ClassSubject, m => m.MapFrom(source => source.Subject))
                    .ForMember(dest => dest.ClassDescription, m => m.MapFrom(source => source.Description))
                    .ForMember(dest => dest.ClassChairPerson, m => m.MapFrom(source => FetchChairPeople(source)))
                    .ForMember(dest => dest.ClassPersonnelGuid, m => m.MapFrom(source => FetchClassGuid(source)))
                    .ForMember(dest => dest.ClassPersonnelName, m => m.Ignore());
            });

            // Members not named in a ForMember still fall back to AutoMapper's same-name
            // convention.
            return new Mapper(config);
        }

        private static TaskResponseType MapEventType(string eventType)
        {
            // Matching ignores case under the invariant culture, so "Assessment" and "ASSESSMENT"
            // both map to Assessment regardless of the device locale.
            if (eventType.Equals(TaskStatuses.TASK_STREAM_ENTRY_TYPE_CONSOLIDATION, StringComparison.InvariantCultureIgnoreCase))
            {
                // A consolidation entry is what the app treats as the student's own response;
                // assessment and return entries come from staff.
                return TaskResponseType.Response;
            }
            else if (eventType.Equals(TaskStatuses.TASK_STREAM_ENTRY_TYPE_ASSESSMENT, StringComparison.InvariantCultureIgnoreCase))
            {
                return TaskResponseType.Assessment;
            }
            else if (eventType.Equals(TaskStatuses.TASK_STREAM_ENTRY_TYPE_RETURN, StringComparison.InvariantCultureIgnoreCase))
            {
                return TaskResponseType.Feedback;
            }
            else
            {
                // Any EventType other than the three known stream entry types throws here, so one
                // unrecognised response aborts the whole mapping call rather than being skipped. A
                // null EventType throws NullReferenceException at the first Equals instead.
                throw new InvalidTaskResponseTypeException($"Invalid response: {eventType}");
            }
        }

        /// <summary>
        /// Joins the names of every Chairperson relationship with ", ", so two chairs named A and B
        /// give "A, B". With none it returns an empty string, not null. The role comparison is
        /// exact and case-sensitive.
        /// </summary>
        private static string FetchChairPeople(ClassInstance source)
        {
            // PersonnelRelationships must not be null; an empty collection is fine and yields no
            // names.
            var result = source.PersonnelRelationships
                .Where(pr => pr.PersonnelRole == "Chairperson")
                .Select(pr => pr.PersonnelName);
            return string.Join(", ", result);
        }

        /// <summary>
        /// Returns the GUID of the first relationship whose role is exactly "Class", or null when
        /// there is none. Later "Class" entries are ignored, so the order of PersonnelRelationships
        /// decides which GUID wins.
        /// </summary>
        private static string FetchClassGuid(ClassInstance source)
        {
            var result = source.PersonnelRelationships
                .Where(pr => pr.PersonnelRole == "Class");
            var result2 = result.FirstOrDefault();
            // The null-conditional keeps a missing "Class" relationship from throwing;
            // ClassPersonnelGuid then maps to null.
            return result2?.PersonnelGUID;
        }
    }
}
