/*
 * Shows a centred image and a tappable label that opens the device mail composer with a feedback
 * message from the injected page model. The message goes to a fixed support address. It always
 * attaches the database file and the app log, and adds the crash log and the log backup only when
 * those files exist. Once the composer call completes, the crash log and the log backup are
 * deleted. If any step throws, a fallback page showing the support address in an entry is pushed
 * instead.
 */
using System;
using System.IO;

using Caltalia.Core.Database;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels.Settings;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;

using Xamarin.Essentials;

using Xamarin.Forms;

namespace Caltalia.NET.Pages.Settings.ItemPages
{
    public class FeedbackPage : CaltaliaPage, IFeedbackPage
    {
        private ILocalDatabase _database;
        private IFeedbackPageModel _model;

        /// <summary>
        /// Full path of the crash log under local application data, fixed at construction;
        /// SendFeedback both attaches it and deletes it.
        /// </summary>
        private string _crashLog = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "crash.log");

        public FeedbackPage(ILocalDatabase database, IFeedbackPageModel model, IMessagingHelper messagingHelper) : base(messagingHelper)
        {
            _database = database;
            _model = model;

            NavigationPage.SetHasNavigationBar(this, true);
            Title = "Send Feedback".T();
            Build();
        }

        private void Build()
        {
            Content =
                    new StackLayout()
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Spacing = 16,

                        Children =
                        {
                            new Image().Source("SettingsFeedback.png"),
                            new Label()
                            {
                                HorizontalOptions = LayoutOptions.Center
                            }.Text("Send Feedback".T()).SetStyle(default(CaltaliaStyleModifier)).AddTapGestureRecognizer(SendFeedback)
                        }
                    };
        }

        /// <summary>
        /// Runs from the label's tap gesture as async void, so every exception has to be handled
        /// inside; any failure, including a composer that cannot open, ends on the fallback page.
        /// </summary>
        private async void SendFeedback()
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = _model.FeedbackSubject,
                    Body = _model.BuildFeedbackTemplate(),
                    To = new System.Collections.Generic.List<string>
                    {
                        "support@app-helpdesk.example"
                    }
                };

                // Built fresh on each call; its ".backup" sibling is the optional second log.
                var logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Caltalia.log");

                // The database file and the main log are attached without an existence check,
                // while the two optional files below are checked first.
                message.Attachments.Add(new EmailAttachment(_database.DatabaseFilePath, "application/octet-stream"));
                message.Attachments.Add(new EmailAttachment(logFile, "text/plain"));

                if (File.Exists(_crashLog))
                {
                    message.Attachments.Add(new EmailAttachment(_crashLog, "text/plain"));
                }

                if (File.Exists(logFile + ".backup"))
                {
                    message.Attachments.Add(new EmailAttachment(logFile + ".backup", "text/plain"));
                }

                // Awaited before the cleanup below, so the optional files still exist while the
                // message and its attachments are handed to the composer.
                await Email.ComposeAsync(message);

                // now the attachments have been sent, remove crash log
                if (File.Exists(_crashLog))
                {
                    File.Delete(_crashLog);
                }

                if (File.Exists(logFile + ".backup"))
                {
                    File.Delete(logFile + ".backup");
                }
            }
            catch (Exception)
            {
                // Shown only when building or composing the email threw; an Entry displays the
                // support address in place of the email.
                var page = new ContentPage
                {
                    Content =
                            new StackLayout
                            {
                                BackgroundColor = Color.White,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Children =
                                {
                                    new Entry ().Text ("support@app-helpdesk.example")
                                }
                            }
                };

                await Navigation.PushAsync(page);
            }
        }
    }
}
