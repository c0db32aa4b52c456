/*
 * Turns the COM connection point for table events into a managed OnUpdateJoin event. The
 * constructor only keeps the source object as an IConnectionPointContainer; the connection point
 * is looked up lazily on the first add. Each added handler gets its own sink helper advised on
 * that point, and all the helpers are kept in a list. Removing the last one unadvises it and
 * releases the point, so a later add sets everything up again.
 */
namespace MapWinGIS
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    internal sealed partial class _ITableEvents_EventProvider : _ITableEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// FindConnectionPoint is given the event interface's IID and returns the point that sinks
        /// are advised on.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            Guid iidTableEvents = Guid.Parse("94ec8df4-6614-463a-b622-f65913bf98de");
            m_ConnectionPointContainer.FindConnectionPoint(ref iidTableEvents, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new ArrayList();
            return;
        }

        public event _ITableEvents_OnUpdateJoinEventHandler OnUpdateJoin
        {
            add
            {
                // Locking on this instance serializes add and remove, which both read and replace
                // the connection point and the helper list.
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _ITableEvents_SinkHelper sinkHelper = new _ITableEvents_SinkHelper();
                    int cookie = 0;
                    // Advise is called first so the returned cookie can be stored in the helper
                    // before it is added to the list.
                    m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    sinkHelper.m_dwCookie = cookie;
                    sinkHelper.m_OnUpdateJoinDelegate = value;
                    m_aEventSinkHelpers.Add(sinkHelper);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        // count is read before RemoveAt, so count <= 1 means the removed helper
                        // was the only one: with count 1, the point is released and both fields
                        // become null, so the next add calls Init again. Only the first helper
                        // holding an equal delegate is removed.
                        int count = m_aEventSinkHelpers.Count;
                        for (int i = 0; i < count; i++)
                        {
                            _ITableEvents_SinkHelper sinkHelper = (_ITableEvents_SinkHelper)m_aEventSinkHelpers[i];
                            if (sinkHelper.m_OnUpdateJoinDelegate != null && sinkHelper.m_OnUpdateJoinDelegate.Equals(value))
                            {
                                m_aEventSinkHelpers.RemoveAt(i);
                                m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        public _ITableEvents_EventProvider(object tableEventsObject)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)tableEventsObject;
            return;
        }

        /// <summary>
        /// Calls Finalize directly, then GC.SuppressFinalize stops the garbage collector from
        /// finalizing the object again.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
            return;
        }
    }
}
