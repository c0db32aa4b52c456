namespace MapWinGIS
{
    internal sealed partial class _ITableEvents_EventProvider
    {
        /// <summary>
        /// Called by Dispose: unadvises every sink still connected and drops the connection point.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    return;
                }

                foreach (_ITableEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }

                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
