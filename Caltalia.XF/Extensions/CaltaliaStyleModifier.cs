namespace Caltalia.XF.Extensions
{
    /// <summary>
    /// Modifiers layered over a CaltaliaStyle rather than used on their own.
    /// </summary>
    public enum CaltaliaStyleModifier
    {
        // Typography Style Modifiers
        Link,
        Error,
        White,
        Emphasised,
        Bold,
        Primary,
        Low,
        Highlight,
        Heading,
        Opacity,
        Align,
        TranslateY,
    }
}
