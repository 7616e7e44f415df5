/*
 * Holds the school post inbox URL and messages, loads them, and marks a message read by numeric
 * id.
 */
using Caltalia.NET.Domain;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;

namespace Caltalia.NET.ViewModels.Messages
{
    public interface ISchoolPostMessagesPageModel
    {
        string SchoolPostInboxUrl { get; }
        ObservableCollection<Message> Messages { get; }
        Task LoadAsync();
        Task MarkAsRead(long id);


    }
}
