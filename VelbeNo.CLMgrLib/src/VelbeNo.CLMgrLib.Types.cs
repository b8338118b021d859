/*
 * The types that the interop declarations of this folder use and no file of it defines: the coclass
 * interfaces, the interfaces that only the coclass classes name, the _Event interfaces with their
 * delegates, and the structs and enums named in signatures.
 * A struct name that the files use for a layout another file declares under its type library name
 * (the Pub* structs, the structs in CLMgrLib.cs and CLMgr_lib.cs) is an alias of that struct, as a
 * type library typedef is. Where no file gives a layout, a type library GUID or the split of a
 * coclass's member list into interfaces, the type is declared in the plainest form that lets the
 * declarations compile: such interfaces carry no ComImport/Guid and no members, and the structs and
 * enums stay empty; the product calls none of them.
 */
global using __MIDL___MIDL_itf_CLMgr_0002_0178_0012 = VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0003;
global using CLMgrLineDetails = VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0001;
global using PubCLMgrLineDetails = VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0001;
global using CLMgrLineDetailsEx = VelbeNo.CLMgrLib.__MIDL___MIDL_itf_CLMgr_0000_0000_0006;
global using PubCLMgrLineDetailsEx = VelbeNo.CLMgrLib.CLMgrLineDetailsEx3;
global using PubCLMgrLineDetailsEx2 = VelbeNo.CLMgrLib.CLMgrLineDetailsEx4;
global using CLMgrCallDetails = VelbeNo.CLMgrLib.PubCLMgrCallDetails;
global using CLMgrCallDetailsEx = VelbeNo.CLMgrLib.PubCLMgrCallDetailsEx;
global using CLMgrCallDetailsEx3 = VelbeNo.CLMgrLib.PubCLMgrCallDetailsEx;
global using CLMgrGroupNotificationDetails = VelbeNo.CLMgrLib.PubCLMgrGroupNotificationDetails;
global using CLMgrCallbackOnBusyNotifyDetails = VelbeNo.CLMgrLib.PubCLMgrCallbackOnBusyNotifyDetails;
global using CLMgrChatMsg = VelbeNo.CLMgrLib.PubCLMgrChatMsg;
global using CLMgrChatMsgAck = VelbeNo.CLMgrLib.PubCLMgrChatMsgAck;
// No file gives the fields of these two extensions: they stand for the base layout.
global using CLMgrGroupNotificationDetailsEx = VelbeNo.CLMgrLib.PubCLMgrGroupNotificationDetails;
global using CLMgrSoundDeviceDescriptionEx = VelbeNo.CLMgrLib.CLMgrSoundDeviceDescription;

namespace VelbeNo.CLMgrLib
{
    using System.Collections;
    using System.Runtime.InteropServices;

    // Coclass interfaces: each carries the GUID of its class's default interface.

    [ComImport, Guid("F8E5536B-4C00-11D3-80BC-00105A653379"), CoClass(typeof(ClientLineMgrClass))]
    public interface ClientLineMgr : IClientLineMgrDisp, IClientLineMgrEventsDisp_Event { }

    [ComImport, Guid("F8E5536C-4C00-11D3-80BC-00105A653379"), CoClass(typeof(ClientLineClass))]
    public interface ClientLine : IClientLineDisp { }

    [ComImport, Guid("F8E552F6-4C00-11D3-80BC-00105A653379"), CoClass(typeof(TapiClientLineMgrClass))]
    public interface TapiClientLineMgr : IClientLineMgr2 { }

    [ComImport, Guid("F8E555EF-4C00-11D3-80BC-00105A653379"), CoClass(typeof(VideoLinkClass))]
    public interface VideoLink : IVideoLink, IVideoLinkEvents_Event { }

    [ComImport, Guid("F8E555EC-4C00-11D3-80BC-00105A653379"), CoClass(typeof(VideoSessionClass))]
    public interface VideoSession : IVideoSession, IVideoSessionEvents_Event { }

    [ComImport, Guid("F8E554EA-4C00-11D3-80BC-00105A653379"), CoClass(typeof(CallerCollectionClass))]
    public interface CallerCollection : ICallerCollection { }

    [ComImport, Guid("F8E55586-4C00-11D3-80BC-00105A653379"), CoClass(typeof(ChatClientListClass))]
    public interface ChatClientList : IChatClientList, IChatClientListEvents_Event { }

