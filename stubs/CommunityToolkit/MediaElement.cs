// Stand-in for Xamarin.CommunityToolkit (not served): the MediaElement view and FileMediaSource that AddPersonalTaskPage shows a picked video with; playing it is a platform renderer's job.
using Xamarin.CommunityToolkit.Core;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// A video view: a platform renderer shows Source, starting it at once when AutoPlay is set.
    /// </summary>
    public class MediaElement : View
    {
        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty ShowsPlaybackControlsProperty =
            BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(FileMediaSource), typeof(MediaElement));

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool ShowsPlaybackControls
        {
            get => (bool)GetValue(ShowsPlaybackControlsProperty);
            set => SetValue(ShowsPlaybackControlsProperty, value);
        }

        public FileMediaSource Source
        {
            get => (FileMediaSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}

namespace Xamarin.CommunityToolkit.Core
{
    /// <summary>
    /// A media file on the device, by its local path.
    /// </summary>
    public class FileMediaSource
    {
        public string File { get; set; }
    }
}
