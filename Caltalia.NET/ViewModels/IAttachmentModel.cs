/*
 * Gives an attachment's file name and an image source for it.
 */
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels
{
    interface IAttachmentModel
    {
        string FileName { get; }
        ImageSource Source { get; }
    }
}
