using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.XF.Builders
{
    /// <summary>
    /// Converter whose only job is to run a task when a binding converts a value.
    /// </summary>
    internal class InternalConverter : IValueConverter
    {
        public InternalConverter(Func<Task> task)
        {
            _task = task;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The incoming value is ignored, and the task is started on every conversion.
            return _task();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only usable with one-way bindings; a two-way binding writing back would throw here.
            throw new NotImplementedException();
        }

        private Func<Task> _task;
    }
}
