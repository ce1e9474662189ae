// Stand-in for the MDMCom ActiveX control, which only Windows has: a managed connection point
// container with one connection point for IMDMComEvents. It keeps each advised sink by its cookie
// and raises the control's events on them. setcom and Font belong to the real control alone.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using MDMComProj;

namespace MDMComStub
{
    public class MDMComControl : IConnectionPointContainer, IConnectionPoint
    {
        private readonly Dictionary<int, IMDMComEvents> sinks = new Dictionary<int, IMDMComEvents>();
        private int nextCookie = 1;

        public int SinkCount
        {
            get { return sinks.Count; }
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(IMDMComEvents).GUID)
            {
                throw new ArgumentException("no connection point for " + riid);
            }
            ppCP = this;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException();
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(IMDMComEvents).GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = this;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = nextCookie++;
            sinks.Add(pdwCookie, (IMDMComEvents)pUnkSink);
        }

        public void Unadvise(int dwCookie)
        {
            if (!sinks.Remove(dwCookie))
            {
                throw new ArgumentException("no sink advised with cookie " + dwCookie);
            }
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Raises one event on every advised sink, e.g. Raise(s => s.OnClick()).
        /// </summary>
        public void Raise(Action<IMDMComEvents> evt)
        {
            foreach (IMDMComEvents sink in new List<IMDMComEvents>(sinks.Values))
            {
                evt(sink);
            }
        }

        /// <summary>
        /// Raises OnKeyPress and returns the key as the handlers left it.
        /// </summary>
        public short RaiseKeyPress(short key)
        {
            Raise(s => s.OnKeyPress(ref key));
            return key;
        }
    }
}
