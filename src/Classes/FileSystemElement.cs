using System;
using System.Collections.Generic;
using FileRecovery.Enums;

namespace FileRecovery.Classes
{
    /// <summary>
    /// One file or folder found in a file system.
    /// </summary>
    public class FileSystemElement
    {
        public FileSystemElement()
        {
            DataRuns = new List<DataRun>();
        }

        public string Name { get; set; }
        public UInt64 FileReference { get; set; }
        public UInt64 ParentDirectoryID { get; set; }
        public Attributes Attribute { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateWrite { get; set; }
        public DateTime LastAccess { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsFile { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Sectors from the start of the file system.
        /// </summary>
        public UInt64 FirstFileSector { get; set; }
        public int FilesInFolder { get; set; }
        public List<DataRun> DataRuns { get; set; }
        public bool IsInitDataRun { get; set; }

        /// <summary>
        /// Lower case and without the dot, e.g. "jpg" for "Photo.JPG".
        /// </summary>
        public string Extension
        {
            get { return System.IO.Path.GetExtension(Name ?? "").TrimStart('.').ToLower(); }
        }

        /// <summary>
        /// The data clusters of DataRuns in order. Clusters 0 and 1 hold no data: a freed FAT entry
        /// reads as cluster 0.
        /// </summary>
        public List<UInt32> GetClusterChain()
        {
            List<UInt32> clusters = new List<UInt32>();
            foreach (DataRun run in DataRuns)
            {
                for (UInt32 i = 0; i < run.Length; i++)
                {
                    if (run.StartCluster + i > 1)
                    {
                        clusters.Add(run.StartCluster + i);
                    }
                }
            }
            return clusters;
        }
    }
}
