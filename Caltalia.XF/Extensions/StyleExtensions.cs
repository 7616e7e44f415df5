/*
 * Maps a fixed set of named text styles and modifiers to a font family, named size, colour and
 * opacity, and applies them to labels and spans through chained extension calls. A static table
 * gives each CaltaliaStyle its base attributes, chosen once per platform when the class first
 * initialises, and a second table gives the colour for each colour modifier. SetStyle copies a
 * style's base values, folds the modifiers over them in array order and then writes the result to
 * the label. The binding overload runs that static pass first and then adds bindings that swap
 * single properties at run time. Spans take only colour and underline modifiers, and a helper
 * picks black or white text for a hex background.
 */
using System;
using System.Collections.Generic;
using Caltalia.XF.Extensions;
using Xamarin.Forms;
using Fx = Xamarin.Forms;

namespace Caltalia.XF.Extensions {
    public static class StyleExtensions
    {
        /// <summary>
        /// House text colours; only primary and link colours are exposed outside this class.
        /// </summary>
        public static readonly Fx.Color PrimaryTextColor = Fx.Color.FromHex("#545b66");
        /// <summary>
        /// Secondary, error and white colours are reached only through style entries and modifiers,
        /// never directly from outside the class.
        /// </summary>
        private static readonly Fx.Color SecondaryTextColor = Fx.Color.FromHex("#979ca2");
        /// <summary>
        /// Shared by the Link and Highlight modifiers, so both give the same colour on labels; only
        /// Link also underlines, and only on spans.
        /// </summary>
        public static readonly Fx.Color LinkTextColor = Fx.Color.FromHex("#3498DB");
        private static readonly Fx.Color ErrorTextColor = Fx.Color.FromHex("#EA7063");
        /// <summary>
        /// Used both by the CaptionLight style entry and by the White modifier and binding.
        /// </summary>
        private static readonly Fx.Color WhiteTextColor = Fx.Color.FromHex("#FFFFFF");

        /// <summary>
        /// Font family strings differ per platform: Android names the font file and face, UWP the
        /// asset path and face, others the bare font name.
        /// </summary>
        private static readonly string RegularFontFamily = Xamarin.Forms.Device.RuntimePlatform == Device.Android ? "titilliumregular.ttf#Titillium-Regular" : Xamarin.Forms.Device.RuntimePlatform == Device.UWP ? "Assets/Fonts/titilliumregular.ttf#Titillium" : "Titillium-Regular";
        /// <summary>
        /// No style entry uses this family; it is reached only through the Emphasised modifier on
        /// labels or an Emphasised binding.
        /// </summary>
        private static readonly string EmphasisedFontFamily = Xamarin.Forms.Device.RuntimePlatform == Device.Android ? "titilliumsemibold.ttf#Titillium-Semibold" : Xamarin.Forms.Device.RuntimePlatform == Device.UWP ? "Assets/Fonts/titilliumsemibold.ttf#Titillium" : "Titillium-Semibold";

        /// <summary>
        /// All styles share the regular font; emphasis only swaps the family when a modifier asks
        /// for it.
        /// </summary>
        private class CaltaliaStyleAttributes
        {
            /// <summary>
            /// Kept as a NamedSize rather than points; it becomes a number only when
            /// Device.GetNamedSize resolves it against a label.
            /// </summary>
            public Xamarin.Forms.NamedSize Size { get; set; }
            public Fx.Color Color { get; set; }
            /// <summary>
            /// Multiplies the whole label, not just the text colour; Tertiary and CaptionBold use
            /// 0.6, every other entry 1.0.
            /// </summary>
            public double Opacity { get; set; }
            /// <summary>
            /// Get-only with an initialiser, so no table entry can change it and the Emphasised
            /// swap happens in SetStyle's local copy instead.
            /// </summary>
            public string FontFamily { get; } = StyleExtensions.RegularFontFamily;
        }

