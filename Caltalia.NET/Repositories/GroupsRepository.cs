/*
 * Marks stored groups as classes when they appear among the attendees of any stored timetable
 * event. RecalculateProperties loads every group and asks GetClassGroups which of them occur as
 * attendees, then writes those groups back with IsClass set. GetClassGroups reads events through
 * the timetable repository and their attendees straight from the local database. Groups that are
 * not matched are not written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caltalia.Core.Database;
using Caltalia.Core.Repositories;
using Caltalia.NET.Domain;

namespace Caltalia.NET.Repositories
{
    public class GroupsRepository : BaseRepository<Group>, IGroupsRepository
    {
        private ITimetableRepository _timetableRepository;

        public GroupsRepository(ILocalDatabase database, ITimetableRepository timetableRepository) : base(database)
        {
            _timetableRepository = timetableRepository;
        }

        public async Task RecalculateProperties()
        {
            var groups = await FetchAllAsync();
            // An empty group table needs no event scan.
            if (groups.Length == 0) return;

            // ToList hands GetClassGroups a list of its own, which it shrinks as groups match.
            var classGroups = await GetClassGroups(groups.ToList());

            foreach (var cgroup in classGroups)
            {
                cgroup.IsClass = true;
                await _database.InsertOrReplaceAsync(cgroup);
            }
        }

        public async Task<List<Group>> GetClassGroups(List<Group> groups)
        {
            var timetableEvents = await _timetableRepository.FetchAllAsync();
            var matchedGroups = new List<Group>();
            foreach (var thisEvent in timetableEvents)
            {
                // Each event's attendees are loaded by the event's Guid before matching.
                thisEvent.Attendees = await _database.WhereAsync<Attendee>(a => a.EventGuid == thisEvent.Guid);

                foreach (var group in groups)
                {
                    // An attendee whose Guid equals the group's Guid makes that group a class.
                    if (thisEvent.Attendees.SingleOrDefault(a => a.Guid == group.Guid) != null)
                        matchedGroups.Add(group);
                }
                // Matched groups leave the caller's list so later events test only the rest; for
                // example, 5 groups with 2 matched leave 3.
                foreach (var matchedGroup in matchedGroups)
                    groups.Remove(matchedGroup);

                // Once every group has matched, the remaining events are skipped.
                if (groups.Count == 0)
                    break;
            }

            return matchedGroups;
        }

        Task<int> IGroupsRepository.DeleteAllAsync()
        {
            return DeleteAllAsync();
        }
    }
}
