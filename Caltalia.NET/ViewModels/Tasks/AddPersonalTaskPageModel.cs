/*
 * Keeps the state of the add personal task page: a due date, a class and a list of picked
 * attachments. The due date starts at today's date. The date and class pickers are resolved from
 * the container and given the current value. Each picker also gets a callback that writes the
 * choice back here and raises the change notices its labels need. DoneCommand pops whatever page
 * is current on the app's navigation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Caltalia.Core.Helpers;
using Caltalia.Core.ViewModels;
using Caltalia.NET.Helpers;
using Caltalia.NET.Pages;
using Caltalia.NET.Pages.CalendarDayPicker;
using Caltalia.NET.Resx;
using Caltalia.XF.Helpers;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Tasks
{
    /// <summary>
    /// Holds the choices made on the add personal task page: due date, class and the photos and
    /// videos picked.
    /// </summary>
    public class AddPersonalTaskPageModel : BaseViewModel, IAddPersonalTaskPageModel
    {
        private IContainerHelper _containerHelper;
        private IAppHelper _appHelper;
        private IAttachmentHelper _attachmentHelper;
        private IFileHelper _fileHelper;
        private INavigationHelper _navigationHelper;

        private DateTime _selectedDueDate;
        private GroupModel _selectedClass;

        /// <summary>
        /// Filled by DisplayMediaActionSheetAsync and emptied by RemoveAttachment. A plain List
        /// raises no change notice, so the page relies on the picker's callback to learn of
        /// additions.
        /// </summary>
        public List<AttachmentModel> Attachments { get; set; } = new List<AttachmentModel>();

        public DateTime SelectedDueDate
        {
            get { return _selectedDueDate; }
            private set
            {
                DoPropertyChanged(ref _selectedDueDate, value);
                // The title is derived from the date, so its change is raised together with it.
                DoPropertyChanged(nameof(SelectedDueDateTitle));
            }
        }

        public string SelectedDueDateTitle => _appHelper.DateTimeFriendly(SelectedDueDate);
        /// <summary>
        /// Shows the translated "None" until a class is chosen.
        /// </summary>
        public string SelectedClassName => _selectedClass?.Name ?? "None".T();

        /// <summary>
        /// Closes the page.
        /// </summary>
        public ICommand DoneCommand { get; }

        public AddPersonalTaskPageModel(
            IContainerHelper containerHelper,
            IAppHelper appHelper,
            IAttachmentHelper attachmentHelper,
            IFileHelper fileHelper,
            INavigationHelper navigationHelper)
        {
            _containerHelper = containerHelper;
            _appHelper = appHelper;
            _attachmentHelper = attachmentHelper;
            _fileHelper = fileHelper;
            _navigationHelper = navigationHelper;

            // Date drops the time part, so the default due date is midnight today.
            _selectedDueDate = _appHelper.DateTimeNow.Date;
            DoneCommand = new Command(async () => await _navigationHelper.CurrentNavigation.PopAsync());
        }

        public async void DisplayCalendarAsync(DateTime date, INavigation navigation)
        {
            var page = _containerHelper.Resolve<ICalendarDayPickerPage>();
            page.Date = date;
            // The picker sets the date through the property, so both the date and its title
            // notices fire.
            page.DateSelected = d => SelectedDueDate = d;
            await navigation.PushAsync((Page)page);
        }

        public async void DisplayClassPickerAsync(INavigation navigation)
        {
            var page = _containerHelper.Resolve<IClassPickerPage>();
            page.Class = _selectedClass;
            // The class has no property setter, so this callback raises the change of
            // SelectedClassName itself.
            page.ClassSelectedCallback = c =>
            {
                _selectedClass = c;
                DoPropertyChanged(nameof(SelectedClassName));
            };
            await navigation.PushAsync((Page)page);
        }

        /// <summary>
        /// The callback runs only when a file was picked and added.
        /// </summary>
        public async void DisplayMediaActionSheetAsync(AttachmentType type, Action callback)
        {
            var fileName = await _attachmentHelper.SelectMediaForType(type);
            // Null means nothing was picked; the list is left alone and the callback is not run.
            if (fileName == null)
                return;

            Attachments.Add(new AttachmentModel(_fileHelper, fileName));
            callback?.Invoke();
        }

        public bool RemoveAttachment(AttachmentModel attachment)
        {
            // False when the attachment is not in the list.
            return Attachments.Remove(attachment);
        }
    }
}
