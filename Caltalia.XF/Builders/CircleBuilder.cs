using Caltalia.XF.Extensions;
using Xamarin.Forms;

namespace Caltalia.XF.Builders
{
    public class CircleBuilder : ViewBuilder<CircleBuilder, Grid>
    {
        /// <summary>
        /// The transparent box fixes the auto-sized cell at diameter by diameter.
        /// </summary>
        public CircleBuilder(double diameter)
        {
            With(a => { a.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Auto }); });
            With(a => { a.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = Xamarin.Forms.GridLength.Auto }); });
            With(a => { a.Children.Add(new BoxView().WidthRequest(diameter).HeightRequest(diameter).BackgroundColor(Xamarin.Forms.Color.Transparent), 0, 0); });
            // A corner radius of half the diameter rounds the frame into a circle, e.g. a diameter of 40
            // gives radius 20.
            With(a => { a.Children.Add(_frame = new Frame().CornerRadius((float)diameter / 2f).Padding(2, 0), 0, 0); });
        }

        public CircleBuilder Color(Color v) => With(_ => { _frame.BackgroundColor = v; });
        public CircleBuilder Content(View v) => With(_ => { _frame.Content = v; });
        public CircleBuilder BackgroundColorBinding(string name, IValueConverter converter = null) => With(_ => { _frame.BackgroundColorBinding(name, converter); });
        private Frame _frame;
    }
}
