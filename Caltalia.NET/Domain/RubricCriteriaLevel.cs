/*
 * Descriptor text for one criterion at one level, matched by RubricCriterionId and LevelId; it
 * declares no primary key.
 */
using SQLite;

namespace Caltalia.NET.Domain
{
    public class RubricCriteriaLevel
    {
        public long RubricCriterionId { get; set; }
        public long LevelId { get; set; }
        public string Descriptor { get; set; }
    }
}
