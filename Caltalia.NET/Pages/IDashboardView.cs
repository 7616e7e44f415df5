/*
 * Exposes dockable views keyed by integer, a container layout, asynchronous loading and
 * unsubscription.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.NET.Pages
{
    public interface IDashboardView
    {
        Dictionary<int, View> DockableViews { get; }
        Layout<View> ContainerView { get; }
        Task LoadAsync();
        void Unsubscribe();
    }
}
