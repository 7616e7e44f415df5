using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    public interface IParentDashboardViewModel
    {
        INavigation Navigation { get; set; }
        /// <summary>
        /// Opens one task for the given child.
        /// </summary>
        Task ViewTask(string childGuid, string taskId);
        Task LoadAsync();

        // PROPERTIES TO BE BOUND TO UI
        List<ChildModel> Children { get; }
        /// <summary>
        /// The number of bookmarks the user has not opened.
        /// </summary>
        int UnreadBookmarkCount { get; }
        string BookmarkTitle { get; }
        int UnreadMessageCount { get; }
        bool BrandingEnabled { get; }
        bool ShowSchoolLogo { get; }
        String SchoolLogoLocalPath { get; }
        string SchoolName { get; }
        string SchoolNameTextColor { get; }
        string BackgroundColor { get; }
        // This is only used on the frontends to display the correct title for the UI
        string MessageTitle { get; }
        string WebsiteLinkTitle { get; }
        string WebsiteLinkUrl { get; }

        // HANDLE UI EVENTS
        Action BookmarksTapped { get; }
        Action MessagesTapped { get; }
        /// <summary>
        /// Handles a tap on a child and returns a Task so the caller can await it.
        /// </summary>
        Func<IChildModel, Task> ChildTapped { get; }
        Action<string> ViewAllTasksTapped { get; }
        // Callback for when the children update
        Action ChildrenLoaded { get; set; }
    }
}
