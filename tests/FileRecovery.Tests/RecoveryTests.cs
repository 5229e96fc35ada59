/*
 * UI tests that drive the recovery wizard end to end over a generated FAT16 disk image. Each test
 * builds the image, opens the program window on it, scans the partition and checks the found
 * items. It then sets a target folder and waits for the recovery step to report its progress
 * before checking what reached the disk.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FileRecovery.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test and calls Dispose afterwards, so each test gets
    /// its own disk image, and that image is released after the test.
    /// </summary>
    public class RecoveryTests : System.IDisposable
    {
        private readonly DiskImage disk = new DiskImage();

        public void Dispose()
        {
            disk.Dispose();
        }

        /// <summary>
        /// The found items go on from step to step; after Back, a selected row is previewed again. The
        /// PNG, checked through the "png" filter, is written beside a file of its name in the target
        /// folder, or in its own folder below it.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheCheckedFileIsWrittenIntoTheTargetFolderBesideAFileOfItsName(bool keepFolderStructure)
        {
            disk.MakeFat16(64);
            // With the folder structure kept, the recovered file is expected below target/Folder,
            // so the clashing file must be placed there rather than directly in target.
            string folder = keepFolderStructure ? disk["target/Folder"] : disk["target"];
            Directory.CreateDirectory(folder);
            // A file of the same name already in place makes the recovered PNG get the "(1)_"
            // prefix asserted further down, while this file stays untouched.
            File.WriteAllText(Path.Combine(folder, "a picture.png"), "another file");
            using (var window = new ProgramWindow(disk["disk.img"]))
            {
                MainForm form = window.Form;
                window.ScanDrive("Disk #0, Partition #0");
                TreeView filter = ProgramWindow.Find<TreeView>(form.FastScanResultStep, "tvFilter");
                // The filter tree is searched two levels below its first root for the node tagged
                // "png"; Single throws unless exactly one such node exists.
                filter.SelectedNode = filter.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => (string)n.Tag == "png");
                ToolStrip toolStrip = ProgramWindow.Find<ToolStrip>(form.FastScanResultStep, "toolStrip1");
                ((ToolStripDropDownButton)toolStrip.Items["ddCheck"]).DropDownItems["btnToolCheckAll"].PerformClick();
                // Going forward and back again must keep the same item list and a working preview;
                // the Assert.Same checks below confirm the list is shared by all steps.
                form.Wizard.Next();
                form.Wizard.Back();
                ProgramWindow.Find<ListView>(form.FastScanResultStep, "lvSubElements").Items[0].Selected = true;
                window.WaitFor(() => ProgramWindow.Find<Control>(form.FastScanResultStep, "ucPreviewPanel").Visible);
                form.Wizard.Next();
                ProgramWindow.Find<TextBox>(form.TargetFolderStep, "tbFolder").Text = disk["target"];
                ProgramWindow.Find<CheckBox>(form.TargetFolderStep, "cbKeepFolderStructure").Checked = keepFolderStructure;
                form.Wizard.Next();
                // The count check here is polled rather than checked at once because the wizard
                // step runs recovery in the background.
                window.WaitFor(() => ProgramWindow.Find<Label>(form.RecoveryStep, "lblTotalFiles").Text == "Total files: 1 of 2");

                Assert.Same(form.FastScanStep.Items, form.FastScanResultStep.Items);
                Assert.Same(form.FastScanStep.Items, form.RecoveryStep.Items);
                Assert.Equal(File.ReadAllBytes(disk["a picture.png"]), File.ReadAllBytes(Path.Combine(folder, "(1)_a picture.png")));
                Assert.Equal("another file", File.ReadAllText(Path.Combine(folder, "a picture.png")));
            }
        }

        /// <summary>
        /// A folder of the first checked file's name stands where the file is to be written.
        /// </summary>
        [Fact]
        public void AFileThatCannotBeWrittenIsReported()
        {
            disk.MakeFat16(64);
            // A directory occupying the file's target path makes writing that file fail.
            Directory.CreateDirectory(disk["target/holiday photo.jpg"]);
            using (var window = new ProgramWindow(disk["disk.img"]))
            {
                MainForm form = window.Form;
                window.ScanDrive("Disk #0, Partition #0");
                ToolStrip toolStrip = ProgramWindow.Find<ToolStrip>(form.FastScanResultStep, "toolStrip1");
                ((ToolStripDropDownButton)toolStrip.Items["ddCheck"]).DropDownItems["btnToolCheckAll"].PerformClick();
                form.Wizard.Next();
                ProgramWindow.Find<TextBox>(form.TargetFolderStep, "tbFolder").Text = disk["target"];
                form.Wizard.Next();
                // Two dialogs are expected: the sector-wise search prompt, then the error about
                // the unwritable file.
                window.WaitFor(() => window.Questions.Count > 1);

                Assert.Equal(new[] { "Execute sector-wise search?", "Error" }, window.Questions);
                // The failed file is not counted, so no file is reported as written.
                Assert.Equal("Total files: 0 of 2", ProgramWindow.Find<Label>(form.RecoveryStep, "lblTotalFiles").Text);
            }
        }
    }
}
