/*
 * Stores one task as a SQLite row keyed by Id, with its title, setter, optional set and due dates,
 * status flags, description fields and optional rubric and assessment numbers.
 */
using Newtonsoft.Json;
using System;

namespace Caltalia.NET.Domain
{
    public class TaskDomain
    {
        [SQLite.PrimaryKeyAttribute]
        public string Id { get; set; }
        public string Title { get; set; }
        public string SetterName { get; set; }
        public DateTime? SetDate { get; set; }
        public DateTime? DueDate { get; set; }
        public bool Archived { get; set; }
        public bool Deleted { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// HasDescription is stored apart from DescriptionHtml, and nothing here keeps the two in
        /// step.
        /// </summary>
        public bool HasDescription { get; set; }
        public string DescriptionHtml { get; set; }
        public bool SimpleDescription { get; set; }
        public bool DescriptionContainsQuestions { get; set; }
        public string DescriptionPageUrl { get; set; }
        public long? RubricId { get; set; }
        public long? AssessmentType { get; set; }
        public string Source { get; set; }
    }
}
