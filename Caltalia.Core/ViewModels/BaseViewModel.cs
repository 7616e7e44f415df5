using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Caltalia.Core.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged for the page models' bindable properties.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged for the calling property when it changed.
        /// </summary>
        protected void DoPropertyChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            DoPropertyChanged(propertyName);
        }

        protected void DoPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
