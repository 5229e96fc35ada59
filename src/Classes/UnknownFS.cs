using System;
using System.Collections.Generic;
using System.IO;
using FileRecovery.Enums;

namespace FileRecovery.Classes
{
    /// <summary>
    /// A partition whose file system is not known: it lists nothing, and the full scan finds its lost
    /// files with the default geometry of 512-byte sectors and 8-sector clusters.
    /// </summary>
    public class UnknownFS : FileSystem
    {
        internal override void Init(byte[] bytes)
        {
        }

        internal override FileSystemTypes FileSystemType
        {
            get { return FileSystemTypes.Unknown; }
        }

        public override Dictionary<UInt64, FileSystemElement> GetFiles(string rootName = "Root")
        {
            return GetRootEntries(rootName);
        }

        public override void RecoverFile(FileSystemElement FI, string Path, out MemoryStream memoryStream)
        {
            memoryStream = new MemoryStream();
            RecoveredProgress = 0;
            var onlyPreview = string.IsNullOrEmpty(Path);
            RecoverSectors(FI, onlyPreview, onlyPreview ? null : new BinaryWriter(File.Create(Path)), memoryStream);
        }
    }
}
