/*
 * Checks the MapWinGIS event sink helper and the table join event without a live control. Calling
 * the sink's interface methods must reach the delegates placed in its fields, with ref flags
 * written back, and a table's join update must reach every subscribed handler.
 */
using System.Collections.Generic;
using MapWinGIS;
using Xunit;

namespace Pelrovio.Tests
{
    public class InteropEventTests
    {
        [Fact]
        public void MapEventsReachTheirHandlers()
        {
            var calls = new List<string>();
            // Only four of the sink's delegate fields are set; the handlers record each call and
            // set the ref flags.
            _DMapEvents sink = new _DMapEvents_SinkHelper
            {
                m_MouseDownDelegate = (button, shift, x, y) => calls.Add($"down {button} {shift} {x} {y}"),
                m_ExtentsChangedDelegate = () => calls.Add("extents"),
                m_BeforeDrawingDelegate = (int hdc, int left, int top, int right, int bottom, ref bool cancel) =>
                {
                    calls.Add($"before {hdc} {left} {top} {right} {bottom}");
                    cancel = true;
                },
                m_ShapeEditingDelegate = (EditShape shape, tkShapeEditingAction action, ref bool cancel, ref bool redraw) =>
                {
                    calls.Add("editing " + shape.NumPoints);
                    cancel = true;
                    redraw = false;
                },
            };

            sink.MouseDown(1, 2, 30, 40);
            sink.ExtentsChanged();
            bool cancelDrawing = false;
            // The ref arguments start opposite to what the handlers write, so the asserts prove
            // the values came back through ref.
            sink.BeforeDrawing(7, 1, 2, 3, 4, ref cancelDrawing);
            bool cancelEdit = false, redrawNeeded = true;
            sink.ShapeEditing(new EditShape(), 0, ref cancelEdit, ref redrawNeeded);

            Assert.Equal(new[] { "down 1 2 30 40", "extents", "before 7 1 2 3 4", "editing 0" }, calls);
            Assert.True(cancelDrawing);
            Assert.True(cancelEdit);
            Assert.False(redrawNeeded);
        }

        [Fact]
        public void WithoutHandlersNothingHappens()
        {
            // With no delegates set, every call does nothing, and the ref flags keep their
            // starting values.
            _DMapEvents sink = new _DMapEvents_SinkHelper();
            sink.MouseUp(1, 0, 5, 5);
            sink.FileDropped("выдела.shp");
            sink.TilesLoaded(null, null, false, "OSM");
            bool cancel = false, redraw = true;
            sink.AfterDrawing(0, 0, 0, 0, 0, ref cancel);
            sink.ShapeEditing(null, 0, ref cancel, ref redraw);
            Assert.False(cancel);
            Assert.True(redraw);
        }

        [Fact]
        public void JoinUpdatesReachEveryHandlerUntilRemoved()
        {
            var table = new Shapefile().Table;
            var lookup = new Table();
            var seen = new List<string>();
            _ITableEvents_OnUpdateJoinEventHandler first = (target, field, fields, other) => seen.Add($"1 {target} {field} {fields} {other == lookup}");
            _ITableEvents_OnUpdateJoinEventHandler second = (target, field, fields, other) => seen.Add("2 " + target);
            table.OnUpdateJoin += first;
            table.OnUpdateJoin += second;

            // Both handlers run in subscription order and receive the target field, the joined
            // field, the field list and the lookup table.
            table.ReportJoinUpdate("KV", "NUM", "KV;GIR", lookup);
            Assert.Equal(new[] { "1 KV NUM KV;GIR True", "2 KV" }, seen);

            seen.Clear();
            // Once the first handler is removed, only the second still runs.
            table.OnUpdateJoin -= first;
            table.ReportJoinUpdate("GIR", "NUM", "", lookup);
            Assert.Equal(new[] { "2 GIR" }, seen);
        }
    }
}
