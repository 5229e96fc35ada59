using System;
using System.Diagnostics;
using System.IO;

namespace FileRecovery.Tests
{
    /// <summary>
    /// Disk images that the tests make with mkfs.fat, mtools and sfdisk, in a folder of their own.
    /// </summary>
    public class DiskImage : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "FileRecoveryTests-" + Guid.NewGuid().ToString("N"));

        public DiskImage()
        {
            Directory.CreateDirectory(Folder);
        }

        public string this[string name]
        {
            get { return Path.Combine(Folder, name); }
        }

        /// <summary>
        /// Runs a shell script in Folder and fails when it fails.
        /// </summary>
        public void Run(string script)
        {
            var info = new ProcessStartInfo("/bin/sh", "-ec \"PATH=$PATH:/sbin:/usr/sbin; " + script.Replace("\"", "\\\"") + "\"")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(info))
            {
                process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(script + ": " + error);
                }
            }
        }

        /// <summary>
        /// Writes a file of size bytes that begins with header and goes on with random bytes.
        /// </summary>
        public byte[] Write(string name, int size, params byte[] header)
        {
            byte[] bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            Buffer.BlockCopy(header, 0, bytes, 0, header.Length);
            File.WriteAllBytes(this[name], bytes);
            return bytes;
        }

        /// <summary>
        /// Makes disk.img: an MBR whose one partition, from 1 MiB on, holds a FAT volume of sizeMiB made
        /// by mkfs.fat -F fatType; then runs the mtools commands, in which IMG names that volume.
        /// </summary>
        public FileRecovery.Classes.FileSystem MakeFatDisk(int fatType, int sizeMiB, string mtools)
        {
            Run(string.Format("truncate -s {0}M disk.img; echo 'start=2048, type={1}' | sfdisk -q disk.img; "
                + "mkfs.fat -F {2} --offset 2048 disk.img {3} >/dev/null 2>&1; {4}",
                sizeMiB + 1, fatType == 32 ? "c" : "6", fatType, sizeMiB * 1024, mtools.Replace("IMG", "disk.img@@1048576")));
            return FileRecovery.Classes.FileSystem.GetFileSystem(this["disk.img"], 1048576, sizeMiB * 1048576L);
        }

        /// <summary>
        /// A FAT16 disk whose root holds note.txt and a deleted "holiday photo.jpg" (20000 bytes) and
        /// whose Folder holds a deleted "a picture.png" (10000 bytes) and inner.txt.
        /// </summary>
        public FileRecovery.Classes.FileSystem MakeFat16(int sizeMiB, string more = "")
        {
            File.WriteAllText(this["note.txt"], "a note");
            File.WriteAllText(this["inner.txt"], "a text in a folder");
            Write("holiday photo.jpg", 20000, FatTests.Jpeg);
            Write("a picture.png", 10000, FatTests.Png);
            return MakeFatDisk(16, sizeMiB, "mcopy -i IMG note.txt 'holiday photo.jpg' ::/; mmd -i IMG ::/Folder; "
                + "mcopy -i IMG 'a picture.png' inner.txt ::/Folder/; mdel -i IMG '::/holiday photo.jpg' '::/Folder/a picture.png'; " + more);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
