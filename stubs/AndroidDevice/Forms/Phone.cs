// Stand-in for the Xamarin.Forms Android device info and system resources: a phone's screen and the platform's text styles.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// A phone at 420 dpi, held upright; its screen is Handset.ScreenSize (1080 x 2400 pixels unless set).
    /// </summary>
    internal sealed class PhoneInfo : DeviceInfo
    {
        private const double Scaling = 2.625;

        public PhoneInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(ScaledScreenSize.Width * Scaling, ScaledScreenSize.Height * Scaling);

        public override Size ScaledScreenSize => AndroidDevice.Handset.ScreenSize;

        public override double ScalingFactor => Scaling;
    }

    /// <summary>
    /// The Device.Styles keys, each a Label style with the platform's text size.
    /// </summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle),
                [Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body),
                [Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Default),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small),
            };
        }

        private static Style LabelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }
}
