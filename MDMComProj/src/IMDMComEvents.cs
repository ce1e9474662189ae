/*
 * Defines the control's event contract. IMDMComEvents is the dispatch interface the COM object
 * calls when an event fires, and each delegate gives managed code a handler type with the same
 * shape as one of its methods. The sink helper implements this interface and forwards each call to
 * one of these delegates.
 */
namespace MDMComProj {
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

    /// <summary>
    /// Being IDispatch-only, calls arrive through Invoke and are matched by DispId rather than by
    /// method order, so each DispId must equal the one the control fires.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable),
        ComImport(),
        Guid("4394FCA1-E22A-4610-A668-3A57F2EAC4DF"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMDMComEvents
    {
        /// <summary>
        /// PreserveSig stops the runtime from turning the method into an HRESULT-returning
        /// signature.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | 
            MethodImplOptions.InternalCall), 
            DispId(1)]
        void OnActivate();

        [MethodImpl(MethodImplOptions.PreserveSig | 
            MethodImplOptions.InternalCall), 
            DispId(2)]
        void OnClick();

        [MethodImpl(MethodImplOptions.PreserveSig | 
            MethodImplOptions.InternalCall), 
            DispId(3)]
        void OnCreate();

        [MethodImpl(MethodImplOptions.PreserveSig | 
            MethodImplOptions.InternalCall), 
            DispId(5)]
        void OnDblClick();

        [MethodImpl(MethodImplOptions.PreserveSig | 
            MethodImplOptions.InternalCall), 
            DispId(6)]
        void OnDestroy();

        [MethodImpl(MethodImplOptions.PreserveSig | 
            MethodImplOptions.InternalCall), 
            DispId(7)]
        void OnDeactivate();

        /// <summary>
        /// Key is marshalled in and out, so a handler may change the key code and the control sees
        /// the new value.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | 
            MethodImplOptions.InternalCall), 
            DispId(11)]
        void OnKeyPress([In, Out] ref short Key);

        [MethodImpl(MethodImplOptions.PreserveSig | 
            MethodImplOptions.InternalCall), 
            DispId(16)]
        void OnPaint();
    }

    /// <summary>
    /// Hidden from COM, since these types exist only for managed subscribers.
    /// </summary>
    [ComVisible(false)]
    public delegate void IMDMComEvents_OnActivateEventHandler();

    [ComVisible(false)]
    public delegate void IMDMComEvents_OnClickEventHandler();

    [ComVisible(false)]
    public delegate void IMDMComEvents_OnCreateEventHandler();

    [ComVisible(false)]
    public delegate void IMDMComEvents_OnDblClickEventHandler();

    [ComVisible(false)]
    public delegate void IMDMComEvents_OnDeactivateEventHandler();

    [ComVisible(false)]
    public delegate void IMDMComEvents_OnDestroyEventHandler();

    [ComVisible(false)]
    public delegate void IMDMComEvents_OnKeyPressEventHandler([In, Out] ref short Key);

    [ComVisible(false)]
    public delegate void IMDMComEvents_OnPaintEventHandler();
}
