using System;
using Caltalia.Core.ViewModels;

namespace Caltalia.NET.ViewModels.Tasks
{
    /// <summary>
    /// One filter option: its title and the test a task must pass when it is chosen.
    /// </summary>
    public class FilterOptionModel : BaseViewModel
    {
        public string Title { get; set; }
        public Func<TaskModel, bool> Evaluate { get; set; }

        /// <summary>
        /// Raises a change of Title so views bound to it work out the option's state again.
        /// </summary>
        internal void Refresh()
        {
            DoPropertyChanged(nameof(Title));
        }
    }
}
