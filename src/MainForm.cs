/*
 * Creates the five wizard steps and hooks the AfterStepChange event of four of them. Each handler
 * copies that step's output into a step further along: the drive goes to the scan step, the scan
 * items and total size go to the result step, the items go to recovery, and the folder settings go
 * to recovery. Load calls Wizard.Next once, and the Finished event closes the form.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary.Components.Steps;
using FileRecovery.Components;
using FileRecovery.Helper;

namespace FileRecovery
{
    /// <summary>
    /// The main window: the wizard with the program's steps, handing on each step's data as the
    /// wizard moves forward.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// The extensions (lower case, no dot) that the scans look for.
        /// </summary>
        public static List<string> ExtensionsList = new List<string>(ExtensionsHelper.Extensions.Keys);

        /// <summary>
        /// List.Contains compares strings ordinally and case-sensitively, so pass the lower-case
        /// extension without its dot, as Extension produces it.
        /// </summary>
        public static bool ExtensionExists(string extension)
        {
            return ExtensionsList.Contains(extension);
        }

        public readonly ucWizard Wizard = new ucWizard { Dock = DockStyle.Fill };
        public readonly ucSelectDriveStep SelectDriveStep = new ucSelectDriveStep();
        public readonly ucFastScanStep FastScanStep = new ucFastScanStep();
        public readonly ucFastScanResultStep FastScanResultStep = new ucFastScanResultStep();
        public readonly ucTargetFolderStep TargetFolderStep = new ucTargetFolderStep();
        public readonly ucRecoveryStep RecoveryStep = new ucRecoveryStep();

        public MainForm()
        {
            Text = Properties.Resources.app;
            ClientSize = new Size(940, 600);
            Controls.Add(Wizard);
            // The handlers below assume this order: each copies data into a step that comes later
            // in the array.
            Wizard.Steps.AddRange(new ucStep[] { SelectDriveStep, FastScanStep, FastScanResultStep, TargetFolderStep, RecoveryStep });

            SelectDriveStep.AfterStepChange += (step, next) =>
            {
                FastScanStep.selectedDrive = SelectDriveStep.SelectedDrive;
            };
            FastScanStep.AfterStepChange += (step, next) =>
            {
                // The result step gets the scan's Items for both its full list and its filtered
                // list.
                FastScanResultStep.Items = FastScanStep.Items;
                FastScanResultStep.FilteredItems = FastScanStep.Items;
                FastScanResultStep.TotalSize = FastScanStep.TotalDeletedSize;
            };
            FastScanResultStep.AfterStepChange += (step, next) =>
            {
                // Recovery receives the result step's full Items, not FilteredItems.
                RecoveryStep.Items = FastScanResultStep.Items;
            };
            TargetFolderStep.AfterStepChange += (step, next) =>
            {
                RecoveryStep.TargetFolder = TargetFolderStep.TargetFolder;
                RecoveryStep.KeepFolderStructure = TargetFolderStep.KeepFolderStructure;
            };
            Wizard.Finished += (sender, e) => Close();
            // Advancing once on Load brings the wizard from its initial state into its first step.
            Load += (sender, e) => Wizard.Next();
        }
    }
}
