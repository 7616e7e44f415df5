/*
 * Pairs a style modifier with a property name and a value-to-bool conversion.
 */
using Caltalia.XF.Extensions;

namespace Caltalia.XF.Helpers
{
    public interface IStyleModifierBinding
    {
        CaltaliaStyleModifier Modifier { get; }
        string PropertyName { get; }
        bool Convert(object val);
    }
}
