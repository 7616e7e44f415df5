using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AutoMapper;
using Caltalia.NET.Repositories;
using Caltalia.NET.Resx;
using Caltalia.XF.Helpers;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    /// <summary>
    /// Page model for the class picker. It holds the school's classes sorted by name, and it
    /// reloads them whenever "GroupsUpdated" is sent.
    /// </summary>
    public class ClassPickerPageModel : Caltalia.XF.ViewModels.BasePageModel, IClassPickerPageModel
    {

        private IMapper _mapper;
        private IGroupsRepository _groupsRepository;
        private IMessagingHelper _messagingHelper;
        private GroupModel _selectedClass;

        public ObservableCollection<GroupModel> Classes { get; set; } = new ObservableCollection<GroupModel>();

        public ClassPickerPageModel(
            IMapper mapper,
            IGroupsRepository groupsRepository,
            IMessagingHelper messagingHelper
            )
        {
            _mapper = mapper;
            _groupsRepository = groupsRepository;
            _messagingHelper = messagingHelper;
            // The subscription lives until Unsubscribe is called, so the owning page must call it
            // or this instance keeps reloading.
            _messagingHelper.Subscribe(this, "GroupsUpdated", async () => await LoadAsync());
        }

        public async Task LoadAsync()
        {
            var domainGroups = await _groupsRepository.FetchAllAsync();
            // The fetch may finish off the UI thread, so the bound collection is only changed on
            // the main thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                Classes.Clear();
                // Only groups flagged as classes are listed, ordered by Name. If there are no
                // groups, the list is left empty.
                foreach (var group in domainGroups.Where(o => o.IsClass).OrderBy(o => o.Name))
                {
                    Classes.Add(_mapper.Map<GroupModel>(group));
                }
                DoPropertyChanged("Classes");
            });
        }

        public void Unsubscribe()
        {
            _messagingHelper.Unsubscribe(this, "GroupsUpdated");
        }

        public GroupModel SelectedClass {
            get {
                return _selectedClass;
            }
            set {
                DoPropertyChanged(ref _selectedClass, value);
            }
        }
    }
}
