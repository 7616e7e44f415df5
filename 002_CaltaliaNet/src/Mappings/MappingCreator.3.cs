using AutoMapper;
using Caltalia.NET.Domain;
using Caltalia.NET.WebHelpers.DTO;
using Caltalia.NET.Helpers;
using System.Globalization;
using NodaTime;
using Caltalia.NET.Settings;
using Caltalia.NET.Settings.Preloads.AdminTags;
using System;
using Caltalia.Core.Attachment;
using Caltalia.NET.WebHelpers.DTO.AdminTags.AdminTagsSearch;

namespace Caltalia.NET.Mappings
{
    public static partial class MappingCreator
    {
        /// <summary>
        /// This is a static field that starts as null, and nothing in this file assigns it.
        /// Whatever code reads it depends on something else setting it first.
        /// </summary>
        public static ICalHelper ICalHelper = null;

        /// <summary>
        /// This must run once before any Mapper.Map call, because all maps below exist only after
        /// it returns.
        /// </summary>
        public static void CreateMap()
        {
            // Mapper.Initialize sets up the static AutoMapper configuration for the whole process,
            // so every map the app uses must be registered inside this one lambda. Calling it
            // again replaces the earlier configuration rather than adding to it, so new maps
            // belong here and not in a second call.
            Mapper.Initialize(cfg =>
            {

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

                // Author is built as "First Last" with a single space, so a post from Jane Smith
                // becomes "Jane Smith". Read is taken from the nested ViewLog.Logged flag rather
                // than from a top-level field.
                cfg.CreateMap<SchoolPostMessageDTO, SchoolPostMessage>()
                    .ForMember(dest => dest.PubId, m => m.MapFrom(source => source.PubId))
                    .ForMember(dest => dest.PublishDate, m => m.MapFrom(source => source.PublishDate))
                    .ForMember(dest => dest.Author, m => m.MapFrom(source => string.Format("{0} {1}",source.From.FirstName,source.From.LastName)))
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
                    .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.Url, m => m.MapFrom(source => source.SimpleUrl))
                    .ForMember(dest => dest.Deleted, m => m.MapFrom(source => source.Deletable))
                    .ForMember(dest => dest.Position, m => m.MapFrom(source => source.Position))
                    .ForMember(dest => dest.Read, m => m.MapFrom(source => source.Read))
                    .ForMember(dest => dest.SenderId, m => m.MapFrom(source => source.From.Guid))
                    .ForMember(dest => dest.SenderName, m => m.MapFrom(source => source.From.Name))
                    .ForMember(dest => dest.Type, m => m.MapFrom(source => source.Type))
                    .ForMember(dest => dest.Title, m => m.MapFrom(source => source.Title))
                    .ForMember(dest => dest.FormIncomplete, m => m.MapFrom(source => source.IsForm))
                    .ForMember(dest => dest.FormAnswered, m => m.MapFrom(source => source.FormAnswered))
                    .ForMember(dest => dest.Breadcrumb, m => m.MapFrom(source => source.Breadcrumb))
                    .ForMember(dest => dest.Sent, m => m.MapFrom(source => source.Created));

                // Every branding value is copied straight through, and BrandingEnabled decides
                // whether they are used.
                cfg.CreateMap<AppStylesDTO, AppStyles>()
                    .ForMember(dest => dest.PrimaryColor, m => m.MapFrom(source => source.PrimaryColor))
                    .ForMember(dest => dest.SecondaryColor, m => m.MapFrom(source => source.SecondaryColor))
                    .ForMember(dest => dest.SchoolNameColor, m => m.MapFrom(source => source.SchoolNameColor))
                    .ForMember(dest => dest.SchoolLogoFilename, m => m.MapFrom(source => source.SchoolLogoFilename))
                    .ForMember(dest => dest.BrandingEnabled, m => m.MapFrom(source => source.BrandingEnabled));

                // The single recipient's Guid and Name come from SingleTo, which keeps them
                // separate from the AllRecipients field. Because MapFrom expressions are
                // null-tolerant, these two become default values when SingleTo is absent.
                cfg.CreateMap<MessageDTO, Message>()
                    .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Id))
                    .ForMember(dest => dest.SenderId, m => m.MapFrom(source => source.From.Guid))
                    .ForMember(dest => dest.SenderName, m => m.MapFrom(source => source.From.Name))
                    .ForMember(dest => dest.Sent, m => m.MapFrom(source => source.Sent))
                    .ForMember(dest => dest.Archived, m => m.MapFrom(source => source.Archived))
                    .ForMember(dest => dest.RecipientSingleId, m => m.MapFrom(source => source.SingleTo.Guid))
                    .ForMember(dest => dest.RecipientSingleName, m => m.MapFrom(source => source.SingleTo.Name))
                    .ForMember(dest => dest.AllRecipients, m => m.MapFrom(source => source.AllRecipients))
                    .ForMember(dest => dest.Read, m => m.MapFrom(source => source.Read))
                    .ForMember(dest => dest.Body, m => m.MapFrom(source => source.Body));

