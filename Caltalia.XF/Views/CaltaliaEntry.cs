using Xamarin.Forms;

namespace Caltalia.XF.Views
{
    /// <summary>
    /// The app's entry; its platform renderer may draw it in the house style.
    /// </summary>
    public class CaltaliaEntry : Entry
    {
    }
}
