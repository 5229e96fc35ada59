/*
 * Checks that the drives found through WMI_DISKS agree with one another. The test uses one image
 * with two MBR partitions: a FAT16 one and a type 83 one with no file system. The partitions are
 * the same objects whether reached from the physical drive or from its logical drive, and each
 * keeps its file system once read. Dispose clears WMI_DISKS, so a later read finds no disks.
 */
using FileRecovery.Classes;
using Xunit;

namespace FileRecovery.Tests
{
    public class DriveTests : System.IDisposable
    {
        private readonly DiskImage disk = new DiskImage();

        public void Dispose()
        {
            System.Environment.SetEnvironmentVariable("WMI_DISKS", null);
            disk.Dispose();
        }

        [Fact]
        public void ADiskAndItsLogicalDrivesHandOutTheSamePartitionsAndFileSystems()
        {
            // The sfdisk sectors are 512 bytes. The first partition runs from 2048 (1 MiB) over
            // 32768 sectors (16 MiB) and takes the 16384 KiB FAT16 volume. The second starts at
            // 34816 (2048 + 32768) and stays zeroed, so only the first gives a logical drive.
            disk.Run("truncate -s 40M disk.img; printf 'start=2048, size=32768, type=6\\nstart=34816, size=8192, type=83\\n' | sfdisk -q disk.img; "
                + "mkfs.fat -F 16 --offset 2048 disk.img 16384 >/dev/null 2>&1");
            System.Environment.SetEnvironmentVariable("WMI_DISKS", disk["disk.img"]);

            PhysicalDrive physical = Assert.Single(PhysicalDrive.GetPhysicalDrives());
            var partitions = physical.GetPartitionDrives();
            LogicalDrive logical = Assert.Single(partitions[0].GetLogicalDrives());

            Assert.Equal(partitions, physical.GetPartitions());
            Assert.Same(partitions[0], Assert.Single(logical.GetPartitions()));
            // Two calls giving the same instance shows that the file system is kept per partition.
            Assert.Same(partitions[0].GetFileSystem(), partitions[0].GetFileSystem());
            Assert.IsType<FAT16>(partitions[0].GetFileSystem());
            Assert.IsType<UnknownFS>(partitions[1].GetFileSystem());
            // With the image deleted, Clear followed by GetFileSystem gives null, so the kept
            // object is not handed back again.
            System.IO.File.Delete(disk["disk.img"]);
            partitions[1].Clear();
            Assert.Null(partitions[1].GetFileSystem());
        }
    }
}
