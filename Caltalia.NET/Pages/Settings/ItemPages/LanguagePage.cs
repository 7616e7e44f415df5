/*
 * Shows the model's languages as a list of rows, each bound to a CultureInfo. Each row shows the
 * native name with a capitalised first letter, the English name in parentheses when it differs,
 * and a marker on the model's SelectedLanguage. Choosing a row asks for confirmation, then logs
 * the culture, sets it through the resource helper and restarts the app. The model is stored
 * before Build runs because the marker's converter reads it.
 */
using Caltalia.NET.Helpers;
using Caltalia.XF.Extensions;
using Caltalia.NET.Pages.Settings.ItemPageModels;
using Xamarin.Forms;
using Caltalia.NET.Resx;
using System;
using Caltalia.XF.Pages;
using Caltalia.XF.Helpers;
using static Caltalia.XF.Extensions.StyleExtensions;
using static Caltalia.XF.Extensions.ViewCellExtensions;
using Caltalia.XF.Cells;
using System.Globalization;

namespace Caltalia.NET.Pages.Settings.ItemPages
{
    public class LanguagePage : CaltaliaPage, ILanguagePage
    {
        /// <summary>
        /// Supplies Languages for the list and SelectedLanguage for the marker. SelectedLanguage
        /// must be non-null once rows bind, because the converter dereferences it for every row.
        /// </summary>
        private ILanguagePageModel _model;
        private IResourceHelper _resourceHelper;
        private Core.Helpers.ILog _log;

        public LanguagePage(ILanguagePageModel model, IResourceHelper resourceHelper, IMessagingHelper messagingHelper, Core.Helpers.ILog log) : base(messagingHelper)
        {
            NavigationPage.SetHasNavigationBar(this, true);
            // The page binds to the model so that the ListView's Languages binding resolves
            // against it.
            BindingContext = _model = model;

            Title = "Language".T();

            _resourceHelper = resourceHelper;
            _log = log;

            Build();
        }

        private void Build()
        {
            // Each row binds to the CultureInfo itself; the marker label is shown only when its
            // NativeName equals that of the model's SelectedLanguage. A row's bindings first run
            // before its culture is set, with null.
            Content = new ListView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                SeparatorVisibility = SeparatorVisibility.None,
                Footer = new StackLayout(),
            }
            // ItemsSource
            .ItemsSourceBinding(nameof(_model.Languages))
            .AddItemSelected(async (sender, args) =>
            {
                // Clearing SelectedItem below raises this event again with null, and this check
                // ends that second pass.
                if (args.SelectedItem != null)
                {
                    var culture = args.SelectedItem as CultureInfo;
                    // The page is kept (single instance): cleared so the row can be chosen again.
                    (sender as ListView).SelectedItem = null;

                    if (await DisplayAlert("Change Language".T(),
                                           string.Format("Are you sure you want to change language to {0}?".T(), culture.NativeName),
                                           "OK".T(),
                                           "Cancel".T()))
                    {
                        // Only a confirmed OK reaches this point; Cancel leaves the culture and
                        // the app untouched.
                        _log.I(culture);

                        _resourceHelper.SetCulture(culture);

                        // The culture is set before the restart is awaited, so the change is
                        // already stored through the resource helper when the restart begins.
                        await (App.Current as IApp).RestartApp();
                    }
                }
            })
            .ItemTemplate(
                    () => new CaltaliaViewCell().View(new StackLayout
                    {
                        Spacing = 0,
                    }
                    .AutomationIdBinding(".", new XF.Helpers.PropertyConverter<CultureInfo, string>(i => i?.Name))
                    .AddChild(new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                    }
                    .AddChild(new Label()
                        .TextBinding(".", new XF.Helpers.PropertyConverter<CultureInfo, string>(UppercaseFirstLetter)))
                    .AddChild(new Label()
                        .TextBinding(".", new XF.Helpers.PropertyConverter<CultureInfo, string>(GetEnglishName)))
                    .AddChild(new Label()
                        .SetStyle(CaltaliaStyle.ExtraTiny, CaltaliaStyleModifier.Bold)
                        .HorizontalOptions(LayoutOptions.EndAndExpand)
                        .VerticalOptions(LayoutOptions.Center)
                        .TranslationY(-2)
                        .TranslationX(Device.RuntimePlatform == Device.UWP ? 2 : 0)
                        .Rotation(Device.RuntimePlatform == Device.UWP ? 45 : -45)
                        .RotationY(180)
                        .Text("L")
                        .IsVisibleBinding("NativeName", new XF.Helpers.PropertyConverter<string, bool>(s => _model.SelectedLanguage.NativeName.Equals(s))))
                    .Margin(20, 10))));
        }

        /// <summary>
        /// Returns "" for a null culture, which happens on a row's first binding pass, and for an
        /// empty name. Otherwise the first character is upper-cased with the current culture's
        /// rules, so "español" becomes "Español".
        /// </summary>
        private string UppercaseFirstLetter(CultureInfo culture)
        {
            if (string.IsNullOrEmpty(culture?.NativeName))
            {
                return "";
            }

            return string.Format("{0}{1}", char.ToUpper(culture.NativeName[0]), culture.NativeName.Substring(1));
        }

        /// <summary>
        /// A null culture makes both sides null and equal, so it returns "" and never reaches the
        /// dereference. For "Deutsch" and "German" it returns "(German)", for "Chinese
        /// (Simplified)" it returns "(Chinese Simplified)", and English itself gives "".
        /// </summary>
        private string GetEnglishName(CultureInfo culture)
        {
            if (culture?.NativeName == culture?.EnglishName)
            {
                return "";
            }
            return "(" + culture.EnglishName.Replace("(Simplified)", "Simplified") + ")";
        }
    }
}
