/*
 * One criterion of a rubric, keyed by Id and linked to its rubric by RubricId; its per-level
 * descriptors are not stored in this row.
 */
using SQLite;

namespace Caltalia.NET.Domain
{
    public class RubricCriterion
    {
        [PrimaryKey]
        public long Id { get; set; }
        public long RubricId { get; set; }
        public string Title { get; set; }
        public long MarkMax { get; set; }

        [Ignore]
        public RubricCriteriaLevel[] CriteriaLevels { get; set; }
    }
}
