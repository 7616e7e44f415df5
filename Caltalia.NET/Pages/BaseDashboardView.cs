/*
 * Supplies a base content view that dashboard screens can derive from to build tappable count
 * cards. Each card shows a count circle beside a title, and both are driven by bindings to the
 * named count and title properties. The constructor reads the culture from the resource helper and
 * stores a rotation and a horizontal sign that mirror the layout for right-to-left languages.
 * GetCountSection records each dockable card in a shared list so the hosting page can move those
 * cards as a group.
 */
using System;
using System.Collections.Generic;
using Caltalia.Core.Builders;
using Caltalia.NET.Helpers;
using Caltalia.NET.Resx;
using Caltalia.XF.Builders;
using Caltalia.XF.Cells;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
    public class BaseDashboardView : ContentView
    {
        /// <summary>
        /// Cards are collected here in creation order; a card built with dockable set to false is
        /// returned but never added.
        /// </summary>
        protected List<View> _dockableViews = new List<View>();
        /// <summary>
        /// Stays 0 for left-to-right cultures and becomes 180 for right-to-left ones.
        /// </summary>
        protected double _imageRotation;
        /// <summary>
        /// Holds 1 for left-to-right cultures and -1 for right-to-left ones.
        /// </summary>
        protected int _navRightXOffset = 1;
        
        public BaseDashboardView(IResourceHelper resourceHelper)
        {
            var culture = resourceHelper.GetCulture();

            if (culture.TextInfo.IsRightToLeft)
            {
                _imageRotation = 180;
                _navRightXOffset = -1;
            }
        }
        
        protected View GetCountSection(string countProperty, string titleProperty, Action tapped, bool dockable = true)
        {
            var view = new CardBuilder()
                .Padding(10, 8, 5, 8)
                .AddTapGestureRecognizer(tapped)
                .Content(GetCountRow(countProperty, titleProperty).BindingContext(BindingContext))
                .Build();
            
            if (dockable)
            {
                _dockableViews.Add(view);
            }

            return view;
        }

        /// <summary>
        /// A blue circle with the count, or a tick when there is none, beside the title, which is
        /// bound to titleProperty through the converter if one is given.
        /// </summary>
        protected StackLayout GetCountRow(string countProperty, string titleProperty, IValueConverter titleConverter = null)
        {
            return new StackLayout()
                .Orientation(StackOrientation.Horizontal)
                .Spacing(10)
                .AddChild(new CircleBuilder(40)
                    .BackgroundColorBinding(countProperty, new PropertyConverter<int, Color>(i => i == 0 ? Color.LightGray : Color.FromRgb(53, 152, 219)))
                    .Content(new StackLayout()
                        .Spacing()
                        .VerticalOptions(LayoutOptions.Center)
                        .AddChild(new Label()
                            .VerticalOptions(LayoutOptions.Center)
                            .HorizontalOptions(LayoutOptions.Center)
                            .TranslationY(LabelTranslateY())
                            .SetStyle(CaltaliaStyle.CaptionLight, CaltaliaStyleModifier.Opacity, CaltaliaStyleModifier.TranslateY)
                            .IsVisibleBinding(countProperty, new PropertyConverter<int, bool>(i => i != 0))
                            .TextBinding(countProperty))
                        .AddChild(new Image()
                            .HeightRequest(20)
                            .WidthRequest(20)
                            .Source("Tick.png")
                            .IsVisibleBinding(countProperty, new PropertyConverter<int, bool>(i => i == 0)))
                    )
                    .Build())
                .AddChild(new Label()
                    .VerticalOptions(LayoutOptions.Center)
                    .SetStyle(CaltaliaStyle.CaptionBold, null, 
                        new StyleModifierBinding<int>(CaltaliaStyleModifier.Opacity, countProperty, i => i > 0),
                        new StyleModifierBinding<int>(CaltaliaStyleModifier.Bold, countProperty, i => i > 0))
                    .TextBinding(titleProperty, titleConverter));
        }

        /// <summary>
        /// Nudges the count label vertically per platform so it sits centred in the circle; on
        /// Android -1.5 moves it up 1.5 units, and any other platform gets 0.
        /// </summary>
        protected double LabelTranslateY()
        {
            var moveUp = 0d;
            
            switch (Device.RuntimePlatform)
            {
                case Device.UWP:
                    moveUp = -2;
                    break;
                case Device.iOS:
                    moveUp = 1;
                    break;
                case Device.Android:
                    moveUp = -1.5;
                    break;
            }

            return moveUp;
        }
    }
}
