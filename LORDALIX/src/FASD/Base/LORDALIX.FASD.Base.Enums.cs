/*
 * Defines the value sets shared by the FASD base code and the cockpit communication layer. Many
 * enums give several names to one number. An alias and its target compare equal and parse to the
 * same value, and they cannot be told apart once converted, so turning such a value back into text
 * may give any of its names. Implicitly numbered members count up from the member before them.
 */
namespace LORDALIX.FASD.Base
{
    /// <summary>
    /// StaticData is the same value as Static (1), so a switch cannot have separate cases for both.
    /// </summary>
    public enum eDataHistoryTableType { Unknown = 0, Static = 1, History = 2, Events = 3, HistoryEvents = 4, Selection = 5, StaticData = Static };

    public enum enumAccountType { unknow = 0, AD = 1, Azure = 2, Local = 3 };
    public enum enumAdditionalAuthentication { unknown = 0, M42WinLogon = 1, M42 = M42WinLogon };
    /// <summary>
    /// text, PlainText and UNICODE are all 1, and html, Html, HTML and RichText are all 2. Parsing
    /// any of these spellings, in any case, lands on one of just two values.
    /// </summary>
    public enum enumCopyContentFormat { Unknown = 0, UNICODE = 1, HTML = 2, text = UNICODE, PlainText = UNICODE, html = HTML, Html = HTML, RichText = HTML };
    /// <summary>
    /// Unknown is -1, so default(enumF4sdSearchResultClass) is Computer (0), not Unknown. Device,
    /// Asset and ComputerAsset are also 0, while Misc stands alone at 4.
    /// </summary>
    public enum enumF4sdSearchResultClass { Unknown = -1, Computer = 0, User = 1, Phone = 2, Ticket = 3, Device = Computer, TicketSummary = Ticket, computer = Computer, user = User, phone = Phone, Asset = Computer, ComputerAsset = Computer, ITSM = Ticket, Misc = 4 };
    public enum enumF4sdSearchResultStatus { Unknown = -1, Inactive = 0, Active = 1, Allowed = Active };
    public enum enumFasdCharCaseType { none = 0, lower, upper};
    public enum enumFasdConfigurationType { unknown = 0, commonIcons, menuSections, quickActions, copyTemplates, healthCard, HealthCard = healthCard, MenuSection = menuSections, QuickAction = quickActions, CopyTemplate = copyTemplates };
    /// <summary>
    /// Most aliases, including SHOW_HEALTH_CARD_HEADER, resolve to Computer (1), and Email resolves
    /// to User (2). client_desktop adds 4, and the default value is Main (0).
    /// </summary>
    public enum enumFasdInformationClass { Unknown = -1, Main = 0, Computer = 1, User = 2, Ticket = 3, DeviceConfigurations = Computer, DeviceAccount = User, ConfigurationItem = Computer, enumFasdInformationClass_Technical = Computer, ComputerName = Computer, Device = Computer, device = Computer, ComputerAsset = Computer, SHOW_HEALTH_CARD_HEADER = Computer, DataInformation = Computer, ActionInformation = User, Email = User, user = User, TicketNo = Ticket, client_desktop = 4 }
    public enum enumFasdValueType { Unknown = 0, STRING = 1, GUID = 2, INT = 3, BIGINT = 4, FLOAT = 5, DATETIME = 6, VERSION = 7, MD5 = 8, SID = 9, IPV4 = 10, IPV6 = 11, TEXT=12, BOOLEAN = 13, AUTOID = 255 };
    /// <summary>
    /// Primary names count from STRING 0 to MEGA_HERTZ 19, so BYTES is 17 and PERCENT100 is 3. Days
    /// is DURATION_DAY_SINCE_NOW (15), not DURATION_DAY (9), and Duration is DURATION_HOUR (10).
    /// </summary>
    public enum enumHealthCardDisplayTypes { STRING = 0, INTEGER, PERCENT, PERCENT100, PERCENT1000, TIME, DATE, DATE_CALC, DATETIME, DURATION_DAY, DURATION_HOUR, DURATION_MINUTE, DURATION_SECOND, DURATION_MILLI, DURATION_MICRO, DURATION_DAY_SINCE_NOW, BITS_PERSECOND, BYTES, HERTZ, MEGA_HERTZ, GB = BYTES, None = STRING, Value = STRING, Integer = INTEGER, Number = INTEGER, Percent = PERCENT, Percent0 = PERCENT, Percent2 = PERCENT100, Percent3 = PERCENT1000, Time = TIME, Date = DATE, date = DATE, DateMinusDays = DATE_CALC, DateTime = DATETIME, DateAndTime = DATETIME, Days = DURATION_DAY_SINCE_NOW, Duration = DURATION_HOUR, Millisec = DURATION_MILLI, Microsec = DURATION_MICRO, NetworkBandwidth = BITS_PERSECOND, Bytes = BYTES, ByteData = BYTES, Hertz = HERTZ, MegaHertz = MEGA_HERTZ, CountSimple = 100, CountDetailed = 101 };
    public enum enumHealthCardStateLevel { None=0, Ok, Warning, Error, Info, Neutral = None, OK = Ok, WARN = Warning, Yellow = Warning, Bad = Error, Information = Info }
    public enum enumQuickActionExecutionType { Undefined=0, LocalScript=1, RemoteScript=2, ExternalApplication=3 }
    public enum enumQuickActionResultType { Undefined=0, Information=1, Repair=2, ExternalApplication=3 }
    /// <summary>
    /// Implicit values are New 1, InProgress 2, OnHold 3 and Closed 4. Open equals InProgress but
    /// TicketOpen equals New.
    /// </summary>
    public enum enumTicketStatus { Unknown = 0, New, InProgress, OnHold, Closed, Open = InProgress, TicketOpen = New, ProcessingStarted = InProgress, TicketOnHold = OnHold, TicketClosed = Closed, AwaitingResponse = 5 };
    /// <summary>
    /// OnHold here is 2, but in enumTicketStatus it is 3, so casting between the two by number does
    /// not keep member names.
    /// </summary>
    public enum enumCloseCaseTicketStatus { Close = 0, Save = 1, OnHold = 2, Forward = 3, EndingTicket = Close, SaveTicket = Save, ReminderTicket = OnHold };

