/*
 * Declares the managed view of a COM control. IMDMCom is a dual interface with a Font property and
 * a setcom method. MDMComClass is the creatable coclass, and the runtime forwards its extern
 * members to the underlying COM object. Events the control raises reach managed handlers through
 * the IMDMComEvents source interface named on the class.
 */
namespace MDMComProj {
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
    /// <summary>
    /// The Guid is the interface ID used by QueryInterface, and FDual lets callers bind either
    /// through the vtable or through IDispatch.
    /// </summary>
    [ComImport,
        TypeLibType(TypeLibTypeFlags.FDual |
        TypeLibTypeFlags.FDispatchable),
        Guid("CEF9023E-EC0F-40E2-9962-6D7365937DE6")]
    public interface IMDMCom
    {
        /// <summary>
        /// DispId -512 is the standard OLE font property ID. All three Font accessors share it and
        /// differ only in dispatch kind: get, put by value (let_) and put by reference (set_).
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall),
            SpecialName,
            DispId(-512)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [return: ComAliasName("stdole.IFontDisp")]
        stdole.IFontDisp get_Font();

        [MethodImpl(MethodImplOptions.InternalCall),
            SpecialName,
            DispId(-512)]
        void let_Font([In, MarshalAs(UnmanagedType.Interface), 
            ComAliasName("stdole.IFontDisp")] stdole.IFontDisp Value);

        /// <summary>
        /// The font is passed by ref to match a property put-by-reference call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall),
            SpecialName,
            DispId(-512)]
        void set_Font([In, MarshalAs(UnmanagedType.Interface), 
            ComAliasName("stdole.IFontDisp")] ref stdole.IFontDisp Value);

        [DispId(21),
            MethodImpl(MethodImplOptions.InternalCall)]
        void setcom();
    }

    /// <summary>
    /// Creating this class activates the COM object with this class ID. ClassInterface None adds no
    /// generated class interface, so members are reached only through the listed interfaces.
    /// </summary>
    [ComImport,
        TypeLibType(TypeLibTypeFlags.FCanCreate |
        TypeLibTypeFlags.FControl),
        Guid("E606B485-87A0-40B0-B3C9-4E8B892C18D7"),
        ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("MDMComProj.IMDMComEvents\0\0")]
    public class MDMComClass : IMDMCom, MDMCom, IMDMComEvents_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall),
            SpecialName,
            DispId(-512)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [return: ComAliasName("stdole.IFontDisp")]
        public extern virtual stdole.IFontDisp get_Font();

        [MethodImpl(MethodImplOptions.InternalCall),
            SpecialName,
            DispId(-512)]
        public extern virtual void let_Font([In, MarshalAs(UnmanagedType.Interface), 
            ComAliasName("stdole.IFontDisp")] stdole.IFontDisp Value);

        [MethodImpl(MethodImplOptions.InternalCall),
            SpecialName,
            DispId(-512)]
        public extern virtual void set_Font([In, MarshalAs(UnmanagedType.Interface), 
            ComAliasName("stdole.IFontDisp")] ref stdole.IFontDisp Value);

        [DispId(21),
            MethodImpl(MethodImplOptions.InternalCall)]
        public extern virtual void setcom();

        /// <summary>
        /// Each extern event pairs with the IMDMComEvents method of the same name, and its handler
        /// type is declared in IMDMComEvents.cs.
        /// </summary>
        public virtual extern event IMDMComEvents_OnActivateEventHandler OnActivate;
        public virtual extern event IMDMComEvents_OnClickEventHandler OnClick;
        public virtual extern event IMDMComEvents_OnCreateEventHandler OnCreate;
        public virtual extern event IMDMComEvents_OnDblClickEventHandler OnDblClick;
        public virtual extern event IMDMComEvents_OnDestroyEventHandler OnDestroy;
        public virtual extern event IMDMComEvents_OnDeactivateEventHandler OnDeactivate;
        public virtual extern event IMDMComEvents_OnKeyPressEventHandler OnKeyPress;
        public virtual extern event IMDMComEvents_OnPaintEventHandler OnPaint;
    }
}
