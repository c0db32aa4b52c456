// Stand-in for the MapWinGIS component: the event interfaces and handler delegates of its interop,
// which the sinks and the event provider in MapWinGIS/src implement and call.
using System.Runtime.InteropServices;

namespace MapWinGIS
{
    public delegate void _DMapEvents_MouseDownEventHandler(short Button, short Shift, int x, int y);
    public delegate void _DMapEvents_MouseUpEventHandler(short Button, short Shift, int x, int y);
    public delegate void _DMapEvents_MouseMoveEventHandler(short Button, short Shift, int x, int y);
    public delegate void _DMapEvents_FileDroppedEventHandler(string filename);
    public delegate void _DMapEvents_SelectBoxFinalEventHandler(int Left, int Top, int Right, int Bottom);
    public delegate void _DMapEvents_SelectBoxDragEventHandler(int Left, int Top, int Right, int Bottom);
    public delegate void _DMapEvents_ExtentsChangedEventHandler();
    public delegate void _DMapEvents_MapStateEventHandler(int newState);
    public delegate void _DMapEvents_OnDrawBackBufferEventHandler(int hdc);
    public delegate void _DMapEvents_ShapeHighlightedEventHandler(int ShapefileHandle, int ShapefileIndex, int Left, int Top);
    public delegate void _DMapEvents_BeforeDrawingEventHandler(int hdc, int Left, int Top, int Right, int Bottom, ref bool cancel);
    public delegate void _DMapEvents_AfterDrawingEventHandler(int hdc, int Left, int Top, int Right, int Bottom, ref bool cancel);
    public delegate void _DMapEvents_TilesLoadedEventHandler(Tiles sourceTiles, Extents extents, bool worldWrapX, string providerName);
    public delegate void _DMapEvents_MeasuringChangedEventHandler(Measuring Measuring, tkMeasuringAction Action);
    public delegate void _DMapEvents_LayersChangedEventHandler();
    public delegate void _DMapEvents_ShapeEditingEventHandler(EditShape Shape, tkShapeEditingAction action, ref bool Cancel, ref bool redrawNeeded);
    public delegate void _DMapEvents_DblClickEventHandler();
    public delegate void _DMapEvents_MouseLongPressEventHandler(short Button, short Shift, int x, int y);

    /// <summary>
    /// What the map control calls on its event sink.
    /// </summary>
    public interface _DMapEvents
    {
        /// <summary>
        /// The component's _DMapEvents has more events than these and is a dispatch interface with
        /// a GUID and dispatch ids; this stub declares only these events, without those attributes.
        /// </summary>
        void MouseDown(short Button, short Shift, int x, int y);
        void MouseUp(short Button, short Shift, int x, int y);
        void MouseMove(short Button, short Shift, int x, int y);
        void FileDropped(string filename);
        void SelectBoxFinal(int Left, int Top, int Right, int Bottom);
        void SelectBoxDrag(int Left, int Top, int Right, int Bottom);
        void ExtentsChanged();
        void MapState(int newState);
        void OnDrawBackBuffer(int hdc);
        void ShapeHighlighted(int ShapefileHandle, int ShapefileIndex, int Left, int Top);
        void BeforeDrawing(int hdc, int Left, int Top, int Right, int Bottom, ref bool cancel);
        void AfterDrawing(int hdc, int Left, int Top, int Right, int Bottom, ref bool cancel);
        void TilesLoaded(Tiles sourceTiles, Extents extents, bool worldWrapX, string providerName);
        void MeasuringChanged(Measuring Measuring, tkMeasuringAction Action);
        void LayersChanged();
        void ShapeEditing(EditShape Shape, tkShapeEditingAction action, ref bool Cancel, ref bool redrawNeeded);
        void DblClick();
        void MouseLongPress(short Button, short Shift, int x, int y);
    }

    public delegate void _ITableEvents_OnUpdateJoinEventHandler(string TargetFieldName, string lookupFieldName, string FieldsString, Table LookupTable);

    /// <summary>
    /// The table's outgoing events interface; its id is the one the event provider asks the
    /// connection point container for.
    /// </summary>
    [Guid("94ec8df4-6614-463a-b622-f65913bf98de")]
    public interface _ITableEvents
    {
        void OnUpdateJoin(string TargetFieldName, string lookupFieldName, string FieldsString, Table LookupTable);
    }

    public interface _ITableEvents_Event
    {
        event _ITableEvents_OnUpdateJoinEventHandler OnUpdateJoin;
    }
}
