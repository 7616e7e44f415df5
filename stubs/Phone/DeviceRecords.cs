// The phone example: what the device was asked to do (toasts, opened addresses and files, e-mails, wake locks, Pendo visitors), shown as it happens.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidDevice;

namespace Stubs.Phone
{
    internal sealed class DeviceRecords
    {
        private readonly Dictionary<string, int> _seen = new Dictionary<string, int>();

        /// <summary>The records added since the last call.</summary>
        public IEnumerable<string> New() =>
            Take("toast", Handset.Toasts.Select(t => "toast: " + t))
            .Concat(Take("uri", Handset.OpenedUris.Select(u => "opens " + u)))
            .Concat(Take("file", Handset.OpenedFiles.Select(f => "opens the file " + f)))
            .Concat(Take("mail", Handset.Emails.Select(m => "mail app: to " + string.Join(", ", m.To) + " \"" + m.Subject + "\", attached: " + string.Join(", ", m.Attachments.Select(Path.GetFileName)))))
            .Concat(Take("wake", Handset.WakeLocks.Select(w => (w.Acquired ? "wake lock taken: " : "wake lock released: ") + w.Tag)))
            .Concat(Take("channel", Handset.NotificationChannels.Values.Select(c => "notification channel: " + c.Id)))
            .Concat(Take("intent", Handset.ResolvedIntents.Select(i => "asks for an app that opens " + i.Type)))
            .Concat(Take("pendo key", new[] { Handset.PendoKey }.Where(k => k != null).Select(k => "Pendo started with the app key " + k)))
            .Concat(Take("pendo", Handset.PendoVisitors.Select(v => "Pendo visitor: " + (v.VisitorId ?? "anonymous"))))
            .ToList();

        private IEnumerable<string> Take(string kind, IEnumerable<string> all)
        {
            var list = all.ToList();
            _seen.TryGetValue(kind, out var seen);
            _seen[kind] = list.Count;
            return list.Skip(seen);
        }
    }
}
