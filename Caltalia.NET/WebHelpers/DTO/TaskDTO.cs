/*
 * Json.NET model of a task, with nested types for attachments, co-owners, addressees,
 * per-recipient statuses and response histories. Properties marked NullValueHandling.Ignore are
 * left out when written as null, and keep their default when the JSON holds null. The others are
 * written as explicit nulls, and a non-nullable one among them cannot accept a JSON null when
 * read. Setter also serves as the shape for every principal in this file.
 */
using System;

namespace Caltalia.NET.WebHelpers.DTO
{
    /// <summary>
    /// Most flags and numbers are nullable, so a missing value stays distinct from false or zero.
    /// Deleted, OwnershipRevoked, SetInTheFuture and HiddenFromParentPortal are plain bools and
    /// default to false.
    /// </summary>
    public class TaskDTO
    {
        [Newtonsoft.Json.JsonProperty("descriptionDetails")]
        public DescriptionDetails DescriptionDetails { get; set; }

        [Newtonsoft.Json.JsonProperty("hideFromRecipients", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? HideFromRecipients { get; set; }

        [Newtonsoft.Json.JsonProperty("responseReleaseMode", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ResponseReleaseMode { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET stores whatever the JSON holds: a primitive, or a JToken
        /// for objects and arrays. It writes null when the property is unset.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pseudoFromGuid")]
        public object PseudoFromGuid { get; set; }

        [Newtonsoft.Json.JsonProperty("pseudoToGuid")]
        public object PseudoToGuid { get; set; }

        [Newtonsoft.Json.JsonProperty("title", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Title { get; set; }

        /// <summary>
        /// Both dates are nullable with Ignore, so a task without a date omits the key on output.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("setDate", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime? SetDate { get; set; }

        [Newtonsoft.Json.JsonProperty("dueDate", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public DateTime? DueDate { get; set; }

        [Newtonsoft.Json.JsonProperty("setter", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Setter Setter { get; set; }

        [Newtonsoft.Json.JsonProperty("archived", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? Archived { get; set; }

        [Newtonsoft.Json.JsonProperty("draft", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? Draft { get; set; }

        /// <summary>
        /// A plain bool with Ignore: a JSON null is skipped instead of failing conversion, which
        /// leaves false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("hiddenFromParentPortal", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool HiddenFromParentPortal { get; set; }

        [Newtonsoft.Json.JsonProperty("hideAddressees", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? HideAddressees { get; set; }

        /// <summary>
        /// There is no Ignore here, so a null value is written out as an explicit null rather than
        /// omitted.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("markbookHidden")]
        public bool? MarkbookHidden { get; set; }

        [Newtonsoft.Json.JsonProperty("markbookHighlight")]
        public bool? MarkbookHighlight { get; set; }

        [Newtonsoft.Json.JsonProperty("markbookDisplaymode", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string MarkbookDisplaymode { get; set; }

        /// <summary>
        /// Optional 64-bit value, unlike the required AssessmentType inside TaskAssessmentDetails.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("assessmentType", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? AssessmentType { get; set; }

        [Newtonsoft.Json.JsonProperty("rubricId")]
        public Int64? RubricId { get; set; }

        [Newtonsoft.Json.JsonProperty("assessmentDetailsId", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? AssessmentDetailsId { get; set; }

        [Newtonsoft.Json.JsonProperty("fileSubmissionRequired", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? FileSubmissionRequired { get; set; }

        [Newtonsoft.Json.JsonProperty("taskType", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string TaskType { get; set; }

        [Newtonsoft.Json.JsonProperty("pageId", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? PageId { get; set; }

        /// <summary>
        /// Optional 64-bit total, written as null when unset.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("totalMarkOutOf")]
        public Int64? TotalMarkOutOf { get; set; }

        [Newtonsoft.Json.JsonProperty("descriptionPageUrl", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DescriptionPageUrl { get; set; }

        [Newtonsoft.Json.JsonProperty("coowners", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public CoOwner[] Coowners { get; set; }

        /// <summary>
        /// The attachment arrays have no Ignore, so an unset array is written as null. On read, a
        /// missing key leaves the array null, not empty.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("fileAttachments")]
        public FileAttachmentDTO[] FileAttachments { get; set; }

        [Newtonsoft.Json.JsonProperty("pageAttachments")]
        public PageAttachmentDTO[] PageAttachments { get; set; }

        [Newtonsoft.Json.JsonProperty("addressees", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Addressee[] Addressees { get; set; }

        /// <summary>
        /// Each entry groups one principal's responses.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("recipientsResponses", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public RecipientsResponse[] RecipientsResponses { get; set; }

        /// <summary>
        /// Untyped elements; each is kept as whatever Json.NET builds from the JSON.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("allRecipientsResponses", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public object[] AllRecipientsResponses { get; set; }

        [Newtonsoft.Json.JsonProperty("recipientStatuses", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public RecipientStatus[] RecipientStatuses { get; set; }

        /// <summary>
        /// These three are non-nullable with no Ignore. A JSON null here fails deserialization,
        /// while a missing key leaves false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("deleted")]
        public bool Deleted { get; set; }

        [Newtonsoft.Json.JsonProperty("ownershipRevoked")]
        public bool OwnershipRevoked { get; set; }

        [Newtonsoft.Json.JsonProperty("setInTheFuture")]
        public bool SetInTheFuture { get; set; }

        /// <summary>
        /// The task id is a string, unlike the 64-bit numeric ids elsewhere in this file.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("id")]
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty("source")]
        public string Source { get; set; }
    }

    /// <summary>
    /// DateCreated is a DateTime here, whereas File keeps a DateTimeOffset.
    /// </summary>
    public class FileAttachmentDTO
    {
        [Newtonsoft.Json.JsonProperty("resourceId")]
        public Int64 ResourceId { get; set; }

        [Newtonsoft.Json.JsonProperty("fileName")]
        public string FileName { get; set; }

        [Newtonsoft.Json.JsonProperty("fileType")]
        public string FileType { get; set; }

        [Newtonsoft.Json.JsonProperty("etag")]
        public string Etag { get; set; }

        [Newtonsoft.Json.JsonProperty("dateCreated")]
        public DateTime DateCreated { get; set; }
    }

    public class PageAttachmentDTO
    {
        [Newtonsoft.Json.JsonProperty("pageId")]
        public Int64 PageId { get; set; }

        [Newtonsoft.Json.JsonProperty("titleLong")]
        public string TitleLong { get; set; }

        [Newtonsoft.Json.JsonProperty("titleShort")]
        public string TitleShort { get; set; }
    }

    /// <summary>
    /// Same JSON shape as Setter, but declared as its own type.
    /// </summary>
    public class CoOwner
    {
        [Newtonsoft.Json.JsonProperty("sortKey")]
        public string SortKey { get; set; }

        [Newtonsoft.Json.JsonProperty("guid")]
        public string Guid { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("deleted")]
        public bool Deleted { get; set; }
    }

    /// <summary>
    /// Wraps a Setter-shaped principal together with an IsGroup flag.
    /// </summary>
    public class Addressee
    {
        [Newtonsoft.Json.JsonProperty("isGroup")]
        public bool IsGroup { get; set; }

        [Newtonsoft.Json.JsonProperty("principal")]
        public Setter Principal { get; set; }
    }

    /// <summary>
    /// The shared principal shape, used for the task's setter and for the Principal of Addressee,
    /// RecipientStatus and RecipientsResponse.
    /// </summary>
    public class Setter
    {
        [Newtonsoft.Json.JsonProperty("sortKey")]
        public string SortKey { get; set; }

        [Newtonsoft.Json.JsonProperty("guid")]
        public string Guid { get; set; }

        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("deleted")]
        public bool Deleted { get; set; }
    }

    /// <summary>
    /// DescriptionPageId is a required 64-bit number, so a JSON null for it fails conversion.
    /// </summary>
    public class DescriptionDetails
    {
        [Newtonsoft.Json.JsonProperty("descriptionPageId")]
        public Int64 DescriptionPageId { get; set; }

        [Newtonsoft.Json.JsonProperty("htmlContent")]
        public string HtmlContent { get; set; }

        [Newtonsoft.Json.JsonProperty("containsQuestions")]
        public bool ContainsQuestions { get; set; }

        [Newtonsoft.Json.JsonProperty("isSimpleDescription")]
        public bool IsSimpleDescription { get; set; }
    }

    public class RecipientStatus
    {
        [Newtonsoft.Json.JsonProperty("principal")]
        public Setter Principal { get; set; }

        [Newtonsoft.Json.JsonProperty("isMarked")]
        public bool IsMarked { get; set; }

        [Newtonsoft.Json.JsonProperty("hasFeedback")]
        public bool HasFeedback { get; set; }

        [Newtonsoft.Json.JsonProperty("isExcused")]
        public bool IsExcused { get; set; }

        [Newtonsoft.Json.JsonProperty("isDone")]
        public bool IsDone { get; set; }

        [Newtonsoft.Json.JsonProperty("isResubmissionRequired")]
        public bool IsResubmissionRequired { get; set; }
    }

    public class RecipientsResponse
    {
        [Newtonsoft.Json.JsonProperty("principal")]
        public Setter Principal { get; set; }

        [Newtonsoft.Json.JsonProperty("responses")]
        public Response[] Responses { get; set; }
    }

    /// <summary>
    /// One event in a recipient's response history. EventType is free text. File, message, mark,
    /// outOf, grade, userStatusId and isMarkAutomated are nullable with Ignore, so missing ones are
    /// neither required on read nor written on output.
    /// </summary>
    public class Response
    {
        [Newtonsoft.Json.JsonProperty("latestRead")]
        public bool LatestRead { get; set; }

        [Newtonsoft.Json.JsonProperty("authorName")]
        public string AuthorName { get; set; }

        [Newtonsoft.Json.JsonProperty("versionId")]
        public Int64 VersionId { get; set; }

        [Newtonsoft.Json.JsonProperty("released")]
        public bool Released { get; set; }

        [Newtonsoft.Json.JsonProperty("releasedTimestamp")]
        public DateTime? ReleasedTimestamp { get; set; }

        [Newtonsoft.Json.JsonProperty("edited")]
        public bool Edited { get; set; }

        [Newtonsoft.Json.JsonProperty("authorGuid")]
        public string AuthorGuid { get; set; }

        [Newtonsoft.Json.JsonProperty("eventType")]
        public string EventType { get; set; }

        /// <summary>
        /// Sent and created times are non-nullable, so a JSON null for either fails, whereas
        /// ReleasedTimestamp above accepts null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sentTimeStamp")]
        public DateTime SentTimeStamp { get; set; }

        [Newtonsoft.Json.JsonProperty("createdTimestamp")]
        public DateTime CreatedTimestamp { get; set; }

        [Newtonsoft.Json.JsonProperty("deleted")]
        public bool Deleted { get; set; }

        [Newtonsoft.Json.JsonProperty("eventGuid")]
        public string EventGuid { get; set; }

        [Newtonsoft.Json.JsonProperty("taskAssessmentDetails")]
        public TaskAssessmentDetails TaskAssessmentDetails { get; set; }

        [Newtonsoft.Json.JsonProperty("file", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public File File { get; set; }

        [Newtonsoft.Json.JsonProperty("message", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Message { get; set; }

        /// <summary>
        /// Mark is a double while OutOf is a 64-bit integer, so a fractional mark against a whole
        /// maximum fits, e.g. 7.5 out of 10.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("mark", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? Mark { get; set; }

        [Newtonsoft.Json.JsonProperty("outOf", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Int64? OutOf { get; set; }

        [Newtonsoft.Json.JsonProperty("grade", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Grade { get; set; }

        /// <summary>
        /// An array of untyped values, each left as Json.NET reads it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("userStatusId", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public object[] UserStatusId { get; set; }

        [Newtonsoft.Json.JsonProperty("isMarkAutomated", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? IsMarkAutomated { get; set; }
    }

    /// <summary>
    /// A response's file. DateCreated is a DateTimeOffset, so the UTC offset in the JSON is kept.
    /// </summary>
    public class File
    {
        [Newtonsoft.Json.JsonProperty("resourceId")]
        public Int64 ResourceId { get; set; }

        [Newtonsoft.Json.JsonProperty("fileName")]
        public string FileName { get; set; }

        [Newtonsoft.Json.JsonProperty("fileType")]
        public string FileType { get; set; }

        [Newtonsoft.Json.JsonProperty("etag")]
        public string Etag { get; set; }

        [Newtonsoft.Json.JsonProperty("dateCreated")]
        public DateTimeOffset DateCreated { get; set; }
    }

    public class TaskAssessmentDetails
    {
        /// <summary>
        /// Typed as object, so any JSON value is accepted as it is; the two ids below are required
        /// 64-bit numbers.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("assessmentMarkMax")]
        public object AssessmentMarkMax { get; set; }

        [Newtonsoft.Json.JsonProperty("assessmentDetailsId")]
        public Int64 AssessmentDetailsId { get; set; }

        [Newtonsoft.Json.JsonProperty("assessmentType")]
        public Int64 AssessmentType { get; set; }
    }
}
