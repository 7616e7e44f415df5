/*
 * Offers one selectable option per TaskSortOrder value, each with a translated label, and keeps
 * exactly one option marked to match SelectedSortOrder. CloseCommand pops the current page from
 * navigation. Until the setter first runs, the field holds the enum's default value and no option
 * is marked.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Caltalia.NET.Pages;
using Caltalia.NET.Resx;
using Caltalia.XF.ViewModels;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Tasks
{
  public class TaskSortOrderPageModel : BasePageModel, ITaskSortOrderPageModel
  {
    private TaskSortOrder _selectedSortOrder;

    public ICommand CloseCommand { get; private set; }
    public ObservableCollection<EnumOption<TaskSortOrder>> Options { get; }

    public TaskSortOrder SelectedSortOrder
    {
      get => _selectedSortOrder;
      set
      {
        _selectedSortOrder = value;
        // ToList copies the options so every flag can be cleared before the single match is set.
        Options.ToList().ForEach(c => c.Selected = false);
        // First throws when no option has this value. Each defined enum value gets an option in
        // the constructor, so only an undefined cast value can fail here.
        Options.First(f => f.Value == value).Selected = true;
      }
    }

    public TaskSortOrderPageModel()
    {
      CloseCommand = new Command(async () => await Navigation.PopAsync());

      Options = new ObservableCollection<EnumOption<TaskSortOrder>>();
      // Enum.GetValues returns values in order of their underlying numbers, which sets the order
      // of the options.
      foreach (var val in Enum.GetValues(typeof(TaskSortOrder)).Cast<TaskSortOrder>())
      {
        var option = new EnumOption<TaskSortOrder>
        { Value = val };
        // A value with no case here keeps a null Name but is still added as an option.
        switch (val)
        {
          case TaskSortOrder.DueDateAscending:
            option.Name = "Due Date (earliest first)".T();
            break;
          case TaskSortOrder.DueDateDescending:
            option.Name = "Due Date (latest first)".T();
            break;
          case TaskSortOrder.SetDateAscending:
            option.Name = "Set Date (earliest first)".T();
            break;
          case TaskSortOrder.SetDateDescending:
            option.Name = "Set Date (latest first)".T();
            break;
        }
        Options.Add(option);
      }
    }
  }
}
