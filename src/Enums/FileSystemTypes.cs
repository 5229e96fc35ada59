/*
 * Identifies which file system a partition was recognized as.
 */
namespace FileRecovery.Enums
{
    public enum FileSystemTypes
    {
        Unknown,
        FAT12,
        FAT16,
        FAT32,
        NTFS
    }
}