    [ComImport, Guid("F8E55588-4C00-11D3-80BC-00105A653379"), CoClass(typeof(ChatClientClass))]
    public interface ChatClient : IChatClient, IChatClientEvents_Event { }

    [ComImport, Guid("F8E553E2-4C00-11D3-80BC-00105A653379"), CoClass(typeof(ClCallHistCollectionClass))]
    public interface ClCallHistCollection : IClCallHistCollectionDisp { }

    [ComImport, Guid("F8E55531-4C00-11D3-80BC-00105A653379"), CoClass(typeof(FileEntryCollectionClass))]
    public interface FileEntryCollection : IFileEntryCollection { }

    [ComImport, Guid("F8E55598-4C00-11D3-80BC-00105A653379"), CoClass(typeof(LoggedInDevicesCollectionClass))]
    public interface LoggedInDevicesCollection : ILoggedInDevicesCollection { }

    [ComImport, Guid("F8E55543-4C00-11D3-80BC-00105A653379"), CoClass(typeof(NameNumberSearchResultCollectionClass))]
    public interface NameNumberSearchResultCollection : INameNumberSearchResultCollection { }

    // No file gives the GUIDs of the default interfaces of these three classes.
    public interface ClientLineMgrQA : IClientLineMgrQA { }

    public interface ClientNumberCollection : IClientNumberCollection { }

    public interface CollaborationLink : ICollaborationLink, ICollaborationLinkEvents_Event { }

    // Interfaces that only the coclass classes name; the classes hold their members.
    public interface IClientLineMgrQA { }
    public interface IClientNumberCollection : IEnumerable { }
    public interface ICollaborationLink { }
    public interface IClientLineMgrEx8 { }
    public interface IClientLineMgrEx9 { }
    public interface IClientLineMgrPub { }
    public interface IClientLineMgrPub2 { }
    public interface IClientLineMgrPub3 { }
    public interface IClientLineMgrPub4 { }
    public interface IClientLineMgrPub5 { }
    public interface IClientLineMgrPub6 { }
    public interface IClientLineMgrPub7 { }
    public interface IClientLineMgrPub8 { }
    public interface IClientLineMgrPub9 { }
    public interface IClientPresenceInformation { }
    public interface IClientLinePub { }
    public interface IClientLinePub2 { }
    public interface IClientLinePub3 { }
    public interface IClientLinePub4 { }

    // Source (event) interfaces; the GUIDs are the ones their event providers in Interop.cs look up.

