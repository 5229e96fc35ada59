using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace FileRecovery.Tests
{
    /// <summary>
    /// The program's main window on the disk images that WMI_DISKS names, driven as a user drives it.
    /// </summary>
    public class ProgramWindow : IDisposable
    {
        public readonly MainForm Form;

        /// <summary>
        /// What the user answers to each question that the program asks (a modal dialog); the titles
        /// of the questions go into Questions.
        /// </summary>
        public DialogResult Answer = DialogResult.Cancel;
        public readonly System.Collections.Generic.List<string> Questions = new System.Collections.Generic.List<string>();
        private readonly System.Windows.Forms.Timer answering = new System.Windows.Forms.Timer { Interval = 100 };

        public ProgramWindow(params string[] disks)
        {
            Environment.SetEnvironmentVariable("WMI_DISKS", string.Join(":", disks));
            Form = new MainForm();
            answering.Tick += (sender, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    Questions.Add(dialog.Text);
                    dialog.DialogResult = Answer;
                }
            };
            answering.Start();
            Form.Show();
            WaitFor(() => Form.Wizard.CurrentStep == Form.SelectDriveStep);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Chooses the node of the first step whose text begins with text, and goes on with Next.
        /// </summary>
        public void ScanDrive(string text)
        {
            TreeView tree = Find<TreeView>(Form.SelectDriveStep, "tvDrives");
            tree.ExpandAll();
            tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text.StartsWith(text));
            Form.Wizard.Next();
            WaitFor(() => Form.Wizard.CurrentStep == Form.FastScanResultStep);
        }

        private static TreeNode[] Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes))).ToArray();
        }

        public void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException();
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            answering.Dispose();
            Form.Close();
            Form.Dispose();
            Environment.SetEnvironmentVariable("WMI_DISKS", null);
        }
    }
}
