namespace Caltalia.NET.ViewModels.Tasks
{
    /// <summary>
    /// A filter group in which any number of options can be chosen; a task matches any of them.
    /// </summary>
    public class MultiSelectFilterHeaderModel : BaseFilterHeaderModel
    {
        public override bool MultiSelect => true;
    }
}