    [ComImport, Guid("F8E55622-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IClientPresenceInformationEvents
    {
        void OnSubscribedUserPresenceStateChanged([In] int hr, [In] int ePresenceStateChangeType, [In] [MarshalAs(UnmanagedType.BStr)] string bstrResourceList, [In] int lStateLength, [In] [MarshalAs(UnmanagedType.BStr)] string pszPresenceState);
    }

    [ComImport, Guid("EF4208F0-BE8F-4D5A-8C73-30FF4385D1C5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICollaborationLinkEvents
    {
        void OnInvitation([In] [MarshalAs(UnmanagedType.BStr)] string bstrGUID, [In] [MarshalAs(UnmanagedType.BStr)] string bstrCallerAlias, [In] [MarshalAs(UnmanagedType.BStr)] string bstrCallerURI);
        void OnACK([In] [ComAliasName("VelbeNo.CLMgrLib.COLLABORATIONMSGTYPE")] COLLABORATIONMSGTYPE collaborationType, [In] [MarshalAs(UnmanagedType.BStr)] string bstrGUID, [In] [MarshalAs(UnmanagedType.BStr)] string bstrURL, [In] [MarshalAs(UnmanagedType.BStr)] string bstrPageName);
    }

    [ComVisible(false)]
    public delegate void IClientPresenceInformationEvents_OnSubscribedUserPresenceStateChangedEventHandler([In] int hr, [In] int ePresenceStateChangeType, [In] [MarshalAs(UnmanagedType.BStr)] string bstrResourceList, [In] int lStateLength, [In] [MarshalAs(UnmanagedType.BStr)] string pszPresenceState);

    [ComVisible(false)]
    public delegate void ICollaborationLinkEvents_OnInvitationEventHandler([In] [MarshalAs(UnmanagedType.BStr)] string bstrGUID, [In] [MarshalAs(UnmanagedType.BStr)] string bstrCallerAlias, [In] [MarshalAs(UnmanagedType.BStr)] string bstrCallerURI);

    [ComVisible(false)]
    public delegate void ICollaborationLinkEvents_OnACKEventHandler([In] [ComAliasName("VelbeNo.CLMgrLib.COLLABORATIONMSGTYPE")] COLLABORATIONMSGTYPE collaborationType, [In] [MarshalAs(UnmanagedType.BStr)] string bstrGUID, [In] [MarshalAs(UnmanagedType.BStr)] string bstrURL, [In] [MarshalAs(UnmanagedType.BStr)] string bstrPageName);

    // _Event interfaces: managed code subscribes with +=, and the event provider named in
    // ComEventInterface connects each handler to the COM object's connection point.

    [ComEventInterface(typeof(IClientLineMgrEventsDisp), typeof(IClientLineMgrEventsDisp_EventProvider)), ComVisible(false)]
    public interface IClientLineMgrEventsDisp_Event
    {
        event IClientLineMgrEventsDisp_DispOnLineMgrNotificationEventHandler DispOnLineMgrNotification;
    }

    [ComEventInterface(typeof(IClientLineMgrEventsPub), typeof(IClientLineMgrEventsPub_EventProvider)), ComVisible(false)]
    public interface IClientLineMgrEventsPub_Event
    {
        event IClientLineMgrEventsPub_PubOnLineMgrNotificationEventHandler PubOnLineMgrNotification;
    }

    [ComEventInterface(typeof(IClientPresenceInformationEvents), typeof(IClientPresenceInformationEvents_EventProvider)), ComVisible(false)]
    public interface IClientPresenceInformationEvents_Event
    {
        event IClientPresenceInformationEvents_OnSubscribedUserPresenceStateChangedEventHandler OnSubscribedUserPresenceStateChanged;
    }

    [ComEventInterface(typeof(IChatClientEvents), typeof(IChatClientEvents_EventProvider)), ComVisible(false)]
    public interface IChatClientEvents_Event
    {
        event IChatClientEvents_MsgEventEventHandler MsgEvent;
    }

    [ComEventInterface(typeof(IChatClientListEvents), typeof(IChatClientListEvents_EventProvider)), ComVisible(false)]
    public interface IChatClientListEvents_Event
    {
        event IChatClientListEvents_MsgEventEventHandler MsgEvent;
    }

    [ComEventInterface(typeof(ICollaborationLinkEvents), typeof(ICollaborationLinkEvents_EventProvider)), ComVisible(false)]
    public interface ICollaborationLinkEvents_Event
    {
        event ICollaborationLinkEvents_OnInvitationEventHandler OnInvitation;
        event ICollaborationLinkEvents_OnACKEventHandler OnACK;
    }

    // The files hold no event provider for the two video source interfaces.
    [ComVisible(false)]
    public interface IVideoLinkEvents_Event
    {
        event IVideoLinkEvents_OnIncomingVideoEventHandler OnIncomingVideo;
        event IVideoLinkEvents_OnReleaseIncomingVideoSessionEventHandler OnReleaseIncomingVideoSession;
        event IVideoLinkEvents_OnReleaseOutgoingVideoSessionEventHandler OnReleaseOutgoingVideoSession;
    }

    [ComVisible(false)]
    public interface IVideoSessionEvents_Event
    {
        event IVideoSessionEvents_OnStartVideoAckEventHandler OnStartVideoAck;
        event IVideoSessionEvents_OnStopVideoAckEventHandler OnStopVideoAck;
        event IVideoSessionEvents_OnStoppedVideoEventHandler OnStoppedVideo;
    }

    // No file gives the fields of these structs or the values of these enums.

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrCapabilities { }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMGRVERSIONINFO { }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CLMgrCallbackListItem { }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SClPBXAttributes { }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct SClUserAttributes { }

    public enum SClLineManagerType { }

    public enum SClDataLocations { }

    /// <summary>Entity type of CLMgrQualifiedEntityID.</summary>
    public enum __MIDL___MIDL_itf_CLMgr_0000_0048_0035 { }
}
