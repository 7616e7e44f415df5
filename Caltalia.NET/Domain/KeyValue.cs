/*
 * SQLite key/value row whose Key is the primary key, allowing one row per key.
 */
using SQLite;

namespace Caltalia.NET.Domain
{
    public class KeyValue
    {
        [PrimaryKey]
        public string Key
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }
    }
}
