// Stand-in for the maker's CommonLibrary wizard: the steps in order, one shown at a time, with Back and
// Next buttons and a bottom text line.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CommonLibrary.Components.Steps
{
    public delegate void StepChangeEventHandler(ucStep step, bool next);

    public class ucStep : UserControl
    {
        public bool isDisposed;

        /// <summary>Raised on the step that the wizard leaves, with the step it goes to.</summary>
        public event StepChangeEventHandler AfterStepChange;

        public ucStep()
        {
            Disposed += (sender, e) => isDisposed = true;
        }

        public virtual void ShowStep()
        {
        }

        public void BtnsEnableChange(bool back, bool next)
        {
            GetWizard().BtnsEnableChange(back, next);
        }

        public string StepBottomText
        {
            get { return GetWizard().BottomText; }
            set { GetWizard().BottomText = value; }
        }

        public ucWizard GetWizard()
        {
            Control control = Parent;
            while (!(control is ucWizard))
            {
                control = control.Parent;
            }
            return (ucWizard)control;
        }

        internal void OnAfterStepChange(ucStep step, bool next)
        {
            AfterStepChange?.Invoke(step, next);
        }
    }

    public class ucWizard : UserControl
    {
        public List<ucStep> Steps = new List<ucStep>();
        private int current = -1;
        private readonly Panel pnlStep = new Panel { Dock = DockStyle.Fill };
        private readonly Label lblBottom = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
        private readonly Button btnBack = new Button { Text = "< Back", Dock = DockStyle.Right };
        private readonly Button btnNext = new Button { Text = "Next >", Dock = DockStyle.Right };

        /// <summary>True when the shown step was reached by Next.</summary>
        public bool IsNextStep { get; private set; }

        /// <summary>Raised by Next on the last step.</summary>
        public event EventHandler Finished;

        public ucWizard()
        {
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 32, Padding = new Padding(4) };
            bottom.Controls.Add(lblBottom);
            bottom.Controls.Add(btnBack);
            bottom.Controls.Add(btnNext);
            Controls.Add(pnlStep);
            Controls.Add(bottom);
            btnBack.Click += (sender, e) => Back();
            btnNext.Click += (sender, e) => Next();
        }

        public ucStep CurrentStep
        {
            get { return current < 0 ? null : Steps[current]; }
        }

        public string BottomText
        {
            get { return lblBottom.Text; }
            set { lblBottom.Text = value; }
        }

        public void BtnsEnableChange(bool back, bool next)
        {
            btnBack.Enabled = back && current > 0;
            btnNext.Enabled = next;
        }

        public void Next()
        {
            if (current == Steps.Count - 1)
            {
                Finished?.Invoke(this, EventArgs.Empty);
                return;
            }
            ShowStep(current + 1, true);
        }

        public void Back()
        {
            ShowStep(current - 1, false);
        }

        private void ShowStep(int index, bool next)
        {
            ucStep step = Steps[index];
            CurrentStep?.OnAfterStepChange(step, next);
            pnlStep.Controls.Clear();
            step.Dock = DockStyle.Fill;
            pnlStep.Controls.Add(step);
            current = index;
            IsNextStep = next;
            BottomText = "";
            step.ShowStep();
        }
    }
}
