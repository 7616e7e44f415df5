/*
 * Backs a message list: loads messages, tracks a selected item, filters on inbox or archived,
 * toggles a message's archived state, and adds or removes visible models.
 */
using Caltalia.NET.Domain;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Caltalia.NET.ViewModels.Messages
{
    public interface IMessagesPageModel
    {
        ObservableCollection<Message> Messages { get; }
        object SelectedItem { get; set; }

        ICommand FilterOnInbox { get; }
        ICommand FilterOnArchived { get; }

        Task LoadAsync();
        void AddVisibleModel(Message message);
        void RemoveVisibleModel(Message message);
        void ToggleArchived(Message message);

    }
}
