using Xamarin.Forms;

namespace Caltalia.XF.Pages
{
    /// <summary>
    /// The app's navigation page. The app's style sets the bar title colour and whether the
    /// school's branding is on, for the platform renderer to draw.
    /// </summary>
    public class CaltaliaNavigationPage : NavigationPage
    {
        public static readonly BindableProperty TitleTextColorProperty = BindableProperty.Create(nameof(TitleTextColor), typeof(Color), typeof(CaltaliaNavigationPage), Color.Default);
        public static readonly BindableProperty BrandingEnabledProperty = BindableProperty.Create(nameof(BrandingEnabled), typeof(bool), typeof(CaltaliaNavigationPage), false);

        public CaltaliaNavigationPage(Page root) : base(root)
        {
        }

        public Color TitleTextColor
        {
            get => (Color)GetValue(TitleTextColorProperty);
            set => SetValue(TitleTextColorProperty, value);
        }

        public bool BrandingEnabled
        {
            get => (bool)GetValue(BrandingEnabledProperty);
            set => SetValue(BrandingEnabledProperty, value);
        }
    }
}
