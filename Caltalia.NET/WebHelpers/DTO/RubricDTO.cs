/*
 * Describes a rubric definition read from JSON. RubricDTO holds the title, creator, creation date,
 * a read-only flag, the assessment type as a plain string, its criteria and its levels. Each
 * criterion has an optional maximum mark and a list of level descriptors.
 */
using System;
using Newtonsoft.Json;

namespace Caltalia.NET.WebHelpers.DTO
{
    public class RubricDTO
    {
        [JsonProperty("readOnly")]
        public bool ReadOnly { get; set; }
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("rubricCriteria")]
        public RubricCriterionDTO[] RubricCriteria { get; set; }
        /// <summary>
        /// A plain string here, whereas RubricAssessmentDetails in MarkedRubricDTO models
        /// assessmentType as an object with an id and a name.
        /// </summary>
        [JsonProperty("assessmentType")]
        public string AssessmentType { get; set; }
        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }
        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }
        [JsonProperty("rubricLevels")]
        public RubricLevelDTO[] RubricLevels { get; set; }
    }

    public class RubricCriterionDTO
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("markMax")]
        public long? MarkMax { get; set; }
        [JsonProperty("criteriaLevels")]
        public RubricCriteriaLevelDTO[] CriteriaLevels { get; set; }
    }

    /// <summary>
    /// Carries only descriptor text, with no id that links it to a RubricLevelDTO.
    /// </summary>
    public class RubricCriteriaLevelDTO
    {
        [JsonProperty("descriptor")]
        public string Descriptor { get; set; }
    }

    public class RubricLevelDTO
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
