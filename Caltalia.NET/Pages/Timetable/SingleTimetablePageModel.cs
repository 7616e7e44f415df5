/*
 * Holds one day's lessons and tasks for the timetable page and refills them from the repositories.
 * LoadAsync clears the lessons, loads the day's tasks, and asks the sync manager to fetch a day
 * that has no stored lessons, at most once per date. It then fills the lessons, coloured from the
 * class preferences. A "TimetableUpdated" message for the current Date reloads only the lessons
 * and raises Date so that bound views rebuild. The three lists are get-only and refilled in place,
 * so their changes are announced with explicit property notifications.
 */
using AutoMapper;
using Caltalia.Core.ViewModels;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers;
using Caltalia.NET.Managers;
using Caltalia.NET.Repositories;
using Caltalia.NET.ViewModels.Tasks;
using Caltalia.NET.ViewModels.Timetable;
using Caltalia.XF.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.NET.Pages.Timetable
{
  public class SingleTimetablePageModel : BaseViewModel, ISingleTimetablePageModel
  {
    public Caltalia.Core.Helpers.ILog Log { get; set; }

    private ITimetableRepository _timetableRepository = null;

    private ITasksRepository _tasksRepository = null;

    private IClassPreferencesRepository _classPreferencesRepository = null;

    private ITimetableSyncManager _timetableSyncManager = null;

    private IMessagingHelper _messagingHelper = null;

    private IAppHelper _appHelper = null;

    private AutoMapper.IMapper _mapper = null;

    private DateTime _date = DateTime.Now.Date;

    public DateTime Date
    {
      get { return _date; }
      // Title is derived from the date, so it is raised together with Date.
      set { DoPropertyChanged(ref _date, value, nameof(Date)); DoPropertyChanged(nameof(Title)); }
    }

    public string Title
    {
      get
      {
        return _appHelper.DateTimeFriendly(_date);
      }
    }

    public List<ClassModel> Timetable { get; } = new List<ClassModel>();

    public List<TaskModel> DueToday { get; } = new List<TaskModel>();

    public List<TaskModel> SetToday { get; } = new List<TaskModel>();

    /// <summary>
    /// True only when the lessons, due tasks and set tasks are all empty. It has no setter, so it
    /// is raised after each list reload.
    /// </summary>
    public bool IsDayEmpty
    {
      get
      {
        return !Timetable.Any() && !DueToday.Any() && !SetToday.Any();
      }
    }

    /// <summary>
    /// Dates for which this instance already requested a sync, so an empty day calls SyncDates at
    /// most once per model.
    /// </summary>
    private List<DateTime> _synced = new List<DateTime>();

    public SingleTimetablePageModel(ITimetableRepository timetableRepository, ITasksRepository tasksRepository, IClassPreferencesRepository classPreferencesRepository, ITimetableSyncManager timetableSyncManager, IMessagingHelper messagingHelper, IAppHelper appHelper, AutoMapper.IMapper mapper)
    {
      _timetableRepository = timetableRepository;
      _tasksRepository = tasksRepository;
      _classPreferencesRepository = classPreferencesRepository;
      _timetableSyncManager = timetableSyncManager;
      _messagingHelper = messagingHelper;
      _appHelper = appHelper;
      _mapper = mapper;

      // DateTime equality compares the full value including the time, so only a message carrying
      // exactly Date causes a reload.
      _messagingHelper.Subscribe<DateTime>(this, "TimetableUpdated", async d => 
      {
        if (Date != d)
        {
          return;
        }

        await this.LoadTimetableAsync();
        this.DoPropertyChanged(nameof(Date));
      });
    }

    public async Task LoadAsync()
    {
      Log.I(this.Date);

      // LoadTimetableAsync clears the timetable again as it fills it, so a reload from the
      // "TimetableUpdated" message meanwhile does not add the same lessons twice.
      Timetable.Clear();
      var matching = await _timetableRepository.FetchAsync(Date);

      await this.LoadTasksAsync();

      // A sync is requested only when the repository returned no lessons for Date and no sync was
      // requested for it before. The range passed runs from Date to the following day, and the
      // call is not awaited here.
      if (!_synced.Contains(Date) && !matching.Any())
      {
        _synced.Add(Date);
        _timetableSyncManager.SyncDates(Date, Date.AddDays(1));
      }

      await LoadTimetableAsync();
    }

    private async Task LoadTimetableAsync()
    {
      var preferences = await _classPreferencesRepository.FetchAllAsync();

      var timetable = await _timetableRepository.FetchAsync(Date);
      var mapped = _mapper.Map<ClassModel[]>(timetable);

      foreach (var item in mapped)
      {
        // The first preference whose Guid matches the lesson's class sets its colour. Lessons
        // without a matching preference get the same fallback value that MapColor uses for unknown
        // names.
        var pref = preferences.FirstOrDefault(p => { return p.Guid == item.ClassGuid; });
        if (pref != null)
        {
          item.Color = MapColor(pref.Color);
        }
        else
        {
          item.Color = Color.FromHex("e2e5ea");
        }
      }

      Timetable.Clear();
      Timetable.AddRange(mapped);
      DoPropertyChanged(nameof(IsDayEmpty));
    }

    private async Task LoadTasksAsync()
    {
      var tasks = await _tasksRepository.FetchAllAsync();
      
      // Matching compares the day of the due or set date with Date, which is midnight by default,
      // so a date with a time part matches its day.
      var due = tasks.Where(t => t.DueDate.HasValue && t.DueDate.Value.Date == Date);
      var set = tasks.Where(t => t.SetDate.HasValue && t.SetDate.Value.Date == Date);

      DueToday.Clear();
      SetToday.Clear();

      DueToday.AddRange(_mapper.Map<TaskModel[]>(due));
      SetToday.AddRange(_mapper.Map<TaskModel[]>(set));

      DoPropertyChanged(nameof(DueToday));
      DoPropertyChanged (nameof(SetToday));
      DoPropertyChanged(nameof(IsDayEmpty));
    }

    /// <summary>
    /// Maps a preference colour name to a fixed hex value, matching names case-sensitively.
    /// "Disabled", and any unlisted or null name, fall back to the default value.
    /// </summary>
    private Color MapColor(string color)
    {
      switch (color)
      {
        case "Red": return Color.FromHex("EA7063");
        case "Blue": return Color.FromHex("5DADE2");
        case "Orange": return Color.FromHex("F39D31");
        case "Indigo": return Color.FromHex("5E75B5");
        case "Yellow": return Color.FromHex("FDDC4A");
        case "Lavender": return Color.FromHex("9EACD3");
        case "Green": return Color.FromHex("7CB75B");
        case "Violet": return Color.FromHex("9B59B6");
        case "Turquoise": return Color.FromHex("25B8A5");
        case "Pink": return Color.FromHex("d8739d");
        case "Forest": return Color.FromHex("568040");
        case "Cerise": return Color.FromHex("af4854");
        case "Disabled": return Color.FromHex("e2e5ea");
        default: return Color.FromHex("e2e5ea");
      }
    }
  }
}
