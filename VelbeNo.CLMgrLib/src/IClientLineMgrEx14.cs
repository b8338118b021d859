/*
 * Reads name-key states together with their entity IDs, either in bulk or for a single key, and
 * stops a ringing sound.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace VelbeNo.CLMgrLib
{
	[ComImport, Guid("F8E555F2-4C00-11D3-80BC-00105A653379"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClientLineMgrEx14
	{
		/// <summary>
		/// Each size is passed by value ahead of its matching out parameter, so the state count and
		/// the ID count are given independently.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetNamekeyStatesEx([In] int iSizeOfArray, [ComAliasName("VelbeNo.CLMgrLib.CLMgrNameKeyStates")] out CLMgrNameKeyStates piStates, [In] int iSizeOfIdArray, [ComAliasName("VelbeNo.CLMgrLib.CLMgrQualifiedEntityID")] out CLMgrQualifiedEntityID pEntityIDs);

		/// <summary>
		/// Single-key form of the bulk call: iNameKey selects the key, and the state and entity ID
		/// come back as out structs.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetNamekeyStateEx([In] int iNameKey, [ComAliasName("VelbeNo.CLMgrLib.CLMgrNameKeyStates")] out CLMgrNameKeyStates piState, [ComAliasName("VelbeNo.CLMgrLib.CLMgrQualifiedEntityID")] out CLMgrQualifiedEntityID pEntityID);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void StopRingingSound();
	}
}
