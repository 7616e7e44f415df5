using System;
using System.Threading.Tasks;

using Autofac;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Extensions;

using Caltalia.NET.Repositories;
using Caltalia.NET.WebHelpers;

namespace Caltalia.NET.Managers
{
    public class SiteConfigManager : ISiteConfigManager
    {
        private ISiteConfigRepository _repository;

        public SiteConfigManager(ISiteConfigRepository siteConfigRepository)
        {
            _repository = siteConfigRepository;
        }

        public async Task<bool> Enabled(string feature)
        {
            var siteConfig = await _repository.FetchAsync();

            // With no stored settings, an empty SiteConfig stands in so the lookup runs on its
            // defaults instead of a null record.
            if (siteConfig == null) { siteConfig = new Domain.SiteConfig(); }

            // Contains searches the comma-joined capability string, so a feature name also
            // matches when it is only part of a longer capability.
            return siteConfig.NativeAppCapabilities.Contains(feature);
        }
    }
}
