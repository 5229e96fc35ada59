/*
 * Lists an NTFS volume by decoding its master file table, then writes out the data of the files it
 * found. Init reads the volume geometry from the boot sector, and GetFiles relies on those values
 * to find $MFT. GetFiles reads record 0 to get the table's own data runs and size, then walks
 * those runs in 1 MiB chunks and decodes each record with ReadRecord. Resident file bytes are kept
 * in residentData for RecoverFile, which otherwise rebuilds a file from its decoded data runs.
 * GetFiles clears residentData first, so recovery uses what the latest listing found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FileRecovery.Enums;

namespace FileRecovery.Classes
{
    /// <summary>
    /// NTFS: each base record of the MFT, in use or not, becomes a FileSystemElement.
    /// </summary>
    public class NTFS : FileSystem
    {
        /// <summary>
        /// MFT record 5 is the root directory. GetFiles leaves it out, and GetReference maps it to
        /// FileEntryRoot_Files so that children naming it as parent fall under the root entry.
        /// </summary>
        private const UInt64 RootRecord = 5;
        /// <summary>
        /// 1 MiB; both GetFiles and RecoverFile read at most this many bytes per call.
        /// </summary>
        private const int ReadChunk = 1048576;

        public UInt64 MftCluster { get; set; }
        public UInt32 FileRecordSize { get; set; }

        /// <summary>
        /// The data that a file record holds itself (a resident $DATA), by file reference.
        /// </summary>
        private readonly Dictionary<UInt64, byte[]> residentData = new Dictionary<UInt64, byte[]>();

        private long ClusterSize
        {
            // Computed as long so that offsets such as StartCluster * ClusterSize stay in range on
            // large volumes.
            get { return (long)SectorsInCluster * BytesPerSector; }
        }

        internal override FileSystemTypes FileSystemType
        {
            get { return FileSystemTypes.NTFS; }
        }

        /// <summary>
        /// The boot sector: bytes per sector, sectors per cluster, the first cluster of $MFT and the size
        /// of a file record (in clusters, or 2^-n bytes when negative).
        /// </summary>
        internal override void Init(byte[] bytes)
        {
            BytesPerSector = BitConverter.ToUInt16(bytes, 11);
            SectorsInCluster = bytes[13];
            MftCluster = BitConverter.ToUInt64(bytes, 48);
            sbyte clustersPerRecord = (sbyte)bytes[64];
            // For example, byte 0xF6 reads as -10 and gives 1 << 10 = 1024 bytes, while a value of
            // 2 with 4096-byte clusters gives 8192.
            FileRecordSize = clustersPerRecord > 0 ? (UInt32)(clustersPerRecord * ClusterSize) : 1u << -clustersPerRecord;
        }

        public override Dictionary<UInt64, FileSystemElement> GetFiles(string rootName = "Root")
        {
            Dictionary<UInt64, FileSystemElement> entities = GetRootEntries(rootName);
            residentData.Clear();
            // Record 0 describes $MFT itself. ReadRecord returns it even without a name, and its
            // Size and DataRuns say how many records follow and where they lie.
            FileSystemElement mft = ReadRecord(ReadSector(Pointer, FileRecordSize, Offset + (long)MftCluster * ClusterSize), 0);
            // For example, a 262144-byte $MFT with 1024-byte records gives 256 records.
            UInt64 records = (UInt64)mft.Size / FileRecordSize;
            UInt64 number = 0;
            foreach (DataRun run in mft.DataRuns)
            {
                for (long done = 0; done < run.Length * ClusterSize && number < records && !isCanceled; done += ReadChunk)
                {
                    int count = (int)Math.Min(ReadChunk, Math.Min(run.Length * ClusterSize - done, (long)(records - number) * FileRecordSize));
                    byte[] bytes = ReadSector(Pointer, count, Offset + run.StartCluster * ClusterSize + done);
                    // number counts records across all runs and chunks, so it stays the MFT record
                    // number that GetReference turns into a key.
                    for (int at = 0; at + FileRecordSize <= count; at += (int)FileRecordSize, number++)
                    {
                        byte[] record = new byte[FileRecordSize];
                        Buffer.BlockCopy(bytes, at, record, 0, record.Length);
                        FileSystemElement element = ReadRecord(record, number);
                        // Null means an extension record, a damaged record or a record without a
                        // name.
                        if (element != null && number != RootRecord)
                        {
                            entities[element.FileReference] = element;
                            if (element.DataRuns.Count > 0)
                            {
                                // Only non-resident files get an entry that maps their first data
                                // sector to their reference.
                                FileSectors[element.FirstFileSector] = element.FileReference;
                            }
                        }
                    }
                }
            }
            return entities;
        }

        private static UInt64 GetReference(UInt64 record)
        {
            return record == RootRecord ? FileEntryRoot_Files : FileEntryStartNumber + record;
        }

        /// <summary>
        /// The element of a base file record with a name, else null. The update sequence array is
        /// applied first; names come from $FILE_NAME (not the DOS one), times from
        /// $STANDARD_INFORMATION, Size and DataRuns (or the resident data) from the unnamed $DATA.
        /// </summary>
        private FileSystemElement ReadRecord(byte[] record, UInt64 number)
        {
            // Offset 32 holds the base record reference; a non-zero value marks an extension
            // record, whose attributes belong to another file.
            if (Encoding.ASCII.GetString(record, 0, 4) != "FILE" || BitConverter.ToUInt64(record, 32) != 0)
            {
                return null;
            }
            int usa = BitConverter.ToUInt16(record, 4);
            // Update sequence fixup: on disk, the last two bytes of each 512-byte block hold the
            // sequence number, and entries 1 onward of the array at usa hold the real bytes. This
            // changes record in place.
            for (int i = 1; i < BitConverter.ToUInt16(record, 6) && i * 512 <= record.Length; i++)
            {
                record[i * 512 - 2] = record[usa + 2 * i];
                record[i * 512 - 1] = record[usa + 2 * i + 1];
            }
            // Bit 0 set means the record is in use; bit 1 set means a directory.
            UInt16 flags = BitConverter.ToUInt16(record, 22);
            FileSystemElement element = new FileSystemElement()
            {
                FileReference = GetReference(number),
                IsDeleted = (flags & 1) == 0,
                IsFile = (flags & 2) == 0
            };
            int length;
            // The first attribute starts at the offset stored at 20, and the marker 0xFFFFFFFF
            // ends the list.
            for (int at = BitConverter.ToUInt16(record, 20); at + 24 <= record.Length && BitConverter.ToUInt32(record, at) != 0xFFFFFFFF; at += length)
            {
                UInt32 type = BitConverter.ToUInt32(record, at);
                length = BitConverter.ToInt32(record, at + 4);
                // A zero or negative length would loop forever, and an oversized one would read
                // past the record.
                if (length <= 0 || at + length > record.Length)
                {
                    break;
                }
                bool resident = record[at + 8] == 0;
                // This is the offset of a resident value; only the resident branches use it.
                int value = at + BitConverter.ToUInt16(record, at + 20);
                if (type == 0x10 && resident)
                {
                    element.DateCreated = GetDateTime(record, value);
                    element.DateWrite = GetDateTime(record, value + 8);
                    // The MFT change time at offset 16 is skipped.
                    element.LastAccess = GetDateTime(record, value + 24);
                }
                else if (type == 0x30 && resident && record[value + 65] != 2)
                {
                    // The namespace byte 2 marks the DOS 8.3 name. The low 48 bits of the parent
                    // reference are its record number. When several names pass the test, the last
                    // one wins.
                    element.ParentDirectoryID = GetReference(BitConverter.ToUInt64(record, value) & 0xFFFFFFFFFFFF);
                    // The length at offset 64 counts UTF-16 characters, hence the factor of 2.
                    element.Name = Encoding.Unicode.GetString(record, value + 66, record[value + 64] * 2);
                }
                else if (type == 0x80 && record[at + 9] == 0 && resident)
                {
                    // A name length of zero at offset 9 selects the unnamed stream, so named
                    // streams are ignored. The value length is at offset 16.
                    byte[] data = new byte[BitConverter.ToUInt32(record, at + 16)];
                    Buffer.BlockCopy(record, value, data, 0, data.Length);
                    residentData[element.FileReference] = data;
                    element.Size = data.Length;
                }
                else if (type == 0x80 && record[at + 9] == 0)
                {
                    // Offset 48 holds the data size in bytes. The run list starts at the offset
                    // stored at 32 and ends with the attribute.
                    element.Size = BitConverter.ToInt64(record, at + 48);
                    element.DataRuns = GetDataRuns(record, at + BitConverter.ToUInt16(record, at + 32), at + length);
                    // The result counts sectors from the start of the file system; a sparse first
                    // run gives 0.
                    element.FirstFileSector = element.DataRuns.Count > 0 ? (UInt64)element.DataRuns[0].StartCluster * SectorsInCluster : 0;
                }
            }
            // Record 0 is kept even without a name, because GetFiles needs its runs.
            return element.Name == null && number != 0 ? null : element;
        }

        private static DateTime GetDateTime(byte[] record, int at)
        {
            long fileTime = BitConverter.ToInt64(record, at);
            // A FILETIME counts 100 ns ticks from 1601 UTC. Values that are zero, negative or too
            // large give MinValue instead of throwing.
            return fileTime > 0 && fileTime < DateTime.MaxValue.ToFileTimeUtc() ? DateTime.FromFileTimeUtc(fileTime) : DateTime.MinValue;
        }

        /// <summary>
        /// Decodes a run list: each run a header byte (low nibble: size of the length, high nibble:
        /// size of the signed cluster offset from the previous run), then those numbers. A run with
        /// no offset is sparse and gets StartCluster 0, which holds the boot sector and no file data.
        /// </summary>
        private static List<DataRun> GetDataRuns(byte[] record, int at, int end)
        {
            List<DataRun> runs = new List<DataRun>();
            long cluster = 0;
            // A zero header byte ends the list.
            while (at < end && record[at] != 0)
            {
                int lengthSize = record[at] & 0x0F;
                int offsetSize = record[at] >> 4;
                long length = GetNumber(record, at + 1, lengthSize);
                // Each offset is relative to the previous run's start. For example, header 0x31
                // followed by 20 00 10 00 gives 32 clusters starting 0x1000 = 4096 clusters later.
                // A sparse run adds nothing to cluster.
                cluster += GetNumber(record, at + 1 + lengthSize, offsetSize);
                runs.Add(new DataRun() { StartCluster = offsetSize == 0 ? 0 : (UInt32)cluster, Length = (UInt32)length });
                at += 1 + lengthSize + offsetSize;
            }
            return runs;
        }

        private static long GetNumber(byte[] bytes, int at, int size)
        {
            // The number is little-endian and signed: a set top bit starts value at -1 so the
            // shifts keep the sign. For example, F0 FF gives -16, and size 0 gives 0.
            long value = size > 0 && (bytes[at + size - 1] & 0x80) != 0 ? -1 : 0;
            for (int i = size - 1; i >= 0; i--)
            {
                value = (value << 8) | bytes[at + i];
            }
            return value;
        }

        /// <summary>
        /// Size bytes from the record's resident data or from the data runs; an element with neither
        /// (a lost file of the full scan) is read on from FirstFileSector.
        /// </summary>
        public override void RecoverFile(FileSystemElement FI, string Path, out MemoryStream memoryStream)
        {
            var onlyPreview = string.IsNullOrEmpty(Path);
            memoryStream = new MemoryStream();
            // An empty Path means a preview into memoryStream; otherwise the bytes go to a new
            // file and memoryStream stays empty.
            Stream output = onlyPreview ? (Stream)memoryStream : File.Create(Path);
            RecoveredProgress = 0;
            byte[] data;
            if (residentData.TryGetValue(FI.FileReference, out data))
            {
                output.Write(data, 0, data.Length);
                // Resident files have no data runs, so the loop below does nothing and the output
                // is closed afterwards.
                RecoveredProgress = data.Length;
            }
            else if (FI.DataRuns.Count == 0)
            {
                // With neither resident data nor runs, this is a lost file found by the full scan
                // and is read from its sectors. The output goes to RecoverSectors inside a
                // BinaryWriter, and this method returns without closing it.
                RecoverSectors(FI, onlyPreview, onlyPreview ? null : new BinaryWriter(output), memoryStream);
                return;
            }
            foreach (DataRun run in FI.DataRuns)
            {
                for (long done = 0; done < run.Length * ClusterSize && RecoveredProgress < FI.Size && !isCanceled; done += ReadChunk)
                {
                    // For example, a 5000-byte file in a two-cluster run of 4096-byte clusters
                    // reads min(1048576, 8192, 5000) = 5000 bytes once.
                    int count = (int)Math.Min(Math.Min(ReadChunk, run.Length * ClusterSize - done), FI.Size - RecoveredProgress);
                    // Sparse runs carry StartCluster 0 and are written as zeros.
                    byte[] bytes = run.StartCluster == 0 ? new byte[count] : ReadSector(Pointer, count, Offset + run.StartCluster * ClusterSize + done);
                    // In a preview, writing stops once PreviewSize bytes are passed, but reading
                    // goes on until RecoveredProgress reaches Size.
                    if (!onlyPreview || RecoveredProgress < PreviewSize)
                    {
                        output.Write(bytes, 0, count);
                    }
                    RecoveredProgress += count;
                }
            }
            if (!onlyPreview)
            {
                // Only the file is closed; memoryStream is left open for the caller.
                output.Close();
            }
        }
    }
}
