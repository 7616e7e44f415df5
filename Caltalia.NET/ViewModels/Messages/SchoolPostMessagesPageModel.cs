/*
 * Loads all school post messages from their repository, maps them to Message rows, lists them
 * newest first, and then reads the inbox URL from the site configuration. MarkAsRead updates the
 * stored record first and then the matching row, if that row is loaded.
 */
using AutoMapper;
using Caltalia.NET.Domain;
using Caltalia.NET.Repositories;
using Caltalia.XF.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Caltalia.NET.ViewModels.Messages
{
  public class SchoolPostMessagesPageModel : BasePageModel, ISchoolPostMessagesPageModel
  {
    private ISchoolPostMessagesRepository _repository;
    private ISiteConfigRepository _siteConfigRepository;
    private IMapper _mapper;

    public ObservableCollection<Message> Messages { get; } = new ObservableCollection<Message>();
    public string SchoolPostInboxUrl { get; private set; }

    public SchoolPostMessagesPageModel(
      ISchoolPostMessagesRepository schoolPostMessagesRepository,
      ISiteConfigRepository siteConfigRepository,
      IMapper mapper)
    {
      _repository = schoolPostMessagesRepository;
      _siteConfigRepository = siteConfigRepository;
      _mapper = mapper;
    }

    public async Task LoadAsync()
    {
      var domainMessages = await _repository.FetchAllAsync();
      var messages = _mapper.Map<Message[]>(domainMessages);
      // The collection is cleared and refilled on the calling thread, so LoadAsync should be
      // called from the thread the bound view uses.
      Messages.Clear();
      foreach (var message in messages.OrderByDescending(m => m.Sent))
      {
        Messages.Add(message);
      }
      DoPropertyChanged(nameof(Messages));

      // The URL is set only after the list is filled, and setting it raises no change
      // notification, so read it after LoadAsync completes.
      SiteConfig siteConfig = await _siteConfigRepository.FetchAsync();
      SchoolPostInboxUrl = siteConfig.SchoolPostInboxUrl;
    }

    /// <summary>
    /// Mark School Post Message as Read
    /// </summary>
    /// <param name="id"></param>
    public async Task MarkAsRead(long id)
    {
      var domain = await _repository.FetchById(id);
      // For an unknown id nothing changes, not even a listed row with that id.
      if (domain == null)
        return;
      domain.Read = true;
      await _repository.SaveAsync(domain);
      // The row is found by id, because mapped rows are separate objects from the domain records.
      // If the list isn't loaded, only the store is updated.
      var message = Messages.FirstOrDefault(m => m.Id == id);
      if (message != null)
        message.Read = true;
    }
  }
}
