using SQLite;

namespace Caltalia.NET.Domain
{
    /// <summary>
    /// A group's display settings; its colour feeds each child's PersonalColor.
    /// </summary>
    public class ClassPreference
    {
        /// <summary>
        /// Group id
        /// </summary>
        [PrimaryKey]
        public string Guid
        {
            get;
            set;
        }

        /// <summary>
        /// Sort key (currently just name)
        /// </summary>
        public string SortKey
        {
            get;
            set;
        }

        /// <summary>
        /// Group name
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Hex-formatted colour value
        /// </summary>
        public string Color
        {
            get;
            set;
        }
    }
}
