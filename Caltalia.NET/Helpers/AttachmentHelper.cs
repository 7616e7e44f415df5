/*
 * Lets the user capture or pick a photo or video and copies it into local storage under a new
 * GUID-based file name, returning that name or null. Source choice, capture and picking go through
 * the media picker helper, while stream access and paths go through the file helper. It also
 * classifies a file name as photo, video or neither by its extension.
 */
using Caltalia.Core.Helpers;
using System;
using System.Threading.Tasks;
using Caltalia.NET.Resx;
using Xamarin.Essentials;

namespace Caltalia.NET.Helpers
{
    public class AttachmentHelper : IAttachmentHelper
    {
        private readonly IMediaPickerHelper _mediaPickerHelper;
        private readonly IFileHelper _fileHelper;

        public AttachmentHelper(IFileHelper fileHelper, IMediaPickerHelper mediaPickerHelper)
        {
            _fileHelper = fileHelper;
            _mediaPickerHelper = mediaPickerHelper;
        }

        public async Task<string> SelectMediaForType(AttachmentType type)
        {
            var cameraTitle = "Use Camera".T();
            var libraryTitle = string.Format("Choose from {0}s", type).T();
            
            // Without camera capture, the library option is taken directly. Any other answer from
            // the source prompt matches neither title, which leaves the result null and so returns
            // null.
            var sourceType = libraryTitle;
            if (_mediaPickerHelper.IsCaptureSupported())
                sourceType = await _mediaPickerHelper.SelectMediaSource(type, cameraTitle, libraryTitle);    
            
            FileResult result = null;
            try
            {
                if (sourceType == cameraTitle)
                {
                    result = type == AttachmentType.Photo ? await _mediaPickerHelper.CapturePhotoAsync() : await _mediaPickerHelper.CaptureVideoAsync();
                }
                else if (sourceType == libraryTitle)
                {
                    result = type == AttachmentType.Photo ? await _mediaPickerHelper.PickPhotoAsync() : await _mediaPickerHelper.PickVideoAsync();
                }
            }
            catch
            {
                // A failed or refused capture or pick yields null rather than an exception.
                return null;
            }
            
            return await TempStoreAsync(result);
        }

        private async Task<string> TempStoreAsync(FileResult fileResult)
        {
            // store photo locally
            if (fileResult != null)
            {
                var stream = await _fileHelper.OpenReadAsync(fileResult);
                // Each stored copy gets a fresh GUID name plus the source's lowercased extension.
                // The caller receives only this name, not the full path.
                var destinationFileName = $"{Guid.NewGuid().ToString()}.{Extension(fileResult.FileName)}";
                var destinationPath = _fileHelper.CurrentLocalPathForFilePath(destinationFileName);
                if (!_fileHelper.FileExists(destinationPath))
                {
                    var newStream = _fileHelper.OpenWrite(destinationPath);
                    await stream.CopyToAsync(newStream);
                    newStream.Close();
                    stream.Close();
                    return destinationFileName;
                }
            }

            return null;
        }

        public AttachmentType Type(string fileName)
        {
            // Matching ignores case because the extension is upper-cased here. A name without a
            // dot has an empty extension and maps to None.
            switch (Extension(fileName).ToUpper())
            {
                case "GIF":
                case "JPG":
                case "JPEG":
                case "PNG":
                    return AttachmentType.Photo;
                case "M4V":
                case "MOV":
                case "MP4":
                case "MPG":
                case "MPEG":
                    return AttachmentType.Video;
                default: return AttachmentType.None;
            }
        }
        private string Extension(string fileName)
        {
            var extension = "";
            // Uses the last dot, so "clip.final.MOV" gives "mov".
            var lastDot = fileName.LastIndexOf(".");
            if (lastDot > -1)
                extension = fileName.Substring(lastDot + 1).ToLower();
            return extension;
        }
    }
}
