using Autofac.Core;

namespace Caltalia.Core.Helpers
{
    /// <summary>
    /// Resolves from the app's container where a dependency is needed only later, or several times.
    /// </summary>
    public interface IContainerHelper
    {
        T Resolve<T>(params Parameter[] parameters);
        bool IsRegistered<T>();
    }
}
