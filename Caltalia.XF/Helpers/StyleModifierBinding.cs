using System;
using Caltalia.XF.Extensions;

namespace Caltalia.XF.Helpers
{
    /// <summary>
    /// Applies Modifier while the bound value of PropertyName passes the condition. A value that
    /// is not a T (such as null before the binding context is set) is tested as default(T).
    /// </summary>
    public class StyleModifierBinding<T> : IStyleModifierBinding
    {
        private readonly Func<T, bool> _condition;

        public StyleModifierBinding(CaltaliaStyleModifier modifier, string propertyName, Func<T, bool> condition)
        {
            Modifier = modifier;
            PropertyName = propertyName;
            _condition = condition;
        }

        public CaltaliaStyleModifier Modifier { get; }
        public string PropertyName { get; }

        public bool Convert(object val) => _condition(val is T v ? v : default);
    }
}
