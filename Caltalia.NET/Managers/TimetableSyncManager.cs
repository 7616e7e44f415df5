using Caltalia.NET.Domain;
using Caltalia.NET.Helpers;
using Caltalia.NET.Repositories;
using Caltalia.NET.WebHelpers;
using Caltalia.NET.WebHelpers.DTO;
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Caltalia.Core.Helpers;
using Caltalia.XF.Helpers;

namespace Caltalia.NET.Managers
{
    public class TimetableSyncManager : ITimetableSyncManager
    {
        private readonly ILog _log;
        private readonly IAppHelper _appHelper;
        private readonly ITokenRepository _tokenRepository;
        private readonly IMapper _mapper;
        private readonly ITimetableWebHelper _timetableWebHelper;
        private readonly IParticipatingInWebHelper _participatingInWebHelper;
        private readonly ITimetableRepository _timetableRepository;
        private readonly IClassPreferencesRepository _classPreferencesRepository;
        private readonly IGroupsRepository _groupsRepository;
        private readonly IMessagingHelper _messagingHelper;
        private readonly INamesAndIdentifiers _namesAndIdentifiers;

        public TimetableSyncManager(ILog log, IAppHelper appHelper, ITokenRepository tokenRepository, IMapper mapper, ITimetableWebHelper timetableWebHelper, IParticipatingInWebHelper participatingInWebHelper, ITimetableRepository timetableRepository, IClassPreferencesRepository classPreferencesRepository, IGroupsRepository groupsRepository, IMessagingHelper messagingHelper, INamesAndIdentifiers namesAndIdentifiers)
        {
            _log = log;
            _appHelper = appHelper;
            _tokenRepository = tokenRepository;
            _participatingInWebHelper = participatingInWebHelper;
            _mapper = mapper;
            _timetableWebHelper = timetableWebHelper;
            _timetableRepository = timetableRepository;
            _classPreferencesRepository = classPreferencesRepository;
            _groupsRepository = groupsRepository;
            _messagingHelper = messagingHelper;
            _namesAndIdentifiers = namesAndIdentifiers;
        }
        
        /// <summary>
        /// Skips when CanSync says no; otherwise stamps LastTimetableSync and saves it after
        /// SyncDates, so a throw inside SyncDates leaves the previous stamp in storage.
        /// </summary>
        public async Task Sync()
        {
            _log.I();

            if (!await CanSync())
            {
                // only sync if it's been 2 days since the user fetched the local timetable or 24 and after 5am
                return;
            }
            
            // First download covers two weeks back to two months ahead, e.g. on 10 March that is
            // 24 February to 10 May.
            var start = _appHelper.DateTimeNow.Date.AddDays(-14).ToUtcKind();
            var end = _appHelper.DateTimeNow.Date.AddMonths(2).ToUtcKind();
            
            var domain = await _tokenRepository.FetchAsync();
            domain.LastTimetableSync = _appHelper.DateTimeNow; // rather have it sync more often than not at all

            // Once anything is stored, only the current and next week are refreshed, starting from
            // this week's Monday.
            if (await _timetableRepository.CountAsync() > 0) // unless timetable isn't downloaded fully yet
            {
                // keep syncing to make sure timetable is always up to date
                start = _appHelper.DateTimeNow.Date.ToUtcKind();
                // Steps back a day at a time, at most six steps; on a Wednesday the start moves
                // back two days.
                while (start.DayOfWeek != DayOfWeek.Monday) {
                    start = start.AddDays(-1);
                }
                // Two weeks from that Monday, so the range ends on the Monday after next.
                end = start.Date.AddDays(14).ToUtcKind();
            }

            await SyncDates(start, end);

            await _tokenRepository.SaveAsync(domain);
        }

        /// <summary>
        /// Class preferences are replaced first. The stored events in the range are deleted only
        /// after the fetch returns, so a failed fetch leaves them in place.
        /// </summary>
        public async Task SyncDates(DateTime start, DateTime end)
        {
            await ProcessClassPreferencesAsync();

            // get list of all the event from the server
            var result = await _timetableWebHelper.FetchAsync(start, end);
            
            // clear what we have currently stored locally preventing deflated events to show up
            await _timetableRepository.DeleteAsync(start, end);
            
            // Each event's attendees are replaced right after the event is saved, keyed by the
            // event's Guid.
            foreach (var item in result)
            {
                // save timetable
                await _timetableRepository.SaveAsync(_mapper.Map<ClassInstance>(item));

                // save attendees
                await SaveAttendeesAsync(item);
            }
            
            // update groups with new data
            await _groupsRepository.RecalculateProperties();
            
            // Update timetable year - start should always be the min date always
            _messagingHelper.Send("TimetableUpdated", start);
        }

        /// <summary>
        /// Maps each attendee, then maps the event onto it so the attendee carries the event's
        /// fields.
        /// </summary>
        private async Task SaveAttendeesAsync(EventDTO item)
        {
            // remove local and replace
            await _timetableRepository.DeleteAttendeesAsync(item.Guid);
                
            var attendeesDomain = _mapper.Map<Attendee[]>(item.Attendees);

            foreach (var attendee in attendeesDomain)
            {
                await _timetableRepository.SaveAttendeeAsync(_mapper.Map(item, attendee));
            }
        }

        /// <summary>
        /// Deletes everything before saving, so an empty server reply leaves no local preferences.
        /// </summary>
        private async Task ProcessClassPreferencesAsync()
        {
            var result = await _participatingInWebHelper.FetchAsync();
            
            // clear what we have currently stored locally
            await _classPreferencesRepository.DeleteAllAsync();
            
            // save local copy
            foreach (var classPreference in result)
                await _classPreferencesRepository.SaveAsync(_mapper.Map<ClassPreference>(classPreference));
        }

        /// <summary>
        /// Staff builds never sync. Otherwise a sync runs when the last one is over 48 hours old,
        /// or over 24 hours old and the local hour is 5 or later.
        /// </summary>
        private async Task<bool> CanSync()
        {
            if (_namesAndIdentifiers.App == CaltaliaApp.Staff)
                return false;
            
            // only sync if it's been 2 days since the user fetched the local timetable or 24 and after 5am
            var domain = await _tokenRepository.FetchAsync();
            if (domain.LastTimetableSync < _appHelper.DateTimeNow.AddHours(-48))
                return true;
            if (domain.LastTimetableSync < _appHelper.DateTimeNow.AddHours(-24) && _appHelper.DateTimeNow.ToLocalTime().Hour >= 5)
                return true;

            return false;
        }
    }
}
