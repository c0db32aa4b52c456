namespace Pelrovio.Core.Helpers
{
    /// <summary>
    /// Key combinations for screen capture. Ordinal values are implicit.
    /// </summary>
    public enum HotKey
    {
        PrintScreen,
        ALT_PrintScreen,
        CONTROL_PrintScreen,
    }

    /// <summary>
    /// Enumerates available modifier keys
    /// </summary>
    /// <remarks>
    /// Documented at http://msdn.microsoft.com/en-us/library/ms646309.aspx
    /// </remarks>
    public enum ModifierKey : uint
    {
        /// <summary>
        /// Flag values that combine with bitwise OR: ALT|CONTROL gives 0x3.
        /// </summary>
        MOD_NULL = 0,
        MOD_ALT = 0x1,
        MOD_CONTROL = 0x2,
        MOD_SHIFT = 0x4,
        MOD_WIN = 0x8
    }
}
