/*
 * Tests of the event bridge against MDMComControl, covering handler order, the ref key round trip,
 * removal, duplicate handlers and Dispose. xUnit builds a new instance for each test, so each test
 * starts with a fresh control and an empty ran list. Subscribe does what the runtime would do: it
 * creates the provider named by ComEventInterface.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MDMComProj;
using MDMComStub;
using Xunit;

namespace Tests
{
    public class MDMComTests
    {
        private readonly MDMComControl control = new MDMComControl();
        private readonly List<string> ran = new List<string>();

        /// <summary>
        /// The runtime's part: the provider that ComEventInterface names, made with the control.
        /// </summary>
        private IMDMComEvents_Event Subscribe()
        {
            ComEventInterfaceAttribute attr = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(
                typeof(IMDMComEvents_Event), typeof(ComEventInterfaceAttribute));
            // The provider is created with the control as its only argument, so its sinks are
            // advised on this control.
            return (IMDMComEvents_Event)Activator.CreateInstance(attr.EventProvider, control);
        }

        [Fact]
        public void HandlersRunKeyComesBackRemovedHandlerStopsDisposeUnadvises()
        {
            IMDMComEvents_Event events = Subscribe();
            IMDMComEvents_OnClickEventHandler first = () => ran.Add("click1");
            events.OnClick += first;
            events.OnClick += () => ran.Add("click2");
            // The key comes back doubled: 21 × 2 = 42.
            events.OnKeyPress += (ref short key) => key = (short)(key * 2);
            events.OnDestroy += () => ran.Add("destroy");

            control.Raise(s => s.OnClick());
            Assert.Equal(42, control.RaiseKeyPress(21));
            control.Raise(s => s.OnDestroy());
            events.OnClick -= first;
            control.Raise(s => s.OnClick());

            // After first is removed, only click2 runs on the second click.
            Assert.Equal(new[] { "click1", "click2", "destroy", "click2" }, ran);
            // One sink per handler added: four handlers minus the removed one leaves 3.
            Assert.Equal(3, control.SinkCount);
            ((IDisposable)events).Dispose();
            // Dispose unadvises all remaining sinks.
            Assert.Equal(0, control.SinkCount);
        }

        [Fact]
        public void HandlerAddedTwiceRunsTwiceAndNeedsTwoRemoves()
        {
            IMDMComEvents_Event events = Subscribe();
            IMDMComEvents_OnPaintEventHandler paint = () => ran.Add("paint");
            events.OnActivate += () => ran.Add("activate");
            events.OnPaint += paint;
            // The same delegate added twice: the first raise paints twice, the next once after one
            // removal, and the last not at all, which gives three paints before the activate.
            events.OnPaint += paint;
            control.Raise(s => s.OnPaint());
            events.OnPaint -= paint;
            control.Raise(s => s.OnPaint());
            events.OnPaint -= paint;
            control.Raise(s => s.OnPaint());
            control.Raise(s => s.OnActivate());

            Assert.Equal(new[] { "paint", "paint", "paint", "activate" }, ran);
        }

        [Fact]
        public void RemovingHandlerNeverAddedChangesNothing()
        {
            IMDMComEvents_Event events = Subscribe();
            events.OnDblClick += () => ran.Add("dblclick");
            // A new lambda is a different delegate from the one added, so nothing is removed.
            events.OnDblClick -= () => ran.Add("other");
            // Removing from an event that has no handlers does not throw.
            events.OnDeactivate -= () => ran.Add("other");
            control.Raise(s => s.OnDblClick());

            Assert.Equal(new[] { "dblclick" }, ran);
            // Only the OnDblClick handler's sink is left.
            Assert.Equal(1, control.SinkCount);
        }
    }
}
