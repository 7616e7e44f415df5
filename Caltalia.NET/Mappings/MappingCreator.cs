/*
 * Builds the AutoMapper configuration that turns web-service DTOs into domain objects and domain
 * objects into view models, then wraps it in a mapper. Every map is registered inside one
 * configuration lambda, one CreateMap per source and destination pair. Several pairs write
 * different members of the same destination type, such as TaskRecipient, TaskResponse, TaskModel,
 * Attendee, MarkedRubric and the attachments, so a complete object is assembled by mapping several
 * sources onto it in turn. Where a value needs logic, the MapFrom expressions call the private
 * helpers: converting set dates to local time, picking chairpersons and a required attendee from
 * class attendees, finding the read state of the newest response, and translating event-type
 * strings into an enum.
 */
using System;
using System.Linq;
using AutoMapper;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers.TaskStatus;
using Caltalia.NET.Settings;
using Caltalia.NET.ViewModels;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.NET.ViewModels.Timetable;
using Caltalia.NET.WebHelpers.DTO;
using TaskResponse = Caltalia.NET.Domain.TaskResponse;

namespace Caltalia.NET.Mappings
{
    /// <summary>
    /// This is the MappingCreator class. It is used to define mapping between two computer data models.
    /// </summary>
    public static partial class MappingCreator
    {
        /// <summary>
        /// Returns a mapper over every map registered below. The configuration is built inside this
        /// call, so each call repeats that work and yields an independent IMapper, with nothing
        /// cached between calls. A source and destination pair without a CreateMap line here has no
        /// map in the returned mapper.
        /// </summary>
        public static IMapper CreateMap()
        {
            // The lambda runs once while MapperConfiguration is constructed and registers every
            // map. The order of the CreateMap calls does not matter, because nested maps such as
            // the rubric criteria are resolved after all maps are registered. Destination members
            // without a ForMember line are still filled by AutoMapper's name convention. The
            // explicit lines matter most where names differ, as with PersonalColour to Color or
            // FlagComplete to Complete.
            var config = new MapperConfiguration(cfg =>
            {
                // No map reads a source method, and AutoMapper 10 fails on .NET 7 and newer while
                // it closes the generic Linq methods over the source types, so methods stay off.
                cfg.ShouldMapMethod = m => false;

                // FROM SETTINGS
                cfg.CreateMap<AppSettings, AppSettings>()
                    .ForMember(dest => dest.BaseUrl, m => m.MapFrom(source => source.BaseUrl))
                    .ForMember(dest => dest.SchoolName, m => m.MapFrom(source => source.SchoolName))
                    .ForMember(dest => dest.Cookies, m => m.MapFrom(source => source.Cookies));

                // SiteConfigDTO TO Domain.SiteConfig
                cfg.CreateMap<SiteConfigDTO, SiteConfig>()
                     .ForMember(dest => dest.WeekStartDay, m => m.MapFrom(source => source.Data.Configuration.WeekStartDay))
                     .ForMember(dest => dest.WeekendDays, m => m.MapFrom(source => string.Join(",",source.Data.Configuration.WeekendDays)))
                     .ForMember(dest => dest.NativeAppCapabilities, m => m.MapFrom(source => string.Join(",", source.Data.Configuration.NativeAppCapabilities)))
                     .ForMember(dest => dest.NoticeGroupGuid, m => m.MapFrom(source => source.Data.Configuration.NoticeGroupGuid))
                     .ForMember(dest => dest.NetMediaUrl, m => m.MapFrom(source => source.Data.Configuration.NetMediaUrl))
                     .ForMember(dest => dest.SchoolPostUrl, m => m.MapFrom(source => source.Data.Configuration.SchoolPostUrl));

                // The sender becomes one string: string.Format joins FirstName and LastName with a
                // space, so Ann and Lee give "Ann Lee". A null part is written as empty text, so a
                // missing first name gives " Lee". Read is lifted from the nested ViewLog.Logged
                // flag, and the From string built here is what the school-post view map later
                // copies into FromName.
                cfg.CreateMap<SchoolPostMessageDTO, SchoolPostMessage>()
                    .ForMember(dest => dest.PubId, m => m.MapFrom(source => source.PubId))
                    .ForMember(dest => dest.PublishDate, m => m.MapFrom(source => source.PublishDate))
                    .ForMember(dest => dest.From, m => m.MapFrom(source => string.Format("{0} {1}",source.From.FirstName,source.From.LastName)))
                    .ForMember(dest => dest.Title, m => m.MapFrom(source => source.Title))
                    .ForMember(dest => dest.TextIntro, m => m.MapFrom(source => source.TextIntro))
                    .ForMember(dest => dest.HtmlIntro, m => m.MapFrom(source => source.HtmlIntro))
                    .ForMember(dest => dest.DocumentsCount, m => m.MapFrom(source => source.DocumentsCount))
                    .ForMember(dest => dest.IsImportant, m => m.MapFrom(source => source.IsImportant))
                    .ForMember(dest => dest.IsSecure, m => m.MapFrom(source => source.IsSecure))
                    .ForMember(dest => dest.IsPublic, m => m.MapFrom(source => source.IsPublic))
                    .ForMember(dest => dest.Url, m => m.MapFrom(source => source.Url))
                    .ForMember(dest => dest.ResponseType, m => m.MapFrom(source => source.ResponseType))
                    .ForMember(dest => dest.Read, m => m.MapFrom(source => source.ViewLog.Logged));

                //BOOKMARKS
                cfg.CreateMap<BookmarkDTO, Bookmark>()
                    .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.SimpleUrl, m => m.MapFrom(source => source.SimpleUrl))
                    .ForMember(dest => dest.Deletable, m => m.MapFrom(source => source.Deletable))
                    .ForMember(dest => dest.Position, m => m.MapFrom(source => source.Position))
                    .ForMember(dest => dest.Read, m => m.MapFrom(source => source.Read))
                    .ForMember(dest => dest.FromGuid, m => m.MapFrom(source => source.From.Guid))
                    .ForMember(dest => dest.FromName, m => m.MapFrom(source => source.From.Name))
                    .ForMember(dest => dest.Type, m => m.MapFrom(source => source.Type))
                    .ForMember(dest => dest.Title, m => m.MapFrom(source => source.Title))
                    .ForMember(dest => dest.IsForm, m => m.MapFrom(source => source.IsForm))
                    .ForMember(dest => dest.FormAnswered, m => m.MapFrom(source => source.FormAnswered))
                    .ForMember(dest => dest.Breadcrumb, m => m.MapFrom(source => source.Breadcrumb))
                    .ForMember(dest => dest.Created, m => m.MapFrom(source => source.Created));

                // SchoolLogoLocalPath is the one renamed member. It takes the DTO's
                // SchoolLogoFilename as it stands, so whatever the service sends as a filename
                // lands unchanged in the local-path field. The colours and the branding flag are
                // copied under their own names.
                cfg.CreateMap<AppStylesDTO, AppStyles>()
                    .ForMember(dest => dest.PrimaryColor, m => m.MapFrom(source => source.PrimaryColor))
                    .ForMember(dest => dest.SecondaryColor, m => m.MapFrom(source => source.SecondaryColor))
                    .ForMember(dest => dest.SchoolNameColor, m => m.MapFrom(source => source.SchoolNameColor))
                    .ForMember(dest => dest.SchoolLogoLocalPath, m => m.MapFrom(source => source.SchoolLogoFilename))
                    .ForMember(dest => dest.BrandingEnabled, m => m.MapFrom(source => source.BrandingEnabled));

                // The nested From and SingleTo principals are flattened into Guid and Name pairs,
                // so a Message holds no principal objects. AllRecipients is copied whole, and the
                // single recipient is kept separately alongside it.
                cfg.CreateMap<MessageDTO, Message>()
                    .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Id))
                    .ForMember(dest => dest.FromGuid, m => m.MapFrom(source => source.From.Guid))
                    .ForMember(dest => dest.FromName, m => m.MapFrom(source => source.From.Name))
                    .ForMember(dest => dest.Sent, m => m.MapFrom(source => source.Sent))
                    .ForMember(dest => dest.Archived, m => m.MapFrom(source => source.Archived))
                    .ForMember(dest => dest.SingleToGuid, m => m.MapFrom(source => source.SingleTo.Guid))
                    .ForMember(dest => dest.SingleToName, m => m.MapFrom(source => source.SingleTo.Name))
                    .ForMember(dest => dest.AllRecipients, m => m.MapFrom(source => source.AllRecipients))
                    .ForMember(dest => dest.Read, m => m.MapFrom(source => source.Read))
                    .ForMember(dest => dest.Body, m => m.MapFrom(source => source.Body));

