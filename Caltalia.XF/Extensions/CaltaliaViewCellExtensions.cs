using Xamarin.Forms;
using Caltalia.XF.Cells;
namespace Caltalia.XF.Extensions {
	/// <summary>
	/// Chainable accessory setter for CaltaliaViewCell.
	/// </summary>
	public static class CaltaliaViewCellExtensions {
		public static T Accessory<T>(this T d, CaltaliaViewCellAccessory v) where T : CaltaliaViewCell { return d.With(a => { a.Accessory = v; }); }
	}
}