        /// <summary>
        /// Every CaltaliaStyle used with SetStyle must have an entry here, or the dictionary lookup
        /// throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<CaltaliaStyle, CaltaliaStyleAttributes> Attributes = new Dictionary<CaltaliaStyle, CaltaliaStyleAttributes>
        {
            { CaltaliaStyle.Header, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Large : NamedSize.Title, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.SubHeader, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Medium : Device.RuntimePlatform == Device.Android ? NamedSize.Large : NamedSize.Subtitle, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.Body, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Body, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.Secondary, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Body, Color = StyleExtensions.SecondaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.Tertiary, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Micro : NamedSize.Small, Color = StyleExtensions.PrimaryTextColor, Opacity = 0.6 } },
            { CaltaliaStyle.TertiaryOpaque, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Micro : NamedSize.Small, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.Footnote, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Body : NamedSize.Micro, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.Title, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Body, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.TitleBold, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Medium : Device.RuntimePlatform == Device.Android ? NamedSize.Large : NamedSize.Subtitle, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.SubHeading, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Medium : Device.RuntimePlatform == Device.Android ? NamedSize.Large : NamedSize.Subtitle, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.SubTitle, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Micro : NamedSize.Small, Color = StyleExtensions.SecondaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.PrimaryText, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Body, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.PrimaryTextCentered, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Body, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.SecondaryText, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Micro : NamedSize.Small, Color = StyleExtensions.SecondaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.Regular, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Body, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.Normal, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Body, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.TeacherName, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Body, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.DescriptionHeading, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Body, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.Description, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Micro : NamedSize.Small, Color = StyleExtensions.SecondaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.DescriptionText, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Small : NamedSize.Body, Color = StyleExtensions.SecondaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.Caption, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Micro : NamedSize.Small, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.CaptionBold, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Micro : NamedSize.Small, Color = StyleExtensions.PrimaryTextColor, Opacity = 0.6 } },
            { CaltaliaStyle.CaptionLight, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Micro : NamedSize.Small, Color = StyleExtensions.WhiteTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.CaptionLabel, new CaltaliaStyleAttributes { Size = Device.RuntimePlatform == Device.UWP ? NamedSize.Micro : NamedSize.Small, Color = StyleExtensions.SecondaryTextColor, Opacity = 1.0 } },
            { CaltaliaStyle.ExtraTiny, new CaltaliaStyleAttributes { Size = NamedSize.Micro, Color = StyleExtensions.PrimaryTextColor, Opacity = 1.0 } },
        };

        /// <summary>
        /// Modifiers without an entry here, such as Emphasised, leave the colour untouched.
        /// </summary>
        private static readonly Dictionary<CaltaliaStyleModifier, Fx.Color> ModifiedColors = new Dictionary<CaltaliaStyleModifier, Fx.Color>
        {
            { CaltaliaStyleModifier.Link, StyleExtensions.LinkTextColor },
            { CaltaliaStyleModifier.Error, StyleExtensions.ErrorTextColor },
            { CaltaliaStyleModifier.White, StyleExtensions.WhiteTextColor },
            { CaltaliaStyleModifier.Primary, StyleExtensions.PrimaryTextColor },
            { CaltaliaStyleModifier.Low, StyleExtensions.SecondaryTextColor },
            { CaltaliaStyleModifier.Highlight, StyleExtensions.LinkTextColor },
        };

        /// <summary>
        /// Only the modifiers-only SetStyle overload reads this; SetDefaultStyles and span
        /// modifiers read Body from the table directly, so changing it does not move them.
        /// </summary>
        private const CaltaliaStyle DefaultStyle = CaltaliaStyle.Body;

        /// <summary>
        /// Extension on a hex string; returns black text for light backgrounds and white for dark
        /// ones, by the average rule below.
        /// </summary>
        public static Fx.Color ContrastingBlackWhiteColor(this string hexColor) => ContrastingBlackWhiteColorIsBlack(hexColor) ? Fx.Color.Black : Fx.Color.White;

        /// <summary>
        /// Averages the channels on a 0 to 255 scale; a mid grey like #808080 gives about 128.0,
        /// which is not above the threshold, so white is returned.
        /// </summary>
        public static bool ContrastingBlackWhiteColorIsBlack(string hexColor)
        {
            var c = Xamarin.Forms.Color.FromHex(hexColor);
            // Colour channels come back from FromHex on a 0 to 1 scale, hence the scaling; yellow
            // #FFFF00 gives (255 + 0 + 255) / 3 = 170, so black, while pure blue #0000FF gives 85,
            // so white.
            var avg = (c.R * 255 + c.B * 255 + c.G * 255) / 3.0;
            return avg > 128.0;
        }

        /// <summary>
        /// Adds an implicit Label style using Body attributes; Add throws if the dictionary already
        /// holds a Label style under the same implicit key.
        /// </summary>
        public static void SetDefaultStyles(this Fx.ResourceDictionary resources)
        {
            // A Style built with only a target type has no key, so it is implicit and applies to
            // every Label and, through ApplyToDerivedTypes, its subclasses that have no explicit
            // style; the numeric font size is fixed here, when the style is built.
            resources.Add(new Fx.Style(typeof(Fx.Label))
            {
                ApplyToDerivedTypes = true,
                Setters =
                {
                    new Fx.Setter { Property = Fx.Label.FontFamilyProperty, Value = Attributes[CaltaliaStyle.Body].FontFamily },
                    new Fx.Setter { Property = Fx.Label.FontSizeProperty, Value = Device.GetNamedSize(Attributes[CaltaliaStyle.Body].Size, typeof(Fx.Label)) },
                    new Fx.Setter { Property = Fx.Label.TextColorProperty, Value = Attributes[CaltaliaStyle.Body].Color },
                    new Fx.Setter { Property = Fx.Label.OpacityProperty, Value = Attributes[CaltaliaStyle.Body].Opacity },
                    new Fx.Setter { Property = Fx.Label.HorizontalOptionsProperty, Value = Xamarin.Forms.LayoutOptions.Start },
                }
            });
        }

        /// <summary>
        /// Font size is resolved against the label so the named size follows the platform's size
        /// for that element.
        /// </summary>
        public static T SetStyle<T>(this T d, CaltaliaStyle s) where T : Label => d.With(label => label
                .FontFamily(Attributes[s].FontFamily)
                .FontSize(Device.GetNamedSize(Attributes[s].Size, label))
                .TextColor(Attributes[s].Color)
                .Opacity(Attributes[s].Opacity));

        /// <summary>
        /// Uses Body as the base style when only modifiers are given.
        /// </summary>
        public static T SetStyle<T>(this T d, params CaltaliaStyleModifier[] modifiers) where T : Label => d.SetStyle(DefaultStyle, modifiers);

        /// <summary>
        /// A null modifier array is accepted and gives the plain style. When several colour
        /// modifiers are given, the last one in the array wins. Bold sets bold font attributes,
        /// Heading the SubHeader size, Opacity full opacity and Align centred text; TranslateY
        /// changes nothing here, the pages set TranslationY themselves.
        /// </summary>
        public static T SetStyle<T>(this T d, CaltaliaStyle s, params CaltaliaStyleModifier[] modifiers) where T : Label => d.With(label =>
        {
            // The table entries are shared by every label, so their values are copied into locals
            // and the modifiers change only the copies.
            var fontSize = Attributes[s].Size;
            var fontFamily = Attributes[s].FontFamily;
            var color = Attributes[s].Color;
            var opacity = Attributes[s].Opacity;

            // Needed because a caller can pass null explicitly for the params array; the plain
            // style is then applied unchanged.
            if (modifiers != null)
                foreach (var m in modifiers)
                {
                    if (m == CaltaliaStyleModifier.Emphasised)
                        fontFamily = StyleExtensions.EmphasisedFontFamily;
                    if (ModifiedColors.ContainsKey(m))
                        color = ModifiedColors[m];
                    // Bold and Align write to the label straight away instead of through locals,
                    // and nothing clears them when the modifier is absent, so styling a label
                    // again without Bold keeps an earlier bold.
                    if (m == CaltaliaStyleModifier.Bold)
                        label.FontAttributes = Fx.FontAttributes.Bold;
                    // Takes the SubHeader size for the platform, for example Large on Android,
                    // Medium on UWP and Subtitle elsewhere, while keeping this style's colour and
                    // family.
                    if (m == CaltaliaStyleModifier.Heading)
                        fontSize = Attributes[CaltaliaStyle.SubHeader].Size;
                    if (m == CaltaliaStyleModifier.Opacity)
                        opacity = 1.0;
                    if (m == CaltaliaStyleModifier.Align)
                        label.HorizontalTextAlignment = label.VerticalTextAlignment = Fx.TextAlignment.Center;
                }

            // All four values are written after the loop, so for colour the last matching modifier
            // wins and the order of other modifiers does not matter.
            label
                .FontFamily(fontFamily)
                .FontSize(Device.GetNamedSize(fontSize, label))
                .TextColor(color)
                .Opacity(opacity);
        });

        /// <summary>
        /// Applies the static style first, then bindings that switch colour or font when the bound
        /// value converts to true, falling back to the base style's value otherwise.
        /// </summary>
        public static T SetStyle<T>(this T d, CaltaliaStyle s, CaltaliaStyleModifier[] modifiers = null, params Caltalia.XF.Helpers.IStyleModifierBinding[] bindings) where T : Label => d.With(label =>
        {
            // Base values are captured before the static style is applied, so a false binding
            // returns to the unmodified style, not to any static modifier.
            var fontFamily = Attributes[s].FontFamily;
            var color = Attributes[s].Color;
            var opacity = Attributes[s].Opacity;

            // The array argument matches the modifier overload in its normal form, so that
            // overload runs here and sets the static values before any binding replaces them.
            d.SetStyle(s, modifiers);

            // Several colour bindings all target TextColor, so only the last one set stays in
            // effect.
            foreach (var binding in bindings)
            {
                // Each binding resolves its property on the label's BindingContext, and
                // binding.Convert reduces the bound value to true or false; unlike on spans, Link
                // here changes only the colour and adds no underline.
                if (binding.Modifier == CaltaliaStyleModifier.Link)
                    label.SetBinding(Fx.Label.TextColorProperty, binding.PropertyName, converter: new Caltalia.XF.Helpers.PropertyConverter<object, Fx.Color>(obj => binding.Convert(obj) ? StyleExtensions.LinkTextColor : color));
                if (binding.Modifier == CaltaliaStyleModifier.Error)
                    label.SetBinding(Fx.Label.TextColorProperty, binding.PropertyName, converter: new Caltalia.XF.Helpers.PropertyConverter<object, Fx.Color>(obj => binding.Convert(obj) ? StyleExtensions.ErrorTextColor : color));
                if (binding.Modifier == CaltaliaStyleModifier.White)
                    label.SetBinding(Fx.Label.TextColorProperty, binding.PropertyName, converter: new Caltalia.XF.Helpers.PropertyConverter<object, Fx.Color>(obj => binding.Convert(obj) ? StyleExtensions.WhiteTextColor : color));
                if (binding.Modifier == CaltaliaStyleModifier.Emphasised)
                    label.SetBinding(Fx.Label.FontFamilyProperty, binding.PropertyName, converter: new Caltalia.XF.Helpers.PropertyConverter<object, string>(obj => binding.Convert(obj) ? StyleExtensions.EmphasisedFontFamily : fontFamily));
                // The colour is looked up in ModifiedColors on every conversion, so Primary and
                // Low follow that table.
                if (binding.Modifier == CaltaliaStyleModifier.Primary || binding.Modifier == CaltaliaStyleModifier.Low)
                    label.SetBinding(Fx.Label.TextColorProperty, binding.PropertyName, converter: new Caltalia.XF.Helpers.PropertyConverter<object, Fx.Color>(obj => binding.Convert(obj) ? ModifiedColors[binding.Modifier] : color));
                // A false value gives no font attributes at all, not the label's earlier ones, so
                // it also clears a bold set by a static Bold modifier.
                if (binding.Modifier == CaltaliaStyleModifier.Bold)
                    label.SetBinding(Fx.Label.FontAttributesProperty, binding.PropertyName, converter: new Caltalia.XF.Helpers.PropertyConverter<object, Fx.FontAttributes>(obj => binding.Convert(obj) ? Fx.FontAttributes.Bold : Fx.FontAttributes.None));
                if (binding.Modifier == CaltaliaStyleModifier.Opacity)
                    label.SetBinding(Fx.Label.OpacityProperty, binding.PropertyName, converter: new Caltalia.XF.Helpers.PropertyConverter<object, double>(obj => binding.Convert(obj) ? 1.0 : opacity));
                // The size is resolved against this label on every conversion, switching between
                // SubHeader and the base style's own named size.
                if (binding.Modifier == CaltaliaStyleModifier.Heading)
                    label.SetBinding(Fx.Label.FontSizeProperty, binding.PropertyName, converter: new Caltalia.XF.Helpers.PropertyConverter<object, double>(obj => Device.GetNamedSize(binding.Convert(obj) ? Attributes[CaltaliaStyle.SubHeader].Size : Attributes[s].Size, label)));
            }
        });

        /// <summary>
        /// Spans start from Body colour without underline; Link also underlines. Emphasised throws
        /// because spans cannot take the font change here.
        /// </summary>
        public static T SetStyleModifiers<T>(this T d, params CaltaliaStyleModifier[] modifiers) where T : Fx.Span => d.With(span =>
        {
            // Every call starts from no decoration and Body colour, so earlier span settings are
            // overwritten even when no modifier asks for it.
            var textDecoration = Fx.TextDecorations.None;
            var color = Attributes[CaltaliaStyle.Body].Color;
            // There is no null check here as in the label overload, so passing null explicitly
            // throws when the loop begins.
            foreach (var m in modifiers)
            {
                // Link adds underline and, through ModifiedColors, also sets the link colour;
                // Highlight gives the same colour without the underline.
                if (m == CaltaliaStyleModifier.Link)
                    textDecoration = Fx.TextDecorations.Underline;
                if (ModifiedColors.ContainsKey(m))
                    color = ModifiedColors[m];
                // The throw happens inside the loop, before the span is written below, so the span
                // keeps its previous decoration and colour.
                if (m == CaltaliaStyleModifier.Emphasised)
                    throw new NotImplementedException("Emphasised modifier not yet supported on Spans, see https://github.com/xamarin/Xamarin.Forms/issues/3901");
            }
            // Both properties are always assigned, so a call with only Link leaves the span
            // underlined in link colour and a call with no modifiers resets it to plain Body
            // colour.
            span.TextDecorations = textDecoration;
            span.TextColor = color;
        });
    }
}
