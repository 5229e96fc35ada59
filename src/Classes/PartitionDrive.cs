using System;
using System.Collections.Generic;
using System.Management;

namespace FileRecovery.Classes
{
    /// <summary>
    /// A partition of a disk, as WMI's Win32_DiskPartition reports it.
    /// </summary>
    public class PartitionDrive : Drive
    {
        private FileSystem fileSystem;

        public string DeviceID { get; private set; }
        public UInt64 StartingOffset { get; private set; }

        public PartitionDrive(ManagementObject mo, PhysicalDrive parent) : base(parent)
        {
            DeviceID = Convert.ToString(mo["DeviceID"]);
            Name = Convert.ToString(mo["Name"]);
            Caption = Convert.ToString(mo["Caption"]);
            Description = Convert.ToString(mo["Description"]);
            Size = Convert.ToUInt64(mo["Size"]);
            StartingOffset = Convert.ToUInt64(mo["StartingOffset"]);
        }

        public List<LogicalDrive> GetLogicalDrives()
        {
            var list = new List<LogicalDrive>();
            string query = string.Format("ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{0}'}} WHERE AssocClass = Win32_LogicalDiskToPartition", DeviceID);
            foreach (ManagementObject mo in new ManagementObjectSearcher(query).Get())
            {
                list.Add(new LogicalDrive(mo, this));
            }
            return list;
        }

        /// <summary>
        /// The partition's file system, read once and kept until Clear, so that a full scan runs on
        /// the file system that the fast scan filled.
        /// </summary>
        public FileSystem GetFileSystem()
        {
            if (fileSystem == null)
            {
                fileSystem = FileSystem.GetFileSystem(((PhysicalDrive)Parent).DeviceID, (long)StartingOffset, (long)Size);
            }
            return fileSystem;
        }

        public void Clear()
        {
            fileSystem = null;
        }
    }
}
