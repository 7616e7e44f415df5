/*
 * Declares named text styles as an enum whose members take implicit integer values from zero in
 * declaration order.
 */
namespace Caltalia.XF.Extensions
{
    /// <summary>
    /// Text styles, listed from most to least prominent.
    /// </summary>
    public enum CaltaliaStyle
    {
        // Typography Styles
        Header,
        SubHeader,
        Body,
        Secondary,
        Tertiary,
        TertiaryOpaque,
        Footnote,
        /// <summary>
        /// Title is 7; inserting a member earlier shifts this and every later value, changing any
        /// style stored as a number.
        /// </summary>
        Title,
        TitleBold,
        SubHeading,
        SubTitle,
        PrimaryText,
        PrimaryTextCentered,
        SecondaryText,
        Regular,
        Normal,
        TeacherName,
        DescriptionHeading,
        Description,
        DescriptionText,
        Caption,
        CaptionBold,
        CaptionLight,
        CaptionLabel,
        ExtraTiny
    }
}