                // The domain Guid is taken from the service Guid. SortKey copies SortKey as it
                // stands, so the order in which children are shown is exactly the order the
                // service sends.
                cfg.CreateMap<ChildDTO, Child>()
                    .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name))
                    .ForMember(dest => dest.SortKey, m => m.MapFrom(source => source.SortKey));

                //TASKS
                cfg.CreateMap<TaskDTO, TaskDomain>()
                   .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Id))
                   .ForMember(dest => dest.Title, m => m.MapFrom(source => source.Title))
                   .ForMember(dest => dest.SetterName, m => m.MapFrom(source => source.Setter.Name))
                   .ForMember(dest => dest.SetDate, m => m.MapFrom(source => MapSetDate(source.SetDate)))
                   .ForMember(dest => dest.DueDate, m => m.MapFrom(source => source.DueDate))
                   .ForMember(dest => dest.Archived, m => m.MapFrom(source => source.Archived))
                   .ForMember(dest => dest.Deleted, m => m.MapFrom(source => source.Deleted))
                   .ForMember(dest => dest.Draft, m => m.MapFrom(source => source.Draft))
                   .ForMember(dest => dest.HasDescription, m => m.MapFrom(source => source.DescriptionDetails != null))
                   .ForMember(dest => dest.DescriptionHtml, m => m.MapFrom(source => source.DescriptionDetails.HtmlContent))
                   .ForMember(dest => dest.SimpleDescription, m => m.MapFrom(source => source.DescriptionDetails.IsSimpleDescription))
                   .ForMember(dest => dest.DescriptionContainsQuestions, m => m.MapFrom(source => source.DescriptionDetails.ContainsQuestions))
                   .ForMember(dest => dest.DescriptionPageUrl, m => m.MapFrom(source => source.DescriptionPageUrl))
                   .ForMember(dest => dest.RubricId, m => m.MapFrom(source => source.RubricId))
                   .ForMember(dest => dest.AssessmentType, m => m.MapFrom(source => source.AssessmentType))
                   .ForMember(dest => dest.Source, m => m.MapFrom(source => source.Source));

                //TASK CLASSES
                cfg.CreateMap<TaskDTO, TaskClass>()
                   .ForMember(dest => dest.TaskId, m => m.MapFrom(source => source.Id))
                   .ForMember(dest => dest.Source, m => m.MapFrom(source => source.Source));

                // Only Name is set from the addressee's principal. TaskClass.TaskId and Source
                // come from the TaskDTO map, so a full TaskClass needs both maps applied to the
                // same object.
                cfg.CreateMap<Addressee, TaskClass>()
                    .ForMember(dest => dest.Name, m => m.MapFrom(source => source.Principal.Name));

                //TASK RECIPIENTS
                cfg.CreateMap<Setter, TaskRecipient>()
                   .ForMember(dest => dest.ChildGuid, m => m.MapFrom(source => source.Guid));

                // Fills only the per-task fields of a TaskRecipient. ChildGuid comes from the
                // separate Setter map and the completion flags from the TaskStatusResult map, so
                // one recipient is built in several mapping passes. LatestRead is worked out by
                // GetLatestRead from the whole DTO rather than from a single field.
                cfg.CreateMap<TaskDTO, TaskRecipient>()
                   .ForMember(dest => dest.TaskId, m => m.MapFrom(source => source.Id))
                   .ForMember(dest => dest.DueDate, m => m.MapFrom(source => source.DueDate))
                   .ForMember(dest => dest.SetDate, m => m.MapFrom(source => source.SetDate))
                   .ForMember(dest => dest.LatestRead, m => m.MapFrom(source => GetLatestRead(source)));

                #region From Task Status to Task Recipient
                // Status flag fields carry a Flag prefix that the recipient drops, so each is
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
                    .ForMember(nameof(TaskRecipient.ResubmissionRequesterHidden), m => m.MapFrom(source => source.ResubmissionRequesterHidden))
                    // The lines below set only the confirmer and the complete and excused flags. Applying them
                    // onto an existing TaskRecipient overlays status on a record that was first built
                    // from a TaskDTO and a Setter. Any member it does not name is still mapped by
                    // AutoMapper's name convention.
                    .ForMember(dest => dest.MarkedAsCompleteBy, m => m.MapFrom(source => source.CompletionConfirmer))
                    .ForMember(dest => dest.Complete, m => m.MapFrom(source => source.FlagComplete))
                    .ForMember(dest => dest.Excused, m => m.MapFrom(source => source.FlagExcused));

                // This second map into TaskRecipient fills Complete, Marked and Excused from
                // the Is-named status fields; all three are also fed by the Flag fields above, so
                // whichever map runs last decides their value.
                cfg.CreateMap<RecipientStatus, TaskRecipient>()
                    .ForMember(nameof(TaskRecipient.Complete), m => m.MapFrom(source => source.IsDone))
                    .ForMember(nameof(TaskRecipient.Marked), m => m.MapFrom(source => source.IsMarked))
                    .ForMember(nameof(TaskRecipient.Excused), m => m.MapFrom(source => source.IsExcused));
                #endregion

                #region From Task Domain and Task Recipient to Task Model 
                // Copies only task-level facts into TaskModel. The TaskRecipient map below and the
                // Child map further down write other TaskModel members. One TaskModel row
                // therefore combines a task, one recipient's status and that child's name when all
                // three sources are mapped onto the same instance. SetDate and the description
                // fields are not named here.
                cfg.CreateMap<TaskDomain, TaskModel>()
                    .ForMember(nameof(TaskModel.Id), m => m.MapFrom(source => source.Id))
                    .ForMember(nameof(TaskModel.Title), m => m.MapFrom(source => source.Title))
                    .ForMember(nameof(TaskModel.SetterName), m => m.MapFrom(source => source.SetterName))
                    .ForMember(nameof(TaskModel.DueDate), m => m.MapFrom(source => source.DueDate))
                    .ForMember(nameof(TaskModel.Archived), m => m.MapFrom(source => source.Archived))
                    .ForMember(nameof(TaskModel.Source), m => m.MapFrom(source => source.Source));

                // Supplies the per-child status of a TaskModel. ResubmissionRequested is derived
                // rather than copied: it is true whenever ResubmissionRequester holds any text, so
                // "" or null gives false and a requester's name gives true. Read takes LatestRead,
                // which the TaskDTO to TaskRecipient map fills through GetLatestRead.
                // MarkedAsDoneName carries the CompletionConfirmer taken from the task status.
                cfg.CreateMap<TaskRecipient, TaskModel>()
                    .ForMember(nameof(TaskModel.MarkedAsDoneName), m => m.MapFrom(source => source.MarkedAsCompleteBy))
                    .ForMember(nameof(TaskModel.Complete), m => m.MapFrom(source => source.Complete))
                    .ForMember(nameof(TaskModel.Excused), m => m.MapFrom(source => source.Excused))
                    .ForMember(nameof(TaskModel.FileReceived), m => m.MapFrom(source => source.FileReceived))
                    .ForMember(nameof(TaskModel.Marked), m => m.MapFrom(source => source.Marked))
                    .ForMember(nameof(TaskModel.MarkGrade), m => m.MapFrom(source => source.MarkGrade))
                    .ForMember(nameof(TaskModel.MarkMark), m => m.MapFrom(source => source.MarkMark))
                    .ForMember(nameof(TaskModel.MarkOutOf), m => m.MapFrom(source => source.MarkOutOf))
                    .ForMember(nameof(TaskModel.AssessmentMarkMax), m => m.MapFrom(source => source.AssessmentMarkMax))
                    .ForMember(nameof(TaskModel.ResponseReceived), m => m.MapFrom(source => source.ResponseReceived))
                    .ForMember(nameof(TaskModel.Read), m => m.MapFrom(source => source.LatestRead))
                    .ForMember(nameof(TaskModel.ResubmissionRequested), m => m.MapFrom(source => !string.IsNullOrEmpty(source.ResubmissionRequester)));
                #endregion

                // AssessmentMarkMax reads through TaskAssessmentDetails without a null check,
                // while the File members test for null, so a response without a file gives a
                // null Filename and FileType and a FileResourceId of 0, not an exception.
                cfg.CreateMap<Response, TaskResponse>()
                    .ForMember(nameof(TaskResponse.VersionId), m => m.MapFrom(source => source.VersionId))
                    .ForMember(nameof(TaskResponse.EventType), m => m.MapFrom(source => source.EventType))
                    .ForMember(nameof(TaskResponse.EventGuid), m => m.MapFrom(source => source.EventGuid))
                    .ForMember(nameof(TaskResponse.Date), m => m.MapFrom(source => source.CreatedTimestamp))
                    .ForMember(nameof(TaskResponse.Released), m => m.MapFrom(source => source.Released))
                    .ForMember(nameof(TaskResponse.AuthorGuid), m => m.MapFrom(source => source.AuthorGuid))
                    .ForMember(nameof(TaskResponse.AuthorName), m => m.MapFrom(source => source.AuthorName))
                    .ForMember(nameof(TaskResponse.MarkMark), m => m.MapFrom(source => source.Mark))
                    .ForMember(nameof(TaskResponse.MarkOutOf), m => m.MapFrom(source => source.OutOf))
                    .ForMember(nameof(TaskResponse.AssessmentMarkMax), m => m.MapFrom(source => source.TaskAssessmentDetails.AssessmentMarkMax))
                    .ForMember(nameof(TaskResponse.MarkGrade), m => m.MapFrom(source => source.Grade))
                    .ForMember(nameof(TaskResponse.MarkComment), m => m.MapFrom(source => source.Message))
                    .ForMember(nameof(TaskResponse.LatestRead), m => m.MapFrom(source => source.LatestRead))
                    .ForMember(nameof(TaskResponse.Filename), m => m.MapFrom(source => source.File == null ? null : source.File.FileName))
                    .ForMember(nameof(TaskResponse.FileResourceId), m => m.MapFrom(source => source.File == null ? 0 : source.File.ResourceId))
                    .ForMember(nameof(TaskResponse.FileType), m => m.MapFrom(source => source.File == null ? null : source.File.FileType));

                // The MarkOutOf condition keeps a task with no TotalMarkOutOf from overwriting an
                // MarkOutOf already set on the destination, for example one mapped earlier from a
                // Response; when TotalMarkOutOf is 12 the destination gets 12, when it is null
                // the existing value stays.
                cfg.CreateMap<TaskDTO, TaskResponse>()
                    .ForMember(nameof(TaskResponse.TaskId), m => m.MapFrom(source => source.Id))
                    .ForMember(nameof(TaskResponse.MarkOutOf), opt => opt.Condition(src => src.TotalMarkOutOf.HasValue))
                    .ForMember(nameof(TaskResponse.MarkOutOf), m => m.MapFrom(source => source.TotalMarkOutOf))
                    .ForMember(nameof(TaskResponse.AssessmentType), m => m.MapFrom(source => source.AssessmentType));

                // A Rubric adds its assessment type to a TaskResponseModel under the name
                // RubricAssessmentType. EventGuid is ignored, so mapping a rubric onto a model
                // already filled from a Domain.TaskResponse never overwrites that response's
                // EventGuid.
                cfg.CreateMap<Rubric, TaskResponseModel>()
                    .ForMember(nameof(TaskResponseModel.RubricAssessmentType), m => m.MapFrom(source => source.AssessmentType))
                    .ForMember(nameof(TaskResponseModel.EventGuid), m => m.Ignore());

                // The recipient's Guid becomes the response's ChildGuid, the key a child's task
                // history is stored and looked up by.
                cfg.CreateMap<Setter, TaskResponse>()
                    .ForMember(nameof(TaskResponse.ChildGuid), m => m.MapFrom(source => source.Guid));

                // Copies the attachment's resource fields straight across. TaskId is left to the
                // TaskDTO to FileAttachment map, so an attachment gets its task link only after
                // that second map is applied to it.
                cfg.CreateMap<FileAttachmentDTO, FileAttachment>()
                    .ForMember(nameof(FileAttachment.ResourceId), m => m.MapFrom(source => source.ResourceId))
                    .ForMember(nameof(FileAttachment.FileName), m => m.MapFrom(source => source.FileName))
                    .ForMember(nameof(FileAttachment.FileType), m => m.MapFrom(source => source.FileType))
                    .ForMember(nameof(FileAttachment.Etag), m => m.MapFrom(source => source.Etag))
                    .ForMember(nameof(FileAttachment.DateCreated), m => m.MapFrom(source => source.DateCreated));

                // Copies the page id and both title forms. The TaskDTO to PageAttachment map later
                // adds TaskId while ignoring PageId, so the PageId set here survives that pass.
                cfg.CreateMap<PageAttachmentDTO, PageAttachment>()
                    .ForMember(nameof(PageAttachment.PageId), m => m.MapFrom(source => source.PageId))
                    .ForMember(nameof(PageAttachment.TitleLong), m => m.MapFrom(source => source.TitleLong))
                    .ForMember(nameof(PageAttachment.TitleShort), m => m.MapFrom(source => source.TitleShort));

                // These two maps only stamp the task Id onto an existing attachment as its
                // TaskId foreign key; the remaining fields come from the attachment DTO maps
                // above.
                cfg.CreateMap<TaskDTO, FileAttachment>()
                    .ForMember(nameof(FileAttachment.TaskId), m => m.MapFrom(source => source.Id));

                // Ignoring PageId keeps this pass from replacing the PageId set from
                // PageAttachmentDTO, whatever member of TaskDTO might otherwise match it by name.
                // TaskId is written from the task's Id.
                cfg.CreateMap<TaskDTO, PageAttachment>()
                    .ForMember(nameof(PageAttachment.TaskId), m => m.MapFrom(source => source.Id))
                    .ForMember(nameof(PageAttachment.PageId), m => m.Ignore());

                // The criteria and level lists are passed to MapFrom whole. AutoMapper therefore
                // converts their elements with the maps registered for the element types, such as
                // the criterion and level maps below, and a change to those maps shows up inside
                // every mapped rubric.
                cfg.CreateMap<RubricDTO, Rubric>()
                    .ForMember(nameof(Rubric.Id), m => m.MapFrom(source => source.Id))
                    .ForMember(nameof(Rubric.Title), m => m.MapFrom(source => source.Title))
                    .ForMember(nameof(Rubric.ReadOnly), m => m.MapFrom(source => source.ReadOnly))
                    .ForMember(nameof(Rubric.AssessmentType), m => m.MapFrom(source => source.AssessmentType))
                    .ForMember(nameof(Rubric.CreatedBy), m => m.MapFrom(source => source.CreatedBy))
                    .ForMember(nameof(Rubric.CreatedDate), m => m.MapFrom(source => source.CreatedDate))
                    .ForMember(nameof(Rubric.RubricCriteria), m => m.MapFrom(source => source.RubricCriteria))
                    .ForMember(nameof(Rubric.RubricLevels), m => m.MapFrom(source => source.RubricLevels));

                // MarkMax is copied as the criterion's own value. CriteriaLevels is handed to
                // MapFrom whole, so its elements go through whichever registered map matches their
                // types, such as the criteria-level map below.
                cfg.CreateMap<RubricCriterionDTO, RubricCriterion>()
                    .ForMember(nameof(RubricCriterion.Id), m => m.MapFrom(source => source.Id))
                    .ForMember(nameof(RubricCriterion.Title), m => m.MapFrom(source => source.Title))
                    .ForMember(nameof(RubricCriterion.MarkMax), m => m.MapFrom(source => source.MarkMax))
                    .ForMember(nameof(RubricCriterion.CriteriaLevels), m => m.MapFrom(source => source.CriteriaLevels));

                // Only Id and Title are named. Any other RubricLevel member is filled only when
                // the DTO has a member with the same name.
                cfg.CreateMap<RubricLevelDTO, RubricLevel>()
                    .ForMember(nameof(RubricLevel.Id), m => m.MapFrom(source => source.Id))
                    .ForMember(nameof(RubricLevel.Title), m => m.MapFrom(source => source.Title));

                // Only Descriptor is named explicitly. Any other RubricCriteriaLevel member is
                // filled only if a DTO member has the same name.
                cfg.CreateMap<RubricCriteriaLevelDTO, RubricCriteriaLevel>()
                    .ForMember(nameof(RubricCriteriaLevel.Descriptor), m => m.MapFrom(source => source.Descriptor));

                // rubric data
                cfg.CreateMap<MarkedRubricDTO, MarkedRubric>()
                    .ForMember(dest => dest.Feedback, m => m.MapFrom(source => source.Feedback))
                    .ForMember(dest => dest.Grade, m => m.MapFrom(source => source.Grade))
                    .ForMember(dest => dest.Mark, m => m.MapFrom(source => source.Mark))
                    .ForMember(dest => dest.CriteriaAssessment, m => m.MapFrom(source => source.CriteriaAssessment))
                    .ForMember(nameof(MarkedRubric.EventGuid), m => m.MapFrom(source => source.EventGuid));
                // Overlays TaskId onto a MarkedRubric built from MarkedRubricDTO, since the rubric
                // DTO map leaves the id unset.
                cfg.CreateMap<TaskClass, MarkedRubric>()
                    .ForMember(dest => dest.TaskId, m => m.MapFrom(source => source.TaskId));
                // Each assessed criterion carries its own feedback, grade and mark plus LevelId.
                // MarkedRubric.CriteriaAssessment is mapped from the DTO's list through this map.
                cfg.CreateMap<CriteriaAssessmentDTO, CriteriaAssessment>()
                    .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Id))
                    .ForMember(dest => dest.Feedback, m => m.MapFrom(source => source.Feedback))
                    .ForMember(dest => dest.Grade, m => m.MapFrom(source => source.Grade))
                    .ForMember(dest => dest.Mark, m => m.MapFrom(source => source.Mark))
                    .ForMember(dest => dest.LevelId, m => m.MapFrom(source => source.LevelId));

                // child model data
                cfg.CreateMap<Child, TaskModel>()
                    .ForMember(dest => dest.StudentName, m => m.MapFrom(source => source.Name));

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

                // Every member is mapped explicitly. MarkComment becomes Description, the text
                // the comment and mark cells show.
                cfg.CreateMap<Domain.TaskResponse, TaskResponseModel>()
                    .ForMember(dest => dest.AuthorName, m => m.MapFrom(source => source.AuthorName))
                    .ForMember(dest => dest.Date, m => m.MapFrom(source => source.Date))
                    .ForMember(dest => dest.EventType, m => m.MapFrom(source => source.EventType))
                    .ForMember(dest => dest.EventGuid, m => m.MapFrom(source => source.EventGuid))
                    .ForMember(dest => dest.Filename, m => m.MapFrom(source => source.Filename))
                    .ForMember(dest => dest.FileResourceId, m => m.MapFrom(source => source.FileResourceId))
                    .ForMember(dest => dest.FileType, m => m.MapFrom(source => source.FileType))
                    .ForMember(dest => dest.Description, m => m.MapFrom(source => source.MarkComment))
                    .ForMember(dest => dest.MarkGrade, m => m.MapFrom(source => source.MarkGrade))
                    .ForMember(dest => dest.MarkMark, m => m.MapFrom(source => source.MarkMark))
                    .ForMember(dest => dest.MarkOutOf, m => m.MapFrom(source => source.MarkOutOf))
                    .ForMember(dest => dest.AssessmentMarkMax, m => m.MapFrom(source => source.AssessmentMarkMax));

                // task domain data
                cfg.CreateMap<TaskDomain, TaskResponseModel>()
                    .ForMember(dest => dest.TaskId, m => m.MapFrom(source => source.Id))
                    .ForMember(dest => dest.TaskTitle, m => m.MapFrom(source => source.Title))
                    .ForMember(dest => dest.DueDate, m => m.MapFrom(source => source.DueDate))
                    .ForMember(dest => dest.HasDescription, m => m.MapFrom(source => source.HasDescription))
                    .ForMember(dest => dest.TaskDescriptionHtml, m => m.MapFrom(source => string.IsNullOrEmpty(source.DescriptionHtml) ? "" : source.DescriptionHtml))
                    .ForMember(dest => dest.TaskSimpleDescription, m => m.MapFrom(source => source.SimpleDescription))
                    .ForMember(dest => dest.TaskDescriptionContainsQuestions, m => m.MapFrom(source => source.DescriptionContainsQuestions))
                    .ForMember(dest => dest.TaskDescriptionPageUrl, m => m.MapFrom(source => source.DescriptionPageUrl));

                // child model data
                cfg.CreateMap<Child, ChildModel>()
                    .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name))
                    .ForMember(dest => dest.SortKey, m => m.MapFrom(source => source.SortKey));

                // bookmarks
                cfg.CreateMap<Domain.Bookmark, ViewModels.Bookmarks.Bookmark>()
                    .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.Title, m => m.MapFrom(source => source.Title))
                    .ForMember(dest => dest.SimpleUrl, m => m.MapFrom(source => source.SimpleUrl))
                    .ForMember(dest => dest.Breadcrumb, m => m.MapFrom(source => source.Breadcrumb))
                    .ForMember(dest => dest.FromName, m => m.MapFrom(source => source.FromName));

                // messages
                cfg.CreateMap<Domain.Message, ViewModels.Messages.Message>()
                    .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Id))
                    .ForMember(dest => dest.Body, m => m.MapFrom(source => source.Body))
                    .ForMember(dest => dest.Sent, m => m.MapFrom(source => source.Sent))
                    .ForMember(dest => dest.Read, m => m.MapFrom(source => source.Read))
                    .ForMember(dest => dest.Archived, m => m.MapFrom(source => source.Archived))
                    .ForMember(dest => dest.FromName, m => m.MapFrom(source => source.FromName));

                // Fills the same Messages.Message view model as the Domain.Message map, but with
                // members renamed. Id takes PubId, Body takes the plain TextIntro rather than
                // HtmlIntro, Sent takes PublishDate, and FromName takes the combined sender
                // string. Title and Url are named only in this map, so a view model built from a
                // direct message leaves them to name matching.
                cfg.CreateMap<SchoolPostMessage, ViewModels.Messages.Message>()
                    .ForMember(dest => dest.Id, m => m.MapFrom(source => source.PubId))
                    .ForMember(dest => dest.Title, m => m.MapFrom(source => source.Title))
                    .ForMember(dest => dest.Body, m => m.MapFrom(source => source.TextIntro))
                    .ForMember(dest => dest.Sent, m => m.MapFrom(source => source.PublishDate))
                    .ForMember(dest => dest.Read, m => m.MapFrom(source => source.Read))
                    .ForMember(dest => dest.FromName, m => m.MapFrom(source => source.From))
                    .ForMember(dest => dest.Url, m => m.MapFrom(source => source.Url));

                // class instance
                cfg.CreateMap<AttendeeDTO, Attendee>()
                    .ForMember(dest => dest.Role, m => m.MapFrom(source => source.Role))
                    .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Principal.Guid))
                    .ForMember(dest => dest.Name, m => m.MapFrom(source => source.Principal.Name));

                // Only fills EventGuid on an Attendee already mapped from an AttendeeDTO,
                // letting one attendee carry both its principal and its event. Guid is
                // ignored so this pass never overwrites it.
                cfg.CreateMap<EventDTO, Attendee>()
                    .ForMember(dest => dest.EventGuid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.Guid, m => m.Ignore());

                // Copies the event's own fields into a ClassInstance. The Attendees list, which
                // FetchChairPeople and FetchClassGuid read, is not named here.
                cfg.CreateMap<EventDTO, ClassInstance>()
                    .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.Start, m => m.MapFrom(source => source.Start))
                    .ForMember(dest => dest.End, m => m.MapFrom(source => source.End))
                    .ForMember(dest => dest.Location, m => m.MapFrom(source => source.Location))
                    .ForMember(dest => dest.Subject, m => m.MapFrom(source => source.Subject))
                    .ForMember(dest => dest.Description, m => m.MapFrom(source => source.Description));

                // ChairPerson and ClassGuid are computed from the instance's attendees by the two
                // helpers below. Guid and Description are not named, so ClassModel receives them
                // only through matching names.
                cfg.CreateMap<ClassInstance, ClassModel>()
                    .ForMember(dest => dest.Start, m => m.MapFrom(source => source.Start))
                    .ForMember(dest => dest.End, m => m.MapFrom(source => source.End))
                    .ForMember(dest => dest.Location, m => m.MapFrom(source => source.Location))
                    .ForMember(dest => dest.Subject, m => m.MapFrom(source => source.Subject))
                    .ForMember(dest => dest.ChairPerson, m => m.MapFrom(source => FetchChairPeople(source)))
                    .ForMember(dest => dest.ClassGuid, m => m.MapFrom(source => FetchClassGuid(source)));

                // Color is the only member whose name differs. The DTO spells it PersonalColour,
                // which name matching would not pair with Color, so this explicit line is what
                // carries the class colour.
                cfg.CreateMap<Caltalia.NET.WebHelpers.DTO.ClassPreferenceDTO,Caltalia.NET.Domain.ClassPreference>().ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid)).ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name)).ForMember(dest => dest.SortKey, m => m.MapFrom(source => source.SortKey)).ForMember(dest => dest.Color, m => m.MapFrom(source => source.PersonalColour));
                // Group keeps the DTO's member names, PersonalColor included, so all four lines
                // are plain copies.
                cfg.CreateMap<Caltalia.NET.WebHelpers.DTO.GroupDTO,Caltalia.NET.Domain.Group>().ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid)).ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name)).ForMember(dest => dest.PersonalColor, m => m.MapFrom(source => source.PersonalColor)).ForMember(dest => dest.SortKey, m => m.MapFrom(source => source.SortKey));
                // Target is copied as it stands, along with the member's UserGuid, Name and
                // SortKey.
                cfg.CreateMap<Caltalia.NET.WebHelpers.DTO.GroupMemberDTO,Caltalia.NET.Domain.GroupMember>().ForMember(dest => dest.UserGuid, m => m.MapFrom(source => source.UserGuid)).ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name)).ForMember(dest => dest.Target, m => m.MapFrom(source => source.Target)).ForMember(dest => dest.SortKey, m => m.MapFrom(source => source.SortKey));
                // Carries the same four members from Group to GroupModel, so a group's colour and
                // sort key travel unchanged from the DTO to the view model.
                cfg.CreateMap<Caltalia.NET.Domain.Group,Caltalia.NET.ViewModels.GroupModel>().ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid)).ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name)).ForMember(dest => dest.PersonalColor, m => m.MapFrom(source => source.PersonalColor)).ForMember(dest => dest.SortKey, m => m.MapFrom(source => source.SortKey));

                // ToolbarManager copies a hidden item into the More popup.
                cfg.CreateMap<ToolbarItemModel, ToolbarItemModel>();
            });

            // Wraps the finished configuration in a Mapper; callers reach the configuration only
            // through this returned instance.
            return new Mapper(config);
        }
        /// <summary>
        /// MapSetDate is a function which treats a datetime as utc and converts it to local time.
        /// </summary>
        /// <param name="setDate">Date object from another model.</param>
        /// <returns>Type: DateTime in local time, or null when no date is given.</returns>
        private static object MapSetDate(DateTime? setDate)
        {
            // A missing set date maps to null instead of being converted, so the destination
            // SetDate stays empty rather than receiving a default DateTime.
            if (!setDate.HasValue)
                return null;

            // SpecifyKind relabels the value as UTC without moving its clock time, whatever Kind
            // it arrived with. ToLocalTime then shifts it by the machine's offset, so 09:00
            // becomes 10:00 on a machine one hour ahead of UTC. The object return type lets the
            // null branch and a boxed DateTime share one result. The TaskDTO to TaskRecipient map
            // copies SetDate without this step, so the two SetDate values can differ by the local
            // offset.
            return DateTime.SpecifyKind(setDate.Value, DateTimeKind.Utc).ToLocalTime();
        }
        /// <summary>
        /// This function lists the people chairing the class.
        /// </summary>
        /// <param name="source">ClassInstance: The source class that is used for this class.</param>
        /// <returns>Type: String. The names of the chairpersons separated by ", ", or an empty string if there are none.</returns>
        private static string FetchChairPeople(ClassInstance source)
        {
            // Role must equal "Chairperson" exactly, using an ordinal, case-sensitive comparison,
            // so "chairperson" is not picked up. ToList keeps the matches in attendee order.
            var chairpeople = source.Attendees.Where(a => a.Role.Equals("Chairperson")).ToList();
            // With no chairperson the model gets an empty string rather than null.
            if (chairpeople == null || chairpeople.Count == 0)
                return "";

            // Names are joined with a comma and a space in attendee order. Chairpersons Ann and
            // Ben give "Ann, Ben", and a single chairperson gives just that name.
            return string.Join(", ", chairpeople.Select(a => a.Name));
        }
        /// <summary>
        /// Fetches the guid of the required attendee.
        /// </summary>
        /// <param name="source">ClassInstance to search through</param>
        /// <returns>The guid of the first required attendee, or an empty string if there is none.</returns>
        private static string FetchClassGuid(ClassInstance source)
        {
            // Only the first attendee whose Role is exactly "Required" counts. List order decides
            // which one that is, and any later required attendees are ignored.
            var attendee = source.Attendees.FirstOrDefault(a => a.Role.Equals("Required"));
            // With no required attendee, ClassGuid is an empty string rather than null.
            if (attendee == null)
                return "";
            // Attendee.Guid comes from the AttendeeDTO principal, not from the event. The EventDTO
            // to Attendee map ignores Guid and writes the event's id to EventGuid instead.
            return attendee.Guid;
        }
        /// <summary>
        /// Gets the read state of the most recently sent response of a task.
        /// </summary>
        /// <param name="source">The task to look through.</param>
        /// <returns>True if the latest response was read, otherwise false.</returns>
        private static bool GetLatestRead(TaskDTO source)
        {
            // A task with no recipients, or whose recipients all have null Responses, is treated
            // as unread.
            if (source.RecipientsResponses.Count(r => r.Responses != null) == 0)
                return false;
            // Flattens every recipient's responses into one sequence sorted newest SentTimeStamp
            // first. The query is lazy and runs when Any and First enumerate it. With a read
            // response at 10:00 and an unread one at 11:00, the 11:00 response leads and the
            // result is false.
            var responses = source.RecipientsResponses.Where(r => r.Responses != null).SelectMany(r => r.Responses).OrderByDescending(r => r.SentTimeStamp);

            // A recipient can have a non-null but empty Responses list, which passes the earlier
            // check yet adds nothing. The flattened sequence can therefore still be empty.
            if(!responses.Any())
                return false;

            // Only the newest response's LatestRead decides the result, and older read states are
            // ignored. OrderByDescending is stable, so when two responses share a timestamp, the
            // one met first in recipient order wins.
            return responses.First().LatestRead;
        }
        /// <summary>
        /// Turns the service's event-type string into a TaskResponseType for
        /// Helpers.TaskStatus.TaskResponse. The domain TaskResponse keeps the raw EventType string
        /// instead.
        /// </summary>
        private static TaskResponseType MapEventType(string eventType)
        {
            // The switch compares whole strings ordinally and case-sensitively. A null string
            // falls to the default branch instead of throwing, and so does any text not listed.
            switch (eventType)
            {
                // Each case pairs one exact service string with one enum member, so a new event
                // type needs its own case or it reads as Unknown.
                case "revert-task-to-to-do":
                    return TaskResponseType.RevertTaskToTodo;
                case "set-task":
                    return TaskResponseType.TaskSet;
                case "edit-task":
                    return TaskResponseType.TaskEdit;
                // The done and undone events arrive as two separate strings, and each maps to its
                // own member.
                case "mark-as-done":
                    return TaskResponseType.MarkAsDone;
                case "mark-as-undone":
                    return TaskResponseType.MarkAsUndone;
                case "confirm-task-is-complete":
                    return TaskResponseType.ConfirmCompletion;
                case "comment":
                    return TaskResponseType.Comment;
                // add-file maps to File. The file's name, id and type are read from the Response's
                // File by the domain TaskResponse map, not here.
                case "add-file":
                    return TaskResponseType.File;
                // Archiving and unarchiving are separate strings with separate members; the
                // unarchive case sits further down.
                case "archive-task":
                    return TaskResponseType.TaskArchive;
                // The excused and unexcused confirmations map to a matching pair of members.
                case "confirm-student-is-excused":
                    return TaskResponseType.ConfirmExcused;
                case "confirm-student-is-unexcused":
                    return TaskResponseType.ConfirmUnexcused;
                // mark-and-grade becomes MarkAndGrade. The response map copies Mark, OutOf and
                // Grade whatever the event type, so the mark fields do not depend on this case.
                case "mark-and-grade":
                    return TaskResponseType.MarkAndGrade;
                case "request-resubmission":
                    return TaskResponseType.ResubmissionRequest;
                case "unarchive-task":
                    return TaskResponseType.TaskUnarchive;
                case "send-reminder":
                    return TaskResponseType.Reminder;
                // Unrecognised text, an empty string and null all land here, so an unknown event
                // still maps without an exception.
                default:
                    return TaskResponseType.Unknown;
            }
        }
    }
}
