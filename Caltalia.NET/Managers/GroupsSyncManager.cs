/*
 * Replaces the locally stored groups with the server's list. The whole list is fetched and the
 * repository is cleared. Each DTO is then mapped to a Group and saved, derived properties are
 * recalculated, and listeners get "GroupsUpdated".
 */
using System;
using System.Threading.Tasks;

using Autofac;
using AutoMapper;

using Caltalia.NET.Domain;
using Caltalia.NET.Repositories;
using Caltalia.NET.WebHelpers;
using Caltalia.NET.WebHelpers.DTO;
using Caltalia.XF.Helpers;

namespace Caltalia.NET.Managers
{
    public class GroupsSyncManager : IGroupsSyncManager
    {
        private IGroupsRepository _repository;
        private IGroupsWebHelper _webHelper;
        private IMapper _mapper;
        private IMessagingHelper _messagingHelper;

        public GroupsSyncManager(IGroupsRepository groupsRepository, IGroupsWebHelper groupsWebHelper, IMessagingHelper messagingHelper, IMapper mapper)
        {
            _repository = groupsRepository;
            _webHelper = groupsWebHelper;
            _messagingHelper = messagingHelper;
            _mapper = mapper;
        }

        public async Task Sync()
        {
            // Fetching before deleting means a request that throws stops the sync before
            // DeleteAllAsync runs, so the stored groups survive a failed download.
            var groups = await _webHelper.FetchAsync();
            await _repository.DeleteAllAsync();

            foreach (var group in groups)
            {
                await _repository.SaveAsync(_mapper.Map<Group>(group));
            }

            // Runs once after every save, so it sees the complete new set; an empty fetch still
            // reaches here and leaves an empty repository.
            await _repository.RecalculateProperties();

            _messagingHelper.Send("GroupsUpdated");
        }
    }
}
