/*
 * Presents one attachment as a bindable image. FileName is fixed when the model is built, and
 * Source turns it into an image from the file helper's local path.
 */
using Caltalia.Core.Helpers;
using Caltalia.Core.ViewModels;

using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    public class AttachmentModel : BaseViewModel, IAttachmentModel
    {
        private IFileHelper _fileHelper;

        public string FileName { get; }

        public AttachmentModel(IFileHelper fileHelper, string fileName)
        {
            _fileHelper = fileHelper;

            FileName = fileName;
        }

        public ImageSource Source
        {
            get
            {
                // Nothing is cached: each read asks the file helper for the path again and builds
                // a new ImageSource.
                return ImageSource.FromFile(_fileHelper.CurrentLocalPathForFilePath(FileName));
            }
        }
    }
}
