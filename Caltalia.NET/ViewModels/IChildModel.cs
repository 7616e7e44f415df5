/*
 * Describes one child for display: guid, name, sort key, profile image, text and title, counts of
 * overdue and due tasks, and resubmission requests with a change callback and unread flag.
 */
using Caltalia.NET.ViewModels.Tasks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caltalia.NET.ViewModels
{
    public interface IChildModel
    {
        string Guid { get; set; }
        string Name { get; set; }
        string SortKey { get; set; }
        string ProfileImage { get; }
        string ProfileText { get; }
        string ProfileTitle { get; }
        int OverdueTaskCount { get; }
        int DueTaskCount { get; }

        Task LoadAsync();

        Action ResubmissionRequestsUpdated { get; set; }
        bool HasUnreadResubmissionRequests { get; }
        Dictionary<string, string> ResubmissionRequests { get; }
    }
}
