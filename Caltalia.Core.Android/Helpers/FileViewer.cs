/*
 * Opens a local file in another app. It builds a view intent whose MIME type comes from the path's
 * extension and checks that some installed activity can handle it, then hands the file to the
 * Xamarin.Essentials launcher on a background task. Any exception, or no matching activity, is
 * logged and answered with a long toast.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Widget;
using Android.Webkit;
using Android.Content;
using Android.Net;
using Caltalia.Core.Helpers;
using Xamarin.Essentials;

namespace Caltalia.Core.Android.Helpers
{
	public class FileViewer : IFileViewer
	{
		ILog _log;
		public FileViewer(ILog log)
		{
			_log = log;
		}

		public void OpenFile(string title, string filePath)
		{
			_log.I(filePath);

			try
			{
				var uri = global::Android.Net.Uri.FromFile(new Java.IO.File(filePath));

				var intent = new Intent(Intent.ActionView);

				// Takes the text after the last dot, so "report.pdf" gives "pdf"; a path with no
				// dot yields the whole path.
				var extension = filePath.Substring(filePath.LastIndexOf(".") + 1);
				intent.SetDataAndType(uri, MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension));

				intent.AddFlags(ActivityFlags.GrantReadUriPermission);
				intent.AddFlags(ActivityFlags.NewTask);

				var activity = Platform.CurrentActivity;

				var resolveInfo = intent.ResolveActivity(activity.PackageManager);
				if (resolveInfo == null)
				{
					UnableToOpenToast();

					return;
				}

				Task.Run(async () =>
				{
					await Launcher.OpenAsync(new OpenFileRequest
					{
						Title = title,
						File = new ReadOnlyFile(filePath)
					});
				});
			}
			catch (Exception ex)
			{
				_log.E(ex);

				UnableToOpenToast();
			}
		}

		void UnableToOpenToast()
		{
			_log.I();
			Toast.MakeText(Application.Context, "This file cannot be opened by your device", ToastLength.Long).Show();
		}
	}
}
