/*
 * Base for readers that parse a volume straight from a raw device handle. GetFileSystem opens the
 * path, reads the first 512 bytes at the given offset and picks a reader from the labels in that
 * boot sector. The reader then lists entries into Files through GetFiles and copies data out
 * through RecoverFile, reading throughout via ReadSector with Pointer and Offset. The read loops
 * add to RecoveredProgress and stop when isCanceled is set, and PreviewSize limits what a preview
 * collects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FileRecovery.Enums;

namespace FileRecovery.Classes
{
    public abstract class FileSystem
    {
        /// <summary>
        /// Listed entries are numbered from here, so they cannot collide with the two fixed ids
        /// below: 1 for the root and 2 for "Lost Files".
        /// </summary>
        public const UInt64 FileEntryStartNumber = 10000000;
        public const UInt64 FileEntryRoot_Files = 1;
        public const UInt64 FileEntryRoot_LostFiles = 2;

        private const uint DriveAccess = 0xC0000000;
        private const uint DriveShareMode = 3;
        private const uint DriveCreationDisposition = 3;
        private const uint DriveFlagsAndAttributes = 0x60000080;


        /// <summary>
        /// This is static, so it holds the path from the most recent GetFileSystem call for every
        /// instance.
        /// </summary>
        public static string DrivePath { get; set; }

        public string Drive { get; set; }
        public long Offset { get; set; }
        public long Length { get; set; }
        public IntPtr Pointer { get; set; }

        public UInt32 BytesPerSector { get; set; }
        public UInt64 RootDirectoryID { get; set; }
        public Dictionary<UInt64, FileSystemElement> Files { get; set; }
        public Dictionary<UInt64, UInt64> FileSectors { get; set; }
        public Byte SectorsInCluster { get; set; }
        public UInt64 TotalSectors { get; set; }
        public long RecoveredProgress;
        public bool isCanceled;
        public Int64 PreviewSize = 1048576; //1024 Kb

        public FileSystem()
        {
            // These are defaults that apply until a reader parses the boot sector.
            BytesPerSector = 512;
            SectorsInCluster = 8;

            Files = new Dictionary<UInt64, FileSystemElement>();
            FileSectors = new Dictionary<UInt64, UInt64>();
        }

        public abstract Dictionary<UInt64, FileSystemElement> GetFiles(string rootName = "Root");

        /*   <Summary>
        Read bytes from an opened drive handle
         <param name="bytesToRead">Bytes to read</param>
         <param name="offset">Number of bytes to skip from the beginning of the drive</param>
        */
        protected static byte[] ReadSector(IntPtr handle, long bytesToRead, long offset)
        {
            return SectorReader.Read(handle, bytesToRead, offset);
        }

        /// <summary>
        /// Returns the CreateFile handle unchanged; GetFileSystem treats -1, which is
        /// INVALID_HANDLE_VALUE, as failure.
        /// </summary>
        private static IntPtr OpenDrive(string path)
        {
            return Windows32.CreateFile(path, DriveAccess, DriveShareMode, IntPtr.Zero, DriveCreationDisposition, DriveFlagsAndAttributes, IntPtr.Zero);

        }

        public static FileSystem GetFileSystem(string Path, long offset, long length)
        {
            DrivePath = Path;
            var handle = OpenDrive(Path);

            if (handle == new IntPtr(-1))
            {
                return null;
            }

            // Only the first 512 bytes are read to identify the volume, whatever its sector size.
            var bytes = ReadSector(handle, 512, offset);

            FileSystem fs = GetFileSystemInternal(bytes, offset, handle);

            // NTFS and unknown readers receive Pointer only here, after their Init has already
            // run.
            if (fs != null)
            {
                fs.Drive = DrivePath;
                fs.Pointer = handle;
                fs.Offset = offset;
                fs.Length = length;
            }
            return fs;
        }
        /// <summary>
        /// Checks the boot-sector labels in order. First comes offset 82, the FAT32 type label,
        /// together with a geometry check; then offset 54, the FAT12/16 type label; then the OEM
        /// name at offset 3 for "NTFS". Anything else becomes UnknownFS. The FAT readers get Offset
        /// and Pointer before ProcessFirstSector because that call reads the FAT.
        /// </summary>
        private static FileSystem GetFileSystemInternal(byte[] bytes, long offset, IntPtr handle)
        {
            int start = 3;
            byte[] buffer = new byte[8];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = bytes[start + i];
            }
            string name = Encoding.ASCII.GetString(buffer).Trim();

            start = 82;
            buffer = new byte[8];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = bytes[start + i];
            }

            name = Encoding.ASCII.GetString(buffer).Trim();
            if (name.Contains("FAT") && HasValidFatParameters(bytes))
            {
                FAT32 fs = new FAT32();
                fs.Offset = offset;
                fs.Pointer = handle;
                fs.ProcessFirstSector(bytes, offset);
                return fs;
            }
            else
            {
                start = 54;
                buffer = new byte[8];
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = bytes[start + i];
                }
                name = Encoding.ASCII.GetString(buffer).Trim();

                if (name.Contains("FAT"))
                {
                    FAT16 fs = new FAT16() { Offset = offset, Pointer = handle };
                    fs.ProcessFirstSector(bytes, offset);
                    return fs;
                }
                else
                {
                    start = 3;
                    buffer = new byte[4];
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        buffer[i] = bytes[start + i];
                    }
                    name = Encoding.ASCII.GetString(buffer).Trim();

                    if (name.Contains("NTFS"))
                    {
                        NTFS ntfs = new NTFS();
                        ntfs.Offset= offset;
                        ntfs.Init(bytes);
                        return ntfs;
                    }
                    else
                    {
                        var fs = new UnknownFS();
                        fs.Offset = offset;
                        fs.Init(bytes);
                        return fs;
                    }
                }
            }


        }

        /// <summary>
        /// Rejects boot sectors whose numbers cannot describe a FAT volume, using the same fallback
        /// from 16-bit to 32-bit fields as FAT16.ProcessFirstSector.
        /// </summary>
        private static bool HasValidFatParameters(byte[] bytes)
        {
            uint bytesPerSector = BitConverter.ToUInt16(bytes, 11);
            uint sectorsInCluster = bytes[13];
            ulong reservedSectors = BitConverter.ToUInt16(bytes, 14);
            ulong numFats = bytes[16];
            ulong rootEntries = BitConverter.ToUInt16(bytes, 17);
            ulong totalSectors = BitConverter.ToUInt16(bytes, 19);
            if (totalSectors == 0) { totalSectors = BitConverter.ToUInt32(bytes, 32); }
            ulong fatSize = BitConverter.ToUInt16(bytes, 22);
            if (fatSize == 0) { fatSize = BitConverter.ToUInt32(bytes, 36); }

            if (bytesPerSector != 512 && bytesPerSector != 1024 && bytesPerSector != 2048 && bytesPerSector != 4096) { return false; }
            // Sectors per cluster must be a non-zero power of two, which the test x & (x - 1) == 0
            // checks: 8 & 7 = 0 passes, while 6 & 5 = 4 fails.
            if (sectorsInCluster == 0 || (sectorsInCluster & (sectorsInCluster - 1)) != 0) { return false; }
            if (reservedSectors == 0 || numFats == 0 || fatSize == 0) { return false; }

            // The reserved sectors, the FATs and the root area must fit below the total sector
            // count. For example, 32 + 2 * 1000 + 0 = 2032 must be less than the total.
            ulong rootDirSectors = (rootEntries * 32 + bytesPerSector - 1) / bytesPerSector;
            return reservedSectors + numFats * fatSize + rootDirSectors < totalSectors;
        }

        /// <summary>
        /// Receives the boot sector from GetFileSystemInternal.
        /// </summary>
        internal abstract void Init(byte[] bytes);

        public FullScan fullScan;

        internal abstract FileSystemTypes FileSystemType
        {
            get;
        }

        /// <summary>
        /// Replaces any earlier scan object with a new one over this file system, then runs it.
        /// </summary>
        public void BeginFullScan()
        {
            fullScan = new FullScan(this);
            fullScan.Run();
        }

        public abstract void RecoverFile(FileSystemElement FI, string Path, out MemoryStream memoryStream);

        /// <summary>
        /// Reads a file that has no data runs, such as a lost file of the full scan, from
        /// FirstFileSector on for Size bytes: into memoryStream up to PreviewSize when onlyPreview,
        /// else into bw, which it closes.
        /// </summary>
        protected void RecoverSectors(FileSystemElement FI, bool onlyPreview, BinaryWriter bw, MemoryStream memoryStream)
        {
            byte[] bytes;
            long totalBytes = 0;
            // Despite its name, sectors holds a byte count: chunks of 100 sectors, which is 51200
            // bytes on 512-byte sectors. toBytes counts the whole sectors in the file.
            int sectors = (int)BytesPerSector * 100;
            long toBytes = (long)FI.Size / (int)BytesPerSector;

            // A 120000-byte file spans 234 whole sectors. It is read as 51200 bytes, another
            // 51200, and a last chunk trimmed to 120000 - 102400 = 17600 bytes.
            for (long sector = (long)FI.FirstFileSector; sector < (long)FI.FirstFileSector + toBytes; sector += 100)
            {
                if (totalBytes + sectors > FI.Size)
                {
                    sectors = (int)(FI.Size - totalBytes);
                }

                bytes = ReadSector(Pointer, sectors, Offset + sector * BytesPerSector);

                if (onlyPreview)
                {
                    // A preview stops writing once PreviewSize is reached but keeps reading to the
                    // end.
                    if (totalBytes < PreviewSize)
                    {
                        memoryStream.Write(bytes, 0, sectors);

                    }
                }
                else
                {
                    if (bw != null)
                        bw.Write(bytes, 0, sectors);
                }

                totalBytes += sectors;

                RecoveredProgress += sectors;
                if (totalBytes > FI.Size || isCanceled) { break; }

            }

            if (bw != null)
                bw.Close();
        }

        /// <summary>
        /// Makes Files the root entry, named rootName, and the "Lost Files" entry.
        /// </summary>
        protected Dictionary<UInt64, FileSystemElement> GetRootEntries(string rootName)
        {
            // Discards any earlier listing; both new entries keep a parent id of 0.
            RootDirectoryID = FileEntryRoot_Files;
            Files = new Dictionary<UInt64, FileSystemElement>();
            Files.Add(FileEntryRoot_Files, new FileSystemElement() { Name = rootName, FileReference = FileEntryRoot_Files });
            Files.Add(FileEntryRoot_LostFiles, new FileSystemElement() { Name = "Lost Files", FileReference = FileEntryRoot_LostFiles });
            return Files;
        }
    }
}
