/*
 * Checks a file name against Path.GetInvalidFileNameChars and supplies a fixed display string of
 * invalid characters.
 */
using System.IO;

namespace Pelrovio.Core.Helpers
{
    public static class ValidationUtils
    {
        public static bool HasInvalidCharacters(string filename)
        {
            return !(filename.IndexOfAny(Path.GetInvalidFileNameChars()) == -1);
        }

        public static string GetInvalidCharacters()
        {
            return "< > : \" / \\ | ? *";
        }
    }
}
