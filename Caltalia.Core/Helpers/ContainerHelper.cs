/*
 * Forwards resolution and registration checks to the Autofac lifetime scope it is given, so the
 * results follow that scope's registrations and instance lifetimes.
 */
using Autofac;
using Autofac.Core;

namespace Caltalia.Core.Helpers
{
    public class ContainerHelper : IContainerHelper
    {
        private readonly ILifetimeScope _scope;

        public ContainerHelper(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public T Resolve<T>(params Parameter[] parameters)
        {
            return _scope.Resolve<T>(parameters);
        }

        public bool IsRegistered<T>()
        {
            return _scope.IsRegistered<T>();
        }
    }
}
