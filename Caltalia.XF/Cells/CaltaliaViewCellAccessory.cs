/*
 * Accessory choices for a view cell; None requests no accessory.
 */
namespace Caltalia.XF.Cells
{
    public enum CaltaliaViewCellAccessory
    {
        None,
        DisclosureIndicator,
        DetailDisclosureButton,
        Checkmark,
        DetailButton
    }
}
