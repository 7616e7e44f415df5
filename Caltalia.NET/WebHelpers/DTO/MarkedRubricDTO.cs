/*
 * Models the mark and grade events for one student on one task, as returned by FetchMarkedRubric.
 * Each MarkedRubricDTO holds a grade, mark, feedback and the assessment of each criterion.
 * RubricAssessmentDetails, with AssessmentType, describes the assessment that applies. The
 * nullable numeric fields accept a JSON null, where a non-nullable value type would make
 * Newtonsoft.Json throw.
 */
using System;
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class MarkedRubricDTO
    {
        [JsonProperty("sent")]
        public DateTime Sent { get; set; }
        /// <summary>
        /// A long, matching the long eventVersionId parameter that MarkAsRead posts back.
        /// </summary>
        [JsonProperty("eventVersionId")]
        public long EventVersionId { get; set; }
        [JsonProperty("eventGuid")]
        public string EventGuid { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("author")]
        public string Author { get; set; }
        [JsonProperty("feedback")]
        public string Feedback { get; set; }
        [JsonProperty("grade")]
        public string Grade { get; set; }
        /// <summary>
        /// Null for a grade-only or unmarked event, and may be fractional.
        /// </summary>
        [JsonProperty("mark")]
        public double? Mark { get; set; }
        [JsonProperty("criteriaAssessment")]
        public CriteriaAssessmentDTO[] CriteriaAssessment { get; set; }
        [JsonProperty("taskAssessmentDetails")]
        public RubricAssessmentDetails TaskAssessmentDetails { get; set; }
    }

    public class CriteriaAssessmentDTO
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("mark")]
        public double? Mark { get; set; }
        [JsonProperty("grade")]
        public string Grade { get; set; }
        [JsonProperty("feedback")]
        public string Feedback { get; set; }
        /// <summary>
        /// Nullable, so a JSON null for the level deserializes instead of throwing.
        /// </summary>
        [JsonProperty("levelId")]
        public long? LevelId { get; set; }
    }

    public class RubricAssessmentDetails
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("assessmentType")]
        public AssessmentType AssessmentType { get; set; }
        /// <summary>
        /// Nullable, so a null maximum mark in the JSON still deserializes.
        /// </summary>
        [JsonProperty("markMax")]
        public long? MarkMax { get; set; }
        [JsonProperty("rubricId")]
        public long RubricId { get; set; }
    }

    public class AssessmentType
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
