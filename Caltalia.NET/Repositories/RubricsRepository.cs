/*
 * Stores rubrics together with their criteria, levels, per-criterion levels and marked
 * assessments. A rubric is loaded by Id and then its child rows are loaded by RubricId and
 * RubricCriterionId. When a rubric is saved, its children are written with the parent's Id copied
 * into them. A marked rubric and its criteria assessments are tied to an event through EventGuid
 * and are replaced as a whole on save.
 */
using System.Linq;
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class RubricsRepository : BaseRepository<Rubric>, IRubricsRepository
    {
        public RubricsRepository(ILocalDatabase database) : base(database)
        {
            // The child tables are created synchronously so that they exist before any method of
            // this repository runs.
            _database.CreateTableAsync<RubricCriterion>().Wait();
            _database.CreateTableAsync<RubricCriteriaLevel>().Wait();
            _database.CreateTableAsync<RubricLevel>().Wait();
            _database.CreateTableAsync<MarkedRubric>().Wait();
            _database.CreateTableAsync<CriteriaAssessment>().Wait();
        }

        public async Task<Rubric> FetchByIdAsync(long id)
        {
            // A rubric that is not stored locally gives null.
            var rubric = await FirstOrDefaultAsync(t => t.Id == id);
            if (rubric == null)
                return null;
            rubric.RubricCriteria = await _database.WhereAsync<RubricCriterion>(d => d.RubricId == id);
            rubric.RubricLevels = await _database.WhereAsync<RubricLevel>(d => d.RubricId == id);
            foreach (var criteria in rubric.RubricCriteria)
            {
                // Each criterion's levels are loaded by its own Id, which takes one query per
                // criterion.
                criteria.CriteriaLevels =
                    await _database.WhereAsync<RubricCriteriaLevel>(d => d.RubricCriterionId == criteria.Id);
            }

            return rubric;
        }

        public override async Task SaveAsync(Rubric domain)
        {
            // The rubric row is written first, and then every child copies domain.Id.
            await base.SaveAsync(domain);

            foreach (var criterion in domain.RubricCriteria)
            {
                criterion.RubricId = domain.Id;
                await _database.InsertOrReplaceAsync(criterion);
                // The old levels of a criterion are deleted before the current ones are inserted,
                // so levels that were removed from the criterion do not remain.
                await _database.DeleteAsync<RubricCriteriaLevel>(d => d.RubricCriterionId == criterion.Id);
                var level = 0;
                foreach (var lvl in criterion.CriteriaLevels)
                {
                    lvl.RubricCriterionId = criterion.Id;
                    // Levels are paired with RubricLevels by position: a criterion with levels A,
                    // B and C gets the Ids of RubricLevels[0], [1] and [2]. A criterion therefore
                    // must not have more levels than RubricLevels, and those level Ids must be set
                    // before this line runs.
                    lvl.LevelId = domain.RubricLevels[level].Id;
                    await _database.InsertOrReplaceAsync(lvl);
                    level++;
                }
            }

            // The rubric's own levels are written last, each stamped with the rubric's Id.
            foreach (var level in domain.RubricLevels)
            {
                level.RubricId = domain.Id;
                await _database.InsertOrReplaceAsync(level);
            }
        }

        public async Task SaveAsync(MarkedRubric domain)
        {
            await _database.InsertOrReplaceAsync(domain);
            // Every assessment stored for the event is cleared, so the saved set exactly matches
            // domain.CriteriaAssessment.
            await _database.DeleteAsync<CriteriaAssessment>(d => d.EventGuid == domain.EventGuid);
            foreach (var criterion in domain.CriteriaAssessment)
            {
                criterion.EventGuid = domain.EventGuid;
                await _database.InsertOrReplaceAsync(criterion);
            }
        }

        public async Task<MarkedRubric> FetchMarkedRubricAsync(string eventGuid)
        {
            var marked = await _database.WhereAsync<MarkedRubric>(d => d.EventGuid == eventGuid);
            // Returns null when no marked rubric exists for the event; if several exist, the first
            // one is used.
            if (marked == null || marked.Length == 0) return null;
            var domain = marked.First();
            domain.CriteriaAssessment = await _database.WhereAsync<CriteriaAssessment>(d => d.EventGuid == domain.EventGuid);
            return domain;
        }
    }
}
