/*
 * Request body that carries task ids. TasksV2ApiWebHelper sends at most fifty per page, under the
 * key Ids.
 */
namespace Caltalia.NET.WebHelpers.DTO
{
    public class IdsDTO
    {
        public int[] Ids { get; set; }
    }
}
