/*
 * Stores a rubric's header row keyed by Id; the criteria and levels arrays are ignored by SQLite,
 * while RubricCriterion and RubricLevel each carry a RubricId pointing back here.
 */
using SQLite;
using System;

namespace Caltalia.NET.Domain
{
    public class Rubric
    {
        [PrimaryKey]
        public long Id { get; set; }
        public string Title { get; set; }
        public string AssessmentType { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool ReadOnly { get; set; }

        [Ignore]
        public RubricCriterion[] RubricCriteria { get; set; }
        [Ignore]
        public RubricLevel[] RubricLevels { get; set; }
    }
}
