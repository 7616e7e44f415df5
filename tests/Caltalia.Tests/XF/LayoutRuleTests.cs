using Caltalia.XF.Builders;
using Caltalia.XF.Extensions;
using Xamarin.Forms;
using Xunit;

namespace Caltalia.Tests.XF
{
    public class LayoutRuleTests
    {
        [Fact]
        public void CardKeepsPaddingAndContentOnTheFrontFrame()
        {
            var content = new Label();
            var card = new CardBuilder().Padding(7).Content(content).Build();

            Assert.Equal(2, card.Children.Count);
            var front = (Frame)card.Children[1];
            Assert.Same(content, front.Content);
            Assert.Equal(new Thickness(7), front.Padding);
            Assert.Equal(new Thickness(0), card.Padding);
        }

        [Fact]
        public void GridChildSpansColumnsOnlyAboveOne()
        {
            View one = new Label(), two = new Label();
            new Grid().AddChild(one, 1, 2).AddChild(two, 0, 0, 3);

            Assert.Equal((1, 2, 1), (Grid.GetColumn(one), Grid.GetRow(one), Grid.GetColumnSpan(one)));
            Assert.Equal((3, 1), (Grid.GetColumnSpan(two), Grid.GetRowSpan(two)));
        }
    }
}
