/*
 * Receives OnUpdateJoin calls from the COM table source and passes them to the stored delegate, or
 * ignores them if none is set; m_dwCookie holds the Advise cookie that the provider later passes
 * to Unadvise.
 */
namespace MapWinGIS
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _ITableEvents_SinkHelper : _ITableEvents
    {
        public _ITableEvents_OnUpdateJoinEventHandler m_OnUpdateJoinDelegate;
        public int m_dwCookie;

        public void OnUpdateJoin(string TargetFieldName, string lookupFieldName, string FieldsString, Table LookupTable)
        {
            if (m_OnUpdateJoinDelegate != null)
            {
                m_OnUpdateJoinDelegate(TargetFieldName, lookupFieldName, FieldsString, LookupTable);
                return;
            }
            return;
        }

        /// <summary>
        /// The provider assigns the cookie and delegate right after construction and Advise.
        /// </summary>
        internal _ITableEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnUpdateJoinDelegate = null;
            return;
        }
    }
}
