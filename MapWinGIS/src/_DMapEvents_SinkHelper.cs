/*
 * Forwards map control events to managed handlers: the COM event source calls the _DMapEvents
 * methods on an instance of this class, and each method passes its arguments unchanged to the
 * matching delegate field, or does nothing if that field is null. The fields are public so the
 * code that creates the helper and advises it on a connection point can assign a handler and
 * record the returned cookie, as the table event provider does for its own helper. One instance
 * carries a cookie and a slot for every event, though a caller may fill only one slot.
 */
namespace MapWinGIS
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None exposes only the implemented _DMapEvents interface to COM, with no
    /// generated class interface, and FHidden keeps the type out of type library browsers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _DMapEvents_SinkHelper : _DMapEvents
    {
        /// <summary>
        /// Each field holds the handler for one event and is null until assigned; the method of the
        /// same event name reads it on every call, so a handler can be set or cleared at any time.
        /// </summary>
        public _DMapEvents_MouseDownEventHandler m_MouseDownDelegate;
        public _DMapEvents_MouseUpEventHandler m_MouseUpDelegate;
        public _DMapEvents_MouseMoveEventHandler m_MouseMoveDelegate;
        public _DMapEvents_FileDroppedEventHandler m_FileDroppedDelegate;
        public _DMapEvents_SelectBoxFinalEventHandler m_SelectBoxFinalDelegate;
        public _DMapEvents_SelectBoxDragEventHandler m_SelectBoxDragDelegate;
        public _DMapEvents_ExtentsChangedEventHandler m_ExtentsChangedDelegate;
        public _DMapEvents_MapStateEventHandler m_MapStateDelegate;
        public _DMapEvents_OnDrawBackBufferEventHandler m_OnDrawBackBufferDelegate;
        public _DMapEvents_ShapeHighlightedEventHandler m_ShapeHighlightedDelegate;
        public _DMapEvents_BeforeDrawingEventHandler m_BeforeDrawingDelegate;
        public _DMapEvents_AfterDrawingEventHandler m_AfterDrawingDelegate;
        public _DMapEvents_TilesLoadedEventHandler m_TilesLoadedDelegate;
        public _DMapEvents_MeasuringChangedEventHandler m_MeasuringChangedDelegate;
        public _DMapEvents_LayersChangedEventHandler m_LayersChangedDelegate;
        public _DMapEvents_ShapeEditingEventHandler m_ShapeEditingDelegate;
        public _DMapEvents_DblClickEventHandler m_DblClickDelegate;
        public _DMapEvents_MouseLongPressEventHandler m_MouseLongPressDelegate;
        /// <summary>
        /// Holds the connection point cookie from Advise; it stays 0 until the creating code stores
        /// the real value, which is needed later to pass to Unadvise.
        /// </summary>
        public int m_dwCookie;

        public void MouseDown(short Button, short Shift, int x, int y)
        {
            // A missing handler is not an error: the event is simply dropped and the call returns
            // normally to the COM source.
            if (m_MouseDownDelegate != null)
            {
                m_MouseDownDelegate(Button, Shift, x, y);
                return;
            }
            return;
        }

        public void MouseUp(short Button, short Shift, int x, int y)
        {
            if (m_MouseUpDelegate != null)
            {
                m_MouseUpDelegate(Button, Shift, x, y);
                return;
            }
            return;
        }

        public void MouseMove(short Button, short Shift, int x, int y)
        {
            if (m_MouseMoveDelegate != null)
            {
                m_MouseMoveDelegate(Button, Shift, x, y);
                return;
            }
            return;
        }

        public void FileDropped(string filename)
        {
            if (m_FileDroppedDelegate != null)
            {
                m_FileDroppedDelegate(filename);
                return;
            }
            return;
        }

        public void SelectBoxFinal(int Left, int Top, int Right, int Bottom)
        {
            if (m_SelectBoxFinalDelegate != null)
            {
                m_SelectBoxFinalDelegate(Left, Top, Right, Bottom);
                return;
            }
            return;
        }

        public void SelectBoxDrag(int Left, int Top, int Right, int Bottom)
        {
            if (m_SelectBoxDragDelegate != null)
            {
                m_SelectBoxDragDelegate(Left, Top, Right, Bottom);
                return;
            }
            return;
        }

        public void ExtentsChanged()
        {
            if (m_ExtentsChangedDelegate != null)
            {
                m_ExtentsChangedDelegate();
                return;
            }
            return;
        }

        public void MapState(int newState)
        {
            if (m_MapStateDelegate != null)
            {
                m_MapStateDelegate(newState);
                return;
            }
            return;
        }

        /// <summary>
        /// The device context handle is passed through as an int without being used or checked
        /// here.
        /// </summary>
        public void OnDrawBackBuffer(int hdc)
        {
            if (m_OnDrawBackBufferDelegate != null)
            {
                m_OnDrawBackBufferDelegate(hdc);
                return;
            }
            return;
        }

        public void ShapeHighlighted(int ShapefileHandle, int ShapefileIndex, int Left, int Top)
        {
            if (m_ShapeHighlightedDelegate != null)
            {
                m_ShapeHighlightedDelegate(ShapefileHandle, ShapefileIndex, Left, Top);
                return;
            }
            return;
        }

        /// <summary>
        /// cancel is passed by ref, so a value the handler writes goes back to the COM caller; with
        /// no handler, cancel keeps the value the caller passed in.
        /// </summary>
        public void BeforeDrawing(int hdc, int Left, int Top, int Right, int Bottom, ref bool cancel)
        {
            if (m_BeforeDrawingDelegate != null)
            {
                m_BeforeDrawingDelegate(hdc, Left, Top, Right, Bottom, ref cancel);
                return;
            }
            return;
        }

        /// <summary>
        /// Same ref pass-through as BeforeDrawing, so the handler's cancel value reaches the
        /// caller.
        /// </summary>
        public void AfterDrawing(int hdc, int Left, int Top, int Right, int Bottom, ref bool cancel)
        {
            if (m_AfterDrawingDelegate != null)
            {
                m_AfterDrawingDelegate(hdc, Left, Top, Right, Bottom, ref cancel);
                return;
            }
            return;
        }

        /// <summary>
        /// The Tiles and Extents objects are passed on as received, with no copy or null check.
        /// </summary>
        public void TilesLoaded(Tiles sourceTiles, Extents extents, bool worldWrapX, string providerName)
        {
            if (m_TilesLoadedDelegate != null)
            {
                m_TilesLoadedDelegate(sourceTiles, extents, worldWrapX, providerName);
                return;
            }
            return;
        }

        public void MeasuringChanged(Measuring Measuring, tkMeasuringAction Action)
        {
            if (m_MeasuringChangedDelegate != null)
            {
                m_MeasuringChangedDelegate(Measuring, Action);
                return;
            }
            return;
        }

        public void LayersChanged()
        {
            if (m_LayersChangedDelegate != null)
            {
                m_LayersChangedDelegate();
                return;
            }
            return;
        }

        /// <summary>
        /// Both Cancel and redrawNeeded are ref, so the handler can change either one and both
        /// results return to the caller; with no handler, both stay as passed in.
        /// </summary>
        public void ShapeEditing(EditShape Shape, tkShapeEditingAction action, ref bool Cancel, ref bool redrawNeeded)
        {
            if (m_ShapeEditingDelegate != null)
            {
                m_ShapeEditingDelegate(Shape, action, ref Cancel, ref redrawNeeded);
                return;
            }
            return;
        }

        public void DblClick()
        {
            if (m_DblClickDelegate != null)
            {
                m_DblClickDelegate();
                return;
            }
            return;
        }

        /// <summary>
        /// Same argument shape as the other mouse events, forwarded unchanged.
        /// </summary>
        public void MouseLongPress(short Button, short Shift, int x, int y)
        {
            if (m_MouseLongPressDelegate != null)
            {
                m_MouseLongPressDelegate(Button, Shift, x, y);
                return;
            }
            return;
        }

        /// <summary>
        /// Internal, so only code in this assembly can create a helper; it starts with cookie 0 and
        /// no handlers, so every event is a no-op until a delegate field is set.
        /// </summary>
        internal _DMapEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_MouseDownDelegate = null;
            m_MouseUpDelegate = null;
            m_MouseMoveDelegate = null;
            m_FileDroppedDelegate = null;
            m_SelectBoxFinalDelegate = null;
            m_SelectBoxDragDelegate = null;
            m_ExtentsChangedDelegate = null;
            m_MapStateDelegate = null;
            m_OnDrawBackBufferDelegate = null;
            m_ShapeHighlightedDelegate = null;
            m_BeforeDrawingDelegate = null;
            m_AfterDrawingDelegate = null;
            m_TilesLoadedDelegate = null;
            m_MeasuringChangedDelegate = null;
            m_LayersChangedDelegate = null;
            m_ShapeEditingDelegate = null;
            m_DblClickDelegate = null;
            m_MouseLongPressDelegate = null;
            return;
        }
    }
}
