/*
 * Names the kind of media attachment: none, photo or video.
 */
namespace Caltalia.NET.Helpers
{
    public enum AttachmentType
    {
        None,
        Photo,
        Video
    }
}
