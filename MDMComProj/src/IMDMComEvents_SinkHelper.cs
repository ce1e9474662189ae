/*
 * Receives the control's events as an IMDMComEvents implementation and relays each one to a stored
 * delegate, so one sink object can carry a handler for every event. The delegate fields are public
 * so they can be set from outside the class. The constructor starts them all empty.
 */
namespace MDMComProj {
using System.Runtime.InteropServices;
[ClassInterface(ClassInterfaceType.None),
    TypeLibType(TypeLibTypeFlags.FHidden)]
public sealed class IMDMComEvents_SinkHelper : IMDMComEvents
{
    public IMDMComEvents_OnActivateEventHandler m_OnActivateDelegate;
    public IMDMComEvents_OnClickEventHandler m_OnClickDelegate;
    public IMDMComEvents_OnCreateEventHandler m_OnCreateDelegate;
    public IMDMComEvents_OnDblClickEventHandler m_OnDblClickDelegate;
    public IMDMComEvents_OnDestroyEventHandler m_OnDestroyDelegate;
    public IMDMComEvents_OnDeactivateEventHandler m_OnDeactivateDelegate;
    public IMDMComEvents_OnKeyPressEventHandler m_OnKeyPressDelegate;
    public IMDMComEvents_OnPaintEventHandler m_OnPaintDelegate;

    public int m_dwCookie;
    public void OnActivate() {
        // The null check lets an event with no handler return quietly instead of throwing
        // NullReferenceException back into the COM caller.
        if (m_OnActivateDelegate != null)
            m_OnActivateDelegate();
    }

    public void OnClick() {
        if (m_OnClickDelegate != null)
            m_OnClickDelegate();
    }

    public void OnCreate() {
        if (m_OnCreateDelegate != null)
            m_OnCreateDelegate();
    }

    public void OnDblClick() {
        if (m_OnDblClickDelegate != null)
            m_OnDblClickDelegate();
    }

    public void OnDestroy() {
        if (m_OnDestroyDelegate != null)
            m_OnDestroyDelegate();
    }

    public void OnDeactivate() {
        if (m_OnDeactivateDelegate != null)
            m_OnDeactivateDelegate();
    }

    public void OnKeyPress(ref short Key) {
        // Passing Key on by ref carries any change a handler makes back out to the control.
        if (m_OnKeyPressDelegate != null)
            m_OnKeyPressDelegate(ref Key);
    }

    public void OnPaint() {
        if (m_OnPaintDelegate != null)
            m_OnPaintDelegate();
    }

    /// <summary>
    /// Internal, so sinks can only be created from inside this assembly.
    /// </summary>
    internal IMDMComEvents_SinkHelper() {
        m_dwCookie = 0;
        m_OnActivateDelegate = null;
        m_OnClickDelegate = null;
        m_OnCreateDelegate = null;
        m_OnDblClickDelegate = null;
        m_OnDestroyDelegate = null;
        m_OnDeactivateDelegate = null;
        m_OnKeyPressDelegate = null;
        m_OnPaintDelegate = null;
    }
}
}
