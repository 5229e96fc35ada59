/*
 * Each test unpacks the gzipped NTFS image into its own folder and opens it as a file system at
 * offset 0 over its whole length. It then checks the deleted files' listing and their recovery.
 * The recovered bytes are compared with Pattern, which rebuilds the contents that the files were
 * filled with.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using FileRecovery.Classes;
using Xunit;

namespace FileRecovery.Tests
{
    /// <summary>
    /// Data/ntfs.img.gz: a 4 MiB volume made by mkntfs and filled through ntfs-3g: small.txt (300 bytes,
    /// held in its record), photo.jpg (40000 bytes) and live.txt in the root, Folder with picture.png
    /// (20000 bytes) and inner.txt; then small.txt, photo.jpg and Folder/picture.png were deleted. The
    /// files hold Pattern's bytes after their header.
    /// </summary>
    public class NtfsTests : System.IDisposable
    {
        private readonly DiskImage disk = new DiskImage();
        private readonly FileSystem fileSystem;

        public NtfsTests()
        {
            // The Data folder is looked up relative to the test's working directory.
            using (var gzip = new GZipStream(File.OpenRead(Path.Combine("Data", "ntfs.img.gz")), CompressionMode.Decompress))
            using (var image = File.Create(disk["ntfs.img"]))
            {
                gzip.CopyTo(image);
            }
            // Offset 0 because the image is a bare volume with no partition table, unlike the FAT
            // images that start at 1 MiB.
            fileSystem = FileSystem.GetFileSystem(disk["ntfs.img"], 0, new FileInfo(disk["ntfs.img"]).Length);
        }

        public void Dispose()
        {
            disk.Dispose();
        }

        private static byte[] Pattern(int size, params byte[] header)
        {
            // Each byte is (i * 13 + i / 4093) % 251, so i = 1 gives 13 and i = 20 gives 260 % 251
            // = 9. From i = 4093 the added 1 shifts the values: (53209 + 1) % 251 = 249. The
            // header then overwrites the first bytes.
            byte[] bytes = Enumerable.Range(0, size).Select(i => (byte)((i * 13 + i / 4093) % 251)).ToArray();
            header.CopyTo(bytes, 0);
            return bytes;
        }

        [Fact]
        public void TheDeletedFilesAreListedWithTheirFolders()
        {
            var entries = fileSystem.GetFiles("D:");

            // ToDictionary throws on a repeated name, so each deleted file must be listed once.
            var deleted = entries.Values.Where(e => e.IsFile && e.IsDeleted).ToDictionary(e => e.Name);
            Assert.Equal(new[] { "photo.jpg", "picture.png", "small.txt" }, deleted.Keys.OrderBy(n => n));
            Assert.Equal(fileSystem.RootDirectoryID, deleted["photo.jpg"].ParentDirectoryID);
            Assert.Equal("Folder", entries[deleted["picture.png"].ParentDirectoryID].Name);
            Assert.Equal(40000, deleted["photo.jpg"].Size);
            Assert.Contains(entries.Values, e => e.Name == "inner.txt" && e.IsFile && !e.IsDeleted);
        }

        [Fact]
        public void ResidentAndNonResidentFilesAreRecoveredExactly()
        {
            var files = fileSystem.GetFiles("D:").Values;
            MemoryStream preview;

            fileSystem.RecoverFile(files.Single(e => e.Name == "small.txt"), disk["small.txt"], out preview);
            fileSystem.RecoverFile(files.Single(e => e.Name == "picture.png"), disk["picture.png"], out preview);
            // No output path is given, so the photo's bytes are checked only through the preview
            // stream.
            fileSystem.RecoverFile(files.Single(e => e.Name == "photo.jpg"), null, out preview);

            // small.txt is the 300-byte resident file, and picture.png and photo.jpg are
            // non-resident. Both kinds must match Pattern exactly.
            Assert.Equal(Pattern(300, System.Text.Encoding.ASCII.GetBytes("small text ")), File.ReadAllBytes(disk["small.txt"]));
            Assert.Equal(Pattern(20000, FatTests.Png), File.ReadAllBytes(disk["picture.png"]));
            Assert.Equal(Pattern(40000, FatTests.Jpeg), preview.ToArray());
        }
    }
}