                // The domain Id is taken from the service Guid. DisplayOrder copies SortKey as it
                // stands, so the order in which children are shown is exactly the order the
                // service sends.
                cfg.CreateMap<ChildDTO, Child>()
                    .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.ChildName, m => m.MapFrom(source => source.Name))
                    .ForMember(dest => dest.DisplayOrder, m => m.MapFrom(source => source.SortKey));

                //TASKS
                cfg.CreateMap<TaskDTO, TaskDomain>()
                   .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Id))
                   .ForMember(dest => dest.Title, m => m.MapFrom(source => source.Title))
                   .ForMember(dest => dest.Setter, m => m.MapFrom(source => source.Setter.Name))
                   .ForMember(dest => dest.SetDate, m => m.MapFrom(source => MapSetDate(source.SetDate)))
                   .ForMember(dest => dest.DueDate, m => m.MapFrom(source => source.DueDate))
                   .ForMember(dest => dest.Archived, m => m.MapFrom(source => source.Archived))
                   .ForMember(dest => dest.Deleted, m => m.MapFrom(source => source.Deleted))
                   .ForMember(dest => dest.Draft, m => m.MapFrom(source => source.Draft))
                   .ForMember(dest => dest.HasDetails, m => m.MapFrom(source => source.DescriptionDetails != null))
                   .ForMember(dest => dest.HasHtmlBody, m => m.MapFrom(source => source.DescriptionDetails.HtmlContent))
                   .ForMember(dest => dest.HasTextBody, m => m.MapFrom(source => source.DescriptionDetails.IsSimpleDescription))
                   .ForMember(dest => dest.HasQuestions, m => m.MapFrom(source => source.DescriptionDetails.ContainsQuestions))
                   .ForMember(dest => dest.DetailGuid, m => m.MapFrom(source => source.DescriptionPageUrl))
                   .ForMember(dest => dest.RubricId, m => m.MapFrom(source => source.RubricId))
                   .ForMember(dest => dest.AssessmentType, m => m.MapFrom(source => source.AssessmentType))
                   .ForMember(dest => dest.Source, m => m.MapFrom(source => source.Source));

                //TASK CLASSES
                cfg.CreateMap<TaskDTO, TaskClass>()
                   .ForMember(dest => dest.Id, m => m.MapFrom(source => source.Id))
                   .ForMember(dest => dest.Period, m => m.MapFrom(source => source.Source));

                // Only ClassName is set from the addressee's principal. TaskClass.Id and Period
                // come from the TaskDTO map, so a full TaskClass needs both maps applied to the
                // same object.
                cfg.CreateMap<Addressee, TaskClass>()
                    .ForMember(dest => dest.ClassName, m => m.MapFrom(source => source.Principal.Name));

                //TASK RECIPIENTS
                cfg.CreateMap<Setter, TaskRecipient>()
                   .ForMember(dest => dest.ChildId, m => m.MapFrom(source => source.Guid));

                // Fills only the per-task fields of a TaskRecipient. ChildId comes from the
                // separate Setter map and the completion flags from the TaskStatusResult map, so
                // one recipient is built in several mapping passes. Read is worked out by
                // GetLatestRead from the whole DTO rather than from a single field.
                cfg.CreateMap<TaskDTO, TaskRecipient>()
                   .ForMember(dest => dest.TaskId, m => m.MapFrom(source => source.Id))
                   .ForMember(dest => dest.DueDate, m => m.MapFrom(source => source.DueDate))
                   .ForMember(dest => dest.SetDate, m => m.MapFrom(source => source.SetDate))
                   .ForMember(dest => dest.Read, m => m.MapFrom(source => GetLatestRead(source)));

                // This map sets only the confirmer and the complete and excused flags. Applying it
                // onto an existing TaskRecipient overlays status on a record that was first built
                // from a TaskDTO and a Setter. Any member it does not name is still mapped by
                // AutoMapper's name convention.
                cfg.CreateMap<TaskStatus.TaskStatusResult, TaskRecipient>()
                   .ForMember(dest => dest.CompletionConfirmer, m => m.MapFrom(source => source.CompletionConfirmer))
                   .ForMember(dest => dest.Completed, m => m.MapFrom(source => source.FlagComplete))
                   .ForMember(dest => dest.Excused, m => m.MapFrom(source => source.FlagExcused));

                //responses

                cfg.CreateMap<ResponseDTO, Response>()
                   .ForMember(dest => dest.ResponseType, m => m.MapFrom(source => source.ResponseType))
                   .ForMember(dest => dest.DateCreated, m => m.MapFrom(source => source.DateCreated))
                   .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                   .ForMember(dest => dest.Source, m => m.MapFrom(source => source.Source))
                   .ForMember(dest => dest.CreatedByGuid, m => m.MapFrom(source => source.CreatedBy.Guid))
                   .ForMember(dest => dest.CreatedByName, m => m.MapFrom(source => string.Format("{0} {1}", source.CreatedBy.LastName, source.CreatedBy.FirstName)))
                   .ForMember(dest => dest.LastSource, m => m.MapFrom(source => source.LastModifiedSource))
                   .ForMember(dest => dest.ParentComment, m => m.MapFrom(source => source.ParentComment))
                   .ForMember(dest => dest.Text, m => m.MapFrom(source => source.Text))
                   .ForMember(dest => dest.TextOnly, m => m.MapFrom(source => source.TextOnly == null ? null : source.TextOnly.StrippedContent));
                // This mirrors the ResponseDTO map except that it has no Text or TextOnly mapping.
                // CreatedByName is in "Last First" order here too, so a creator named Jane Smith
                // is stored as "Smith Jane". Keep both maps in step when a shared field changes.
                cfg.CreateMap<ResponseFormDTO, Response>()
                   .ForMember(dest => dest.ResponseType, m => m.MapFrom(source => source.ResponseType))
                   .ForMember(dest => dest.DateCreated, m => m.MapFrom(source => source.DateCreated))
                   .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                   .ForMember(dest => dest.Source, m => m.MapFrom(source => source.Source))
                   .ForMember(dest => dest.CreatedByGuid, m => m.MapFrom(source => source.CreatedBy.Guid))
                   .ForMember(dest => dest.CreatedByName, m => m.MapFrom(source => string.Format("{0} {1}", source.CreatedBy.LastName, source.CreatedBy.FirstName)))
                   .ForMember(dest => dest.LastSource, m => m.MapFrom(source => source.LastModifiedSource))
                   .ForMember(dest => dest.ParentComment, m => m.MapFrom(source => source.ParentComment));


                //CHILD TIMETABLE
                cfg.CreateMap<ChildTimetableDTO, Timetable>()
                    .ForMember(dest => dest.Display, m => m.MapFrom(source => source.Display))
                    .ForMember(dest => dest.Empty, m => m.MapFrom(source => source.Empty))
                    .ForMember(dest => dest.Period, m => m.MapFrom(source => source.Period))
                    .ForMember(dest => dest.Room, m => m.MapFrom(source => source.Room));
                // Classes maps into a collection through the ChildTimetableClassDTO to Class map,
                // so that map must exist for the days to fill in.
                cfg.CreateMap<ChildTimetableDayDTO, Day>()
                    .ForMember(dest => dest.DayName, m => m.MapFrom(source => source.DayName))
                    .ForMember(dest => dest.DayNumber, m => m.MapFrom(source => source.DayNumber))
                    .ForMember(dest => dest.Classes, m => m.MapFrom(source => source.Classes))
                    .ForMember(dest => dest.StartTime, m => m.MapFrom(source => source.StartTime))
                    .ForMember(dest => dest.FinishTime, m => m.MapFrom(source => source.FinishTime))
                    .ForMember(dest => dest.MissingData, m => m.MapFrom(source => source.MissingData));
                // These are the individual lessons within a timetable Day. Time and EditTime are
                // copied as they come, with no conversion.
                cfg.CreateMap<ChildTimetableClassDTO, Class>()
                    .ForMember(dest => dest.Period, m => m.MapFrom(source => source.Period))
                    .ForMember(dest => dest.Subject, m => m.MapFrom(source => source.Subject))
                    .ForMember(dest => dest.Time, m => m.MapFrom(source => source.Time))
                    .ForMember(dest => dest.EditTime, m => m.MapFrom(source => source.EditTime))
                    .ForMember(dest => dest.Room, m => m.MapFrom(source => source.Room));

                //MEDIA CENTRE ALBUMS
                cfg.CreateMap<AlbumDTO, Album>()
                    .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.Name, m => m.MapFrom(source => source.Name))
                    .ForMember(dest => dest.CoverImageUrl, m => m.MapFrom(source => source.CoverImage))
                    .ForMember(dest => dest.AlbumCount, m => m.MapFrom(source => source.AlbumCount))
                    .ForMember(dest => dest.VideoCount, m => m.MapFrom(source => source.VideoCount))
                    .ForMember(dest => dest.PhotoCount, m => m.MapFrom(source => source.PhotoCount))
                    .ForMember(dest => dest.ImageCount, m => m.MapFrom(source => source.ImageCount));

                //MEDIA CENTRE IMAGES AND VIDEOS
                cfg.CreateMap<AlbumImageDTO, AlbumImage>()
                    .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.ThumbnailUrl, m => m.MapFrom(source => source.Thumb))
                    .ForMember(dest => dest.SmallThumbnailUrl, m => m.MapFrom(source => source.SmallThumb))
                    .ForMember(dest => dest.Caption, m => m.MapFrom(source => source.Original));

                // VideoUrl is the DTO's Original field, and ThumbnailUrl is its Thumbnail field.
                cfg.CreateMap<AlbumVideoDTO, AlbumVideo>()
                    .ForMember(dest => dest.Guid, m => m.MapFrom(source => source.Guid))
                    .ForMember(dest => dest.ThumbnailUrl, m => m.MapFrom(source => source.Thumbnail))
                    .ForMember(dest => dest.VideoUrl, m => m.MapFrom(source => source.Original))
                    .ForMember(dest => dest.Caption, m => m.MapFrom(source => source.Caption));

                // ControlType is read three levels deep, at FieldSettings.InputType.ControlType.
                // AutoMapper's expression-based MapFrom returns the default value instead of
                // throwing when a link in that chain is null. Choices maps into Options through
                // the AdminTagsChoiceDTO map below, so that map must stay registered.
                cfg.CreateMap<AdminTagsDTO, AdminTagDomain>()
                     .ForMember(dest => dest.OptionId, m => m.MapFrom(source => source.OptionId))
                     .ForMember(dest => dest.Description, m => m.MapFrom(source => source.Description))
                     .ForMember(dest => dest.IsGlobal, m => m.MapFrom(source => source.IsGlobal))
                     .ForMember(dest => dest.SchoolYearId, m => m.MapFrom(source => source.SchoolYearId))
                     .ForMember(dest => dest.LabelName, m => m.MapFrom(source => source.LabelName))
                     .ForMember(dest => dest.ControlType, m => m.MapFrom(source => source.FieldSettings.InputType.ControlType))
                     .ForMember(dest => dest.CanViewWithoutLimitations, m => m.MapFrom(source => source.CanTeacherViewWithoutLimitations))
                     .ForMember(dest => dest.Options, m => m.MapFrom(source => source.Choices));

                // Only the Date part of the start and end values is kept, so any time of day the
                // service sends is dropped. A school year starting at 08:00 on a given day is
                // stored as midnight of that day.
                cfg.CreateMap<AdminTagSchoolYearDTO, AdminTagsSchoolYear>()
                    .ForMember(dest => dest.SchoolYearId, m => m.MapFrom(source => source.SchoolYear.Id))
                    .ForMember(dest => dest.Name, m => m.MapFrom(source => source.SchoolYear.Name))
                    .ForMember(dest => dest.DateFrom, m => m.MapFrom(source => source.SchoolYear.StartDate.Date))
                    .ForMember(dest => dest.DateTo, m => m.MapFrom(source => source.SchoolYear.EndDate.Date));

                // The choice Id becomes OptionId and Text becomes Description, matching the field
                // names on AdminTagDomain.
                cfg.CreateMap<AdminTagsChoiceDTO, AdminTagsOption>()
                    .ForMember(dest => dest.OptionId, m => m.MapFrom(source => source.Id))
                    .ForMember(dest => dest.Description, m => m.MapFrom(source => source.Text))
                    .ForMember(dest => dest.ForegroundColour, m => m.MapFrom(source => source.ForegroundColour))
                    .ForMember(dest => dest.BackgroundColour, m => m.MapFrom(source => source.BackgroundColour))
                    .ForMember(dest => dest.IsSelected, m => m.MapFrom(source => source.Selected));

                // The audit created and last-updated dates are flattened out of the nested
                // AuditInfo object.
                cfg.CreateMap<AdminTagListingDTO, AdminTagListing>()
                    .ForMember(dest => dest.OptionId, m => m.MapFrom(source => source.OptionId))
                    .ForMember(dest => dest.TeacherGuid, m => m.MapFrom(source => source.TeacherGuid))
                    .ForMember(dest => dest.MemberGuid, m => m.MapFrom(source => source.MemberGuid))
                    .ForMember(dest => dest.Note, m => m.MapFrom(source => source.Note))
                    .ForMember(dest => dest.AuditDateCreated, m => m.MapFrom(source => source.AuditInfo.Created))
                    .ForMember(dest => dest.AuditDateUpdated, m => m.MapFrom(source => source.AuditInfo.LastUpdated));

                // Dates is copied as a collection alongside Count.
                cfg.CreateMap<UsageAdminTagsDTO, UsageAdminTags>()
                    .ForMember(dest => dest.Count, m => m.MapFrom(source => source.Count))
                    .ForMember(dest => dest.Dates, m => m.MapFrom(source => source.Dates));

                // Each flag is copied one to one, with no rule combining them here.
                cfg.CreateMap<AiPermissionsDTO, AiPermission>()
                     .ForMember(dest => dest.AllowedPreferredParent, m => m.MapFrom(source => source.AllowedPreferredParent))
                     .ForMember(dest => dest.AllowedSecondaryParent, m => m.MapFrom(source => source.AllowedSecondaryParent))
                     .ForMember(dest => dest.AllowedStudent, m => m.MapFrom(source => source.AllowedStudent))
                     .ForMember(dest => dest.AllowedAdditionalContacts, m => m.MapFrom(source => source.AllowedAdditionalContacts));

                // The nested Configuration and ReportPageData properties go through their own maps
                // below. RecordsPageScreen is the root of a chain: screen, then page data, then
                // cycles, then reports, then strands, then tasks and titles. Every type in that
                // chain needs a registered map.
                cfg.CreateMap<RecordsPageScreenDTO, RecordsPageScreen>()
                    .ForMember(dest => dest.PrintingState, m => m.MapFrom(source => source.PrintingState))
                    .ForMember(dest => dest.RecordsScreenConfigurations, m => m.MapFrom(source => source.Configuration))
                    .ForMember(dest => dest.RecordsScreenContent, m => m.MapFrom(source => source.ReportPageData));

                // The PDF and email options are copied straight across from the service
                // configuration.
                cfg.CreateMap<RecordsPageConfigurationDTO, RecordsPageConfiguration>()
                    .ForMember(dest => dest.CanSavePdfToDisk, m => m.MapFrom(source => source.CanSavePdfToDisk))
                    .ForMember(dest => dest.CanShowPdfInBrowser, m => m.MapFrom(source => source.CanShowPdfInBrowser))
                    .ForMember(dest => dest.IncludeSignature, m => m.MapFrom(source => source.IncludeSignature))
                    .ForMember(dest => dest.CustomEmailRecipients, m => m.MapFrom(source => source.CustomEmailRecipients))
                    .ForMember(dest => dest.DefaultEmailAddress, m => m.MapFrom(source => source.DefaultEmailAddress))
                    .ForMember(dest => dest.CanEmailPdf, m => m.MapFrom(source => source.CanEmailPdf));

                // ReportCycles maps through the ReportCyclesDataDTO map.
                cfg.CreateMap<RecordsPageReportPageDataDTO, RecordsPageReportPageData>()
                    .ForMember(dest => dest.PageTitle, m => m.MapFrom(source => source.PageTitle))
                    .ForMember(dest => dest.ImagePath, m => m.MapFrom(source => source.ImagePath))
                    .ForMember(dest => dest.ReportCycles, m => m.MapFrom(source => source.ReportCycles));

                // Reports maps into a collection through the ReportsDataDTO map.
                cfg.CreateMap<ReportCyclesDataDTO, ReportCyclesData>()
                    .ForMember(dest => dest.Description, m => m.MapFrom(source => source.Description))
                    .ForMember(dest => dest.MaxAttempts, m => m.MapFrom(source => source.MaxAttempts))
                    .ForMember(dest => dest.PublishDate, m => m.MapFrom(source => source.PublishDate))
                    .ForMember(dest => dest.Reports, m => m.MapFrom(source => source.Reports));

                // Each RTF field goes to a property whose name is Rtf-cased. Because those names
                // differ from the source, they cannot be matched by convention and must stay
                // explicit. StrandDetails is filled from the DTO's StrandsDetails, whose name is
                // spelled differently.
                cfg.CreateMap<ReportsDataDTO, ReportsData>()
                    .ForMember(dest => dest.ConductDescription, m => m.MapFrom(source => source.ConductDescription))
                    .ForMember(dest => dest.ConductDescriptionRtf, m => m.MapFrom(source => source.ConductDescriptionRTF))
                    .ForMember(dest => dest.ConductName, m => m.MapFrom(source => source.ConductName))
                    .ForMember(dest => dest.ConductValue, m => m.MapFrom(source => source.ConductValue))
                    .ForMember(dest => dest.Grade, m => m.MapFrom(source => source.Grade))
                    .ForMember(dest => dest.IsExempt, m => m.MapFrom(source => source.IsExempt))
                    .ForMember(dest => dest.MarkSetDescription, m => m.MapFrom(source => source.MarkSetDescription))
                    .ForMember(dest => dest.MarkSetDescriptionRtf, m => m.MapFrom(source => source.MarkSetDescriptionRTF))
                    .ForMember(dest => dest.MarkSetId, m => m.MapFrom(source => source.MarkSetId))
                    .ForMember(dest => dest.MarkSetName, m => m.MapFrom(source => source.MarkSetName))
                    .ForMember(dest => dest.MarkSetSortKey, m => m.MapFrom(source => source.MarkSetSortKey))
                    .ForMember(dest => dest.MarkSetUrl, m => m.MapFrom(source => source.MarkSetUrl))
                    .ForMember(dest => dest.OverallComment, m => m.MapFrom(source => source.OverallComment))
                    .ForMember(dest => dest.OverallCommentRtf, m => m.MapFrom(source => source.OverallCommentRTF))
                    .ForMember(dest => dest.OverallFinalMark, m => m.MapFrom(source => source.OverallFinalMark))
                    .ForMember(dest => dest.OverallFinalMarkDescription, m => m.MapFrom(source => source.OverallFinalMarkDescription))
                    .ForMember(dest => dest.OverallFinalMarkDescriptionRtf, m => m.MapFrom(source => source.OverallFinalMarkDescriptionRTF))
                    .ForMember(dest => dest.StrandDetails, m => m.MapFrom(source => source.StrandsDetails));

                // StrandSortKey comes from the plain SortKey property. StrandTasks and
                // StrandTitles map through the two maps that follow.
                cfg.CreateMap<StrandsDetailsDTO, StrandsDetails>()
                    .ForMember(dest => dest.Grade, m => m.MapFrom(source => source.Grade))
                    .ForMember(dest => dest.GradeTitle, m => m.MapFrom(source => source.GradeTitle))
                    .ForMember(dest => dest.OutcomeGroupDescription, m => m.MapFrom(source => source.OutcomeGroupDescription))
                    .ForMember(dest => dest.OutcomeGroupDescriptionRtf, m => m.MapFrom(source => source.OutcomeGroupDescriptionRTF))
                    .ForMember(dest => dest.OutcomeGroupSortKey, m => m.MapFrom(source => source.OutcomeGroupSortKey))
                    .ForMember(dest => dest.OutcomeGroupTitle, m => m.MapFrom(source => source.OutcomeGroupTitle))
                    .ForMember(dest => dest.StrandTasks, m => m.MapFrom(source => source.StrandTasks))
                    .ForMember(dest => dest.StrandTitles, m => m.MapFrom(source => source.StrandTitles))
                    .ForMember(dest => dest.StrandType, m => m.MapFrom(source => source.StrandType))
                    .ForMember(dest => dest.UpdateTime, m => m.MapFrom(source => source.UpdateTime))
                    .ForMember(dest => dest.StrandSortKey, m => m.MapFrom(source => source.SortKey));

                // The source names carry a StrandTask prefix, so each member must be named here to
                // reach Comment, CommentRtf and Mark.
                cfg.CreateMap<StrandTasksDTO, StrandTasks>()
                    .ForMember(dest => dest.Comment, m => m.MapFrom(source => source.StrandTaskComment))
                    .ForMember(dest => dest.CommentRtf, m => m.MapFrom(source => source.StrandTaskCommentRTF))
                    .ForMember(dest => dest.Mark, m => m.MapFrom(source => source.StrandTaskMark));

                // This has the same shape as the StrandTasks map, but reads the fields with the
                // StrandTitle prefix.
                cfg.CreateMap<StrandTitlesDTO, StrandTitles>()
                    .ForMember(dest => dest.Comment, m => m.MapFrom(source => source.StrandTitleComment))
                    .ForMember(dest => dest.CommentRtf, m => m.MapFrom(source => source.StrandTitleCommentRTF))
                    .ForMember(dest => dest.Mark, m => m.MapFrom(source => source.StrandTitleMark));  
            });
        }
    }
}
