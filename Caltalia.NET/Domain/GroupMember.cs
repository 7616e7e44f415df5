namespace Caltalia.NET.Domain
{
    /// <summary>
    /// A member of a group and the person it targets.
    /// </summary>
    public class GroupMember
    {
        /// <summary>
        /// Evaluated role of the group member
        /// </summary>
        public string EvaluatedRole
        {
            get;
            set;
        }

        /// <summary>
        /// Member name
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Sorting key of the member.  First letter of last name plus full name.
        /// </summary>
        public string SortKey
        {
            get;
            set;
        }

        /// <summary>
        /// Target of the member association - either a student, staff guid, or parent #primary or #secondary guids
        /// </summary>
        public string Target
        {
            get;
            set;
        }
        public string UserGuid
        {
            get;
            set;
        }
    }
}
