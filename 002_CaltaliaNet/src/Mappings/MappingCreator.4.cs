using AutoMapper;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers.TaskStatus;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.NET.WebHelpers.DTO;
using System;

namespace Caltalia.NET.Mappings
{
    public static class MappingCreator
    {
        //create an instance of MapperConfiguration 
        public static MapperConfiguration Config()
        {
            // A new configuration is built on every call, and the maps are only checked when it is
            // built, so callers should build it once and reuse the mapper it creates.
            return new MapperConfiguration(
                cfg =>
                {
                    #region From Task Status to Task Recipient
                    // Server flag fields carry a Flag prefix that the recipient drops, so each is
                    // mapped by name; a new flag added to TaskStatusResult needs its own ForMember
                    // line, because name matching alone will not pair it.
                    cfg.CreateMap<TaskStatusResult, TaskRecipient>()
                        .ForMember(nameof(TaskRecipient.FileReceived), m => m.MapFrom(source => source.FlagFileReceived))
                        .ForMember(nameof(TaskRecipient.Marked), m => m.MapFrom(source => source.FlagMarked))
                        .ForMember(nameof(TaskRecipient.MarkGrade), m => m.MapFrom(source => source.MarkGrade))
                        .ForMember(nameof(TaskRecipient.MarkMark), m => m.MapFrom(source => source.MarkMark))
                        .ForMember(nameof(TaskRecipient.MarkOutOf), m => m.MapFrom(source => source.MarkOutOf))
                        .ForMember(nameof(TaskRecipient.AssessmentMarkMax), m => m.MapFrom(source => source.AssessmentMarkMax))
                        .ForMember(nameof(TaskRecipient.MarkComment), m => m.MapFrom(source => source.MarkComment))
                        .ForMember(nameof(TaskRecipient.ResponseReceived), m => m.MapFrom(source => source.FlagResponseReceived))
                        .ForMember(nameof(TaskRecipient.ResubmissionRequester), m => m.MapFrom(source => source.ResubmissionRequester))
                        .ForMember(nameof(TaskRecipient.ResubmissionRequesterHidden), m => m.MapFrom(source => source.ResubmissionRequesterHidden));

                    // This second map into TaskRecipient fills Complete, Marked and Excused from
                    // the Is-named status fields; Marked is also fed by FlagMarked above, so
                    // whichever map runs last decides its value.
                    cfg.CreateMap<RecipientStatus, TaskRecipient>()
                        .ForMember(nameof(TaskRecipient.Complete), m => m.MapFrom(source => source.IsDone))
                        .ForMember(nameof(TaskRecipient.Marked), m => m.MapFrom(source => source.IsMarked))
                        .ForMember(nameof(TaskRecipient.Excused), m => m.MapFrom(source => source.IsExcused));
                    #endregion

                    #region From Task Domain and Task Recipient to Task Model 
                    cfg.CreateMap<TaskDomain, TaskModel>()
                        .ForMember(nameof(TaskModel.Id), m => m.MapFrom(source => source.Id))
                        .ForMember(nameof(TaskModel.Title), m => m.MapFrom(source => source.Title))
                        .ForMember(nameof(TaskModel.SetterName), m => m.MapFrom(source => source.SetterName))
                        .ForMember(nameof(TaskModel.DueDate), m => m.MapFrom(source => source.DueDate))
                        .ForMember(nameof(TaskModel.Archived), m => m.MapFrom(source => source.Archived))
                        .ForMember(nameof(TaskModel.Source), m => m.MapFrom(source => source.Source));

                    // ResubmissionRequested is derived, not copied: it is true for any non-empty
                    // requester name and false for null or "", so a requester that only holds
                    // whitespace still counts as a request.
                    cfg.CreateMap<TaskRecipient, TaskModel>()
                        .ForMember(nameof(TaskModel.MarkedAsCompleteBy), m => m.MapFrom(source => source.MarkedAsCompleteBy))
                        .ForMember(nameof(TaskModel.Complete), m => m.MapFrom(source => source.Complete))
                        .ForMember(nameof(TaskModel.Excused), m => m.MapFrom(source => source.Excused))
                        .ForMember(nameof(TaskModel.FilesReceived), m => m.MapFrom(source => source.FileReceived))
                        .ForMember(nameof(TaskModel.Marked), m => m.MapFrom(source => source.Marked))
                        .ForMember(nameof(TaskModel.MarkGrade), m => m.MapFrom(source => source.MarkGrade))
                        .ForMember(nameof(TaskModel.MarkMark), m => m.MapFrom(source => source.MarkMark))
                        .ForMember(nameof(TaskModel.MarkOutOf), m => m.MapFrom(source => source.MarkOutOf))
                        .ForMember(nameof(TaskModel.AssessmentMarkMax), m => m.MapFrom(source => source.AssessmentMarkMax))
                        .ForMember(nameof(TaskModel.ResponseReceived), m => m.MapFrom(source => source.ResponseReceived))
                        .ForMember(nameof(TaskModel.NewTaskResponse), m => m.MapFrom(source => source.LatestRead))
                        .ForMember(nameof(TaskModel.ResubmissionRequested), m => m.MapFrom(source => !string.IsNullOrEmpty(source.ResubmissionRequester)));
                    #endregion

                    // AssessmentMarkMax reads through TaskAssessmentDetails without a null check,
                    // while the File members test for null, so a response without a file gives a
                    // null AttachmentName and Type and a ResourceId of 0, not an exception.
                    cfg.CreateMap<Response, TaskResponse>()
                        .ForMember(nameof(TaskResponse.VersionId), m => m.MapFrom(source => source.VersionId))
                        .ForMember(nameof(TaskResponse.EventType), m => m.MapFrom(source => source.EventType))
                        .ForMember(nameof(TaskResponse.EventGuid), m => m.MapFrom(source => source.EventGuid))
                        .ForMember(nameof(TaskResponse.CreatedDate), m => m.MapFrom(source => source.CreatedTimestamp))
                        .ForMember(nameof(TaskResponse.Released), m => m.MapFrom(source => source.Released))
                        .ForMember(nameof(TaskResponse.AuthorGuid), m => m.MapFrom(source => source.AuthorGuid))
                        .ForMember(nameof(TaskResponse.AuthorName), m => m.MapFrom(source => source.AuthorName))
                        .ForMember(nameof(TaskResponse.Mark), m => m.MapFrom(source => source.Mark))
                        .ForMember(nameof(TaskResponse.OutOf), m => m.MapFrom(source => source.OutOf))
                        .ForMember(nameof(TaskResponse.AssessmentMarkMax), m => m.MapFrom(source => source.TaskAssessmentDetails.AssessmentMarkMax))
                        .ForMember(nameof(TaskResponse.Grade), m => m.MapFrom(source => source.Grade))
                        .ForMember(nameof(TaskResponse.Message), m => m.MapFrom(source => source.Message))
                        .ForMember(nameof(TaskResponse.LatestRead), m => m.MapFrom(source => source.LatestRead))
                        .ForMember(nameof(TaskResponse.AttachmentName), m => m.MapFrom(source => source.File == null ? null : source.File.FileName))
                        .ForMember(nameof(TaskResponse.ResourceId), m => m.MapFrom(source => source.File == null ? 0 : source.File.ResourceId))
                        .ForMember(nameof(TaskResponse.Type), m => m.MapFrom(source => source.File == null ? null : source.File.FileType));

                    // The OutOf condition keeps a task with no TotalMarkOutOf from overwriting an
                    // OutOf already set on the destination, for example one mapped earlier from a
                    // Response; when TotalMarkOutOf is 12 the destination gets 12, when it is null
                    // the existing value stays.
                    cfg.CreateMap<TaskDTO, TaskResponse>()
                        .ForMember(nameof(TaskResponse.TaskId), m => m.MapFrom(source => source.Id))
                        .ForMember(nameof(TaskResponse.OutOf), opt => opt.Condition(src => src.TotalMarkOutOf.HasValue))
                        .ForMember(nameof(TaskResponse.OutOf), m => m.MapFrom(source => source.TotalMarkOutOf))
                        .ForMember(nameof(TaskResponse.AssessmentType), m => m.MapFrom(source => source.AssessmentType));

                    // EventGuid is named through TaskResponse but ignored on TaskResponseModel, so
                    // the name has to stay a member of both types for the configuration to build.
                    cfg.CreateMap<Rubric, TaskResponseModel>()
                        .ForMember(nameof(TaskResponseModel.AssessmentType), m => m.MapFrom(source => source.AssessmentType))
                        .ForMember(nameof(TaskResponse.EventGuid), m => m.Ignore());

                    // A setter's Guid becomes the response author, so a task's own text can be
                    // shown as if it were a response written by the setter.
                    cfg.CreateMap<Setter, TaskResponse>()
                        .ForMember(nameof(TaskResponse.AuthorGuid), m => m.MapFrom(source => source.Guid));

                    cfg.CreateMap<FileAttachmentDTO, FileAttachment>()
                        .ForMember(nameof(FileAttachment.ResourceId), m => m.MapFrom(source => source.ResourceId))
                        .ForMember(nameof(FileAttachment.FileName), m => m.MapFrom(source => source.FileName))
                        .ForMember(nameof(FileAttachment.FileType), m => m.MapFrom(source => source.FileType))
                        .ForMember(nameof(FileAttachment.Etag), m => m.MapFrom(source => source.Etag))
                        .ForMember(nameof(FileAttachment.DateCreated), m => m.MapFrom(source => source.DateCreated));

                    cfg.CreateMap<PageAttachmentDTO, PageAttachment>()
                        .ForMember(nameof(PageAttachment.PageId), m => m.MapFrom(source => source.PageId))
                        .ForMember(nameof(PageAttachment.TitleLong), m => m.MapFrom(source => source.TitleLong))
                        .ForMember(nameof(PageAttachment.TitleShort), m => m.MapFrom(source => source.TitleShort));

                    // These two maps only stamp the task Id onto an existing attachment as its
                    // Task_ID foreign key; the remaining fields come from the attachment DTO maps
                    // above.
                    cfg.CreateMap<TaskDTO, FileAttachment>()
                        .ForMember(nameof(FileAttachment.Task_ID), m => m.MapFrom(source => source.Id));

                    cfg.CreateMap<TaskDTO, PageAttachment>()
                        .ForMember(nameof(PageAttachment.Task_ID), m => m.MapFrom(source => source.Id));

                    // MarkedRubrics is ignored because RubricDTO supplies no such list; marked
                    // rubrics are mapped separately from MarkedRubricDTO.
                    cfg.CreateMap<RubricDTO, Rubric>()
                        .ForMember(nameof(Rubric.Id), m => m.MapFrom(source => source.Id))
                        .ForMember(nameof(Rubric.Title), m => m.MapFrom(source => source.Title))
                        .ForMember(nameof(Rubric.ReadOnly), m => m.MapFrom(source => source.ReadOnly))
                        .ForMember(nameof(Rubric.AssessmentType), m => m.MapFrom(source => source.AssessmentType))
                        .ForMember(nameof(Rubric.CreatedBy), m => m.MapFrom(source => source.CreatedBy))
                        .ForMember(nameof(Rubric.CreatedDate), m => m.MapFrom(source => source.CreatedDate))
                        .ForMember(nameof(Rubric.RubricCriteria), m => m.MapFrom(source => source.RubricCriteria))
                        .ForMember(nameof(Rubric.RubricLevels), m => m.MapFrom(source => source.RubricLevels))
                        .ForMember(nameof(Rubric.MarkedRubrics), m => m.Ignore());

                    // CriteriaLevels and the rubric criteria and level lists map element by
                    // element through the DTO maps below, so each nested DTO type needs its own
                    // CreateMap here or mapping fails at run time.
                    cfg.CreateMap<RubricCriterionDTO, RubricCriterion>()
                        .ForMember(nameof(RubricCriterion.Id), m => m.MapFrom(source => source.Id))
                        .ForMember(nameof(RubricCriterion.Title), m => m.MapFrom(source => source.Title))
                        .ForMember(nameof(RubricCriterion.MarkMax), m => m.MapFrom(source => source.MarkMax))
                        .ForMember(nameof(RubricCriterion.CriteriaLevels), m => m.MapFrom(source => source.CriteriaLevels));

                    cfg.CreateMap<RubricLevelDTO, RubricLevel>()
                        .ForMember(nameof(RubricLevel.Id), m => m.MapFrom(source => source.Id))
                        .ForMember(nameof(RubricLevel.Title), m => m.MapFrom(source => source.Title));

                    cfg.CreateMap<RubricCriteriaLevelDTO, RubricCriteriaLevel>()
                        .ForMember(nameof(RubricCriteriaLevel.Descriptor), m => m.MapFrom(source => source.Descriptor));

                    // The DTO EventGuid is renamed to MarkedRubricShareEventGuid so it is not
                    // mistaken for a response's own EventGuid.
                    cfg.CreateMap<MarkedRubricDTO, MarkedRubric>()
                        .ForMember(nameof(MarkedRubric.MarkedRubricShareEventGuid), m => m.MapFrom(source => source.EventGuid));
                });
        }
    }
}
