/*
 * Connects .NET event subscriptions on the control to COM connection-point sinks for the
 * IMDMComEvents interface. The constructor keeps the control as an IConnectionPointContainer. The
 * first add_ call looks up the connection point through Init. Each add_ then creates an
 * IMDMComEvents_SinkHelper, Advises it and stores it in one list that all eight events share. Each
 * remove_ searches that list for a helper whose delegate field for its own event matches, then
 * Unadvises it by cookie; when the list becomes empty it releases the connection point, so a later
 * add starts over. Every add and remove locks on the instance because they all read and change the
 * same fields.
 */
namespace MDMComProj {
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Threading;
internal sealed partial class IMDMComEvents_EventProvider : IMDMComEvents_Event, IDisposable
{
    /// <summary>
    /// Holds one IMDMComEvents_SinkHelper per subscription, whatever the event, and each helper
    /// carries the cookie from Advise. It is null exactly when no subscription is live.
    /// </summary>
    ArrayList m_aEventSinkHelpers;
    /// <summary>
    /// Set by Init, then released and nulled when the last helper is removed; the add_ methods
    /// treat null as the signal to call Init.
    /// </summary>
    IConnectionPoint m_ConnectionPoint;
    /// <summary>
    /// Set once by the constructor and kept after the connection point is released, which is what
    /// lets Init look the connection point up again.
    /// </summary>
    IConnectionPointContainer m_ConnectionPointContainer;

