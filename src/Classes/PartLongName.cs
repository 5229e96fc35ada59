namespace FileRecovery.Classes
{
    /// <summary>
    /// One long file name directory entry of FAT, as its 32 bytes.
    /// </summary>
    public class PartLongName
    {
        public byte[] bytes { get; set; }
    }
}
