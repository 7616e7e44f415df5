// Stand-in for the Xamarin.Forms Android popup manager: the alerts and action sheets the app opens, answered by the user.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidDevice
{
    /// <summary>
    /// An open alert or action sheet. Choices are its buttons: an alert's accept and cancel; an
    /// action sheet's buttons, destruction and cancel.
    /// </summary>
    public sealed class Dialog
    {
        private static readonly object s_subscriber = new object();
        private static readonly List<Dialog> s_open = new List<Dialog>();
        private static bool s_listening;

        private readonly Action<string> _answer;
        private readonly Action _cancel;

        private Dialog(string kind, string title, string message, IEnumerable<string> choices, Action<string> answer, Action cancel)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Choices = choices.Where(c => c != null).ToList();
            _answer = answer;
            _cancel = cancel;
        }

        /// <summary>
        /// "alert" or "action sheet".
        /// </summary>
        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Choices { get; }

        public override string ToString() => $"{Kind} \"{Title}\" {Message} [{string.Join("] [", Choices)}]";

        internal static IReadOnlyList<Dialog> Open
        {
            get
            {
                lock (s_open)
                {
                    return s_open.ToList();
                }
            }
        }

        /// <summary>
        /// Listens for the pages' dialog messages (once per process).
        /// </summary>
        internal static void Listen()
        {
            if (s_listening)
            {
                return;
            }
            s_listening = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(s_subscriber, Page.AlertSignalName, (page, a) => Add(new Dialog("alert", a.Title, a.Message, new[] { a.Accept, a.Cancel },
                choice => a.SetResult(choice == a.Accept && a.Accept != null),
                () => a.SetResult(false))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_subscriber, Page.ActionSheetSignalName, (page, a) => Add(new Dialog("action sheet", a.Title, null, (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }),
                choice => a.SetResult(choice),
                () => a.SetResult(null))));
        }

        /// <summary>
        /// The process ended: its dialogs are gone, and the next one listens anew.
        /// </summary>
        internal static void Clear()
        {
            lock (s_open)
            {
                s_open.Clear();
            }
            s_listening = false;
        }

        /// <summary>
        /// Answers the oldest dialog with one of its choices.
        /// </summary>
        internal static void Answer(string choice)
        {
            var dialog = Take();
            if (!dialog.Choices.Contains(choice))
            {
                lock (s_open)
                {
                    s_open.Insert(0, dialog);
                }
                throw new ArgumentException($"\"{choice}\" is not a choice of the {dialog}.", nameof(choice));
            }
            dialog._answer(choice);
        }

        /// <summary>
        /// The back button cancels the oldest dialog, if one is open.
        /// </summary>
        internal static bool Cancel()
        {
            lock (s_open)
            {
                if (s_open.Count == 0)
                {
                    return false;
                }
            }
            Take()._cancel();
            return true;
        }

        private static void Add(Dialog dialog)
        {
            lock (s_open)
            {
                s_open.Add(dialog);
            }
        }

        private static Dialog Take()
        {
            lock (s_open)
            {
                if (s_open.Count == 0)
                {
                    throw new InvalidOperationException("No dialog is open.");
                }
                var dialog = s_open[0];
                s_open.RemoveAt(0);
                return dialog;
            }
        }
    }
}
