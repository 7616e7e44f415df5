/*
 * Lists the model's classes and lets the user pick one. The model loads when the page gets a
 * parent and unsubscribes when it loses one. Picking a row passes the model's SelectedClass to
 * ClassSelectedCallback and pops the page.
 */
using System;
using Caltalia.NET.Resx;
using Caltalia.NET.ViewModels;
using Caltalia.XF.Builders;
using Caltalia.XF.Cells;
using Caltalia.XF.Extensions;
using Caltalia.XF.Helpers;
using Caltalia.XF.Pages;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
    public class ClassPickerPage : CaltaliaPage, IClassPickerPage
    {
        private IClassPickerPageModel _model;
        private IMessagingHelper _messagingHelper;
        
        public ClassPickerPage(IClassPickerPageModel model, IMessagingHelper messagingHelper) : base(messagingHelper)
        {
            // The model is the binding context, so the Classes, SelectedClass and Name bindings
            // below resolve against it.
            BindingContext = _model = model;
            _messagingHelper = messagingHelper;
            NavigationPage.SetHasNavigationBar(this, true);
            Title = "Class".T();
            Build();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (Parent != null)
            {
                // LoadAsync is awaited on the UI thread, so the list binding updates there.
                // Detaching from the parent unsubscribes the model instead.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _model.LoadAsync();
                });
            }
            else
            {
                _model.Unsubscribe();
            }
        }

        public IGroupModel Class
        {
            // Set-only; throws InvalidCastException if the value is an IGroupModel that is not a
            // GroupModel.
            set => _model.SelectedClass = (GroupModel)value;
        }

        void Build()
        {
            Content = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                HasUnevenRows = true,
                Footer = new StackLayout()
            }.ItemsSourceBinding("Classes", null)
            .SelectedItemBinding("SelectedClass", null)
                .AddItemSelected(async (sender, args) =>
                {
                    // Passes the model's SelectedClass, which the SelectedClass binding updates,
                    // rather than args.SelectedItem, and then pops back to the previous page.
                    ClassSelectedCallback?.Invoke(_model.SelectedClass);
                    await Navigation.PopAsync();
                })
            .ItemTemplate(() =>
            {
                // With RecycleElement, cells are reused, so each row's text comes only from the
                // Name binding of its current item.
                return new CaltaliaViewCell().View(new Label().Margin(10).HorizontalOptions(LayoutOptions.Start).HorizontalTextAlignment(TextAlignment.Start).TextBinding("Name", null));
            });
        }

        /// <summary>
        /// Optional; when it is null, picking a class only pops the page.
        /// </summary>
        public Action<GroupModel> ClassSelectedCallback { get; set; }
    }
}
