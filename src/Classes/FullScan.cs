/*
 * Carves lost files from a volume: Run reads it in 8192-sector chunks and starts a low-priority
 * thread for each chunk, where DoScanWork checks each cluster start for a known file signature. A
 * shared semaphor flag lets a new worker start only after the previous one clears it, so reading
 * the next chunk overlaps with scanning the current one. Workers write to lostFiles, sectorsDone
 * and the file system's FileSectors map. Once all workers are done, Run sizes each found file by
 * the gap to the next known file start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FileRecovery.Classes
{
    public class FullScan
    {
        /// <summary>
        /// Keyed by the reference DoScanWork assigns, which is 1000000001 plus the count at that
        /// moment.
        /// </summary>
        public Dictionary<UInt64, LostFileInfo> lostFiles { get; set; }
        public ulong sectorsDone;
        public ulong totalDiskSectors;

        FileSystem fileSystem;

        ulong sectorsInCluster = 1;
        /// <summary>
        /// Sectors per chunk; with 512-byte sectors one read is 4,194,304 bytes.
        /// </summary>
        ulong increment = 8192;
        UInt32 bytesPerSector = 512;

        int totalFullScanThreads;
        ulong totalFullScanFiles;
        bool semaphor = false;
        ulong readSize;

        public FullScan(FileSystem _fileSystem)
        {
            fileSystem = _fileSystem;

            lostFiles = new Dictionary<ulong, LostFileInfo>();

            sectorsInCluster = fileSystem.SectorsInCluster;
            bytesPerSector = fileSystem.BytesPerSector;
            totalDiskSectors = (UInt64)fileSystem.Length / bytesPerSector;

            readSize = increment * bytesPerSector;
            sectorsDone = 0;
        }

        public void Run()
        {
            for (ulong sector = 0; sector < totalDiskSectors; sector += increment)
            {
                FullScanPartInfo fullScanPartInfo = new FullScanPartInfo();
                fullScanPartInfo.StartSector = sector;
                // The last chunk is cut to the sectors left: 20000 sectors give chunks at 0, 8192
                // and 16384, and the last holds 3616 sectors.
                fullScanPartInfo.SectorsCount = sector + increment > totalDiskSectors ? totalDiskSectors - sector : increment;

                if ((sector + increment) > totalDiskSectors)
                {
                    // Only the last chunk shrinks the read, here to 3616 × 512 = 1,851,392 bytes.
                    readSize = (totalDiskSectors - sector) * bytesPerSector;
                }
                // The read starts at the volume offset plus this sector's byte position, so
                // Bytes[0] of the chunk is StartSector.
                byte[] bytes = SectorReader.Read(fileSystem.Pointer, (long)readSize, fileSystem.Offset + (long)sector * bytesPerSector);

                fullScanPartInfo.Bytes = bytes;
 
 
                while (semaphor)
                {
                    Thread.Sleep(10);
                }
                semaphor = true;
                Thread t = new Thread(new ParameterizedThreadStart(DoScanWork));
                t.Priority = ThreadPriority.Lowest;
                t.Start(fullScanPartInfo);
 

                // Checked after the worker has started, so the chunk just read is still scanned.
                if (fileSystem.isCanceled)
                    break;
            }

            
            do
            {
                Thread.Sleep(50);
            }
            while (totalFullScanThreads != 0 || semaphor);


            // Holds file starts known before the scan plus those DoScanWork recorded, including
            // starts whose extension was not enabled.
            List<ulong> signatureSectors = new List<ulong>();

            foreach (ulong l in fileSystem.FileSectors.Keys)
            {
                signatureSectors.Add(l);
            }
            signatureSectors.Sort();

            int cnt = signatureSectors.Count;
            foreach (LostFileInfo lif in lostFiles.Values)
            {
                int idx = signatureSectors.IndexOf(lif.SectorNumber);
                // Size is the gap to the next start: starts at 1000 and 1040 give 40 × 512 = 20480
                // bytes. The last start keeps its existing Size.
                if (idx != -1 && idx < cnt - 1)
                {
                    ulong ns = signatureSectors[idx + 1];
                    lif.Size = (ns - lif.SectorNumber) * bytesPerSector;
                }
            }
        }

        void DoScanWork(object o)
        {
            totalFullScanThreads++;

            FullScanPartInfo partInfo = o as FullScanPartInfo;
            ulong currentSector = 0;

            bool isValid;

            // Steps by cluster, so only each cluster's first sector is tested; sectors already in
            // FileSectors are skipped.
            for (ulong m = 0; m < partInfo.SectorsCount; m += sectorsInCluster)
            {
                isValid = true;

                currentSector = m + partInfo.StartSector; 

                if (fileSystem.FileSectors.ContainsKey(currentSector))
                    isValid = false;

                if (isValid)
                {
                    List<int> integerList = SigHelper.CheckForSignatures(partInfo.Bytes, (UInt32)(m * bytesPerSector));
 

                    if (integerList.Count > 0)
                    {
                        if (!fileSystem.FileSectors.ContainsKey(currentSector))
                        {
                            fileSystem.FileSectors.Add(currentSector, 1000000001 + (UInt64)lostFiles.Count);
                        }

                        LostFileInfo lif = new LostFileInfo();
                        lif.FileReference = 1000000001 + (UInt64)lostFiles.Count;
                        lif.SectorNumber = currentSector;
                        // The start is recorded even if the extension check below fails, so it
                        // still bounds the sizes of its neighbours in Run.
                        fileSystem.FileSectors[lif.SectorNumber] = lif.FileReference;

                        lif.Signature = integerList[0];
                        // Extensions carry a leading dot, which is stripped here. The name uses
                        // the counter, raised by the number of matches, with the first match's
                        // extension, e.g. File3.jpg.
                        if (MainForm.ExtensionExists(SigHelper.FileSignatures[integerList[0]].extension.Substring(1)))
                        {
                            totalFullScanFiles += (ulong)integerList.Count;
                            lif.FileName = "File" + totalFullScanFiles.ToString() + SigHelper.FileSignatures[lif.Signature].extension;
                            lostFiles.Add(lif.FileReference, lif);
                        }
                    }
                }

                if (fileSystem.isCanceled)
                    break;
            }

            sectorsDone += partInfo.SectorsCount;

            
            totalFullScanThreads--;
            semaphor = false;
        }
    }

    public class FullScanPartInfo
    {
        public byte[] Bytes { get; set; }
        public UInt64 StartSector { get; set; }
        public UInt64 SectorsCount { get; set; }
    }
}
