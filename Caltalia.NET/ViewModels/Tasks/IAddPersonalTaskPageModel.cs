/*
 * Backs a personal task form: a list of attachments, a selected due date and class with their
 * titles, pickers for date, class and media, attachment removal, and a done command.
 */
using Caltalia.NET.Helpers;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Tasks
{
    public interface IAddPersonalTaskPageModel
    {
        List<AttachmentModel> Attachments { get; set; }
        DateTime SelectedDueDate { get; }

        ICommand DoneCommand { get; }
        string SelectedDueDateTitle { get; }
        string SelectedClassName { get; }
        /// <summary>
        /// These two end in Async but return void, so callers cannot await them.
        /// </summary>
        void DisplayCalendarAsync(DateTime date, INavigation navigation);
        void DisplayClassPickerAsync(INavigation navigation);
        /// <summary>
        /// The callback runs only when a file was picked and added.
        /// </summary>
        void DisplayMediaActionSheetAsync(AttachmentType type, Action callback);
        bool RemoveAttachment(AttachmentModel attachment);
    }
}
