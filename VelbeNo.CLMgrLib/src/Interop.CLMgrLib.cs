/*
 * Wraps an external COM telephony line object so managed code can create it with new and call it
 * like an ordinary class. Every method here is extern with runtime-supplied code, so each call is
 * forwarded by the interop layer to the COM object's implementation of the matching interface
 * member. The members fall into three call families over the same operations. The Disp-prefixed
 * ones carry dispatch ids for late binding. The unprefixed ones take typed interface and structure
 * arguments. The Pub-prefixed ones take their own Pub interface and structure types. A failing
 * HRESULT from any of them comes back as an exception rather than a return code, because none of
 * the signatures opt out of that translation.
 */
namespace VelbeNo.CLMgrLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// ComImport with this Guid makes the runtime create the COM class registered under that id, so
    /// the id must stay as it is. FCanCreate allows construction from managed code.
    /// ClassInterfaceType.None stops the runtime from generating its own class interface, so
    /// callers reach the object only through the interfaces listed below. Each public extern method
    /// satisfies the member of those interfaces that has the same name and signature.
    /// </summary>
    [ComImport, Guid("F8E552F9-4C00-11D3-80BC-00105A653379"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class ClientLineClass : IClientLineDisp, ClientLine, IClientLine2, IClientLineEx, IClientLineEx2, IClientLineEx3, IClientLineEx4, IClientLinePub, IClientLinePub2, IClientLinePub3, IClientLinePub4
    {
        /// <summary>
        /// Each DispId must equal the id the COM server publishes for that member, because
        /// late-bound callers look members up by these numbers. Renumbering or reusing an id sends
        /// calls to a different operation.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispHookOff();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        public virtual extern void DispHookOn();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        public virtual extern void DispPressHook();
        /// <summary>
        /// The dial string goes over as a BSTR, which the marshaler allocates for the call and
        /// frees afterwards. The DispDial, DispForwardCall and DispSendDtmf strings all follow this
        /// rule.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispDial([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispHold();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        public virtual extern void DispActivate();
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispDirectCall();
        /// <summary>
        /// The other line is passed as an untyped IDispatch object here, while JoinConference
        /// further down takes a typed IClientLine2. Late-bound callers can therefore hand over any
        /// dispatch-capable line object without a cast.
        /// </summary>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispJoinConference([In, MarshalAs(UnmanagedType.IDispatch)] object pIConferenceLine);
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispTransferCall([In, MarshalAs(UnmanagedType.IDispatch)] object pITargetLine);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispForwardCall([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
        /// <summary>
        /// The dispatch ids here are not contiguous with the first group. Each one is matched to
        /// its member on its own, not by its position.
        /// </summary>
        [DispId(0x2a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispEnable([In] int bEnable);
        [DispId(0x2e), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispRequestCallbackAuto();
        [DispId(0x2f), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispStartRecording();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x30)]
        public virtual extern void DispStopRecording();
        [DispId(0x31), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispSetMediastreamingLink([In, MarshalAs(UnmanagedType.BStr)] string MsLinkId);
        /// <summary>
        /// Decimal 50 is 0x32. It falls between 0x31 above and 0x33 below, so this id continues the
        /// hex sequence even though it is written differently.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(50)]
        public virtual extern void DispHookOffEx([In, MarshalAs(UnmanagedType.BStr)] string CallerId, [In] int SuppressRedialListEntry, [In, MarshalAs(UnmanagedType.BStr)] string CallerIdOverride);
        /// <summary>
        /// The three arguments are passed in this order: file name, loop flag, loop interval.
        /// Swapping the two ints would still compile because both are int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x33)]
        public virtual extern void DispPlaySoundFile([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x34)]
        public virtual extern void DispStopPlaySoundFile();
        [DispId(0x35), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispRecordSoundFile([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bAppend);
        [DispId(0x36), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispStopRecordSoundFile();
        [DispId(0x3a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispSendDtmf([In, MarshalAs(UnmanagedType.BStr)] string dialstring, [In] int bInband);
        [DispId(0x3b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispSetDtmfDetectionMode([In] int iDtmfMode);
        [DispId(0x3d), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispHookOffEx2([In, MarshalAs(UnmanagedType.BStr)] string CallerId, [In] int SuppressRedialListEntry, [In, MarshalAs(UnmanagedType.BStr)] string CallerIdOverride, [In, MarshalAs(UnmanagedType.BStr)] string CallerNameOverride);
        [DispId(0x3e), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DispHookOnEx([In] int iReason);
        /// <summary>
        /// Members from here on have no DispId. They are bound through the typed interfaces, so
        /// calls go straight to the interface member and not through a dispatch-id lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void HookOff();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void HookOn();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PressHook();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Dial([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
        /// <summary>
        /// Unlike DispHold and PubHold, this Hold takes an int HoldMusic argument. The three hold
        /// entry points are not interchangeable at the call site.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Hold([In] int HoldMusic);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Activate();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void DirectCall();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void JoinConference([In, MarshalAs(UnmanagedType.Interface)] IClientLine2 pIConferenceLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void TransferCall([In, MarshalAs(UnmanagedType.Interface)] IClientLine2 pITargetLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ForwardCall([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetState([ComAliasName("VelbeNo.CLMgrLib.CLMgrLineStates")] out CLMgrLineStates piState);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetDetails([ComAliasName("VelbeNo.CLMgrLib.CLMgrLineDetails")] out CLMgrLineDetails pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetLastCallDetails([ComAliasName("VelbeNo.CLMgrLib.CLMgrCallDetails")] out CLMgrCallDetails pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void HookOffSilent();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RequestCallback();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RequestCallbackOnBusy();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StartRecording();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void StopRecording();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetDetailsEx([ComAliasName("VelbeNo.CLMgrLib.CLMgrLineDetailsEx")] out CLMgrLineDetailsEx pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetDetailsEx2([ComAliasName("VelbeNo.CLMgrLib.CLMgrLineDetailsEx2")] out CLMgrLineDetailsEx2 pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetLastCallDetailsEx([ComAliasName("VelbeNo.CLMgrLib.CLMgrCallDetailsEx")] out CLMgrCallDetailsEx pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Enable([In] int bEnable);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetDetailsEx3([ComAliasName("VelbeNo.CLMgrLib.CLMgrLineDetailsEx3"), In, Out] ref CLMgrLineDetailsEx3 pDetails);
        /// <summary>
        /// Out and In appear in reverse order here compared with GetDetailsEx3. The attribute order
        /// does not matter, and the struct still travels both ways.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetLastCallDetailsEx3([ComAliasName("VelbeNo.CLMgrLib.CLMgrCallDetailsEx3"), Out, In] ref CLMgrCallDetailsEx3 pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RequestCallbackAuto();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetDetailsEx4([ComAliasName("VelbeNo.CLMgrLib.CLMgrLineDetailsEx4"), In, Out] ref CLMgrLineDetailsEx4 pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubHookOff();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubHookOn();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubPressHook();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubDial([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubHold();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubActivate();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubDirectCall();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubJoinConference([MarshalAs(UnmanagedType.Interface), In] IClientLinePub pIConferenceLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubTransferCall([MarshalAs(UnmanagedType.Interface), In] IClientLinePub pITargetLine);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubForwardCall([In, MarshalAs(UnmanagedType.BStr)] string dialstring);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetState(out int piState);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetDetails([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrLineDetails")] out PubCLMgrLineDetails pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetLastCallDetails([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrCallDetails")] out PubCLMgrCallDetails pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetIncomingExtension([MarshalAs(UnmanagedType.BStr)] out string pExtension);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetOutgoingExtension([MarshalAs(UnmanagedType.BStr)] out string pExtension);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubEnable([In] int bEnable);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetDetailsEx([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrLineDetailsEx"), In, Out] ref PubCLMgrLineDetailsEx pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetLastCallDetailsEx([ComAliasName("VelbeNo.CLMgrLib.PubCLMgrCallDetailsEx"), In, Out] ref PubCLMgrCallDetailsEx pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRequestCallbackAuto();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubGetDetailsEx2([In, Out, ComAliasName("VelbeNo.CLMgrLib.PubCLMgrLineDetailsEx2")] ref PubCLMgrLineDetailsEx2 pDetails);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubStartRecording();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubStopRecording();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubSetMediastreamingLink([In, MarshalAs(UnmanagedType.BStr)] string MsLinkId);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubHookOffEx([In, MarshalAs(UnmanagedType.BStr)] string CallerId, [In] int SuppressRedialListEntry, [In, MarshalAs(UnmanagedType.BStr)] string CallerIdOverride);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubPlaySoundFile([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bPlayLoop, [In] int iLoopInterval);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubStopPlaySoundFile();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubRecordSoundFile([In, MarshalAs(UnmanagedType.BStr)] string sFileName, [In] int bAppend);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void PubStopRecordSoundFile();
    }
}
