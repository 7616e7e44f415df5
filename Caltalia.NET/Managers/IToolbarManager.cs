using Xamarin.Forms;

namespace Caltalia.NET.Managers
{
    // Toolbar managers populate toolbars with items dynamically
    public interface IToolbarManager
    {
        /// <summary>
        /// Builds the toolbar and highlights the named tab.
        /// </summary>
        System.Threading.Tasks.Task<View> GetToolbar(string selectedTabName);
        /// <summary>
        /// Calls to Subscribe should be paired with Unsubscribe to avoid leaking listeners.
        /// </summary>
        void Subscribe();
        void Unsubscribe();
    }

}
