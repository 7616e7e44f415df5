using Xamarin.Forms;

namespace Caltalia.XF.Views
{
    /// <summary>
    /// An image whose platform renderer tints it with TintColor.
    /// </summary>
    public class CaltaliaImage : Image
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(CaltaliaImage), Color.Default);

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
