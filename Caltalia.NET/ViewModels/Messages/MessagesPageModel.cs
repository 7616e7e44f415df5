using AutoMapper;
using Caltalia.Core.Helpers;
using Caltalia.NET.Repositories;
using Caltalia.NET.WebHelpers;
using Caltalia.XF.Helpers;
using Caltalia.XF.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Caltalia.NET.Domain;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Messages
{
  /// <summary>
  /// Lists inbox or archived messages and marks a message read once it has stayed visible longer
  /// than ReadDelay.
  /// </summary>
  public class MessagesPageModel : BasePageModel, IMessagesPageModel, IDisposable
  {
    private ILog _log;
    private IMapper _mapper;
    private IMessagesRepository _messagesRepository;
    private IMessagesWebHelper _messagesWebHelper;
    private IThreadingHelper _threadingHelper;
    private IMessagingHelper _messagingHelper;
    private bool _archived;
    private Task _readCheckTask;
    private CancellationTokenSource _cancellationTokenSource;

    public ObservableCollection<Message> Messages { get; } = new ObservableCollection<Message>();
    /// <summary>
    /// Always reads back null so the list never keeps a highlighted row; setting only raises the
    /// change.
    /// </summary>
    public object SelectedItem { get => null; set => DoPropertyChanged(nameof(SelectedItem)); }

    // a bit of time we'll give ourselves to read a message completely before we mark it as read
    public int ReadDelay { get; set; } = 3000;
    /// <summary>
    /// Maps each visible unread message to the time it became visible.
    /// </summary>
    private Dictionary<Message, DateTime> _visibleMessages = new Dictionary<Message, DateTime>();

    public ICommand FilterOnInbox { get; }
    public ICommand FilterOnArchived { get; }

    public MessagesPageModel(
      ILog log,
      IMapper mapper,
      IMessagesRepository messagesRepository,
      IMessagesWebHelper messagesWebHelper,
      IThreadingHelper threadingHelper,
      IMessagingHelper messagingHelper)
    {
      _log = log;
      _mapper = mapper;
      _messagesRepository = messagesRepository;
      _messagesWebHelper = messagesWebHelper;
      _threadingHelper = threadingHelper;
      _messagingHelper = messagingHelper;

      FilterOnInbox = new Command(async () =>
      {
        if (_archived == false)
          return;
        _archived = false;
        await LoadAsync();
      });

      FilterOnArchived = new Command(async () =>
      {
        if (_archived)
          return;
        _archived = true;
        await LoadAsync();
      });

      // Reloads whenever any part of the app sends MessagesUpdated, including this class after
      // marking or archiving; Dispose must be called to drop the subscription.
      _messagingHelper.Subscribe(this, "MessagesUpdated", async () => 
      {
        _log.I("MessagesUpdated received");
        await LoadAsync();
      });
    }

    public void Dispose()
    {
      _messagingHelper.Unsubscribe(this, "MessagesUpdated");
      lock (_visibleMessages)
        StopReadChecking();
    }

    public async Task LoadAsync()
    {
      var domainMessages = await _messagesRepository.FetchAllAsync();
      
      // The collection is rebuilt on the main thread because it is bound to the UI; the repository
      // fetch runs before that.
      Device.BeginInvokeOnMainThread(() =>
      {
        Messages.Clear();
        foreach (var domain in domainMessages.Where(w => w.Archived == _archived).OrderByDescending(o => o.Sent))
        {
          var message = _mapper.Map<Message>(domain);
          Messages.Add(message);
        }
        DoPropertyChanged(nameof(Messages));
      });
    }

    /// <summary>
    /// Read or already tracked messages are ignored, so the visible-since time is never reset.
    /// The rows call this on the main thread while the checking loop runs on another, so the
    /// dictionary and the token source are only touched under a lock on the dictionary.
    /// </summary>
    public void AddVisibleModel(Message message)
    {
      lock (_visibleMessages)
      {
        if (_visibleMessages.ContainsKey(message))
          return;
        if (message.Read)
          return;
        _visibleMessages[message] = DateTime.Now;
        StartReadChecking();
      }
    }

    private void StartReadChecking()
    {
      // A non-null token source means the checking loop is already running, so only one loop
      // exists at a time.
      if (_cancellationTokenSource != null)
        return;

      var source = _cancellationTokenSource = new CancellationTokenSource();
      var token = source.Token;

      // Polls once a second; with the 3000 ms default a message is marked between about 3 and 4
      // seconds after it appeared.
      _readCheckTask = _threadingHelper.Run(async () =>
       {
         try
         {
           while (_visibleMessages.Any())
           {
             await _threadingHelper.Delay(1000);

             if (token.IsCancellationRequested)
               return;

             // Works on a copy because MarkAsRead removes entries from the dictionary.
             List<KeyValuePair<Message, DateTime>> visible;
             lock (_visibleMessages)
               visible = _visibleMessages.ToList();
             foreach (var visual in visible)
             {
               if ((DateTime.Now - visual.Value).TotalMilliseconds > ReadDelay)
               {
                 await MarkAsRead(visual.Key);
               }
             }
           }
         }
         finally
         {
           // The loop ends when no message is left visible or marking one failed. Unless a newer
           // loop owns the source, clearing it lets the next AddVisibleModel start it again, and
           // a message still visible (added as the loop ended, or not yet marked) starts it now.
           lock (_visibleMessages)
           {
             if (_cancellationTokenSource == source)
             {
               source.Cancel();
               _cancellationTokenSource = null;
               if (_visibleMessages.Any())
                 StartReadChecking();
             }
           }
         }
       }, token);
    }

    /// <summary>
    /// Mark Message as Read
    /// </summary>
    /// <param name="message"></param>
    private async Task MarkAsRead(Message message)
    {
      // The view model is updated first, then the server, then the local store and the broadcast
      // that triggers a reload.
      message.Read = true;
      await _messagesWebHelper.UpdateRead(message.Id, true);
      var domain = await _messagesRepository.FetchById(message.Id);
      if (domain != null)
      {
        domain.Read = true;
        await _messagesRepository.SaveAsync(domain);
        _messagingHelper.Send("MessagesUpdated");
      }
      // Removed even when no local record exists, so a message is never marked twice.
      RemoveVisibleModel(message);
    }

    /// <summary>
    /// Toggle Message archived status
    /// </summary>
    /// <param name="message"></param>
    public async void ToggleArchived(Message message)
    {
      // Archiving or unarchiving also marks the message read, in the view model and the local
      // store; the server call updates just the archived flag.
      message.Read = true;
      await _messagesWebHelper.UpdateArchived(message.Id, !message.Archived);
      var domain = await _messagesRepository.FetchById(message.Id);
      if (domain != null)
      {
        // message.Archived still holds the old value, so negating it gives the new state.
        domain.Archived = !message.Archived;
        domain.Read = true;
        await _messagesRepository.SaveAsync(domain);
        _messagingHelper.Send("MessagesUpdated");
      }
    }

    public void RemoveVisibleModel(Message message)
    {
      lock (_visibleMessages)
      {
        // Returns early on an empty dictionary so StopReadChecking is not reached needlessly.
        if (!_visibleMessages.Any())
          return;
        _visibleMessages.Remove(message);
        if (!_visibleMessages.Any())
          StopReadChecking();
      }
    }

    private void StopReadChecking()
    {
      if (_cancellationTokenSource == null)
        return;
      _cancellationTokenSource.Cancel();
      _cancellationTokenSource = null;
    }
  }
}
