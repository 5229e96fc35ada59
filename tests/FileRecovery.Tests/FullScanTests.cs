/*
 * Drives the main window through ProgramWindow to check the signature scan. On a partition with no
 * file system, the scan runs alone, asks no question, and each file found runs up to the next
 * signature. On a FAT16 disk the sector-wise search is asked as a question and answered OK. The
 * result then shows the FAT listing's deleted files and the one file the search found.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace FileRecovery.Tests
{
    public class FullScanTests : System.IDisposable
    {
        private readonly DiskImage disk = new DiskImage();

        public void Dispose()
        {
            disk.Dispose();
        }

        /// <summary>
        /// disk.img: one partition from 1 MiB on that holds no file system, with a JPEG at 8 KiB, a PNG
        /// at 40 KiB, a PDF at 120 KiB and a ZIP signature at 160 KiB; returns the partition's bytes.
        /// </summary>
        private byte[] MakeUnknownPartition()
        {
            // 3 << 20 is 3 MiB, which fits in the 4 MiB image after the partition's 1 MiB start.
            byte[] partition = new byte[3 << 20];
            disk.Write("a.jpg", 30000, FatTests.Jpeg).CopyTo(partition, 8192);
            disk.Write("a.png", 70000, FatTests.Png).CopyTo(partition, 40960);
            disk.Write("a.pdf", 3000, 0x25, 0x50, 0x44, 0x46, 0x2D).CopyTo(partition, 122880);
            // The ZIP signature is written alone and only marks where the PDF's span ends.
            new byte[] { 0x50, 0x4B, 0x03, 0x04 }.CopyTo(partition, 163840);
            // sfdisk runs first: without a size, the partition takes the rest of the disk.
            // File.OpenWrite does not truncate, so the MBR stays when the partition bytes are
            // written at 1 MiB.
            disk.Run("truncate -s 4M disk.img; echo 'start=2048, type=83' | sfdisk -q disk.img");
            using (FileStream image = File.OpenWrite(disk["disk.img"]))
            {
                image.Position = 1 << 20;
                image.Write(partition, 0, partition.Length);
            }
            return partition;
        }

        [Fact]
        public void AnUnknownPartitionIsFullScannedAloneAndEachFileRecoveredUpToTheNextSignature()
        {
            byte[] partition = MakeUnknownPartition();
            using (var window = new ProgramWindow(disk["disk.img"]))
            {
                window.ScanDrive("Disk #0, Partition #0");

                var items = window.Form.FastScanResultStep.Items;
                Assert.Equal(new[] { "File1.jpg", "File2.png", "File3.pdf" }, items.Select(i => i.Element.Name));
                // Each size is the distance to the next signature, not the bytes written. JPEG:
                // 40960 − 8192 = 32768. PNG: 122880 − 40960 = 81920. PDF: 163840 − 122880 = 40960.
                Assert.Equal(new long[] { 32768, 81920, 40960 }, items.Select(i => i.Element.Size));
                Assert.All(items, i => Assert.Equal("Lost Files", i.Path));
                // An empty list means no modal dialog was shown during the scan.
                Assert.Empty(window.Questions);
                MemoryStream preview;
                items[1].FileSystem.RecoverFile(items[1].Element, disk["File2.png"], out preview);
                // The PNG comes back as its 70000 bytes plus the 11920 zero bytes up to the PDF at
                // 122880.
                Assert.Equal(partition.Skip(40960).Take(81920), File.ReadAllBytes(disk["File2.png"]));
            }
        }

        [Fact]
        public void AfterAFastScanTheFullScanListsOnlyWhatTheFastScanDidNot()
        {
            // The image is 65 MiB, with the partition from 1 MiB to its end. A JPEG header goes 8
            // KiB before the end and a ZIP signature 2 KiB before it, into space the FAT volume
            // leaves alone.
            disk.MakeFat16(64, "printf '\\377\\330\\377\\340' | dd of=disk.img bs=1 seek=$((65 * 1048576 - 8192)) conv=notrunc 2>/dev/null; "
                + "printf 'PK\\003\\004' | dd of=disk.img bs=1 seek=$((65 * 1048576 - 2048)) conv=notrunc 2>/dev/null");
            using (var window = new ProgramWindow(disk["disk.img"]) { Answer = System.Windows.Forms.DialogResult.OK })
            {
                // A physical drive's node text starts with its DeviceID, which is the image path.
                window.ScanDrive(disk["disk.img"]);

                Assert.Equal(new[] { "Execute sector-wise search?" }, window.Questions);
                // Ordinal order puts upper-case "F" ahead of lower-case "a". File1.jpg is the
                // sector search's find, and the other two are the FAT listing's deleted files.
                Assert.Equal(new[] { "File1.jpg", "a picture.png", "holiday photo.jpg" }, window.Form.FastScanResultStep.Items.Select(i => i.Element.Name).OrderBy(n => n, System.StringComparer.Ordinal));
            }
        }
    }
}
