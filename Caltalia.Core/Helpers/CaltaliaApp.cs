namespace Caltalia.Core.Helpers
{
    /// <summary>
    /// The apps built from the shared code.
    /// </summary>
    public enum CaltaliaApp
    {
        Caltalia,
        Parent,
        Staff
    }
}
