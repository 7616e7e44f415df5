namespace Caltalia.Core.Helpers
{
    /// <summary>
    /// The fixed names and identifiers of the app that is running.
    /// </summary>
    public interface INamesAndIdentifiers
    {
        CaltaliaApp App { get; }
        string AppName { get; }
        string AppStyleName { get; }
        string AppId { get; }
        string AppGroupId { get; }
        string HelpUrl { get; }
    }
}
