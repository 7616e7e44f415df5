using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.XF.Builders
{
    /// <summary>
    /// Converter whose only job is to run a task when a binding converts the value true.
    /// </summary>
    internal class InternalConverter : IValueConverter
    {
        public InternalConverter(Func<Task> task)
        {
            _task = task;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The task is started only when the bound value is true, and the value is passed on,
            // so a trigger whose Value is true matches it.
            if (value is true)
                _task();
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only usable with one-way bindings; a two-way binding writing back would throw here.
            throw new NotImplementedException();
        }

        private Func<Task> _task;
    }
}
