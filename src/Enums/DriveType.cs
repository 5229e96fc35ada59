namespace FileRecovery.Enums
{
    /// <summary>
    /// The numbers of WMI's Win32_LogicalDisk.DriveType.
    /// </summary>
    public enum DriveType
    {
        Unknown = 0,
        NoRootDirectory = 1,
        RemovableDisk = 2,
        LocalDisk = 3,
        NetworkDrive = 4,
        CompactDisc = 5,
        RAMDisk = 6
    }
}
