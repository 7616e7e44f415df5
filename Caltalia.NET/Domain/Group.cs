using SQLite;

namespace Caltalia.NET.Domain
{
    /// <summary>
    /// A group, or a related user when IsRelated is true.
    /// </summary>
    public class Group
    {
        /// <summary>
        /// Guid of the group.  Or of the user if IsRelated = true
        /// </summary>
        [PrimaryKey]
        public string Guid
        {
            get;
            set;
        }

        /// <summary>
        /// True if this is a class (rather than a user group)
        /// </summary>
        public bool IsClass
        {
            get;
            set;
        }
        public bool IsRelated
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public string PersonalColor
        {
            get;
            set;
        }
        public string SortKey
        {
            get;
            set;
        }
    }
}
