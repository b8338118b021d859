/*
 * The program's own enumerations: highlight colours of health card values, the display state of
 * actions, the presentation styles of data history title rows, the kinds of ui settings, the app
 * colour modes and the M42 logon options.
 */

namespace FasdDesktopUi.Basics.Enums
{
    /// <summary>
    /// Summaries take the numerically greatest colour, so the order runs from no highlight to the
    /// most severe one.
    /// </summary>
    public enum enumHighlightColor
    {
        none,
        blue,
        green,
        orange,
        red
    }

    public enum enumActionDisplayType
    {
        enabled,
        disabled,
        hidden
    }

    public enum enumHistoryTitleType
    {
        value,
        subValue,
        mainvalue,
        mainsum,
        aggregate
    }

    public enum enumUiSettingType
    {
        SelectedLanguage,
        ColorMode,
        SlimPageZoom,
        DetailsPageZoom,
        SmallViewPosition,
        FavouriteBarPosition,
        SkipNotDocumentedDialog
    }

    public enum enumAppColorMode
    {
        LightMode,
        DarkMode
    }

    /// <summary>
    /// A missing setting is passthrough, as the M42 settings page shows it.
    /// </summary>
    public enum enumM42AuthenticationMethod
    {
        passthrough,
        basic,
        token,
        forms
    }

    /// <summary>
    /// A missing setting is auto: the M42 logon runs when the user info asks for it (useRequired).
    /// </summary>
    public enum enumM42AuthenticationControl
    {
        auto,
        useRequired = auto,
        never,
        always
    }
}
