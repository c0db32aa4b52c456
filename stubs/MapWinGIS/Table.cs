// Stand-in for the MapWinGIS component: the attribute table of an in-memory shapefile. It is its
// own connection point container, so OnUpdateJoin runs through the interop's
// _ITableEvents_EventProvider as with the real component.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace MapWinGIS
{
    /// <summary>
    /// Only name and type are kept; the component's field also has width and precision.
    /// </summary>
    public class Field
    {
        public string Name { get; set; }

        public FieldType Type { get; set; }
    }

    public class Table : _ITableEvents_Event, IConnectionPointContainer
    {
        private readonly List<Field> _fields = new List<Field>();
        private readonly List<List<object>> _rows = new List<List<object>>();
        private readonly JoinConnectionPoint _connectionPoint;
        private _ITableEvents_EventProvider _eventProvider;

        public Table()
        {
            _connectionPoint = new JoinConnectionPoint(this);
        }

        public event _ITableEvents_OnUpdateJoinEventHandler OnUpdateJoin
        {
            add
            {
                if (_eventProvider == null)
                {
                    _eventProvider = new _ITableEvents_EventProvider(this);
                }

                _eventProvider.OnUpdateJoin += value;
            }
            remove
            {
                if (_eventProvider != null)
                {
                    _eventProvider.OnUpdateJoin -= value;
                }
            }
        }

        public int NumFields
        {
            get { return _fields.Count; }
        }

        /// <summary>
        /// Case is ignored, as with dbf field names; -1 when there is no such field.
        /// </summary>
        public IndexedProperty<string, int> FieldIndexByName
        {
            get { return new IndexedProperty<string, int>(name => _fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))); }
        }

        public Field get_Field(int fieldIndex)
        {
            return fieldIndex >= 0 && fieldIndex < _fields.Count ? _fields[fieldIndex] : null;
        }

        public int EditAddField(string name, FieldType type, int precision, int width)
        {
            // precision and width are ignored here, whereas the component stores them in the field
            // definition.
            _fields.Add(new Field { Name = name, Type = type });
            foreach (var row in _rows)
            {
                row.Add(null);
            }

            return _fields.Count - 1;
        }

        public bool EditDeleteField(int fieldIndex)
        {
            if (fieldIndex < 0 || fieldIndex >= _fields.Count)
            {
                return false;
            }

            _fields.RemoveAt(fieldIndex);
            foreach (var row in _rows)
            {
                row.RemoveAt(fieldIndex);
            }

            return true;
        }

        /// <summary>
        /// Stores the value converted to the field's type; null stays null.
        /// </summary>
        public bool EditCellValue(int fieldIndex, int rowIndex, object newVal)
        {
            if (fieldIndex < 0 || fieldIndex >= _fields.Count || rowIndex < 0 || rowIndex >= _rows.Count)
            {
                return false;
            }

            try
            {
                _rows[rowIndex][fieldIndex] = ConvertValue(newVal, _fields[fieldIndex].Type);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public object get_CellValue(int fieldIndex, int rowIndex)
        {
            if (fieldIndex < 0 || fieldIndex >= _fields.Count || rowIndex < 0 || rowIndex >= _rows.Count)
            {
                return null;
            }

            return _rows[rowIndex][fieldIndex];
        }

        /// <summary>
        /// Reports a join update to every sink advised on the table's connection point.
        /// </summary>
        public void ReportJoinUpdate(string targetFieldName, string lookupFieldName, string fieldsString, Table lookupTable)
        {
            _connectionPoint.Notify(targetFieldName, lookupFieldName, fieldsString, lookupTable);
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            // An unknown interface id gives a null point here, whereas COM's FindConnectionPoint
            // fails with CONNECT_E_NOCONNECTION.
            ppCP = riid == typeof(_ITableEvents).GUID ? _connectionPoint : null;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            // Throws here, and so does EnumConnections below; a COM container or connection point
            // returns an enumerator instead.
            throw new NotSupportedException();
        }

        internal void AddRow()
        {
            _rows.Add(_fields.Select(f => (object)null).ToList());
        }

        internal void RemoveRow(int rowIndex)
        {
            _rows.RemoveAt(rowIndex);
        }

        private static object ConvertValue(object value, FieldType type)
        {
            if (value == null)
            {
                return null;
            }

            switch (type)
            {
                case FieldType.INTEGER_FIELD:
                    return Convert.ToInt32(value, CultureInfo.CurrentCulture);
                case FieldType.DOUBLE_FIELD:
                    return Convert.ToDouble(value, CultureInfo.CurrentCulture);
                default:
                    return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Keeps the advised sinks by cookie and calls each one's OnUpdateJoin.
        /// </summary>
        private sealed class JoinConnectionPoint : IConnectionPoint
        {
            private readonly Table _table;
            private readonly Dictionary<int, _ITableEvents> _sinks = new Dictionary<int, _ITableEvents>();
            private int _lastCookie;

            public JoinConnectionPoint(Table table)
            {
                _table = table;
            }

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                pdwCookie = ++_lastCookie;
                // A sink without the event interface throws InvalidCastException here, where COM's
                // Advise fails with CONNECT_E_CANNOTCONNECT.
                _sinks.Add(pdwCookie, (_ITableEvents)pUnkSink);
            }

            public void Unadvise(int dwCookie)
            {
                // An unknown cookie is ignored here, where COM's Unadvise fails with
                // CONNECT_E_NOCONNECTION.
                _sinks.Remove(dwCookie);
            }

            public void GetConnectionInterface(out Guid pIID)
            {
                pIID = typeof(_ITableEvents).GUID;
            }

            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
            {
                ppCPC = _table;
            }

            public void EnumConnections(out IEnumConnections ppEnum)
            {
                throw new NotSupportedException();
            }

            public void Notify(string targetFieldName, string lookupFieldName, string fieldsString, Table lookupTable)
            {
                foreach (var sink in _sinks.Values.ToList())
                {
                    sink.OnUpdateJoin(targetFieldName, lookupFieldName, fieldsString, lookupTable);
                }
            }
        }
    }
}
