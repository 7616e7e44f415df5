using Caltalia.Core.ViewModels;
using Xamarin.Forms;

namespace Caltalia.XF.ViewModels
{
    /// <summary>
    /// Base of the page models: property change notification plus the navigation its page hands
    /// over.
    /// </summary>
    public class BasePageModel : BaseViewModel, IBasePageModel
    {
        public INavigation Navigation { get; set; }
    }
}
