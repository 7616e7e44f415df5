using AutoMapper;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers.TaskStatus;
using Caltalia.NET.Settings;
using Caltalia.NET.ViewModels;
using Caltalia.NET.ViewModels.Bookmarks;
using Caltalia.NET.ViewModels.Messages;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.NET.ViewModels.Timetable;
using Caltalia.NET.WebHelpers.DTO;
using System;
using System.Linq;

namespace Caltalia.NET.Mappings
{
    public static class MappingCreator
    {
        /// <summary>
        /// Registers every mapping between web service data, local records and screen models on the
        /// one configuration passed in. It must run once, before the configuration is built into a
        /// mapper, or a later Map call for a pair not listed here will fail at run time.
        /// </summary>
        public static void CreateMapsForDomainAndViewModels(IMapperConfigurationExpression configuration)
        {
            // Mapping settings onto the same type lets one settings object overwrite another. Only
            // these three members are set explicitly; the others rely on AutoMapper's matching by
            // name.
            configuration.CreateMap<AppSettings, AppSettings>()
                .ForMember(dest => dest.ServerAddress,
                    exp => exp.MapFrom(site => site.ServerAddress))
                .ForMember(dest => dest.CurrentThemeName,
                    exp => exp.MapFrom(site => site.CurrentThemeName))
                .ForMember(dest => dest.CustomKeyValues,
                    exp => exp.MapFrom(site => site.CustomKeyValues))
                ;

            configuration.CreateMap<SiteConfigDTO, SiteConfig>()
                .ForMember(dest => dest.SchemaVersion,
                    m => m.MapFrom(dto => dto.SchemaVersion))
                .ForMember(dest => dest.TimetableName,
                    m => m.MapFrom(dto => dto.TimetableName))
                .ForMember(dest => dest.MapName,
                    m => m.MapFrom(dto => dto.MapName))
                .ForMember(dest => dest.WebsiteDescriptor,
                    m => m.MapFrom(dto => dto.WebsiteDescriptor))
                .ForMember(dest => dest.WebAddress,
                    m => m.MapFrom(dto => dto.WebAddress))
                .ForMember(dest => dest.SchoolTermName,
                    m => m.MapFrom(dto => dto.SchoolTermName))
                ;
            // Turns a school post from the service into a local record. The author's name and id
            // are read through the nested author object, and only the date and time part of the
            // post date is kept.
            configuration.CreateMap<SchoolPostMessageDTO, SchoolPostMessage>()
                .ForMember(dest => dest.Id, exp => exp.MapFrom(src => src.Id))
                .ForMember(dest => dest.Subject, m => m.MapFrom(
                    src => src.Subject
                    ))
                .ForMember(dest => dest.Text, m => m.MapFrom(
                    src => src.Text
                    ))
                .ForMember(dest => dest.Detail, m => m.MapFrom(
                    src => src.Detail
                    ))
                .ForMember(dest => dest.Status, m => m.MapFrom(
                    src => src.Status
                    ))
                .ForMember(dest => dest.PostDateLocal, m => m.MapFrom(
                    src => src.PostDate.DateTime
                    ))
                .ForMember(dest => dest.AuthorName, m => m.MapFrom(
                    src => src.Author.FullName
                    ))
                .ForMember(dest => dest.ReadStatus, m => m.MapFrom(
                    src => false
                    ))
                .ForMember(dest => dest.SchoolPostTypeId, m => m.MapFrom(
                    src => src.SchoolPostTypeId
                    ))
                .ForMember(dest => dest.SchoolTaskId, m => m.MapFrom(
                    src => src.SchoolTaskId
                    ))
                .ForMember(dest => dest.AuthorId, m => m.MapFrom(
                    src => src.Author.Id
                    ))
                .ForMember(dest => dest.LinkType, m => m.MapFrom(
                    src => src.LinkType ?? string.Empty
                    ))
                .ForMember(dest => dest.LinkAddress, m => m.MapFrom(
                    src => src.LinkType?.Split(':').FirstOrDefault()
                    ))


                ;

            // Builds a local bookmark from the service data. Its subject is the bookmark type and
            // the title joined by one space, and it always starts unread.
            configuration.CreateMap<BookmarkDTO, Domain.Bookmark>()
                .ForMember(dest => dest.Id, exp => exp.MapFrom(src => src.Id))
                .ForMember(dest => dest.Subject, m => m.MapFrom(
                    src => src.BookmarkType + ' ' + src.Title
                    ))
                .ForMember(dest => dest.Detail, m => m.MapFrom(
                    src => src.Detail
                    ))
                .ForMember(dest => dest.HtmlPath, m => m.MapFrom(
                    src => src.HtmlPath
                    ))
                .ForMember(dest => dest.Status, m => m.MapFrom(
                    src => src.Status
                    ))
                .ForMember(dest => dest.PostDateLocal, m => m.MapFrom(
                    src => src.PostDate
                    ))
                .ForMember(dest => dest.ReadStatus, m => m.MapFrom(
                    src => false
                    ))
                .ForMember(dest => dest.BookmarkTypeId, m => m.MapFrom(
                    src => src.BookmarkTypeId
                    ))
                .ForMember(dest => dest.TaskRecipientId, m => m.MapFrom(
                    src => src.SchoolTaskId
                    ))
                ;
            // Copies the site's branding values. The destination names differ from the source
            // names, so each one is listed explicitly.
            configuration.CreateMap<AppStylesDTO, AppStyles>()
                .ForMember(dest => dest.ActualCompanyName, m => m.MapFrom(
                    src => src.CompanyName
                    ))
                .ForMember(dest => dest.LogoColor, m => m.MapFrom(
                    src => src.LogoColor
                    ))
                .ForMember(dest => dest.LogoName, m => m.MapFrom(
                    src => src.LogoName
                    ))
                .ForMember(dest => dest.NavbarLargeTextClass, m => m.MapFrom(
                    src => src.NavbarClassLargeText
                    ))
                .ForMember(dest => dest.PublicSiteURL, m => m.MapFrom(
                    src => src.PublicSiteLink
                    ))
                ;
            // The service's Id becomes MessageId, and the message body becomes Text. Unlike posts,
            // the read status is taken from the service.
            configuration.CreateMap<MessageDTO, Domain.Message>()
                .ForMember(dest => dest.MessageId, exp => exp.MapFrom(src => src.Id))
                .ForMember(dest => dest.Subject, m => m.MapFrom(
                    src => src.Subject
                    ))
                .ForMember(dest => dest.Text, m => m.MapFrom(
                    src => src.Message
                    ))
                .ForMember(dest => dest.PostDateLocal, m => m.MapFrom(
                    src => src.PostDate
                    ))
                .ForMember(dest => dest.ReadStatus, m => m.MapFrom(
                    src => src.ReadStatus
                    ))
                .ForMember(dest => dest.PositionTitle, m => m.MapFrom(
                    src => src.PositionTitle
                    ))
                .ForMember(dest => dest.AuthorName, m => m.MapFrom(
                    src => src.AuthorName
                    ))
                .ForMember(dest => dest.AuthorUserId, m => m.MapFrom(
                    src => src.AuthorUserId
                    ))
                .ForMember(dest => dest.MessageTypeCode, m => m.MapFrom(
                    src => src.MessageTypeCode
                    ))
                ;


            configuration.CreateMap<ChildDTO, Child>()
                .ForMember(dest => dest.Name, m => m.MapFrom(
                    src => src.Name
                    ))
                .ForMember(dest => dest.Person, m => m.MapFrom(
                    src => src.Person
                    ))
                .ForMember(dest => dest.ClassGroup, m => m.MapFrom(
                    src => src.ClassGroup
                    ))
                ;
            // Copies the shared task fields into the local task record. Recipient status and
            // results come from separate maps, listed below.
            configuration.CreateMap<TaskDTO, TaskDomain>()
                .ForMember(dest => dest.Title, m => m.MapFrom(
                    src => src.Title
                    ))
                .ForMember(dest => dest.Description, m => m.MapFrom(
                    src => src.Description
                    ))
                .ForMember(dest => dest.DueDate, m => m.MapFrom(
                    src => src.DueDate
                    ))
                .ForMember(dest => dest.AllDay, m => m.MapFrom(
                    src => src.AllDay
                    ))
                .ForMember(dest => dest.Urgent, m => m.MapFrom(
                    src => src.Urgent
                    ))
                .ForMember(dest => dest.ViewStudentResult, m => m.MapFrom(
                    src => src.ViewStudentResult
                    ))
                .ForMember(dest => dest.SchoolTaskTypeCode, m => m.MapFrom(
                    src => src.SchoolTaskTypeCode
                    ))
                .ForMember(dest => dest.RubricEntityKey, m => m.MapFrom(
                    src => src.RubricEntityKey
                    ))
                .ForMember(dest => dest.EntityDate, m => m.MapFrom(
                    src => src.EntityDate
                    ))
                .ForMember(dest => dest.IsFromClassOrEvent, m => m.MapFrom(
                    src => src.IsFromClassOrEvent
                    ))
                ;
            // The teacher name is read three levels deep from the recipients response.
            // AutoMapper's expression mapping gives null for a missing link in this member chain
            // instead of throwing.
            configuration.CreateMap<TaskDTO, TaskClass>()
                .ForMember(dest => dest.Title, m => m.MapFrom(
                    src => src.Title
                    ))
                .ForMember(dest => dest.TeacherName, m => m.MapFrom(
                    src => src.RecipientsResponse.AddresseeDetail.TeacherName
                    ))
                ;
            configuration.CreateMap<Addressee, TaskClass>()
                .ForMember(dest => dest.TeacherName, m => m.MapFrom(
                    src => src.TeacherName
                    ))
                ;

            configuration.CreateMap<Setter, TaskRecipient>()
                .ForMember(dest => dest.GroupType, m => m.MapFrom(
                    src => src.GroupType
                    ))
                ;
            // One recipient record is filled from several sources in turn: this map supplies the
            // task fields, the status map supplies results, and the setter map supplies the group
            // type. Each map writes only its own members.
            configuration.CreateMap<TaskDTO, TaskRecipient>()
                .ForMember(dest => dest.Title, m => m.MapFrom(
                    src => src.Title
                    ))
                .ForMember(dest => dest.Description, m => m.MapFrom(
                    src => src.Description
                    ))
                .ForMember(dest => dest.DueDate, m => m.MapFrom(
                    src => src.DueDate
                    ))
                .ForMember(dest => dest.AllDay, m => m.MapFrom(
                    src => src.AllDay
                    ))
                .ForMember(dest => dest.Urgent, m => m.MapFrom(
                    src => src.Urgent
                    ))
                ;

            // Copies the per-recipient status from the service onto the local record. The
            // lower-case source names follow the service's JSON fields, so renaming them breaks
            // binding unless the JSON name is kept.
            configuration.CreateMap<TaskStatusResult, TaskRecipient>()
                .ForMember(dest => dest.TaskType, m => m.MapFrom(
                    src => src.type
                    ))
                .ForMember(dest => dest.IsRead, m => m.MapFrom(
                    src => src.read
                    ))
                .ForMember(dest => dest.IsReleased, m => m.MapFrom(
                    src => src.released
                    ))
                .ForMember(dest => dest.IsMarked, m => m.MapFrom(
                    src => src.marked
                    ))
                .ForMember(dest => dest.CompletionState, m => m.MapFrom(
                    src => src.completedState
                    ))
                .ForMember(dest => dest.SubmittedDTU, m => m.MapFrom(
                    src => src.submittedDTU
                    ))
                .ForMember(dest => dest.SubmittedSource, m => m.MapFrom(
                    src => src.submittedSource
                    ))
                .ForMember(dest => dest.ResultGrade, m => m.MapFrom(
                    src => src.resultGrade
                    ))
                .ForMember(dest => dest.ResultMark, m => m.MapFrom(
                    src => src.resultMark
                    ))
                .ForMember(dest => dest.ResultMax, m => m.MapFrom(
                    src => src.resultMax
                    ))
                .ForMember(dest => dest.ResultTaskComment, m => m.MapFrom(
                    src => src.resultTaskComment
                    ))
                .ForMember(dest => dest.ResultNonNumericMark, m => m.MapFrom(
                    src => src.resultNonNumericMark
                    ))
                .ForMember(dest => dest.ExemptionGranted, m => m.MapFrom(
                    src => src.resultMarkExempt ?? src.resultGradeExempt
                    ))
                .ForMember(dest => dest.MarkedDTU, m => m.MapFrom(
                    src => src.markedDTU
                    ))
                .ForMember(dest => dest.MarkedType, m => m.MapFrom(
                    src => src.markedType
                    ))
                .ForMember(dest => dest.MarkedSource, m => m.MapFrom(
                    src => src.markedSource
                    ))
                .ForMember(dest => dest.MarkerName, m => m.MapFrom(
                    src => src.teacherName
                    ))
                .ForMember(dest => dest.MarkerContactDetails, m => m.MapFrom(
                    src => src.teacherContactDetails
                    ))
                .ForMember(dest => dest.MarkerId, m => m.MapFrom(
                    src => src.teacherId
                    ))
                .ForMember(dest => dest.IsCategoryOne, m => m.MapFrom(
                    src => src.categories.ContainsKey("0")
                    ))
                .ForMember(dest => dest.IsCategoryTwo, m => m.MapFrom(
                    src => src.categories.ContainsKey("1")
                    ))
                .ForMember(dest => dest.IsCategoryThree, m => m.MapFrom(
                    src => src.categories.ContainsKey("2")
                    ))
                ;

            // Together, the maps into the task screen model build one model from a child, a task
            // and a recipient. Each map writes a separate set of members, so they can be applied
            // one after another to the same model.
            configuration.CreateMap<Child, TaskModel>()
                .ForMember(dest => dest.ChildName, m => m.MapFrom(src => src.Name))
                ;
            configuration.CreateMap<TaskDomain, TaskModel>()
                .ForMember(dest => dest.TaskKey, m => m.MapFrom(src => src.TaskKey))
                .ForMember(dest => dest.Title, m => m.MapFrom(src => src.Title))
                .ForMember(dest => dest.Description, m => m.MapFrom(src => src.Description))
                .ForMember(dest => dest.DueDate, m => m.MapFrom(src => src.DueDate))
                .ForMember(dest => dest.Urgent, m => m.MapFrom(src => src.Urgent))
                ;
            configuration.CreateMap<TaskRecipient, TaskModel>()
                .ForMember(dest => dest.SetterDescription, m => m.MapFrom(src => src.SetterDescription))
                .ForMember(dest => dest.TaskType, m => m.MapFrom(src => src.TaskType))
                .ForMember(dest => dest.IsRead, m => m.MapFrom(src => src.IsRead))
                .ForMember(dest => dest.IsReleased, m => m.MapFrom(src => src.IsReleased))
                .ForMember(dest => dest.IsMarked, m => m.MapFrom(src => src.IsMarked))
                .ForMember(dest => dest.CompletionState, m => m.MapFrom(src => src.CompletionState))
                .ForMember(dest => dest.SubmittedDTU, m => m.MapFrom(src => src.SubmittedDTU))
                .ForMember(dest => dest.SubmittedSource, m => m.MapFrom(src => src.SubmittedSource))
                .ForMember(dest => dest.ResultGrade, m => m.MapFrom(src => src.ResultGrade))
                .ForMember(dest => dest.ResultMark, m => m.MapFrom(src => src.ResultMark))
                .ForMember(dest => dest.ResultMax, m => m.MapFrom(src => src.ResultMax))
                .ForMember(dest => dest.ResultNonNumericMark, m => m.MapFrom(src => src.ResultNonNumericMark))
                .ForMember(dest => dest.ResultTaskComment, m => m.MapFrom(src => src.ResultTaskComment))
                .ForMember(dest => dest.ExemptionGranted, m => m.MapFrom(src => src.ExemptionGranted))
                .ForMember(dest => dest.MarkedDTU, m => m.MapFrom(src => src.MarkedDTU))
                .ForMember(dest => dest.MarkedType, m => m.MapFrom(src => src.MarkedType))
                .ForMember(dest => dest.MarkedSource, m => m.MapFrom(src => src.MarkedSource))
                .ForMember(dest => dest.MarkerName, m => m.MapFrom(src => src.MarkerName))
                .ForMember(dest => dest.MarkerContactDetails, m => m.MapFrom(src => src.MarkerContactDetails))
                .ForMember(dest => dest.MarkerId, m => m.MapFrom(src => src.MarkerId))
                .ForMember(dest => dest.IsCategoryOne, m => m.MapFrom(src => src.IsCategoryOne))
                .ForMember(dest => dest.IsCategoryTwo, m => m.MapFrom(src => src.IsCategoryTwo))
                .ForMember(dest => dest.IsCategoryThree, m => m.MapFrom(src => src.IsCategoryThree))
                ;

            // This is a shorter status form. Its release flag comes from markReleased rather than
            // released.
            configuration.CreateMap<RecipientStatus, TaskRecipient>()
                .ForMember(dest => dest.IsRead, m => m.MapFrom(src => src.read))
                .ForMember(dest => dest.IsMarked, m => m.MapFrom(src => src.marked))
                .ForMember(dest => dest.IsReleased, m => m.MapFrom(src => src.markReleased))
                ;

            // Together, the maps into the task response model combine the task, the response and
            // the rubric into one screen model.
            configuration.CreateMap<TaskDomain, TaskResponseModel>()
                .ForMember(dest => dest.Title, m => m.MapFrom(src => src.Title))
                .ForMember(dest => dest.Description, m => m.MapFrom(src => src.Description))
                .ForMember(dest => dest.EntityDate, m => m.MapFrom(src => src.EntityDate))
                .ForMember(dest => dest.AllDay, m => m.MapFrom(src => src.AllDay))
                .ForMember(dest => dest.SchoolTaskTypeCode, m => m.MapFrom(src => src.SchoolTaskTypeCode))
                .ForMember(dest => dest.RubricEntityKey, m => m.MapFrom(src => src.RubricEntityKey))
                ;
            configuration.CreateMap<Domain.TaskResponse, TaskResponseModel>()
                .ForMember(dest => dest.RecipientsResponseId, m => m.MapFrom(src => src.RecipientsResponseId))
                .ForMember(dest => dest.ResponseDateTime, m => m.MapFrom(src => src.ResponseDateTime))
                .ForMember(dest => dest.MarkerName, m => m.MapFrom(src => src.MarkerName))
                .ForMember(dest => dest.MarkedDTU, m => m.MapFrom(src => src.MarkedDTU))
                .ForMember(dest => dest.MarkedType, m => m.MapFrom(src => src.MarkedType))
                .ForMember(dest => dest.MarkedSource, m => m.MapFrom(src => src.MarkedSource))
                .ForMember(dest => dest.ResultGrade, m => m.MapFrom(src => src.ResultGrade))
                .ForMember(dest => dest.ResultMark, m => m.MapFrom(src => src.ResultMark))
                .ForMember(dest => dest.ResultMax, m => m.MapFrom(src => src.ResultMax))
                .ForMember(dest => dest.HasRubricAssessment, m => m.MapFrom(src => src.HasRubricAssessment))
                .ForMember(dest => dest.ResultTaskComment, m => m.MapFrom(src => src.ResultTaskComment))
                .ForMember(dest => dest.ResultNonNumericMark, m => m.MapFrom(src => src.ResultNonNumericMark))
                ;
            configuration.CreateMap<Rubric, TaskResponseModel>()
                .ForMember(dest => dest.RubricName, m => m.MapFrom(src => src.RubricName))
                .ForMember(dest => dest.Criteria, m => m.MapFrom(src => src.Criteria))
                ;


            // The service's Id becomes FileAttachmentId, so the local record's key name differs
            // from the source.
            configuration.CreateMap<FileAttachmentDTO, FileAttachment>()
                .ForMember(dest => dest.FileAttachmentId, m => m.MapFrom(src => src.Id))
                .ForMember(dest => dest.FileName, m => m.MapFrom(src => src.FileName))
                .ForMember(dest => dest.MimeType, m => m.MapFrom(src => src.MimeType))
                .ForMember(dest => dest.FileDetail, m => m.MapFrom(src => src.FileDetail))
                .ForMember(dest => dest.DateAdded, m => m.MapFrom(src => src.DateAdded))
                ;
            configuration.CreateMap<PageAttachmentDTO, PageAttachment>()
                .ForMember(dest => dest.PageAttachmentId, m => m.MapFrom(src => src.Id))
                .ForMember(dest => dest.Title, m => m.MapFrom(src => src.Title))
                .ForMember(dest => dest.PageText, m => m.MapFrom(src => src.PageText))
                ;
            // A task can also be shown as an attachment. Its description fills the file detail,
            // and its title fills the page title.
            configuration.CreateMap<TaskDTO, FileAttachment>()
                .ForMember(dest => dest.FileDetail, m => m.MapFrom(src => src.Description))
                ;
            configuration.CreateMap<TaskDTO, PageAttachment>()
                .ForMember(dest => dest.Title, m => m.MapFrom(src => src.Title))
                ;

            // The criteria and level lists are mapped item by item using the criterion and level
            // maps below, so those maps must stay registered.
            configuration.CreateMap<RubricDTO, Rubric>()
                .ForMember(dest => dest.RubricId, m => m.MapFrom(src => src.Id))
                .ForMember(dest => dest.RubricName, m => m.MapFrom(src => src.RubricName))
                .ForMember(dest => dest.IsCancelled, m => m.MapFrom(src => src.IsCancelled))
                .ForMember(dest => dest.LongDescription, m => m.MapFrom(src => src.LongDescription))
                .ForMember(dest => dest.ShortDescription, m => m.MapFrom(src => src.ShortDescription))
                .ForMember(dest => dest.AuthoredDate, m => m.MapFrom(src => src.AuthoredDate))
                .ForMember(dest => dest.Criteria, m => m.MapFrom(src => src.Criteria))
                .ForMember(dest => dest.Levels, m => m.MapFrom(src => src.Levels))
                ;
            configuration.CreateMap<RubricCriterionDTO, RubricCriterion>()
                .ForMember(dest => dest.RubricCriterionId, m => m.MapFrom(src => src.Id))
                .ForMember(dest => dest.RubricCriterionName, m => m.MapFrom(src => src.CriterionName))
                .ForMember(dest => dest.RubricId, m => m.MapFrom(src => src.RubricId))
                .ForMember(dest => dest.RubricCriteriaLevels, m => m.MapFrom(src => src.CriteriaLevels))
                ;
            configuration.CreateMap<RubricLevelDTO, RubricLevel>()
                .ForMember(dest => dest.RubricLevelId, m => m.MapFrom(src => src.Id))
                .ForMember(dest => dest.RubricLevelName, m => m.MapFrom(src => src.LevelName))
                ;
            configuration.CreateMap<RubricCriteriaLevelDTO, RubricCriteriaLevel>()
                .ForMember(dest => dest.RubricCriteriaLevelsDescription, m => m.MapFrom(src => src.LevelDescription))
                ;


            // The service's task class becomes the recipient of the marked rubric, and the
            // criteria become the criteria assessments.
            configuration.CreateMap<MarkedRubricDTO, MarkedRubric>()
                .ForMember(dest => dest.RubricName, m => m.MapFrom(src => src.RubricName))
                .ForMember(dest => dest.ShortDescription, m => m.MapFrom(src => src.ShortDescription))
                .ForMember(dest => dest.LongDescription, m => m.MapFrom(src => src.LongDescription))
                .ForMember(dest => dest.MarkerId, m => m.MapFrom(src => src.MarkerId))
                .ForMember(dest => dest.CriteriaAssessments, m => m.MapFrom(src => src.Criteria))
                .ForMember(dest => dest.Recipient, m => m.MapFrom(src => src.TaskClass))
                ;
            // The task class id is stored as the teacher id. The class itself is also set as the
            // recipient.
            configuration.CreateMap<TaskClass, MarkedRubric>()
                .ForMember(dest => dest.TeacherId, m => m.MapFrom(src => src.TaskClassId))
                .ForMember(dest => dest.Recipient, m => m.MapFrom(src => src))
                ;
            configuration.CreateMap<CriteriaAssessmentDTO, CriteriaAssessment>()
                .ForMember(dest => dest.CriteriaAssessmentId, m => m.MapFrom(src => src.Id))
                .ForMember(dest => dest.ResultName, m => m.MapFrom(src => src.ResultName))
                .ForMember(dest => dest.ResultComment, m => m.MapFrom(src => src.ResultComment))
                .ForMember(dest => dest.ResultMark, m => m.MapFrom(src => src.ResultMark))
                .ForMember(dest => dest.RubricCriteriaLevelsId, m => m.MapFrom(src => src.RubricCriteriaLevelId))
                .ForMember(dest => dest.RubricCriteriaLevels, m => m.MapFrom(src => src.CriteriaLevel))
                ;


            configuration.CreateMap<Setter, Domain.TaskResponse>()
                .ForMember(dest => dest.GroupType, m => m.MapFrom(src => src.GroupType))
                ;

            // The response fields from the service are mapped into the helper's response type,
            // which is not the local record type with the same name.
            configuration.CreateMap<Response, Helpers.TaskStatus.TaskResponse>()
                .ForMember(dest => dest.ResponseType, m => m.MapFrom(src => src.TaskResponseType))
                .ForMember(dest => dest.ResponseDateTime, m => m.MapFrom(src => src.responseDateTime))
                .ForMember(dest => dest.ReleaseState, m => m.MapFrom(src => src.TaskResponseReleaseState))
                .ForMember(dest => dest.MarkerName, m => m.MapFrom(src => src.teacherName))
                .ForMember(dest => dest.MarkerContactDetails, m => m.MapFrom(src => src.teacherContactDetails))
                .ForMember(dest => dest.ResultMark, m => m.MapFrom(src => src.resultMark))
                .ForMember(dest => dest.ResultMax, m => m.MapFrom(src => src.resultMax))
                .ForMember(dest => dest.ResultGrade, m => m.MapFrom(src => src.resultGrade))
                .ForMember(dest => dest.ResultTaskComment, m => m.MapFrom(src => src.resultTaskComment))
                .ForMember(dest => dest.ResultNonNumericMark, m => m.MapFrom(src => src.resultNonNumericMark))
                ;


            // The class group text is expected to hold a colon followed by one space, and only the
            // part after that space is kept. For example, "Year 7: 7B" becomes "7B". Text with no
            // colon leaves no second piece to index, so the split fails and the mapping of that
            // child fails with it.
            configuration.CreateMap<Child, ChildModel>()
                .ForMember(dest => dest.ChildName, m => m.MapFrom(
                    src => src.Name
                    ))
                .ForMember(dest => dest.PersonKey, m => m.MapFrom(
                    src => src.Person.CustomerKey
                    ))
                .ForMember(dest => dest.ClassGroup, m => m.MapFrom(
                    src => src.ClassGroup.DisplayName.Split(':')[1].Substring(1)
                    ))
                ;
            configuration.CreateMap<Domain.Bookmark, ViewModels.Bookmarks.Bookmark>()
                .ForMember(dest => dest.BookmarkId, m => m.MapFrom(
                    src => src.BookmarkId
                    ))
                .ForMember(dest => dest.Title, m => m.MapFrom(
                    src => src.Title
                    ))
                .ForMember(dest => dest.Detail, m => m.MapFrom(
                    src => src.Detail
                    ))
                .ForMember(dest => dest.URL, m => m.MapFrom(
                    src => src.URL
                    ))
                .ForMember(dest => dest.HtmlPath, m => m.MapFrom(
                    src => src.HtmlPath
                    ))
                ;
            configuration.CreateMap<Domain.Message, ViewModels.Messages.Message>()
                .ForMember(dest => dest.MessageId, m => m.MapFrom(
                    src => src.MessageId
                    ))
                .ForMember(dest => dest.Subject, m => m.MapFrom(
                    src => src.Subject
                    ))
                .ForMember(dest => dest.Text, m => m.MapFrom(
                    src => src.Text
                    ))
                .ForMember(dest => dest.PostDateLocal, m => m.MapFrom(
                    src => src.PostDateLocal
                    ))
                .ForMember(dest => dest.ReadStatus, m => m.MapFrom(
                    src => src.ReadStatus
                    ))
                .ForMember(dest => dest.PositionTitle, m => m.MapFrom(
                    src => src.PositionTitle
                    ))
                .ForMember(dest => dest.AuthorName, m => m.MapFrom(
                    src => src.AuthorName
                    ))
                .ForMember(dest => dest.AuthorUserId, m => m.MapFrom(
                    src => src.AuthorUserId
                    ))
                ;
            configuration.CreateMap<SchoolPostMessage, ViewModels.Messages.Message>()
                .ForMember(dest => dest.MessageId, m => m.MapFrom(
                    src => src.Id
                    ))
                .ForMember(dest => dest.Subject, m => m.MapFrom(
                    src => src.Subject
                    ))
                .ForMember(dest => dest.Text, m => m.MapFrom(
                    src => src.Text
                    ))
                .ForMember(dest => dest.PostDateLocal, m => m.MapFrom(
                    src => src.PostDateLocal
                    ))
                .ForMember(dest => dest.ReadStatus, m => m.MapFrom(
                    src => src.ReadStatus
                    ))
                .ForMember(dest => dest.AuthorName, m => m.MapFrom(
                    src => src.AuthorName
                    ))
                .ForMember(dest => dest.AuthorUserId, m => m.MapFrom(
                    src => src.AuthorId
                    ))
                .ForMember(dest => dest.LinkType, m => m.MapFrom(
                    src => src.LinkType
                    ))
                ;

            // The person id and name are flattened from the nested person object.
            configuration.CreateMap<AttendeeDTO, Domain.Attendee>()
                .ForMember(dest => dest.Decision, m => m.MapFrom(src => src.Decision))
                .ForMember(dest => dest.PersonId, m => m.MapFrom(src => src.Person.Id))
                .ForMember(dest => dest.Name, m => m.MapFrom(src => src.Person.Name))
                ;
            // Only the plain-text form of the event comment is kept for the attendee.
            configuration.CreateMap<EventDTO, Domain.Attendee>()
                .ForMember(dest => dest.Comment, m => m.MapFrom(src => src.Comment.Plain.Text))
                ;
            // The detail is read from the rich-text comment, while the location keeps only its
            // name.
            configuration.CreateMap<EventDTO, Domain.ClassInstance>()
                .ForMember(dest => dest.EntityKey, m => m.MapFrom(src => src.EntityKey))
                .ForMember(dest => dest.StartTime, m => m.MapFrom(src => src.DateStart))
                .ForMember(dest => dest.EndTime, m => m.MapFrom(src => src.DateEnd))
                .ForMember(dest => dest.Title, m => m.MapFrom(src => src.Title))
                .ForMember(dest => dest.Location, m => m.MapFrom(src => src.Location.Name))
                .ForMember(dest => dest.Detail, m => m.MapFrom(src => src.Comment.Rtf.SubStr))
                ;
            configuration.CreateMap<ClassInstance, ClassModel>()
                .ForMember(dest => dest.EntityKey, m => m.MapFrom(src => src.EntityKey))
                .ForMember(dest => dest.StartTime, m => m.MapFrom(src => src.StartTime))
                .ForMember(dest => dest.EndTime, m => m.MapFrom(src => src.EndTime))
                .ForMember(dest => dest.Title, m => m.MapFrom(src => src.Title))
                .ForMember(dest => dest.Location, m => m.MapFrom(src => src.Location))
                .ForMember(dest => dest.Teacher, m => m.MapFrom(src => src.Teacher))
                .ForMember(dest => dest.TeacherNameList, m => m.MapFrom(src => src.TeacherNameList))
                .ForMember(dest => dest.AttendeeCount, m => m.MapFrom(src => src.AttendeeCount))
                .ForMember(dest => dest.Detail, m => m.MapFrom(src => src.Detail))
                ;
            // The child key and display name, and the class name, are flattened from nested
            // objects so the local record stays flat for storage.
            configuration.CreateMap<ClassPreferenceDTO, Domain.ClassPreference>()
                .ForMember(dest => dest.PreferredSequence, m => m.MapFrom(src => src.PreferredSequence))
                .ForMember(dest => dest.ChildCustomerKey, m => m.MapFrom(src => src.Child.CustomerKey))
                .ForMember(dest => dest.ChildDisplayAs, m => m.MapFrom(src => src.Child.DisplayAs))
                .ForMember(dest => dest.ClassName, m => m.MapFrom(src => src.CocurricularSchedule.ClassName))
                ;
            // The group's customer key becomes the group key, and the member map reads the same
            // key through Group so that members match their group.
            configuration.CreateMap<GroupDTO, Domain.Group>()
                .ForMember(dest => dest.Title, m => m.MapFrom(src => src.Title))
                .ForMember(dest => dest.Mark, m => m.MapFrom(src => src.Mark))
                .ForMember(dest => dest.Comment, m => m.MapFrom(src => src.Comment))
                .ForMember(dest => dest.GroupKey, m => m.MapFrom(src => src.CustomerKey))
                ;
            configuration.CreateMap<GroupMemberDTO, Domain.GroupMember>()
                .ForMember(dest => dest.GroupKey, m => m.MapFrom(src => src.Group.CustomerKey))
                .ForMember(dest => dest.MemberDate, m => m.MapFrom(src => src.Date))
                .ForMember(dest => dest.PersonCustomerKey, m => m.MapFrom(src => src.Person.CustomerKey))
                ;

            configuration.CreateMap<Group, GroupModel>()
                .ForMember(dest => dest.GroupKey, m => m.MapFrom(src => src.GroupKey))
                .ForMember(dest => dest.Title, m => m.MapFrom(src => src.Title))
                .ForMember(dest => dest.Mark, m => m.MapFrom(src => src.Mark))
                .ForMember(dest => dest.Comment, m => m.MapFrom(src => src.Comment))
                ;
        }
    }
}
