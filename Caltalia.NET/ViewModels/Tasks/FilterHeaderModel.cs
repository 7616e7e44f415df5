namespace Caltalia.NET.ViewModels.Tasks
{
    /// <summary>
    /// A filter group in which one option at most is chosen.
    /// </summary>
    public class FilterHeaderModel : BaseFilterHeaderModel
    {
        public override bool MultiSelect => false;
    }
}
