// Stand-in for Xamarin.Essentials DeviceDisplay on the device: the phone's one display, Handset.ScreenSize at 2.625 px a dp (as Device.Info), portrait.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        /// <summary>
        /// Always portrait at rotation 0 and density 2.625, whereas Xamarin.Essentials reports the
        /// display's actual orientation, rotation and density.
        /// </summary>
        public static DisplayInfo MainDisplayInfo =>
            new DisplayInfo(AndroidDevice.Handset.ScreenSize.Width * 2.625, AndroidDevice.Handset.ScreenSize.Height * 2.625, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation, DisplayRotation rotation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
            Rotation = rotation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }

        public DisplayRotation Rotation { get; }
    }

    public enum DisplayOrientation
    {
        Portrait = 1
    }

    public enum DisplayRotation
    {
        Rotation0 = 1
    }
}
