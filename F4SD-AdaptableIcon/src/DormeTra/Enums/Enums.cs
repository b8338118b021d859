// The icon sets of the adaptable icon control. enumInternIcons holds the names that the program
// uses and the names that configured icon names (LORDALIX.FASD.Base.enumInternIcon) parse to.
namespace DormeTra.Enums
{
    /// <summary>
    /// Members without a value count up by one from none in declared order, so inserting a name
    /// anywhere renumbers every name after it; misc_check and Misc_Check are separate members that
    /// differ only in case.
    /// </summary>
    public enum enumInternIcons
    {
        none = 0, fasd, f4sd, f4sd_speedo, f4sd_product_logo, lock_closed, lock_closedHover, lock_open,
        lock_openHover, menuBar_copy, menuBar_details, menuBar_mail, menuBar_more, menuBar_nexThink,
        menuBar_refresh, menuBar_refresh_request, menuBar_remote, menuBar_screenShot, menuBar_search,
        menuBar_search_noResults, menuBar_settings, misc_copy_bolt, misc_chevron_left, misc_chevron_right,
        misc_chevron_mid, misc_chevron_down, misc_check, misc_computer, misc_computer_disabled, misc_dot,
        misc_directConnection, misc_functionMarker, misc_functionBolt, misc_heart, misc_play, misc_plus,
        misc_screwdriver, misc_ticket, misc_time, misc_tool, misc_user, misc_user_disabled, status_bad,
        status_danger, status_empty, status_good, status_info, style_moon, style_moonFilled, style_sun,
        style_sunFilled, window_close, window_fullscreen, window_fullscreenExit, window_minimize, window_toSlim,

        // names the program sets in code
        AB_ClosedPadlock, AB_OpenPadlock, ActivityType_Ticket, Arrow_Right_A2_16x26, Badge_Assigned_to_Rule,
        DarkModeIconBlack, DarkModeIconWhite, Error, ErrorFilledWarning, InformationCircle, InformationFilled,
        LightModeIconBlack, LightModeIconWhite, LockClosed, LockOpen, Magnifier, Misc_Check, MonitorDefault,
        Monitor_Connect, MoonColoredFlat, MoonFlat, Ok, Plus, Settings, SunColoredFlat, SunFlat, Toggle,
        Toggle_Close, Undefined, close, copyLarge, external, externallink, historyCritical, historyInfo,
        historyLoading, historySucceded, historyWarning, pinLocked, pinUnlocked, startGauge, success
    }

    /// <summary>
    /// Has no empty member, so its default is partyPopper; the revision status converter uses a
    /// nullable enumInternGif to show no gif.
    /// </summary>
    public enum enumInternGif { partyPopper, loadingSpinner, loadingPoints }

    public enum enumCountryCode { DE, GB }

    /// <summary>
    /// intern is 0 and so the default kind, as DE is for enumCountryCode.
    /// </summary>
    public enum enumIconTypes { intern, material, gif, flag }
}
