/*
 * Plain record of one criterion's assessment for an event: its id, chosen level id, mark, grade
 * and feedback; it declares no primary key.
 */
namespace Caltalia.NET.Domain
{
    public class CriteriaAssessment
    {
        public string EventGuid { get; set; }
        public long Id { get; set; }
        public double Mark { get; set; }
        public string Grade { get; set; }
        public string Feedback { get; set; }
        public long LevelId { get; set; }
    }
}
