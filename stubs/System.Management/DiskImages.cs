// Part of the WMI stand-in: reads the disk image files named in WMI_DISKS as WMI would report disks.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace System.Management
{
    internal static class DiskImages
    {
        public static readonly Dictionary<string, string[]> Associations = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Win32_DiskDriveToDiskPartition", new[] { "Win32_DiskDrive", "Win32_DiskPartition" } },
            { "Win32_LogicalDiskToPartition", new[] { "Win32_DiskPartition", "Win32_LogicalDisk" } },
        };

        /// <summary>
        /// Win32_DiskDrive for each image (DeviceID: its path), Win32_DiskPartition for each entry of its
        /// MBR partition table, and Win32_LogicalDisk, from C: on, for each partition whose boot sector
        /// holds FAT or NTFS.
        /// </summary>
        public static List<ManagementObject> Read()
        {
            List<ManagementObject> objects = new List<ManagementObject>();
            string[] paths = (Environment.GetEnvironmentVariable("WMI_DISKS") ?? "").Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            char letter = 'C';
            for (int diskIndex = 0; diskIndex < paths.Length; diskIndex++)
            {
                using (FileStream file = File.OpenRead(paths[diskIndex]))
                {
                    byte[] mbr = ReadSector(file, 0);
                    // DeviceID is the image's path, where Windows WMI gives a name of the form
                    // \\.\PHYSICALDRIVE0.
                    ManagementObject disk = New(objects, "Win32_DiskDrive", paths[diskIndex], "Disk image " + Path.GetFileName(paths[diskIndex]), (ulong)file.Length);
                    disk.Properties.Add("Index", (uint)diskIndex);
                    disk.Properties.Add("MediaType", "Fixed hard disk media");
                    int partitionIndex = 0;
                    // Only the four primary MBR entries are read, and only when the sector ends
                    // with 55 AA. Windows WMI also lists the partitions of GPT disks.
                    for (int entry = 0; entry < 4 && mbr[510] == 0x55 && mbr[511] == 0xAA; entry++)
                    {
                        int at = 446 + entry * 16;
                        if (mbr[at + 4] == 0)
                        {
                            continue;
                        }
                        ulong offset = BitConverter.ToUInt32(mbr, at + 8) * 512UL;
                        ulong size = BitConverter.ToUInt32(mbr, at + 12) * 512UL;
                        string name = string.Format("Disk #{0}, Partition #{1}", diskIndex, partitionIndex);
                        ManagementObject partition = New(objects, "Win32_DiskPartition", name, name, size);
                        partition.Properties.Add("Index", (uint)partitionIndex++);
                        partition.Properties.Add("DiskIndex", (uint)diskIndex);
                        partition.Properties.Add("StartingOffset", offset);
                        Associate(disk, partition);

                        string fileSystem = FileSystemName(ReadSector(file, (long)offset));
                        if (fileSystem != null)
                        {
                            // Letters run from C: in the order of images and partitions, not as
                            // Windows assigned them.
                            ManagementObject logical = New(objects, "Win32_LogicalDisk", letter++ + ":", "Local Fixed Disk", size);
                            logical.Properties.Add("FileSystem", fileSystem);
                            logical.Properties.Add("DriveType", 3u);
                            Associate(partition, logical);
                        }
                    }
                }
            }
            return objects;
        }

        private static ManagementObject New(List<ManagementObject> objects, string className, string deviceId, string description, ulong size)
        {
            ManagementObject mo = new ManagementObject { ClassName = className };
            mo.Properties.Add("DeviceID", deviceId);
            mo.Properties.Add("Name", deviceId);
            mo.Properties.Add("Caption", className == "Win32_DiskDrive" ? description : deviceId);
            mo.Properties.Add("Description", description);
            mo.Properties.Add("Size", size);
            objects.Add(mo);
            return mo;
        }

        private static void Associate(ManagementObject first, ManagementObject second)
        {
            first.Associators.Add(second);
            second.Associators.Add(first);
        }

        private static byte[] ReadSector(FileStream file, long offset)
        {
            byte[] sector = new byte[512];
            file.Position = offset;
            file.Read(sector, 0, sector.Length);
            return sector;
        }

        private static string FileSystemName(byte[] bootSector)
        {
            if (Encoding.ASCII.GetString(bootSector, 3, 8) == "NTFS    ")
            {
                return "NTFS";
            }
            string fat32 = Encoding.ASCII.GetString(bootSector, 82, 5);
            string fat = Encoding.ASCII.GetString(bootSector, 54, 5);
            return fat32 == "FAT32" ? "FAT32" : fat.StartsWith("FAT") ? "FAT" : null;
        }
    }
}
