/*
 * Pulls school post messages from the server, but only when the stored site configuration enables
 * that feature. The fetched mailbox URL is written into the site configuration first. Each message
 * is then mapped and saved, and "MessagesUpdated" is sent only when at least one message arrived.
 * Nothing stored is deleted beforehand.
 */
using System;
using System.Threading.Tasks;

using Autofac;
using AutoMapper;

using Caltalia.Core.Helpers;
using Caltalia.NET.Domain;
using Caltalia.NET.Repositories;
using Caltalia.NET.WebHelpers;
using Caltalia.XF.Helpers;

namespace Caltalia.NET.Managers
{
    public class SchoolPostSyncManager : ISchoolPostSyncManager
    {
        private ILog _log;
        private ISiteConfigManager _siteConfigManager;
        private IMapper _mapper;
        private ISchoolPostMessagesWebHelper _schoolPostMessagesWebHelper;
        private ISchoolPostMessagesRepository _schoolPostMessagesRepository;
        private ISiteConfigRepository _siteConfigRepository;
        private IMessagingHelper _messagingHelper;

        public SchoolPostSyncManager(ILog log, ISiteConfigManager siteConfigManager, IMapper mapper, ISchoolPostMessagesWebHelper schoolPostMessagesWebHelper, ISchoolPostMessagesRepository schoolPostMessagesRepository, ISiteConfigRepository siteConfigRepository, IMessagingHelper messagingHelper)
        {
            _log = log;
            _siteConfigManager = siteConfigManager;
            _mapper = mapper;
            _schoolPostMessagesWebHelper = schoolPostMessagesWebHelper;
            _schoolPostMessagesRepository = schoolPostMessagesRepository;
            _siteConfigRepository = siteConfigRepository;
            _messagingHelper = messagingHelper;
        }

        public async Task Sync()
        {
            _log.I();

            // Enabled reads the stored site config, so this sync does nothing until a site config
            // sync has saved capabilities that include this name.
            if (!await _siteConfigManager.Enabled("schoolpost-messaging")) { return; }

            var result = await _schoolPostMessagesWebHelper.FetchAsync();
            // A null result ends the sync with the inbox URL and messages left unchanged.
            if (result == null) { return; }

            // The inbox URL is saved before the message checks, so it is updated even when the
            // response carries no messages.
            var siteConfig = await _siteConfigRepository.FetchAsync();
            siteConfig.SchoolPostInboxUrl = result.MailboxUrl;
            await _siteConfigRepository.SaveAsync(siteConfig);

            // Null and empty arrays both return before the notification, so listeners are told
            // only when messages were saved.
            if (result.Messages == null) { return; }
            if (result.Messages.Length == 0) { return; }

            foreach (var m in result.Messages)
            {
                await _schoolPostMessagesRepository.SaveAsync(_mapper.Map<SchoolPostMessage>(m));
            }

            _messagingHelper.Send("MessagesUpdated");
        }
    }
}
