/*
 * Refreshes the stored site configuration from the server at most once per 24 hours. It uses the
 * LastSync timestamp kept on the stored record, then saves the record and sends
 * "SiteConfigUpdated".
 */
using System;
using System.Threading.Tasks;

using Autofac;
using AutoMapper;

using Caltalia.Core.Helpers;
using Caltalia.NET.Domain;
using Caltalia.NET.Repositories;
using Caltalia.NET.WebHelpers;
using Caltalia.NET.WebHelpers.DTO;
using Caltalia.XF.Helpers;

namespace Caltalia.NET.Managers
{
    public class SiteConfigSyncManager : ISiteConfigSyncManager
    {
        private ILog _log;
        private IMapper _mapper;
        private IMessagingHelper _messagingHelper;
        private ISiteConfigWebHelper _siteConfigWebHelper;
        private ISiteConfigRepository _siteConfigRepository;

        public SiteConfigSyncManager(ILog log, IMapper mapper, IMessagingHelper messagingHelper, ISiteConfigWebHelper siteConfigWebHelper, ISiteConfigRepository siteConfigRepository)
        {
            _log = log;
            _mapper = mapper;
            _messagingHelper = messagingHelper;
            _siteConfigWebHelper = siteConfigWebHelper;
            _siteConfigRepository = siteConfigRepository;
        }

        public async Task Sync()
        {
            _log.I();

            var domain = await _siteConfigRepository.FetchAsync();

            if (domain == null)
            {
                domain = new SiteConfig();
            }

            // Example: a last sync at 10:00 yesterday and a current time of 09:00 gives 23 hours,
            // so the method returns. From 10:00 on, TotalHours reaches 24 and the fetch runs. Both
            // times are local DateTime.Now values.
            var diff = DateTime.Now - domain.LastSync;

            if (diff.TotalHours < 24) { return; }

            var dto = await _siteConfigWebHelper.FetchAsync();

            // Mapping onto the existing instance keeps stored values the mapping does not write.
            // LastSync is stamped after the mapping, so the mapping cannot overwrite it.
            _mapper.Map(dto, domain);
            domain.LastSync = DateTime.Now;

            await _siteConfigRepository.SaveAsync(domain);

            _messagingHelper.Send("SiteConfigUpdated");
        }
    }
}
