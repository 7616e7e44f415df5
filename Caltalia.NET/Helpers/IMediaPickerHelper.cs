/*
 * Offers photo and video capture or picking, each returning a Xamarin.Essentials FileResult, plus
 * a capture-support check and a source choice given camera and library titles.
 */
using Xamarin.Essentials;

namespace Caltalia.NET.Helpers
{
    public interface IMediaPickerHelper
    {
        bool IsCaptureSupported();
        System.Threading.Tasks.Task<string> SelectMediaSource(AttachmentType type, string cameraTitle, string libraryTitle);
        System.Threading.Tasks.Task<FileResult> CapturePhotoAsync();
        System.Threading.Tasks.Task<FileResult> CaptureVideoAsync();
        System.Threading.Tasks.Task<FileResult> PickPhotoAsync();
        System.Threading.Tasks.Task<FileResult> PickVideoAsync();
    }
}
