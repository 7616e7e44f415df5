using System;
using System.Globalization;
using Xamarin.Forms;

namespace Caltalia.XF.Helpers
{
    /// <summary>
    /// A value converter made from delegates. A value that is not a TIn (such as null before the
    /// binding context is set) is converted as default(TIn); without a back delegate the target
    /// value is not written back.
    /// </summary>
    public class PropertyConverter<TIn, TOut> : IValueConverter
    {
        private readonly Func<TIn, TOut> _convert;
        private readonly Func<TOut, TIn> _convertBack;

        public PropertyConverter(Func<TIn, TOut> convert, Func<TOut, TIn> convertBack = null)
        {
            _convert = convert;
            _convertBack = convertBack;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            _convert(value is TIn v ? v : default);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            _convertBack == null ? Binding.DoNothing : (object)_convertBack(value is TOut v ? v : default);
    }
}
