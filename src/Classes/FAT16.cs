/*
 * Reads a FAT volume through the raw handle it inherits from FileSystem. ProcessFirstSector parses
 * the boot sector, derives the layout, picks the FAT variant from the cluster count and loads the
 * first FAT into FatClusters. GetFiles then walks the tree from the root through
 * ProcessFATDirectories, which recurses into subdirectories, numbers the entries it keeps through
 * a shared counter, and stops at directory clusters already listed in ProcessedClusters.
 * GetFATDataRuns compresses FAT chains into runs of adjacent clusters, and RecoverFile reads those
 * clusters back into a file or a preview stream. Pointer and Offset must be set before
 * ProcessFirstSector, because it already reads the FAT.
 */
using FileRecovery.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FileRecovery.Classes
{
    public class FAT16 : FileSystem
    {
        public FAT16()
        {
            // FATType stays Unknown until ProcessFirstSector classifies the volume.
            FATType = FileSystemTypes.Unknown;
            FatClusters = new Dictionary<UInt32, UInt32>();
            FileSectors = new Dictionary<UInt64, UInt64>();
        }
        public FileSystemTypes FATType { get; set; }

        /// <summary>
        /// Maps each FAT entry index to its value as decoded by ReadFatClusters; FAT32 values have
        /// their top four bits masked off.
        /// </summary>
        public Dictionary<UInt32, UInt32> FatClusters { get; set; }


        public UInt64 BPB_RootEntCnt { get; set; }
        public UInt64 BPB_TotSec16 { get; set; }
        public UInt64 BPB_TotSec32 { get; set; }
        public UInt64 FATSz { get; set; }
        public UInt64 BPB_FATSz16 { get; set; }
        public UInt64 BPB_FATSz32 { get; set; }
        public UInt64 BPB_ResvdSecCnt { get; set; }
        public UInt64 BPB_NumFATs { get; set; }
        public UInt64 RootDirSectors { get; set; }
        public UInt64 FirstDataSector { get; set; }
        public UInt64 DataSec { get; set; }
        public UInt64 CountOfClusters { get; set; }
        public UInt64 TotalSects { get; set; }
        public UInt64 FirstClusterSector { get; set; }
        public UInt32 FAT32_BPB_RootClus { get; set; }
        public UInt64 RootDirectorySector { get; set; }

        /// <summary>
        /// Holds the directory clusters already read, across every ProcessFATDirectories call on
        /// this instance. A walk that reaches one of these clusters stops, which ends cycles in the
        /// directory tree.
        /// </summary>
        public List<UInt32> ProcessedClusters = new List<uint>();
        /// <summary>
        /// Parses the BIOS parameter block at its fixed boot-sector offsets. The 16-bit total and
        /// FAT size are used when non-zero, and the 32-bit fields otherwise.
        /// </summary>
        public void ProcessFirstSector(byte[] bytes, long offset)
        {
            BytesPerSector = BitConverter.ToUInt16(bytes, 11);
            SectorsInCluster = bytes[13];
            BPB_ResvdSecCnt = BitConverter.ToUInt16(bytes, 14);
            BPB_NumFATs = bytes[16];

            BPB_RootEntCnt = BitConverter.ToUInt16(bytes, 17);
            BPB_TotSec16 = BitConverter.ToUInt16(bytes, 19);
            BPB_TotSec32 = BitConverter.ToUInt32(bytes, 32);
            BPB_FATSz16 = BitConverter.ToUInt16(bytes, 22);
            BPB_FATSz32 = BitConverter.ToUInt32(bytes, 36);

            // FAT32 stores 0 root entries and keeps its root in ordinary clusters, so
            // RootDirSectors stays 0 there. For FAT16, 512 entries of 32 bytes on 512-byte sectors
            // give (16384 + 511) / 512 = 32 sectors.
            if (BPB_RootEntCnt != 0)
            {
                RootDirSectors = ((BPB_RootEntCnt * 32) + (BytesPerSector - 1)) / BytesPerSector;
            }

            FATSz = BPB_FATSz16 != 0 ? BPB_FATSz16 : BPB_FATSz32;
            // The data area starts after the reserved sectors, every FAT copy and the fixed root
            // area. For example, 1 reserved sector, 2 FATs of 256 sectors and a 32-sector root
            // give 1 + 512 + 32 = 545.
            FirstDataSector = BPB_ResvdSecCnt + (BPB_NumFATs * FATSz) + RootDirSectors;
            TotalSects = (BPB_TotSec16 != 0 ? BPB_TotSec16 : BPB_TotSec32);
            DataSec = TotalSects - (BPB_ResvdSecCnt + (BPB_NumFATs * FATSz) + RootDirSectors);
            CountOfClusters = DataSec / SectorsInCluster;

            // The variant is decided by cluster count alone, using the FAT specification's bounds
            // of 4085 and 65525; the type label that selected this class plays no part. For FAT12
            // only the type is recorded, and ReadFatClusters decodes no entries for it.
            if (CountOfClusters < 4085)
            {
                FATType = FileSystemTypes.FAT12;
            }
            else if (CountOfClusters < 65525)
            {
                FATType = FileSystemTypes.FAT16;

                // The fixed root area lies right after the FATs; in the example above that is
                // sector 1 + 512 = 513.
                RootDirectorySector = (BPB_ResvdSecCnt + (BPB_NumFATs * FATSz));
                // Data clusters are numbered from 2, so subtracting two clusters places cluster n
                // at FirstClusterSector + n * SectorsInCluster. With 4 sectors per cluster, 545 -
                // 8 = 537, and cluster 2 maps back to 545.
                FirstClusterSector = FirstDataSector - 2UL * SectorsInCluster;
            }
            else
            {
                FATType = FileSystemTypes.FAT32;

                FATSz = BitConverter.ToUInt32(bytes, 36);
                FAT32_BPB_RootClus = BitConverter.ToUInt32(bytes, 44);
                // FAT32 has no fixed root area, so the sector right after the FATs is where the
                // data area begins.
                RootDirectorySector = (BPB_ResvdSecCnt + (BPB_NumFATs * FATSz));
                // Anchors cluster numbering at the root cluster, so that FAT32_BPB_RootClus maps
                // to RootDirectorySector. With a root cluster of 2, this gives the same result as
                // the FAT16 formula.
                FirstClusterSector = RootDirectorySector - (FAT32_BPB_RootClus * SectorsInCluster);
            }
            // This reads the disk through Pointer and Offset straight away, so callers must set
            // both first.
            ReadFatClusters(offset);
        }

        /// <summary>
        /// Loads the first FAT copy one sector at a time, starting right after the reserved
        /// sectors. Because i keeps counting across sectors, each key is the FAT entry index: with
        /// 512-byte sectors, FAT16 sector 3 starts at entry 768.
        /// </summary>
        public void ReadFatClusters(long offset)
        {
            byte[] bytes;
            uint i = 0;

            for (long sector = 0; sector < (long)FATSz; sector++)
            {
                bytes = ReadSector(Pointer, BytesPerSector, Offset + (long)(BPB_ResvdSecCnt + (ulong)sector) * BytesPerSector);

                if (FATType == FileSystemTypes.FAT16)
                {
                    for (int n = 0; n < BytesPerSector; n += 2)
                    {
                        FatClusters[i++] = BitConverter.ToUInt16(bytes, n);
                    }
                }
                else if (FATType == FileSystemTypes.FAT32)
                {
                    for (int n = 0; n < BytesPerSector; n += 4)
                    {
                        // FAT32 entries are 28-bit; the top four bits are reserved and are masked
                        // off.
                        FatClusters[i++] = BitConverter.ToUInt32(bytes, n) & 0x0FFFFFFF;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the whole chain with no length cap.
        /// </summary>
        public List<DataRun> GetFATDataRuns(UInt32 StartCluster)
        {
            return GetFATDataRuns(StartCluster, uint.MaxValue);
        }
        /// <summary>
        /// Returns the chain from StartCluster compressed into runs of consecutive clusters, or an
        /// empty list when StartCluster is not below CountOfClusters. The chain is followed only
        /// for FAT16; for any other type the result is the start cluster alone, as one run of
        /// length 1.
        /// </summary>
        public List<DataRun> GetFATDataRuns(UInt32 StartCluster, UInt32 max)
        {
            List<DataRun> runs = new List<DataRun>();
            List<UInt32> clusters = new List<UInt32>();
            if (StartCluster < CountOfClusters)
            {
                clusters.Add(StartCluster);

                if (FATType == FileSystemTypes.FAT16)
                {
                    // Values of 65528 and above mark the end of the chain. A cluster that is
                    // already in the list also ends the walk, so a looping chain cannot spin
                    // forever. The count check lets at most max + 1 clusters through.
                    while (FatClusters[StartCluster] < 65528)
                    {
                        if (clusters.Contains(FatClusters[StartCluster])) { break; }
                        clusters.Add(FatClusters[StartCluster]);

                        StartCluster = FatClusters[StartCluster];

                        if (clusters.Count > max)
                        {
                            break;
                        }
                    }
                }

                // Merges neighbouring clusters: the chain 5, 6, 7, 10, 11 becomes the runs (5, 3)
                // and (10, 2). A jump starts a new run, and the last open run is added after the
                // loop.
                DataRun currentRun = new DataRun();
                currentRun.StartCluster = clusters[0];
                currentRun.Length = 1;

                for (int n = 1; n < clusters.Count; n++)
                {
                    if ((currentRun.StartCluster + currentRun.Length) != clusters[n])
                    {
                        runs.Add(new DataRun() { Length = currentRun.Length, StartCluster = currentRun.StartCluster });
                        currentRun = new DataRun();
                        currentRun.StartCluster = clusters[n];
                        currentRun.Length = 1;
                    }
                    else
                    {
                        currentRun.Length += 1;
                    }
                }
                runs.Add(currentRun);
            }
            return runs;
        }
        /// <summary>
        /// First-byte values at which ProcessFATDirectories stops reading the current directory.
        /// </summary>
        public static List<int> Breaks = new List<int>() { 0, 34, 42, 43, 44, 47, 58, 59, 60, 61, 62, 63, 91, 92, 93, 124 };

        /// <summary>
        /// Decodes one 32-byte short-name entry. This covers the 11-byte name, the attribute byte
        /// and the first cluster, split into a low half at offset 26 and a high half at offset 20.
        /// It also reads the creation, access and write stamps and the size at offset 28.
        /// </summary>
        public FatEntity GetFatEntity(byte[] bytes)
        {
            FatEntity fe = new FatEntity();

            var ascii = Encoding.ASCII;
            string name = ascii.GetString(bytes, 0, 11);

            fe.Name = name.Trim();
            fe.Attribute = (Attributes)bytes[11];

            // Puts the dot back between the 8-character base and the 3-character extension only
            // when trimming left all 11 characters, so "README  TXT" becomes "README.TXT".
            if ((fe.Attribute & Attributes.ATTR_DIRECTORY) == 0 && fe.Name.Length == 11)
            {
                fe.Name = fe.Name.Substring(0, 8).Trim() + "." + fe.Name.Substring(8, 3);
            }
            fe.DIR_FstClusLO = BitConverter.ToUInt16(bytes, 26);
            fe.DIR_FstClusHI = BitConverter.ToUInt16(bytes, 20);

            fe.DateCreated = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 16), BitConverter.ToUInt16(bytes, 14));
            fe.LastAccess = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 18));
            fe.DateWrite = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 24), BitConverter.ToUInt16(bytes, 22));

            fe.FileSize = BitConverter.ToUInt32(bytes, 28);

            // A first byte of 0xE5 marks a deleted entry and overwrites the name's first
            // character. ASCII decoding turns that byte into '?', which is not a valid file-name
            // character. Replacing it with '_' lets the name pass the check in
            // ProcessFATDirectories.
            if (bytes[0] == 0xE5)
            {
                fe.IsDeleted = true;
                fe.Name = "_" + fe.Name.Substring(1);

            }
            return fe;
        }
        /// <summary>
        /// Builds an entry from its long-name parts, which must arrive in name order. The short
        /// entry in bytes supplies the attributes, clusters, dates and size.
        /// </summary>
        public FatEntity GetFatEntity(byte[] bytes, List<PartLongName> Names)
        {
            FatEntity fe = new FatEntity();

            string name = string.Empty;

            // Each part holds 13 UTF-16 characters in three slices: 5 at offset 1, 6 at offset 14
            // and 2 at offset 28.
            foreach (var longName in Names)
            {
                var unicode = Encoding.Unicode;
                name += unicode.GetString(longName.bytes, 1, 10);
                name += unicode.GetString(longName.bytes, 14, 12);
                name += unicode.GetString(longName.bytes, 28, 4);
            }
            // The name ends at the first NUL, and the padding after it is cut off along with it.
            if (name.IndexOf('\0') != -1)
            {
                name = name.Substring(0, name.IndexOf('\0')).Trim();
            }

            fe.Name = name.Trim();
            fe.Attribute = (Attributes)bytes[11];

            fe.DIR_FstClusLO = BitConverter.ToUInt16(bytes, 26);
            fe.DIR_FstClusHI = BitConverter.ToUInt16(bytes, 20);


            fe.DateCreated = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 16), BitConverter.ToUInt16(bytes, 14));
            fe.LastAccess = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 18));
            fe.DateWrite = FatEntity.GetDateTime(BitConverter.ToUInt16(bytes, 24), BitConverter.ToUInt16(bytes, 22));

            fe.FileSize = BitConverter.ToUInt32(bytes, 28);

            if (bytes[0] == 0xE5)
            {
                fe.IsDeleted = true;

                // The deletion mark sits in the short entry, so the long name is left whole unless
                // its first character is U+00E5.
                if (fe.Name[0] == 0xE5)
                {
                    fe.Name = "_" + fe.Name.Substring(1);
                }
            }
            return fe;
        }
        /// <summary>
        /// Reads one directory starting at SectorNumber and returns its entries, plus those of
        /// FAT16 subdirectories found recursively, keyed by FileReference. StartNumber is passed by
        /// reference through the recursion, so every reference handed out is unique. Each kept
        /// entry also increments Parent.FilesInFolder.
        /// </summary>
        Dictionary<UInt64, FileSystemElement> ProcessFATDirectories(UInt64 SectorNumber, ref UInt64 StartNumber, FileSystemElement Parent)
        {
            Dictionary<UInt64, FileSystemElement> entities = new Dictionary<UInt64, FileSystemElement>();

            // Cluster 0 stands for the FAT16 root directory, which lies before the data clusters.
            UInt32 cluster = SectorNumber < FirstDataSector ? 0 : (UInt32)((SectorNumber - FirstClusterSector) / SectorsInCluster);
            List<UInt32> clusters = new List<UInt32>();
            // Walks the directory's own cluster chain until it reaches the 65528 end marker or a
            // repeated cluster. For a FAT32 root, RootDirectorySector maps back to
            // FAT32_BPB_RootClus in the line above.
            if (cluster < CountOfClusters)
            {
                clusters.Add(cluster);
                while (FatClusters[cluster] < 65528)
                {
                    if (clusters.Contains(FatClusters[cluster])) { break; }
                        clusters.Add(FatClusters[cluster]);
                        cluster = FatClusters[cluster];                    
                }
            }
            byte[] bytes;
            bool breaker = false;

            List<FatEntity> fatEntities = new List<FatEntity>();
            for (int j = 0; j < clusters.Count; j++)
            {
                uint cl = clusters[j];

                // A cluster already read by any earlier walk ends this directory, which stops
                // loops between directories.
                if (breaker || ProcessedClusters.Contains(cl))
                {
                    break;
                }
                ProcessedClusters.Add(cl);
                // Cluster 0 reads the whole fixed root area of RootDirSectors sectors; any other
                // cluster reads exactly one cluster.
                var sector = cl == 0 ? RootDirectorySector : FirstClusterSector + (ulong)cl * SectorsInCluster;
                bytes = ReadSector(Pointer, (cl == 0 ? (uint)RootDirSectors : SectorsInCluster) * BytesPerSector, Offset + (long)sector * BytesPerSector);
                for (int i = 0; i < bytes.Length; i += 32)
                {
                    byte[] entrybytes = new byte[32];
                    System.Buffer.BlockCopy(bytes, i, entrybytes, 0, 32);

                    // Skips the "." and ".." entries, which point at this directory and its
                    // parent.
                    if (entrybytes[0] == 0x2E)
                    {
                        continue;
                    }
                    else if (entrybytes[0] == 0 || Breaks.Contains(entrybytes[0]))
                    {
                        // A first byte of 0 marks the end of a FAT directory. A first byte listed
                        // in Breaks also ends this directory, including all of its later clusters.
                        breaker = true;
                        break;
                    }
                    else
                    {
                        var attr = (Attributes)entrybytes[11];
                        // Valid attribute bits fit within 0x3F, so a larger attribute byte also
                        // ends the directory.
                        if (entrybytes[11] > 0x3F)
                        {
                            breaker = true;
                            break;
                        }

                        List<PartLongName> partNames = new List<PartLongName>();
                        // Long-name parts come before their short entry, so they are gathered
                        // until an entry with another attribute appears; that entry becomes
                        // entrybytes. If the parts run past the buffer, the next cluster in the
                        // chain is loaded and marked as processed. A chain that ends partway
                        // through a name ends the directory.
                        while (attr == Attributes.ATTR_LONG_NAME)
                        {
                            var part = new PartLongName();
                            part.bytes = entrybytes;
                            partNames.Add(part);

                            byte[] newentrybytes = new byte[32];
                            i += 32;

                            if (i == bytes.Length)
                            {
                                j += 1;

                                if (j >= clusters.Count)
                                {
                                    breaker = true;
                                    break;
                                }

                                cl = clusters[j];
                                ProcessedClusters.Add(cl);
                                sector = FirstClusterSector + (ulong)cl * SectorsInCluster;
                                bytes = ReadSector(Pointer, SectorsInCluster * BytesPerSector, Offset + (long)sector * BytesPerSector);
                                i = 0;
                            }

                            System.Buffer.BlockCopy(bytes, i, newentrybytes, 0, 32);
                            attr = (Attributes)newentrybytes[11];
                            entrybytes = newentrybytes;
                        }

                        // i now points at the short entry, so the outer loop's step moves past it.
                        if (breaker) { break; }

                        FatEntity fe = null;
                        if (partNames.Count == 0)
                        {
                            fe = GetFatEntity(entrybytes);
                        }
                        else
                        {
                            // Parts are stored on disk with the last part first, so reversing them
                            // puts them in name order for GetFatEntity.
                            partNames.Reverse();
                            fe = GetFatEntity(entrybytes, partNames);
                        }


                        // Volume labels are dropped. A name containing characters that are invalid
                        // in file names ends the directory rather than being listed.
                        if (fe.Attribute != Attributes.ATTR_VOLUME_ID)
                        {
                            if (fe.Name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                            {
                                breaker = true;
                                break;
                            }
                            fatEntities.Add(fe);
                        }
                    }
                }
            }

            // Collects the first sectors of live subdirectories, so a deleted directory that
            // shares a sector with a live one is not walked twice. The sector is FirstDataSector +
            // (cluster - 2) * SectorsInCluster; for example, cluster 5 with 4 sectors per cluster
            // lands 12 sectors into the data area.
            List<UInt64> clust = new List<UInt64>();
            foreach (var fe in fatEntities)
            {
                if ((fe.Attribute & Attributes.ATTR_DIRECTORY) != 0)
                {
                    if (!fe.IsDeleted)
                    {
                        var fileCluster = (UInt32)(fe.DIR_FstClusHI << 16 | fe.DIR_FstClusLO);
                        var fileSector = FirstDataSector + (fileCluster - 2) * SectorsInCluster;
                        clust.Add(fileSector);
                    }
                }
            }
            foreach (var fe in fatEntities)
            {
                if ((fe.Attribute & Attributes.ATTR_DIRECTORY) != 0)
                {
                    if (fe.Name == "." || fe.Name == "..")
                    {
                        continue;
                    }

                    var info = new FileSystemElement
                    {
                        Attribute = fe.Attribute,
                        DateCreated = fe.DateCreated,
                        DateWrite = fe.DateWrite,
                        LastAccess = fe.LastAccess,
                        Name = fe.Name,
                        IsDeleted = fe.IsDeleted,
                        IsFile = false,
                        Size = fe.FileSize
                    };
                    // A directory takes its reference before its children are walked, so its
                    // number is lower than everything inside it.
                    info.FileReference = StartNumber++;

                    entities.Add(info.FileReference, info);
                    info.ParentDirectoryID = Parent.FileReference;
                    Parent.FilesInFolder++;
                    // Only FAT16 directories get a first sector, data runs and a recursive walk.
                    // Under any other type the entry is listed without its contents.
                    if (FATType == FileSystemTypes.FAT16)
                    {
                        var fileCluster = (UInt32)(fe.DIR_FstClusHI << 16 | fe.DIR_FstClusLO);
                        var fileSector = FirstDataSector + (fileCluster - 2) * SectorsInCluster;
                        info.FirstFileSector = fileSector;

                        // Runs are capped at 101 clusters here; RecoverFile rebuilds the full
                        // chain the first time it needs it.
                        info.DataRuns = GetFATDataRuns(fileCluster, 100);

                        // A live directory is always walked. A deleted one is walked only when its
                        // sector is not among those of its live siblings.
                        if (clust.Contains(fileSector) == false || !fe.IsDeleted)
                        {
                            var subdirs = ProcessFATDirectories(fileSector, ref StartNumber, info);
                            foreach (var sbd in subdirs)
                            {
                                entities.Add(sbd.Key, sbd.Value);
                            }
                        }
                    }
                }
                else
                {
                    var info = new FileSystemElement
                    {
                        Attribute = fe.Attribute,
                        DateCreated = fe.DateCreated,
                        DateWrite = fe.DateWrite,
                        LastAccess = fe.LastAccess,
                        Name = fe.Name,
                        IsDeleted = fe.IsDeleted,
                        IsFile = true,
                        Size = fe.FileSize
                    };
                    // Files get the same first sector and capped runs as directories, but no
                    // recursion.
                    var fileCluster = (UInt32)(fe.DIR_FstClusHI << 16 | fe.DIR_FstClusLO);
                    var fileSector = FirstDataSector + (fileCluster - 2) * SectorsInCluster;
                    info.FirstFileSector = fileSector;

                    info.DataRuns = GetFATDataRuns(fileCluster, 100);

                    info.FileReference = StartNumber++;

                    entities.Add(info.FileReference, info);
                    info.ParentDirectoryID = Parent.FileReference;
                    Parent.FilesInFolder++;
                }

            }
            return entities;
        }

     
        /// <summary>
        /// Does no setup; for this type the factory calls ProcessFirstSector instead.
        /// </summary>
        internal override void Init(byte[] bytes)
        {

        }

        internal override FileSystemTypes FileSystemType
        {
            // Reports FAT16 regardless of the FATType derived from the cluster count.
            get { return FileSystemTypes.FAT16; }
        }

        /// <summary>
        /// Builds the listing into a fresh dictionary, stores it in Files and returns it. The
        /// listing holds the root entry (reference 1), everything below the root, and then "Lost
        /// Files" (reference 2). Entry references start at FileEntryStartNumber, so they cannot
        /// collide with those two.
        /// </summary>
        public override Dictionary<UInt64, FileSystemElement> GetFiles(string rootName = "Root")
        {
            UInt64 StartNumber = FileEntryStartNumber;
            RootDirectoryID = FileEntryRoot_Files;
            Dictionary<UInt64, FileSystemElement> entities = new Dictionary<UInt64, FileSystemElement>();
            lock (entities)
            {
                FileSystemElement rootInfo = new FileSystemElement
                {
                    Name = rootName,
                    FileReference = FileEntryRoot_Files,
                    ParentDirectoryID = 0,
                };
                if (!entities.ContainsKey(rootInfo.FileReference))
                {
                    entities.Add(rootInfo.FileReference, rootInfo);
                }

                var list = ProcessFATDirectories(RootDirectorySector, ref StartNumber, rootInfo);
                foreach (var item in list.Values)
                {
                    // FileSectors maps each first sector to the entry that starts there; a later
                    // entry with the same sector replaces the earlier one.
                    FileSectors[item.FirstFileSector] = item.FileReference;
                    if (!entities.ContainsKey(item.FileReference))
                    {
                        entities.Add(item.FileReference, item);
                    }
                    // Cancelling stops only this merge, because the directory walk above has
                    // already finished.
                    if (isCanceled) { break; }
                }

                var infoLost = new FileSystemElement()
                {
                    Name = "Lost Files",
                    FileReference = FileEntryRoot_LostFiles,
                    ParentDirectoryID = 0
                };

                if (!entities.ContainsKey(infoLost.FileReference))
                {
                    entities.Add(infoLost.FileReference, infoLost);
                }

                Files = entities;
                return entities;
            }
        }



        /// <summary>
        /// An empty Path means a preview: data goes into memoryStream until PreviewSize is passed.
        /// Otherwise the data is written to a new file at Path. Files without data runs fall back
        /// to RecoverSectors.
        /// </summary>
        public override void RecoverFile(FileSystemElement FI, string Path, out MemoryStream memoryStream)
        {
            var onlyPreview = string.IsNullOrEmpty(Path);
            memoryStream = new MemoryStream();
            BinaryWriter bw = null;

            if (!onlyPreview)
                bw = new BinaryWriter(File.Create(Path));

            RecoveredProgress = 0;
            byte[] bytes;
            if (FI.DataRuns.Count > 0)
            {
                // The listing built runs capped at 101 clusters, so the full chain is rebuilt from
                // the first cluster once and the element is flagged.
                if (!FI.IsInitDataRun)
                {
                    FI.DataRuns = GetFATDataRuns(FI.DataRuns[0].StartCluster);
                    FI.IsInitDataRun = true;
                }
                var clusters = FI.GetClusterChain();

                long bsize = SectorsInCluster * BytesPerSector;

                // A single known cluster for a larger file is treated as the start of a contiguous
                // file. With 4096-byte clusters and a 10000-byte file, c = 3 and clusters +1 to +3
                // are appended; the size check below stops reading before the last one.
                if (clusters.Count == 1 && FI.Size > bsize)
                {
                    var c = (int)Math.Ceiling((double)FI.Size / (double)bsize);
                    for (uint i = 1; i < c + 1; i++)
                    {
                        clusters.Add(clusters[0] + i);
                    }
                }

                long totalBytes = 0;
                foreach (var cluster in clusters)
                {
                    // A cluster of 0 is not a data cluster, so it ends the read.
                    if (cluster == 0) { break; }
                    var sector = FirstClusterSector + (ulong)cluster * SectorsInCluster;
                    for (int i = 0; i < SectorsInCluster; i++)
                    {
                        int bytesToRead = (int)BytesPerSector;
                        // The last sector is trimmed to what remains: for 10000 bytes, 19 full
                        // sectors give 9728 bytes and the 20th writes 272.
                        if (totalBytes + bytesToRead > FI.Size)
                        {
                            bytesToRead = (int)(FI.Size - totalBytes);
                        }
                        bytes = ReadSector(Pointer, BytesPerSector, Offset + ((long)sector + i) * BytesPerSector);

                        if (onlyPreview)
                        {
                            // A preview keeps reading to the end of the file but stops writing
                            // once PreviewSize bytes have gone in.
                            if (totalBytes < PreviewSize)
                            {
                                memoryStream.Write(bytes, 0, bytesToRead);
                            }
                        }
                        else
                        {
                            if (bw != null)
                                bw.Write(bytes, 0, bytesToRead);
                        }

                        // The counter advances by whole sectors, so after the trimmed sector it
                        // passes Size (10240 > 10000) and both loops stop.
                        totalBytes += BytesPerSector;

                        RecoveredProgress += BytesPerSector;
                        if (totalBytes > FI.Size || isCanceled) { break; }
                    }
                    if (totalBytes > FI.Size || isCanceled) { break; }
                }

                if (bw != null)
                    bw.Close();
            }
            else
            {
                RecoverSectors(FI, onlyPreview, bw, memoryStream);
            }
        }


          


    }
}
