using Caltalia.Core.ViewModels;

namespace Caltalia.NET.ViewModels.Tasks
{
    /// <summary>
    /// One enum value offered in a list, with its display name and whether it is the current
    /// choice.
    /// </summary>
    public class EnumOption<T> : BaseViewModel
    {
        private bool _selected;

        public T Value { get; set; }
        public string Name { get; set; }

        public bool Selected
        {
            get { return _selected; }
            set { DoPropertyChanged(ref _selected, value); }
        }
    }
}
