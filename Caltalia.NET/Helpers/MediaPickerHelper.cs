/*
 * Wraps Xamarin.Essentials MediaPicker and a Forms action sheet. Callers can check whether capture
 * is available, let the user choose between camera and library, and then capture or pick a photo
 * or video. Each capture or pick method hands back MediaPicker's FileResult unchanged.
 */
using Caltalia.NET.Resx;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Caltalia.NET.Helpers
{
    public class MediaPickerHelper : IMediaPickerHelper
    {
        public bool IsCaptureSupported()
        {
            return MediaPicker.IsCaptureSupported;
        }

        public async Task<string> SelectMediaSource(
            AttachmentType type,
            string cameraTitle,
            string libraryTitle)
        {
            // Returns the text of the tapped button: cameraTitle, libraryTitle or the Cancel
            // label. The sheet title is formatted from the attachment type before being passed
            // through T().
            return await Application.Current.MainPage.DisplayActionSheet(
                string.Format("Add {0}", type).T(),
                "Cancel".T(),
                null,
                new string[] { cameraTitle, libraryTitle });
        }

        public async Task<FileResult> CapturePhotoAsync()
        {
            return await MediaPicker.CapturePhotoAsync();
        }

        public async Task<FileResult> CaptureVideoAsync()
        {
            return await MediaPicker.CaptureVideoAsync();
        }

        public async Task<FileResult> PickPhotoAsync()
        {
            return await MediaPicker.PickPhotoAsync();
        }

        public async Task<FileResult> PickVideoAsync()
        {
            return await MediaPicker.PickVideoAsync();
        }
    }
}
