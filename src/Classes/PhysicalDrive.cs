/*
 * Lists the machine's disks with one WMI query, and each disk's partitions with an associators
 * query whose result is cached on the first call. Each PartitionDrive is built with this disk as
 * its parent. PartitionDrive later casts that parent back to PhysicalDrive and takes its DeviceID
 * as the device to open.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace FileRecovery.Classes
{
    /// <summary>
    /// A disk, as WMI's Win32_DiskDrive reports it.
    /// </summary>
    public class PhysicalDrive : Drive
    {
        public string DeviceID { get; private set; }

        /// <summary>
        /// A disk passes null as its parent because it is the top of the drive tree.
        /// </summary>
        public PhysicalDrive(ManagementObject mo) : base(null)
        {
            DeviceID = Convert.ToString(mo["DeviceID"]);
            Name = Convert.ToString(mo["Name"]);
            Caption = Convert.ToString(mo["Caption"]);
            Description = Convert.ToString(mo["Description"]);
            Size = Convert.ToUInt64(mo["Size"]);
        }

        /// <summary>
        /// This machine's disks.
        /// </summary>
        public static List<PhysicalDrive> GetPhysicalDrives()
        {
            var list = new List<PhysicalDrive>();
            // Each Win32_DiskDrive instance becomes one PhysicalDrive, in the order WMI returns
            // them.
            foreach (ManagementObject mo in new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive").Get())
            {
                list.Add(new PhysicalDrive(mo));
            }
            return list;
        }

        private List<PartitionDrive> partitionDrives;

        /// <summary>
        /// The disk's partitions, read once, so that every scan of the disk shares their file systems.
        /// </summary>
        public List<PartitionDrive> GetPartitionDrives()
        {
            if (partitionDrives != null)
            {
                return partitionDrives;
            }
            // The list is stored in the cache field before the query runs, so later calls get this
            // same list object.
            var list = partitionDrives = new List<PartitionDrive>();
            // WQL string literals treat a backslash as an escape, so every backslash in a device
            // ID such as \\.\PHYSICALDRIVE0 is doubled.
            string query = string.Format("ASSOCIATORS OF {{Win32_DiskDrive.DeviceID='{0}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition", DeviceID.Replace("\\", "\\\\"));
            foreach (ManagementObject mo in new ManagementObjectSearcher(query).Get())
            {
                list.Add(new PartitionDrive(mo, this));
            }
            return list;
        }
    }
}
