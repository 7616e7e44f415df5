/*
 * Plain record linking a person, by guid and name, to an event guid in a given role; it carries no
 * SQLite attributes.
 */
namespace Caltalia.NET.Domain
{
    public class Attendee
    {
        public string EventGuid
        {
            get;
            set;
        }
        public string Role
        {
            get;
            set;
        }
        public string Guid
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
    }
}
