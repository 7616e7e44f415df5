/*
 * One level of a rubric, keyed by Id and linked to its rubric through RubricId.
 */
using SQLite;

namespace Caltalia.NET.Domain
{
    public class RubricLevel
    {
        [PrimaryKey]
        public long Id { get; set; }
        public long RubricId { get; set; }
        public string Title { get; set; }
    }
}