    /// <summary>
    /// Values are consecutive indices, not weight numbers: Light is 3 and Bold is 9.
    /// </summary>
    public enum enumFontWeights { Thin = 0, ExtraLight = 1, UltraLight = 2, Light = 3, Normal = 4, Regular = 5, Medium = 6, DemiBold = 7, SemiBold = 8, Bold = 9, ExtraBold = 10, UltraBold = 11, Black = 12, Heavy = 13, ExtraBlack = 14, UltraBlack = 15 }
    /// <summary>
    /// Numbered from none 0 in declaration order, so inserting or moving an icon shifts every later
    /// value.
    /// </summary>
    public enum enumInternIcon { none=0, fasd, f4sd, f4sd_speedo, f4sd_product_logo, lock_closed, lock_closedHover, lock_open, lock_openHover, 
      menuBar_copy, menuBar_details, menuBar_mail, menuBar_more, menuBar_nexThink, menuBar_refresh, menuBar_refresh_request, menuBar_remote, menuBar_screenShot, menuBar_search, menuBar_search_noResults, menuBar_settings,
      misc_copy_bolt, misc_chevron_left, misc_chevron_right, misc_chevron_mid, misc_chevron_down, misc_check, misc_computer,misc_computer_disabled, misc_dot, misc_directConnection, misc_functionMarker, misc_functionBolt, misc_heart, misc_play, misc_plus, misc_screwdriver, misc_ticket, misc_time, misc_tool, misc_user, misc_user_disabled, 
      status_bad, status_danger, status_empty, status_good, status_info, style_moon, style_moonFilled, style_sun, style_sunFilled, 
      window_close, window_fullscreen, window_fullscreenExit, window_minimize, window_toSlim   
    }
    /// <summary>
    /// intern 0, material 1, byImage 2, gif 3, with None pinned at -1; Mdi, for example, is 1.
    /// </summary>
    public enum enumIconType { intern=0, material, byImage, gif, MaterialDesign = material, F4SD = intern, Intern = intern, Internal = intern, InternalIcon = intern, AdaptableIcon = intern, MdlFontAvailable = intern, Material = material, MaterialIcon = material, Mdi = material, Custom = byImage, InternalGif = gif, None = -1 };

    public enum enumOrientation { Horizontal = 0, Vertical }
}

namespace LORDALIX.FASD.Cockpit.Communication
{
    public enum enumActualizeStatus { unknown = 0, successfull, failed, actualized = successfull, Undefined = unknown, ExternalCallFailed = failed }
    /// <summary>
    /// Counts from unknown 0 to connected 4, and noEndpoint is 5 with no alias.
    /// </summary>
    public enum enumConnectionStatus { unknown = 0, serverNotFound, serverResponseError, incompatibleServerVersion, connected, ConnectionOk = connected, noConnection = serverNotFound, error = serverResponseError, incompatibleVersion = incompatibleServerVersion, Connected = connected, noEndpoint = 5 }
    /// <summary>
    /// The default value 0 is NotExecuted (idle), not Unknown (-1). The running states count 1 to
    /// 5.
    /// </summary>
    public enum enumQuickActionStatus { Unknown = -1, ConnectingToClient = 1, WaitingForUserAcceptance = 2, Running = 3, Finished = 4, Cancelled = 5, NotExecuted = 0, unknown = Unknown, connectionToClientInProgress = ConnectingToClient, waitingForUserAcceptance = WaitingForUserAcceptance, processingInProgress = Running, idle = NotExecuted, invalidTask = 6 }
}
