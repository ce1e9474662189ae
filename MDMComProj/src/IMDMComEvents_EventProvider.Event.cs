/*
 * Explicitly implements the eight events of IMDMComEvents_Event, so callers reach them only
 * through that interface, as the demo and MDMComTests do. Each add and remove hands the delegate
 * to the matching add_ or remove_ method of this class. Finalize tears the connection down.
 */
namespace MDMComProj {
using System;
using System.Runtime.InteropServices;
using System.Threading;
internal sealed partial class IMDMComEvents_EventProvider
{
    /// <summary>
    /// The interface's events, each joined to its add_/remove_ pair.
    /// </summary>
    event IMDMComEvents_OnActivateEventHandler IMDMComEvents_Event.OnActivate {
        // Each add goes to add_ even for a delegate already added, and MDMComTests expects such a
        // delegate to run once per add.
        add { add_OnActivate(value); }
        remove { remove_OnActivate(value); }
    }

    event IMDMComEvents_OnClickEventHandler IMDMComEvents_Event.OnClick {
        add { add_OnClick(value); }
        remove { remove_OnClick(value); }
    }

    event IMDMComEvents_OnCreateEventHandler IMDMComEvents_Event.OnCreate {
        add { add_OnCreate(value); }
        remove { remove_OnCreate(value); }
    }

    event IMDMComEvents_OnDblClickEventHandler IMDMComEvents_Event.OnDblClick {
        add { add_OnDblClick(value); }
        remove { remove_OnDblClick(value); }
    }

    event IMDMComEvents_OnDestroyEventHandler IMDMComEvents_Event.OnDestroy {
        add { add_OnDestroy(value); }
        remove { remove_OnDestroy(value); }
    }

    event IMDMComEvents_OnDeactivateEventHandler IMDMComEvents_Event.OnDeactivate {
        add { add_OnDeactivate(value); }
        remove { remove_OnDeactivate(value); }
    }

    event IMDMComEvents_OnKeyPressEventHandler IMDMComEvents_Event.OnKeyPress {
        add { add_OnKeyPress(value); }
        remove { remove_OnKeyPress(value); }
    }

    event IMDMComEvents_OnPaintEventHandler IMDMComEvents_Event.OnPaint {
        add { add_OnPaint(value); }
        remove { remove_OnPaint(value); }
    }

    /// <summary>
    /// Called by Dispose: unadvises every sink still connected and releases the connection point,
    /// under the same lock as add_/remove_. Cleanup lets no exception out.
    /// </summary>
#pragma warning disable 465
    public void Finalize() {
#pragma warning restore 465
        Monitor.Enter(this);
        try {
            // Without a connection point there is nothing to unadvise or release.
            if (m_ConnectionPoint != null) {
                int cnt = m_aEventSinkHelpers.Count;
                for (int pos = 0; pos < cnt; pos++) {
                    IMDMComEvents_SinkHelper helper = 
(IMDMComEvents_SinkHelper)m_aEventSinkHelpers[pos];
                    // Each helper carries the cookie Advise returned for it; if Unadvise throws,
                    // the loop stops there and the catch below absorbs the exception.
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                Marshal.ReleaseComObject(m_ConnectionPoint);
            }
        }
        catch (Exception) {
        }
        finally {
            // Exit sits in finally so the lock is released even when cleanup throws.
            Monitor.Exit(this);
        }
    }
}
}
