using System;

namespace Caltalia.Core.Builders
{
    /// <summary>
    /// Builds a TObject by recording changes on it. The target is created here, so derived
    /// builders may call With in their constructors or replace _target with their own instance.
    /// </summary>
    public class BaseBuilder<TBuilder, TObject> where TBuilder : BaseBuilder<TBuilder, TObject>
    {
        protected TObject _target = Activator.CreateInstance<TObject>();

        protected TBuilder With(Action<TObject> action)
        {
            action(_target);
            return (TBuilder)this;
        }

        public TObject Build() => _target;
    }
}
