using System.Collections.Generic;
using System.Linq;
using Caltalia.Core.ViewModels;

namespace Caltalia.NET.ViewModels.Tasks
{
    /// <summary>
    /// One filter group of the task list: its options and the titles of the options chosen in it.
    /// </summary>
    public abstract class BaseFilterHeaderModel : BaseViewModel
    {
        private readonly List<string> _selected = new List<string>();

        public string Title { get; set; }
        public List<FilterOptionModel> Options { get; set; } = new List<FilterOptionModel>();
        public abstract bool MultiSelect { get; }

        /// <summary>
        /// The chosen titles in option order, joined with ", "; null while nothing is chosen.
        /// </summary>
        public string Value
        {
            get { return _selected.Any() ? string.Join(", ", Options.Where(o => Selected(o.Title)).Select(o => o.Title)) : null; }
        }

        public bool Selected(string title)
        {
            return _selected.Contains(title);
        }

        /// <summary>
        /// Null clears the group. A chosen option is dropped; any other is added, replacing the
        /// previous choice unless the group is multi-select.
        /// </summary>
        public void ToggleOption(FilterOptionModel option)
        {
            if (option == null)
            {
                Clear();
                return;
            }

            if (_selected.Contains(option.Title))
            {
                _selected.Remove(option.Title);
            }
            else
            {
                if (!MultiSelect)
                    _selected.Clear();
                _selected.Add(option.Title);
            }
            SelectionChanged();
        }

        public void Clear()
        {
            _selected.Clear();
            SelectionChanged();
        }

        private void SelectionChanged()
        {
            DoPropertyChanged(nameof(Value));
            // The option rows work out their tick from the title, so each is told to read it again.
            foreach (var option in Options)
                option.Refresh();
        }
    }
}
