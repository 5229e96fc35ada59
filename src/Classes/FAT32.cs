/*
 * Inherits all of FAT16's behavior and overrides only the reported file system type.
 */
using FileRecovery.Enums;

namespace FileRecovery.Classes
{
    public class FAT32 : FAT16
    {
        internal override FileSystemTypes FileSystemType
        {
            get { return FileSystemTypes.FAT32; }
        }
    }
}