    /// <summary>
    /// Looks up the connection point for the IMDMComEvents interface by the Guid on IMDMComEvents.
    /// </summary>
    private void Init() {
        // FindConnectionPoint takes the IID by ref, so the Guid is copied into a local first.
        Guid tmpIID = typeof(IMDMComEvents).GUID;
        m_ConnectionPointContainer.FindConnectionPoint(ref tmpIID, out m_ConnectionPoint);
        // The helper list and the connection point are created together and cleared together, so a
        // null list means there is no live connection point.
        m_aEventSinkHelpers = new ArrayList();
    }
    /// <summary>
    /// Each added handler gets its own sink and its own Advise call; adding the same handler twice
    /// makes two connections and the event fires twice.
    /// </summary>
    public void add_OnActivate(IMDMComEvents_OnActivateEventHandler 
handler) {
        // Locks the instance so that a concurrent add or remove on any event cannot see the
        // connection point and the list half-updated, for example one thread running Init while
        // another Unadvises.
        Monitor.Enter(this);
        try {
            // First subscription after construction, or after the last handler was removed,
            // re-creates the connection point.
            if (m_ConnectionPoint == null)
                Init();

            // The new helper is the object the control calls back through; Advise below fills in
            // its cookie.
            IMDMComEvents_SinkHelper helper = new 
IMDMComEvents_SinkHelper();
            // Advise runs before the helper is stored; if it throws, nothing is added to the list
            // and the lock is still released by finally.
            m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
            // Only m_OnActivateDelegate is set on this helper, and that is how remove_OnActivate
            // tells its own sinks apart from other events' sinks in the shared list.
            helper.m_OnActivateDelegate = handler;
            m_aEventSinkHelpers.Add(helper);
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Removes only the first sink whose delegate equals the handler; a handler added twice needs
    /// two removes. An unknown handler is ignored.
    /// </summary>
    public void remove_OnActivate(IMDMComEvents_OnActivateEventHandler 
handler) {
        // Takes the same lock as every add_ method, because a removal can null both the list and
        // the connection point.
        Monitor.Enter(this);
        try {
            // A null list means nothing has been added since construction or since the last
            // release, so removing any handler does nothing.
            if (m_aEventSinkHelpers != null) {
                // cnt is read before RemoveAt and the loop breaks right after a removal, so the
                // shifted indexes are never walked.
                int cnt = m_aEventSinkHelpers.Count;
                int pos = 0;
                while (pos < cnt) {
                    IMDMComEvents_SinkHelper helper = 
(IMDMComEvents_SinkHelper)m_aEventSinkHelpers[pos];
                    // Helpers for other events have this field null and are skipped. Delegate
                    // Equals compares target and method, so a newly built delegate for the same
                    // method and object still matches.
                    if (helper.m_OnActivateDelegate != null && 
helper.m_OnActivateDelegate.Equals(handler)) {
                        m_aEventSinkHelpers.RemoveAt(pos);
                        // The cookie from Advise identifies this sink at the connection point.
                        // Unadvise runs after RemoveAt, so if it throws, the helper is already out
                        // of the list and finally still releases the lock.
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // cnt is the count before removal, so this branch runs when the removed
                        // sink was the last one: the connection point is released and Init runs
                        // again on the next add.
                        if (cnt <= 1) {
                            
// ReleaseComObject drops the runtime wrapper's reference now instead of at garbage collection. The
// field is nulled next so the released wrapper is not used again.
Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    pos++;
                }
            }
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Follows the same steps as add_OnActivate but sets m_OnClickDelegate. OnClick sinks share the
    /// list and connection point with every other event, so the connection point is found only
    /// once, whichever event is subscribed first.
    /// </summary>
    public void add_OnClick(IMDMComEvents_OnClickEventHandler handler) {
        Monitor.Enter(this);
        try {
            if (m_ConnectionPoint == null)
                Init();

            IMDMComEvents_SinkHelper helper = new 
IMDMComEvents_SinkHelper();
            m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
            helper.m_OnClickDelegate = handler;
            m_aEventSinkHelpers.Add(helper);
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// The list is shared, so the release happens only when the total across all events drops to
    /// zero. Example: with [OnActivate A, OnClick B], removing B gives cnt 2; pos 0 is skipped
    /// because its m_OnClickDelegate is null, pos 1 matches, and since 2 &gt; 1 the connection
    /// point stays for A.
    /// </summary>
    public void remove_OnClick(IMDMComEvents_OnClickEventHandler handler) {
        Monitor.Enter(this);
        try {
            if (m_aEventSinkHelpers != null) {
                int cnt = m_aEventSinkHelpers.Count;
                int pos = 0;
                while (pos < cnt) {
                    IMDMComEvents_SinkHelper helper = 
(IMDMComEvents_SinkHelper)m_aEventSinkHelpers[pos];
                    if (helper.m_OnClickDelegate != null && 
helper.m_OnClickDelegate.Equals(handler)) {
                        m_aEventSinkHelpers.RemoveAt(pos);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // cnt counts sinks of every event, not only OnClick ones, so a remaining
                        // sink of any other event keeps the connection point alive.
                        if (cnt <= 1) {
                            
Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    pos++;
                }
            }
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// A null handler still gets a sink that is Advised and stored with a null m_OnCreateDelegate,
    /// and remove_OnCreate never matches that helper because it skips null delegates.
    /// </summary>
    public void add_OnCreate(IMDMComEvents_OnCreateEventHandler handler) {
        Monitor.Enter(this);
        try {
            if (m_ConnectionPoint == null)
                Init();

            IMDMComEvents_SinkHelper helper = new 
IMDMComEvents_SinkHelper();
            m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
            helper.m_OnCreateDelegate = handler;
            m_aEventSinkHelpers.Add(helper);
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// The search starts at index 0, so when the same handler has several sinks, the oldest one is
    /// removed first.
    /// </summary>
    public void remove_OnCreate(IMDMComEvents_OnCreateEventHandler handler) {
        Monitor.Enter(this);
        try {
            if (m_aEventSinkHelpers != null) {
                int cnt = m_aEventSinkHelpers.Count;
                int pos = 0;
                while (pos < cnt) {
                    IMDMComEvents_SinkHelper helper = 
(IMDMComEvents_SinkHelper)m_aEventSinkHelpers[pos];
                    if (helper.m_OnCreateDelegate != null && 
helper.m_OnCreateDelegate.Equals(handler)) {
                        m_aEventSinkHelpers.RemoveAt(pos);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (cnt <= 1) {
                            
Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    pos++;
                }
            }
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// If Advise throws on the first add, Init has already set m_ConnectionPoint and an empty list,
    /// so the next add reuses that connection point without calling Init again.
    /// </summary>
    public void add_OnDblClick(IMDMComEvents_OnDblClickEventHandler 
handler) {
        Monitor.Enter(this);
        try {
            if (m_ConnectionPoint == null)
                Init();

            IMDMComEvents_SinkHelper helper = new 
IMDMComEvents_SinkHelper();
            m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
            helper.m_OnDblClickDelegate = handler;
            m_aEventSinkHelpers.Add(helper);
        }
        finally {
            Monitor.Exit(this);
        }
    }

    public void remove_OnDblClick(IMDMComEvents_OnDblClickEventHandler 
handler) {
        Monitor.Enter(this);
        try {
            if (m_aEventSinkHelpers != null) {
                int cnt = m_aEventSinkHelpers.Count;
                int pos = 0;
                while (pos < cnt) {
                    IMDMComEvents_SinkHelper helper = 
(IMDMComEvents_SinkHelper)m_aEventSinkHelpers[pos];
                    if (helper.m_OnDblClickDelegate != null && 
helper.m_OnDblClickDelegate.Equals(handler)) {
                        m_aEventSinkHelpers.RemoveAt(pos);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (cnt <= 1) {
                            
Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    pos++;
                }
            }
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Monitor.Enter is called before try, so if entering fails, finally does not try to Exit a
    /// lock that was never taken.
    /// </summary>
    public void add_OnDestroy(IMDMComEvents_OnDestroyEventHandler handler) 
{
        Monitor.Enter(this);
        try {
            if (m_ConnectionPoint == null)
                Init();

            IMDMComEvents_SinkHelper helper = new 
IMDMComEvents_SinkHelper();
            m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
            helper.m_OnDestroyDelegate = handler;
            m_aEventSinkHelpers.Add(helper);
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Returns without any change when no OnDestroy sink matches, and the lock is still released in
    /// finally.
    /// </summary>
    public void remove_OnDestroy(IMDMComEvents_OnDestroyEventHandler 
handler) {
        Monitor.Enter(this);
        try {
            if (m_aEventSinkHelpers != null) {
                int cnt = m_aEventSinkHelpers.Count;
                int pos = 0;
                while (pos < cnt) {
                    IMDMComEvents_SinkHelper helper = 
(IMDMComEvents_SinkHelper)m_aEventSinkHelpers[pos];
                    if (helper.m_OnDestroyDelegate != null && 
helper.m_OnDestroyDelegate.Equals(handler)) {
                        m_aEventSinkHelpers.RemoveAt(pos);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (cnt <= 1) {
                            
Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    pos++;
                }
            }
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Each call makes its own Advise round trip to the control, since sinks are never shared
    /// between handlers.
    /// </summary>
    public void add_OnDeactivate(IMDMComEvents_OnDeactivateEventHandler 
handler) {
        Monitor.Enter(this);
        try {
            if (m_ConnectionPoint == null)
                Init();

            IMDMComEvents_SinkHelper helper = new 
IMDMComEvents_SinkHelper();
            m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
            helper.m_OnDeactivateDelegate = handler;
            m_aEventSinkHelpers.Add(helper);
        }
        finally {
            Monitor.Exit(this);
        }
    }

    public void remove_OnDeactivate(IMDMComEvents_OnDeactivateEventHandler 
handler) {
        Monitor.Enter(this);
        try {
            if (m_aEventSinkHelpers != null) {
                int cnt = m_aEventSinkHelpers.Count;
                int pos = 0;
                while (pos < cnt) {
                    IMDMComEvents_SinkHelper helper = 
(IMDMComEvents_SinkHelper)m_aEventSinkHelpers[pos];
                    if (helper.m_OnDeactivateDelegate != null && 
helper.m_OnDeactivateDelegate.Equals(handler)) {
                        m_aEventSinkHelpers.RemoveAt(pos);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (cnt <= 1) {
                            
Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    pos++;
                }
            }
        }
        finally {
            Monitor.Exit(this);
        }
    }

    public void add_OnKeyPress(IMDMComEvents_OnKeyPressEventHandler 
handler) {
        Monitor.Enter(this);
        try {
            if (m_ConnectionPoint == null)
                Init();

            IMDMComEvents_SinkHelper helper = new 
IMDMComEvents_SinkHelper();
            m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
            helper.m_OnKeyPressDelegate = handler;
            m_aEventSinkHelpers.Add(helper);
        }
        finally {
            Monitor.Exit(this);
        }
    }

    public void remove_OnKeyPress(IMDMComEvents_OnKeyPressEventHandler 
handler) {
        Monitor.Enter(this);
        try {
            if (m_aEventSinkHelpers != null) {
                int cnt = m_aEventSinkHelpers.Count;
                int pos = 0;
                while (pos < cnt) {
                    IMDMComEvents_SinkHelper helper = 
(IMDMComEvents_SinkHelper)m_aEventSinkHelpers[pos];
                    if (helper.m_OnKeyPressDelegate != null && 
helper.m_OnKeyPressDelegate.Equals(handler)) {
                        m_aEventSinkHelpers.RemoveAt(pos);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (cnt <= 1) {
                            
Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    pos++;
                }
            }
        }
        finally {
            Monitor.Exit(this);
        }
    }

    public void add_OnPaint(IMDMComEvents_OnPaintEventHandler handler) {
        Monitor.Enter(this);
        try {
            if (m_ConnectionPoint == null)
                Init();

            IMDMComEvents_SinkHelper helper = new 
IMDMComEvents_SinkHelper();
            m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
            helper.m_OnPaintDelegate = handler;
            m_aEventSinkHelpers.Add(helper);
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// Like the other remove_ methods, this one checks only m_OnPaintDelegate, so passing a handler
    /// that was added to a different event never removes that sink.
    /// </summary>
    public void remove_OnPaint(IMDMComEvents_OnPaintEventHandler handler) {
        Monitor.Enter(this);
        try {
            if (m_aEventSinkHelpers != null) {
                int cnt = m_aEventSinkHelpers.Count;
                int pos = 0;
                while (pos < cnt) {
                    IMDMComEvents_SinkHelper helper = 
(IMDMComEvents_SinkHelper)m_aEventSinkHelpers[pos];
                    if (helper.m_OnPaintDelegate != null && 
helper.m_OnPaintDelegate.Equals(handler)) {
                        m_aEventSinkHelpers.RemoveAt(pos);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (cnt <= 1) {
                            
Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                    pos++;
                }
            }
        }
        finally {
            Monitor.Exit(this);
        }
    }

    /// <summary>
    /// The control object must implement IConnectionPointContainer or this cast throws
    /// InvalidCastException; the connection point itself is looked up lazily on the first add.
    /// </summary>
    public IMDMComEvents_EventProvider(Object mdmCom) {
        this.m_ConnectionPointContainer = 
(IConnectionPointContainer)mdmCom;
    }

    public void Dispose() {
        Finalize();
        // After the explicit Finalize call, SuppressFinalize keeps the garbage collector from
        // running this object's finalizer again.
        GC.SuppressFinalize(this);
    }
}
}
