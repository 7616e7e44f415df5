using System.Collections.Generic;
using System.Threading.Tasks;

namespace Caltalia.NET.ViewModels
{
    // Toolbar models provide the data for each toolbar item
    public interface IToolbarModel
    {
        /// <summary>
        /// Builds the item models in the order they should be shown.
        /// </summary>
        Task<List<ToolbarItemModel>> GetToolbarItemModels();
        /// <summary>
        /// Calls to Subscribe should be paired with Unsubscribe.
        /// </summary>
        void Subscribe();
        void Unsubscribe();
    }
}
