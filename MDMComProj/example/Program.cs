/*
 * Console walk-through of the event bridge with MDMComControl. It builds the provider as the
 * runtime would and hooks handlers to OnClick, OnKeyPress and OnPaint. It raises those events
 * through the control, drops one OnClick handler and raises OnClick again. Then it disposes the
 * provider and reports how many sinks the control still holds.
 */
using System;
using System.Runtime.InteropServices;
using MDMComProj;
using MDMComStub;

namespace MDMComExample
{
    /// <summary>
    /// Does the runtime's part on the stand-in control: creates the event provider that
    /// ComEventInterface names, subscribes through IMDMComEvents_Event and raises the events.
    /// </summary>
    class Program
    {
        static void Main()
        {
            MDMComControl control = new MDMComControl();
            ComEventInterfaceAttribute attr = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(
                typeof(IMDMComEvents_Event), typeof(ComEventInterfaceAttribute));
            // The provider type is read from the attribute, not named directly, so the demo
            // follows whatever type ComEventInterface points at.
            IMDMComEvents_Event events = (IMDMComEvents_Event)Activator.CreateInstance(attr.EventProvider, control);

            IMDMComEvents_OnClickEventHandler first = () => Console.WriteLine("OnClick: first handler");
            events.OnClick += first;
            events.OnClick += () => Console.WriteLine("OnClick: second handler");
            events.OnKeyPress += (ref short key) =>
            {
                Console.WriteLine("OnKeyPress: handler got " + key + ", sets it to " + (short)(key + 1));
                key++;
            };
            events.OnPaint += () => Console.WriteLine("OnPaint: handler");

            control.Raise(s => s.OnClick());
            // The key handler turns 65 into 66 through its ref parameter, and RaiseKeyPress hands
            // that value back, so this prints 66.
            Console.WriteLine("control got key " + control.RaiseKeyPress(65));
            control.Raise(s => s.OnPaint());

            Console.WriteLine("removing the first OnClick handler");
            events.OnClick -= first;
            control.Raise(s => s.OnClick());

            ((IDisposable)events).Dispose();
            // The provider's cleanup unadvises each sink it still holds, so the count printed here
            // is 0.
            Console.WriteLine("disposed: " + control.SinkCount + " sinks left on the control");
        }
    }
}
