using System;

namespace FileRecovery.Enums
{
    /// <summary>
    /// FAT directory entry attributes; a long file name entry carries ATTR_LONG_NAME.
    /// </summary>
    [Flags]
    public enum Attributes : byte
    {
        ATTR_VOLUME_ID = 0x08,
        ATTR_DIRECTORY = 0x10,
        ATTR_LONG_NAME = 0x0F
    }
}
