// Stand-in for Xamarin.Essentials MediaPicker on the device: it has no camera, and its gallery holds nothing to pick.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        public static bool IsCaptureSupported => false;

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);

        public static Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Task.FromException<FileResult>(new FeatureNotSupportedException());

        public static Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Task.FromException<FileResult>(new FeatureNotSupportedException());
    }

    public class MediaPickerOptions
    {
    }
}
