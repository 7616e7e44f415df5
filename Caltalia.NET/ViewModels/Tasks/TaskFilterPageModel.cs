/*
 * Builds the task-list filter menu as a list of headers, each holding named options whose Evaluate
 * predicate tests one TaskModel. SetupOptionsAsync fills Options: fixed headers for read state,
 * marking and due date, then multi-select headers for classes and setters built from repository
 * data, then a source header only when a site setting is on. Class, setter and source options come
 * from grouping fetched records on one field, so each distinct value gets one option. ClearCommand
 * resets each header through its own Clear and leaves the headers in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caltalia.NET.Managers;
using Caltalia.NET.Repositories;
using Caltalia.NET.Resx;
using Caltalia.XF.ViewModels;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Tasks
{
    public class TaskFilterPageModel : BasePageModel, ITaskFilterPageModel
    {
        ITasksRepository _tasksRepository;
        ITaskClassesRepository _taskClassesRepository;
        ISiteConfigManager _siteConfigManager;

        public ObservableCollection<BaseFilterHeaderModel> Options { get; } = new ObservableCollection<BaseFilterHeaderModel>();

        public ICommand ClearCommand { get; private set; }
        
        public TaskFilterPageModel(ITasksRepository tasksRepository, ITaskClassesRepository taskClassesRepository, ISiteConfigManager siteConfigManager)
        {
            _tasksRepository = tasksRepository;
            _taskClassesRepository = taskClassesRepository;
            _siteConfigManager = siteConfigManager;

            // The command only forwards to ClearFilter, which has no parameters and runs
            // synchronously.
            ClearCommand = new Command(() => ClearFilter());
        }

        public async Task SetupOptionsAsync()
        {
            // Options is filled once per instance. A later call returns at once, so classes,
            // setters and sources fetched on the first call are not refreshed.
            if (Options.Any())
                return;

            Options.Add(new FilterHeaderModel()
            {
                Title = "Read".T(),
                Options = new List<FilterOptionModel>()
                {
                    new FilterOptionModel() { Title = "Read".T(), Evaluate = (TaskModel model) => { return model.Read; } },
                    new FilterOptionModel() { Title = "Unread".T(), Evaluate = (TaskModel model) => { return !model.Read; } }
                }
            });

            Options.Add(new FilterHeaderModel()
            {
                Title = "Marks".T(),
                Options = new List<FilterOptionModel>()
                {
                    new FilterOptionModel() { Title = "Marked".T(), Evaluate = (TaskModel model) => { return model.Marked; } },
                    new FilterOptionModel() { Title = "Unmarked".T(),
                        Evaluate = (TaskModel model) => { return !model.Marked; } }
                }
            });

            // Every due-date option excludes complete tasks, and "today" is local midnight from
            // DateTime.Now.Date. A null DueDate makes the lifted comparisons false, so undated
            // tasks match none of these options. "Next 7 Days" runs from today's midnight up to,
            // but not including, midnight eight days on. If today is the 10th, it covers the 10th
            // through the 17th. "Past Due" compares the full DueDate with today's midnight, while
            // Today and Tomorrow compare only the date part.
            Options.Add(new FilterHeaderModel()
            {
                Title = "Due Date".T(),
                Options = new List<FilterOptionModel>()
                {
                    new FilterOptionModel() { Title = "Past Due".T(),
                        Evaluate = (TaskModel model) => { return model.DueDate < DateTime.Now.Date && !model.Complete; } },
                    new FilterOptionModel() { Title = "Today".T(),
                        Evaluate = (TaskModel model) => { return model.DueDate?.Date == DateTime.Now.Date && !model.Complete; } },
                    new FilterOptionModel() { Title = "Tomorrow".T(),
                        Evaluate = (TaskModel model) => { return model.DueDate?.Date == DateTime.Now.Date.AddDays(1) && !model.Complete; } },
                    new FilterOptionModel() { Title = "Next 7 Days".T(),
                        Evaluate = (TaskModel model) => { return model.DueDate >= DateTime.Now.Date && model.DueDate < DateTime.Now.Date.AddDays(8) && !model.Complete; } },
                    new FilterOptionModel() { Title = "Next 14 Days".T(),
                        Evaluate = (TaskModel model) => { return model.DueDate >= DateTime.Now.Date && model.DueDate < DateTime.Now.Date.AddDays(15) && !model.Complete; } }
                }
            });

            // Class and Set By are multi-select headers. The others use FilterHeaderModel. Each
            // list is awaited in turn, and setters and sources each fetch all tasks separately.
            Options.Add(new MultiSelectFilterHeaderModel()
            {
                Title = "Class".T(),
                Options = await GetClassesAsync()
            });

            Options.Add(new MultiSelectFilterHeaderModel()
            {
                Title = "Set By".T(),
                Options = await GetSettersAsync()
            });

            // The Set On header is added only when the site configuration reports
            // "task-listing-mobile-all" as enabled.
            if (await _siteConfigManager.Enabled("task-listing-mobile-all"))
            {
                Options.Add(new FilterHeaderModel()
                {
                    Title = "Set On".T(),
                    Options = await GetSourcesAsync()
                });
            }
        }

        async Task<List<FilterOptionModel>> GetSourcesAsync()
        {
            List<FilterOptionModel> result = new List<FilterOptionModel>();
            // Grouping on Source and taking the first record's Source gives each distinct source
            // code once, sorted. Groups are never empty, so FirstOrDefault always returns a
            // record.
            var sources = (await _tasksRepository.FetchAllAsync()).GroupBy(c => c.Source).Select(c => c.FirstOrDefault().Source).OrderBy(c => c);

            // "All" accepts every task and sits first, ahead of the sorted sources.
            result.Add(new FilterOptionModel() { Title = "All".T(), Evaluate = (TaskModel model) => { return true; } });

            foreach (var source in sources)
            {
                string filterSource = "";
                // Three known codes get readable titles, and any other code is shown as it is. The
                // option still matches on the raw code: "GC" is titled "Google Classroom" but
                // matches tasks whose Source equals "GC".
                switch (source)
                {
                    case "FF":
                        filterSource = "Caltalia";
                        break;
                    case "GC":
                        filterSource = "Google Classroom";
                        break;
                    case "MS":
                        filterSource = "Microsoft Teams";
                        break;
                    default:
                        filterSource = source;
                        break;
                }

                result.Add(new FilterOptionModel() { Title = filterSource, Evaluate = (TaskModel model) => { return model.Source.Equals(source); } });
            }

            return result;
        }

        async Task<List<FilterOptionModel>> GetSettersAsync()
        {
            List<FilterOptionModel> result = new List<FilterOptionModel>();
            // Keeps the first task of each SetterName group, sorted by name, so each distinct
            // setter name gets one option that matches tasks by exact name.
            var setters = (await _tasksRepository.FetchAllAsync()).GroupBy(c => c.SetterName).Select(c => c.FirstOrDefault()).OrderBy(c => c.SetterName);

            foreach (var model in setters)
                result.Add(new FilterOptionModel() { Title = model.SetterName, Evaluate = (TaskModel task) => { return task.SetterName.Equals(model.SetterName); } });

            return result;
        }

        async Task<List<FilterOptionModel>> GetClassesAsync()
        {
            List<FilterOptionModel> result = new List<FilterOptionModel>();
            // Class names come from the class repository, not from the tasks. The predicate checks
            // for a null Class first, so a task with no class matches no class option.
            var classes = (await _taskClassesRepository.FetchAllAsync()).GroupBy(c => c.Name).Select(c => c.FirstOrDefault()).OrderBy(c => c.Name);

            foreach (var model in classes)
                result.Add(new FilterOptionModel() { Title = model.Name, Evaluate = (TaskModel task) => { return task.Class != null && task.Class.Equals(model.Name); } });

            return result;
        }

        void ClearFilter()
        {
            // Each header clears its own selection, and the header list itself is kept.
            foreach (var option in Options)
                option.Clear();
        }
    }
}
