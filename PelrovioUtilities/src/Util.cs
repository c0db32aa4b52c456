/*
 * Collects static helpers used across the library: culture-aware number text, XML serialization
 * through in-memory UTF-8 streams, null-checked event raising, cross-thread calls on an
 * ISynchronizeInvoke target, and string padding and formatting. The two Graphics properties draw
 * on 1×1 bitmaps held in private static fields. FakeGraphics caches a single Graphics, while
 * FakeGraphics100 returns a new one on each call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace Pelrovio.Utilities
{
    /// <summary>
    /// Provides general utilities
    /// </summary>
    public static class Util
    {
        #region Public constants

        public const float FLOAT_TOLERANCE = .0000000001f;

        #endregion

        #region Public properties

        /// <summary>
        /// Returns the decimal separator for the current culture.
        /// </summary>
        public static string DecimalSeparator
        {
            get
            {
                // Reads the current thread's culture, so the result can differ between threads.
                return Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            }
        }

        public static bool DesignMode
        {
            get
            {
                // Checks the host process name rather than a component's site, so it reports true
                // for all code loaded into that process.
                return Process.GetCurrentProcess().ProcessName == "devenv";
            }
        }

        public static Graphics FakeGraphics
        {
            get
            {
                // Created on first use and cached in g, so every caller gets the same instance;
                // the cache is never reset, so disposing it leaves later callers with a disposed
                // object.
                return g ?? (g = Graphics.FromImage(bmp));
            }
        }

        public static Graphics FakeGraphics100
        {
            get
            {
                // Each call creates a new Graphics at 100 dpi on one shared bitmap; the caller
                // owns the Graphics.
                if (bmp100 == null)
                {
                    bmp100 = new Bitmap(1, 1);
                    bmp100.SetResolution(100, 100);
                }
                return Graphics.FromImage(bmp100);
            }
        }

        #endregion

        #region Public methods

        #region DeserializeFromXml<T>(string XML) where T : class

        public static T DeserializeFromXml<T>(string xml) where T : class
        {
            // Null or empty input returns null; malformed XML makes Deserialize throw
            // InvalidOperationException instead.
            if (string.IsNullOrEmpty(xml)) return null;
            var memoryStream = new MemoryStream(StringToUtf8ByteArray(xml));
            var streamWriter = new StreamWriter(memoryStream);
            streamWriter.Write(xml);
            var serializer = new XmlSerializer(typeof(T));
            memoryStream.Seek(0, SeekOrigin.Begin);
            var result = serializer.Deserialize(memoryStream);
            memoryStream.Flush();
            return result as T;
        }

        #endregion

        #region FireEvent

        /// <summary>
        /// Fires the selected generic event safely by checking for null.
        /// </summary>
        /// <typeparam name="TEventArgs">Type of the event arguments.</typeparam>
        /// <param name="eventHandler">The event being fired.</param>
        /// <param name="args">The arguments for the event.</param>
        public static void FireEvent<TEventArgs>(object sender, EventHandler<TEventArgs> eventHandler, TEventArgs args) where TEventArgs : EventArgs
        {
            var handler = eventHandler;
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        #endregion

        #region FixDecimalSeparator

        public static string FixDecimalSeparator(string number)
        {
            var currentSeparator = DecimalSeparator;
            // Both ',' and '.' become the culture's separator. With ',' as the separator, "1.5"
            // gives "1,5", and "1,234.5" gives "1,234,5" because group separators are converted
            // too.
            return number.Replace(',', currentSeparator[0]).Replace('.', currentSeparator[0]);
        }

        #endregion

        #region FormatDouble

        /// <summary>
        /// Format the value of a double to a string with the specified 
        /// number of decimal places.  Always uses a '0' for the integer
        /// value.
        /// </summary>
        /// <param name="numDecimalPlaces">Number of decimal places to show.</param>
        /// <returns>The double value as a string.</returns>
        /// <example> 
        /// double value = 5.03198;
        /// string dispStr = Util.FormatDouble(value, 3);
        /// Console.WriteLine(dispStr);
        /// <para>The above example outputs: 5.032</para>
        /// </example>
        public static string FormatDouble(double val, int numDecimalPlaces)
        {
            // For 2 places the format is "0.00", so 0.456 gives "0.46" using the current culture's
            // separator; a negative count makes the string constructor throw.
            return val.ToString("0." + new string('0', numDecimalPlaces));
        }

        #endregion

        #region IndexOfFirstDigit

        public static int IndexOfFirstDigit(string s)
        {
            // Returns -1 when the string has no ASCII digit; other Unicode digits are not matched.
            return s.IndexOfAny("0123456789".ToCharArray());
        }

        #endregion

        #region IsWinXp

        public static bool IsWinXp()
        {
            var osInfo = Environment.OSVersion;
            // Checks only the major version, so any NT 5.x version (5.0, 5.1, 5.2) returns true.
            return (osInfo.Platform == PlatformID.Win32NT) && (osInfo.Version.Major == 5);
        }

        #endregion

        #region PadWithZeros

        public static string PadWithZeros(string s, int length)
        {
            // Strings already at or above length are returned unchanged, never truncated. "7" with
            // length 3 gives "007", and "-5" gives "0-5".
            if (s.Length < length) s = new string('0', length - s.Length) + s;
            return s;
        }

        #endregion

        #region Run<T>

        public static IEnumerable<T> Run<T>(this IEnumerable<T> list, Action<T> action) where T : class
        {
            // Runs the action eagerly over each element and returns the same sequence object, so a
            // lazy sequence is enumerated again when the caller iterates the result.
            foreach (var i in list)
                action.Invoke(i);
            return list;
        }

        #endregion

        #region SafeInvoke

        public static void SafeInvoke<T>(ISynchronizeInvoke target, Action<T> action, T param)
        {
            // Any exception is swallowed, including one from a null target or one thrown by the
            // action while running synchronously; exceptions raised later by a queued call are not
            // seen here.
            try
            {
                // From another thread the call is queued with BeginInvoke and this method returns
                // without waiting; on the owning thread it runs synchronously through Invoke.
                if (target.InvokeRequired)
                {
                    target.BeginInvoke(action, new object[] { param });
                }
                else
                {
                    target.Invoke(action, new object[] { param });
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same dispatch and exception handling as the generic overload, for an action without a
        /// parameter.
        /// </summary>
        public static void SafeInvoke(ISynchronizeInvoke target, Action action)
        {
            try
            {
                if (target.InvokeRequired)
                {
                    target.BeginInvoke(action, null);
                }
                else
                {
                    target.Invoke(action, null);
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region ScaleFont

        public static Font ScaleFont(Font font, float scaleFactor)
        {
            // A null font or family yields null rather than throwing.
            if (font != null && font.FontFamily != null)
            {
                // Keeps the family and style and multiplies only the size; this constructor does
                // not take font.Unit, so the new font uses the constructor's default unit.
                return new Font(font.FontFamily, font.Size * scaleFactor, font.Style);
            }

            return null;
        }

        #endregion

        #region SerializeToXml<T>

        public static string SerializeToXml<T>(T o)
        {
            var memoryStream = new MemoryStream();
            var serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(memoryStream, o);
            // Rewinds after writing, because otherwise ReadToEnd would start at the end and return
            // an empty string; the reader detects the encoding the serializer wrote.
            memoryStream.Position = 0;
            var streamReader = new StreamReader(memoryStream);
            return streamReader.ReadToEnd();
        }

        #endregion

        #region StringToUtf8ByteArray

        public static byte[] StringToUtf8ByteArray(string XmlString)
        {
            var encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(XmlString);
        }

        #endregion

        #region Utf8ByteArrayToString

        public static string Utf8ByteArrayToString(byte[] ArrBytes)
        {
            var encoding = new System.Text.UTF8Encoding();
            return encoding.GetString(ArrBytes);
        }

        #endregion

        #endregion

        #region Private fields

        private static readonly Bitmap bmp = new Bitmap(1, 1);
        private static Bitmap bmp100;
        private static Graphics g;

        #endregion
    }
}
