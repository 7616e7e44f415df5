/*
 * Supplies a student dashboard with counts, each paired with display text, for unread messages,
 * overdue tasks and tasks due today, tomorrow and within seven days, plus now and next text,
 * school branding, a website link and resubmission requests. Callers load it first, then go to
 * overdue tasks, messages or a task by id through the navigation it holds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    public interface IStudentDashboardViewModel
    {
        string Guid { get; }
        int UnreadMessageCount { get; }
        string UnreadMessageText { get; }
        int OverdueTaskCount { get; }
        string OverdueTaskText { get; }
        int TasksDueTodayCount { get; }
        string TasksDueTodayText { get; }
        int TasksDueTmwCount { get; }
        string TasksDueTmwText { get; }
        int TasksDue7DaysCount { get; }
        string TasksDue7DaysText { get; }
        string NowText { get; }
        string NextText { get; }
        string WebsiteLinkTitle { get; }
        string WebsiteLinkUrl { get; }
        bool BrandingEnabled { get; }
        bool ShowSchoolLogo { get; }
        String SchoolLogoLocalPath { get; }
        string SchoolName { get; }
        string SchoolNameTextColor { get; }
        string BackgroundColor { get; }
        INavigation Navigation { get; set; }

        Task LoadAsync();
        Task GotoOverdueTasks();
        Task GotoMessages();

        Action ResubmissionRequestsUpdated { get; set; }
        bool HasUnreadResubmissionRequests { get; }
        Dictionary<string, string> ResubmissionRequests { get; }

        Task OpenTaskAsync(string taskId);
    }
}
