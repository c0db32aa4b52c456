/*
 * Tests whether a value equals any element of set via Array.IndexOf.
 */
using System;

namespace Pelrovio.Core.Helpers
{
    public class MathHelper
    {
        public static bool ValueInSet<T>(T value, params T[] set)
        {
            return Array.IndexOf(set, value) >= 0;
        }
    }
}
