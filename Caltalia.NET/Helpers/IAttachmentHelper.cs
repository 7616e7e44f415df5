/*
 * Picks media of a given kind and tells a file name's attachment kind.
 */
using Xamarin.Essentials;

namespace Caltalia.NET.Helpers
{
    public interface IAttachmentHelper
    {
        System.Threading.Tasks.Task<string> SelectMediaForType(AttachmentType type);
        AttachmentType Type(string fileName);
    }
}
