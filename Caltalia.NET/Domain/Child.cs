using SQLite;

namespace Caltalia.NET.Domain
{
    /// <summary>
    /// A child linked to the signed-in user, stored by guid.
    /// </summary>
    public class Child
    {
        /// <summary>
        /// The guid of the child
        /// </summary>
        [PrimaryKey]
        public string Guid
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the student
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Sort key of the student (first letter of last name, then full name)
        /// </summary>
        public string SortKey
        {
            get;
            set;
        }

        /// <summary>
        /// ClassPreference resolved hex-formatted colour value
        /// </summary>
        public string PersonalColor
        {
            get;
            set;
        }
    }
}
