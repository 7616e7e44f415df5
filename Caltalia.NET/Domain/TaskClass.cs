/*
 * Stores one task-to-class pairing as a SQLite row keyed by TaskId and Name.
 */
using Newtonsoft.Json;

namespace Caltalia.NET.Domain
{
    public class TaskClass
    {
        [SQLite.PrimaryKeyAttribute]
        public string CompoundId
        {
            get
            {
                return TaskId + "-" + Name;
            }
            // The setter ignores its value, so the key always comes from TaskId and Name.
            set { }
        }
        public string TaskId { get; set; }
        public string Source { get; set; }
        public string Name { get; set; }

    }
}
