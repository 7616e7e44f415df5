/*
 * Holds the stored login record: user guid, secret, site address, school name, installation id,
 * cookies as text, and timetable sync state.
 */
using Newtonsoft.Json;
using NodaTime;
using System;

namespace Caltalia.NET.Domain
{
    public class Token
    {
        [SQLite.PrimaryKeyAttribute]
        public int Id { get; set; } = 1;
        public string UserGuid { get; set; }
        public string Secret { get; set; }
        public string BaseUrl { get; set; }
        public string SchoolName { get; set; }
        public string InstallationId { get; set; }
        public string Cookies { get; set; }
        public bool InitialSyncRunning { get; set; }
        public DateTime LastTimetableSync { get; set; }

        public Token()
        {

        }

    }
}
