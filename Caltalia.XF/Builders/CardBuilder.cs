/*
 * Builds a card as a one-row Grid with two Frames in the same cell. A dark gray frame sits behind
 * a white frame that is inset by margins of 1, 1, 2, 2, so the dark frame shows along the right
 * and bottom edges as a shadow. Padding, content and border settings go to the front frame, and
 * ShadowColor recolors the back one.
 */
using Caltalia.XF.Extensions;
using Xamarin.Forms;

namespace Caltalia.XF.Builders
{
    public class CardBuilder : ViewBuilder<CardBuilder, Grid>
    {
        public CardBuilder()
        {
            // Order matters: a later child in a Grid cell is drawn above an earlier one, so the
            // shadow frame must be added first.
            _target = new Grid()
                .AddRow(GridLength.Auto)
                .AddChild(_shadowFrame = new Frame().CornerRadius(4f).BackgroundColor(Color.DarkGray), 0, 0)
                .AddChild(_frame = new Frame().CornerRadius(4f).BackgroundColor(Color.White).Margin(1, 1, 2, 2), 0, 0);
        }

        public CardBuilder Padding(double v) => With(_ => { _frame.Padding = v; });
        public CardBuilder Padding(double horizontal, double vertical) => With(_ => { _frame.Padding = new Thickness(horizontal, vertical); });
        public CardBuilder Padding(double left, double top, double right, double bottom) => With(_ => { _frame.Padding = new Thickness(left, top, right, bottom); });
        public CardBuilder Content(View v) => With(_ => { _frame.Content = v; });
        public CardBuilder ShadowColor(Color v) => With(_ => { _shadowFrame.BackgroundColor = v; });
        public CardBuilder BorderColor(Color v) => With(_ => { _frame.BorderColor = v; });

        /// <summary>
        /// Both frames are assigned in the constructor before any setter can use them.
        /// </summary>
        private Frame _shadowFrame;
        private Frame _frame;
    }
}
