using System;
using Caltalia.Core.ViewModels;

namespace Caltalia.NET.ViewModels
{
    /// <summary>
    /// One toolbar button: what a tap does, its title, icon and badge counter. Items start enabled
    /// and visible; the toolbar manager hides those that do not fit.
    /// </summary>
    public class ToolbarItemModel : BaseViewModel
    {
        private string _title;
        private string _icon;
        private bool _enabled = true;
        private bool _visible = true;
        private int _counter;

        public ToolbarItemModel()
        {
        }

        public ToolbarItemModel(Action action)
        {
            Action = action;
        }

        public Action Action { get; set; }

        public string Title
        {
            get { return _title; }
            set { DoPropertyChanged(ref _title, value); }
        }

        public string Icon
        {
            get { return _icon; }
            set { DoPropertyChanged(ref _icon, value); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { DoPropertyChanged(ref _enabled, value); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { DoPropertyChanged(ref _visible, value); }
        }

        /// <summary>
        /// The number shown on the badge; no badge shows at 0.
        /// </summary>
        public int Counter
        {
            get { return _counter; }
            set { DoPropertyChanged(ref _counter, value); }
        }
    }
}
