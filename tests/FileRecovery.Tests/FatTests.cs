/*
 * Builds FAT16 and FAT32 images with DiskImage and checks that deleted files are listed with their
 * names, sizes and parent folders, and come back byte for byte. Each test has its own folder of
 * images, removed in Dispose. Jpeg and Png are the headers written at the start of the test files,
 * and FullScanTests uses them too.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FileRecovery.Classes;
using Xunit;

namespace FileRecovery.Tests
{
    public class FatTests : System.IDisposable
    {
        public static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0 };
        public static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private readonly DiskImage disk = new DiskImage();

        public void Dispose()
        {
            disk.Dispose();
        }

        /// <summary>
        /// Writes the element to path through RecoverFile, drops the preview stream and returns the
        /// bytes that landed in the file.
        /// </summary>
        private static byte[] Recover(FileSystem fileSystem, FileSystemElement element, string path)
        {
            MemoryStream preview;
            fileSystem.RecoverFile(element, path, out preview);
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// The root holds more entries than its first cluster (2 KiB, 64 entries): 40 long names, the
        /// last of them deleted.
        /// </summary>
        [Fact]
        public void Fat16ListsTheDeletedFilesWithTheirFolders()
        {
            // Each name is 27 or 28 characters, so it needs three long-name entries of 13
            // characters plus its short entry. That makes 4 entries per file and 160 for the 40
            // files, on top of note.txt, the photo and Folder.
            FileSystem fileSystem = disk.MakeFat16(64, "for i in $(seq 40); do echo $i > \"long file name number $i.txt\"; "
                + "mcopy -i IMG \"long file name number $i.txt\" ::/; done; mdel -i IMG '::/long file name number 40.txt'");
            Dictionary<ulong, FileSystemElement> entries = fileSystem.GetFiles("C:");

            // ToDictionary throws on a repeated name, so this also checks that each deleted file
            // is reported once.
            var deleted = entries.Values.Where(e => e.IsFile && e.IsDeleted).ToDictionary(e => e.Name);
            // The deleted files come back under their long names, including the 28-character one.
            Assert.Equal(new[] { "a picture.png", "holiday photo.jpg", "long file name number 40.txt" }, deleted.Keys.OrderBy(n => n));
            Assert.Equal(40, entries.Values.Count(e => e.Name.StartsWith("long file name number ")));
            Assert.Equal(20000, deleted["holiday photo.jpg"].Size);
            Assert.Equal(fileSystem.RootDirectoryID, deleted["holiday photo.jpg"].ParentDirectoryID);
            // GetFiles keys its elements by ID, so a parent ID looks up the folder's own entry.
            Assert.Equal("Folder", entries[deleted["a picture.png"].ParentDirectoryID].Name);
            // A live name that fits 8.3 is reported as its upper-case short name.
            Assert.Contains(entries.Values, e => e.Name == "INNER.TXT" && e.IsFile && !e.IsDeleted);
        }

        [Fact]
        public void Fat16RecoversADeletedFileOfSeveralClustersExactly()
        {
            FileSystem fileSystem = disk.MakeFat16(64);
            var elements = fileSystem.GetFiles("C:").Values;

            // Equality with the source files checks every byte and also the length. The 20000- and
            // 10000-byte files must stop at the entry's size, not at the end of their last
            // cluster.
            Assert.Equal(File.ReadAllBytes(disk["holiday photo.jpg"]), Recover(fileSystem, elements.Single(e => e.Name == "holiday photo.jpg"), disk["photo.out"]));
            Assert.Equal(File.ReadAllBytes(disk["a picture.png"]), Recover(fileSystem, elements.Single(e => e.Name == "a picture.png"), disk["picture.out"]));
        }

        /// <summary>
        /// A file written after the deletions fills the freed clusters on both sides of Folder's
        /// cluster, so its chain skips that one cluster.
        /// </summary>
        [Fact]
        public void Fat16ReadsAFileWhoseClusterChainSkipsACluster()
        {
            byte[] whole = disk.Write("whole.bin", 30000);
            FileSystem fileSystem = disk.MakeFat16(64, "mcopy -i IMG whole.bin ::/");
            var elements = fileSystem.GetFiles("C:").Values;

            // Equal bytes for the 30000-byte file show that reading follows its FAT chain across
            // the skipped cluster.
            Assert.Equal(whole, Recover(fileSystem, elements.Single(e => e.Name == "WHOLE.BIN"), disk["whole.out"]));
        }

        /// <summary>
        /// A 40 MiB file fills the first 81920 clusters (512 bytes each), so the deleted photo's first
        /// cluster lies above 65535.
        /// </summary>
        [Fact]
        public void Fat32ListsAndRecoversADeletedFile()
        {
            byte[] photo = disk.Write("holiday photo.jpg", 30000, Jpeg);
            disk.Write("picture.png", 20000, Png);
            FileSystem fileSystem = disk.MakeFatDisk(32, 64, "truncate -s 40M big.bin; mcopy -i IMG big.bin 'holiday photo.jpg' picture.png ::/; mdel -i IMG '::/holiday photo.jpg'");

            var files = fileSystem.GetFiles("E:").Values.Where(e => e.IsFile).ToList();

            Assert.Equal("FAT32", fileSystem.GetType().Name);
            // big.bin and PICTURE.PNG are live, so the photo must be the only deleted file.
            FileSystemElement deleted = Assert.Single(files, e => e.IsDeleted);
            Assert.Equal("holiday photo.jpg", deleted.Name);
            Assert.Contains(files, e => e.Name == "PICTURE.PNG" && !e.IsDeleted);
            // A start cluster above 65535 needs both 16-bit halves that FAT32 keeps in the
            // directory entry.
            Assert.Equal(photo, Recover(fileSystem, deleted, disk["photo.out"]));
        }
    }
}
