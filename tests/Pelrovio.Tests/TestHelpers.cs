/*
 * Shared setup for all tests. A module initializer gives the run a fresh temporary home and points
 * XDG_CONFIG_HOME at it before any test runs. CloseDialogs lets a test run code that opens modal
 * windows without hanging. Maps builds extents, shapes, shapefiles and map controls as test input.
 * Parallel runs are turned off for the whole assembly, so tests sharing the settings file, the
 * home folder and layers never overlap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AxMapWinGIS;
using MapWinGIS;
using Xunit;

// The parts keep process-wide state (settings, harvest layers, current folder): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The C# compiler recognises this attribute by its full name, so declaring it here is enough
    /// for Init to run once when the test module loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Pelrovio.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>
        /// The settings file goes to a temporary home, never to the user's own.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            // A new GUID-named folder per run keeps runs from reusing each other's settings files.
            Home = Path.Combine(Path.GetTempPath(), "pelrovio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            // Settings paths follow this variable; FoldersOfTheApplication expects the settings
            // file under Home.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
        }

        internal static string Home { get; private set; }

        /// <summary>
        /// Runs the action, closing each modal window it opens, and returns their captions.
        /// </summary>
        internal static List<string> CloseDialogs(Action action)
        {
            var captions = new List<string>();
            // A Windows Forms timer ticks on the calling thread, so Tick runs only while a message
            // loop pumps there, such as the loop of a modal window the action opens. Disposing the
            // timer stops it once the action returns. An action that opens nothing gives an empty
            // list.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the forms first, because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        captions.Add(form.Text);
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }

            return captions;
        }
    }

    /// <summary>
    /// Builds map input as the program does: in-memory shapefiles, shapes in Web Mercator metres,
    /// layers on the map control.
    /// </summary>
    internal static class Maps
    {
        internal static AxMap NewMap(double xMin = 0, double yMin = 0, double xMax = 1000, double yMax = 1000)
        {
            var map = new AxMap { Size = new Size(1000, 1000) };
            map.Extents = Box(xMin, yMin, xMax, yMax);
            return map;
        }

        internal static Extents Box(double xMin, double yMin, double xMax, double yMax)
        {
            var ext = new ExtentsClass();
            ext.SetBounds(xMin, yMin, 0, xMax, yMax, 0);
            return ext;
        }

        internal static Shape Square(double x, double y, double side)
        {
            // Five points run clockwise and come back to the start, giving a closed ring of area
            // side squared.
            return Polygon(x, y, x, y + side, x + side, y + side, x + side, y, x, y);
        }

        internal static Shape Polygon(params double[] xy)
        {
            return Make(ShpfileType.SHP_POLYGON, xy);
        }

        internal static Shape Line(params double[] xy)
        {
            return Make(ShpfileType.SHP_POLYLINE, xy);
        }

        internal static Shape Point(double x, double y)
        {
            return Make(ShpfileType.SHP_POINT, x, y);
        }

        internal static Shapefile NewShapefile(ShpfileType type, params Shape[] shapes)
        {
            var sf = new Shapefile();
            sf.CreateNew("", type);
            foreach (var shape in shapes)
            {
                sf.EditAddShape(shape);
            }

            return sf;
        }

        internal static int AddLayer(this AxMap map, Shapefile sf, string name, bool visible = true)
        {
            // Inside this extension, the control's own AddLayer is called, since instance methods
            // take precedence over extension methods.
            int handle = map.AddLayer(sf, visible);
            map.set_LayerName(handle, name);
            return handle;
        }

        private static Shape Make(ShpfileType type, params double[] xy)
        {
            var shape = new Shape();
            shape.Create(type);
            for (int i = 0; i < xy.Length; i += 2)
            {
                // Coordinates come in x, y pairs; an odd count makes the last read run past the
                // array and throw.
                shape.AddPoint(xy[i], xy[i + 1]);
            }

            return shape;
        }
    }
}
