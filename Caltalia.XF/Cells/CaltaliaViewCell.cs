/*
 * A ViewCell extended with an Accessory setting stored on the cell.
 */
using Xamarin.Forms;

namespace Caltalia.XF.Cells
{
    public class CaltaliaViewCell : ViewCell
    {
        public CaltaliaViewCellAccessory Accessory { get; set; }
    }
}
