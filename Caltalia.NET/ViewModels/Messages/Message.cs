/*
 * View model for one message. Read and Archived raise change notifications, and both description
 * strings show the sender with Sent converted to local time, in short or full date format.
 */
using Caltalia.Core.ViewModels;
using Caltalia.NET.Resx;
using System;

namespace Caltalia.NET.ViewModels.Messages
{
  public class Message : BaseViewModel
  {
    private bool _read;
    private bool _archived;

    public long Id { get; set; }
    public string Title { get; set; }
    public string Body { get; set; }
    public DateTimeOffset Sent { get; set; }
    /// <summary>
    /// Sent's clock time is treated as UTC whatever its offset, then converted to local. For
    /// example, 09:00+02:00 is read as 09:00 UTC.
    /// </summary>
    public DateTime LocalSent => DateTime.SpecifyKind(Sent.DateTime, DateTimeKind.Utc).ToLocalTime();
    public string FromName { get; set; }
    public bool Read
    {
      get => _read;
      set => DoPropertyChanged(ref _read, value);
    }
    public bool Archived
    {
      get => _archived;
      set => DoPropertyChanged(ref _archived, value);
    }
    public string Url { get; set; }
    public string FromDescription => string.Format("By {0} on {1}".T(), FromName, LocalSent.ToString("d"));
    public string DetailedFromDescription => string.Format("Sent By {0} on {1}".T(), FromName, LocalSent.ToString("f"));
  }
}
