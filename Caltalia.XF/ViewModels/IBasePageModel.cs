/*
 * Page model contract carrying a settable INavigation for navigating from the model.
 */
using Xamarin.Forms;

namespace Caltalia.XF.ViewModels
{
    public interface IBasePageModel
    {
        INavigation Navigation { get; set; }
    }
}
