/*
 * Stores a student's marked rubric for one event, keyed by EventGuid; the CriteriaAssessment array
 * is marked Ignore, so SQLite does not save it with the row.
 */
using SQLite;

namespace Caltalia.NET.Domain
{
    public class MarkedRubric
    {
        [PrimaryKey]
        public string EventGuid { get; set; }
        public long TaskId { get; set; }
        public string StudentId { get; set; }
        public string Feedback { get; set; }
        public string Grade { get; set; }
        public double? Mark { get; set; }

        [Ignore]
        public CriteriaAssessment[] CriteriaAssessment { get; set; }
    }
}
