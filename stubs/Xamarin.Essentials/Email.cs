// Stand-in for Xamarin.Essentials Email on the device: the message and its attachments go to the handset's mail app (Handset.Emails).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidDevice;

namespace Xamarin.Essentials
{
    public static class Email
    {
        /// <summary>
        /// Throws at once, before any task, when the handset has no mail app.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            if (!Handset.HasMailApp)
            {
                throw new FeatureNotSupportedException();
            }
            Handset.Emails.Enqueue((message.To, message.Subject, message.Body, message.Attachments.Select(a => a.FullPath).ToList()));
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public EmailMessage()
        {
        }

        public EmailMessage(string subject, string body, params string[] to)
        {
            Subject = subject;
            Body = body;
            To = to?.ToList() ?? new List<string>();
        }

        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();

        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public class EmailAttachment : FileBase
    {
        public EmailAttachment(string fullPath, string contentType)
            : base(fullPath)
        {
        }
    }
}
