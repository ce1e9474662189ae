namespace MDMComProj {
using System;
using System.Runtime.InteropServices;
    /// <summary>
    /// The events of IMDMComEvents as .NET events; ComEventInterface tells the runtime to create
    /// IMDMComEvents_EventProvider for the control when a caller subscribes.
    /// </summary>
    [ComEventInterface(typeof(IMDMComEvents), typeof(IMDMComEvents_EventProvider)),
        ComVisible(false)]
    public interface IMDMComEvents_Event
    {
        event IMDMComEvents_OnActivateEventHandler OnActivate;
        event IMDMComEvents_OnClickEventHandler OnClick;
        event IMDMComEvents_OnCreateEventHandler OnCreate;
        event IMDMComEvents_OnDblClickEventHandler OnDblClick;
        event IMDMComEvents_OnDestroyEventHandler OnDestroy;
        event IMDMComEvents_OnDeactivateEventHandler OnDeactivate;
        event IMDMComEvents_OnKeyPressEventHandler OnKeyPress;
        event IMDMComEvents_OnPaintEventHandler OnPaint;
    }
}
