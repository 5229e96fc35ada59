/*
 * Holds one carved file: its start sector, synthetic reference, signature ID, name and size.
 */
namespace FileRecovery.Classes
{
    public class LostFileInfo
    {
        public ulong SectorNumber { get; set; }
        public ulong FileReference { get; set; }
        public int Signature { get; set; }
        public string FileName { get; set; }
        public ulong Size { get; set; }
    }
}
