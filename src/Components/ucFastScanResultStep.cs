/*
 * Lists scan results in a virtual list view, filtered by a category/extension tree, and keeps
 * running totals of the rows the user has checked. It also sorts by column, searches by name, and
 * previews the selected file on a background thread. The list view never stores rows: it asks for
 * each row by index into FilteredItems, so every handler that changes that list or its order must
 * then resize or repaint the view. Items and TotalSize must be set before ShowStep runs. The
 * preview thread and the UI share previewItem and the preview flags, and AfterStepChange ends the
 * thread's loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CommonLibrary.Components.Steps;
using FileRecovery.Classes;

namespace FileRecovery.Components
{
    using FileRecovery.Helper;

    using System.Threading;

    public partial class ucFastScanResultStep : ucStep
    {
        /// <summary>
        /// Either the same list object as Items (root node selected) or a new subset list; list
        /// view indices always point into this list, so sorting it while it is Items reorders Items
        /// as well.
        /// </summary>
        public List<ResultItem> FilteredItems;
        /// <summary>
        /// The full result set; ShowStep iterates it to build the filter tree, so it must be
        /// assigned first.
        /// </summary>
        public List<ResultItem> Items;
        /// <summary>
        /// Only shown in the "Deleted files" label; nothing here computes it.
        /// </summary>
        public long TotalSize = 0;
        /// <summary>
        /// Running totals kept by SetCheckState; ShowStep zeroes them only when the wizard moves
        /// forward into this step.
        /// </summary>
        public long checkedSize = 0;
        public long checkedCount = 0;

        /// <summary>
        /// Sort state: clicking the same column flips the direction, a new column starts ascending.
        /// </summary>
        private bool directionUp;
        private int selectedColumn;
        /// <summary>
        /// Format strings take {0} = file count and {1} = size text from Utils.SizeToStr.
        /// </summary>
        private readonly string sDeletedFiles = StringTranslator.Translate("Deleted files: {0} [{1}]");
        private readonly string sCheckedFiles = StringTranslator.Translate("Checked: {0} [{1}]");
        /// <summary>
        /// Background of checked rows, applied in lvSubElements_RetrieveVirtualItem.
        /// </summary>
        private readonly Color checkColor = Color.FromArgb(255, 242, 201);
        /// <summary>
        /// Written by the selection handler on the UI thread and polled by the Preview thread.
        /// </summary>
        private ResultItem previewItem;
        /// <summary>
        /// False while the Preview thread is recovering a file, so a new selection waits until the
        /// current load ends.
        /// </summary>
        private bool prevewCompleted = true;
        /// <summary>
        /// Keeps the Preview loop alive; ShowStep sets it true and leaving the step sets it false.
        /// </summary>
        private bool previewRun = true;
        /// <summary>
        /// The item the Preview thread last picked up; a preview starts only when previewItem
        /// differs from it.
        /// </summary>
        private ResultItem tempItem;

        /// <summary>
        /// Wires the list view and toolbar handlers and translates the designer texts. The designer
        /// also attaches lvSubElements_KeyUp_1 to KeyUp, so Space and F3 are handled by two
        /// separate handlers.
        /// </summary>
        public ucFastScanResultStep()
        {
            this.InitializeComponent();

            // Virtual mode makes the list request every row through RetrieveVirtualItem instead of
            // holding ListViewItems.
            this.lvSubElements.VirtualMode = true;
            this.lvSubElements.CheckBoxes = true;
            this.lvSubElements.SmallImageList = ExtensionsHelper.images;

            // Add the events.
            this.lvSubElements.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.lvSubElements_RetrieveVirtualItem);
            this.lvSubElements.ColumnClick += new ColumnClickEventHandler(this.lvSubElements_ColumnClick);
            this.lvSubElements.MouseClick += new MouseEventHandler(this.lvSubElements_MouseClick);
            this.lvSubElements.KeyUp += new KeyEventHandler(this.lvSubElements_KeyUp);
            this.lvSubElements.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.lvSubElements_ItemSelectionChanged);

            foreach (ColumnHeader column in this.lvSubElements.Columns)
            {
                column.Text = StringTranslator.Translate(column.Text);
            }

            this.ddCheck.Text = StringTranslator.Translate(this.ddCheck.Text);
            this.ddUncheck.Text = StringTranslator.Translate(this.ddUncheck.Text);
            this.btnToolCheckAll.Text = StringTranslator.Translate(this.btnToolCheckAll.Text);
            this.btnToolUncheckAll.Text = StringTranslator.Translate(this.btnToolUncheckAll.Text);
            this.btnToolCheckSelected.Text = StringTranslator.Translate(this.btnToolCheckSelected.Text);
            this.btnToolUncheckSelected.Text = StringTranslator.Translate(this.btnToolUncheckSelected.Text);
            this.btnReset.Text = StringTranslator.Translate(this.btnReset.Text);
            this.lblSearch.Text = StringTranslator.Translate(this.lblSearch.Text);
            this.lblPreviewHeader.Text = StringTranslator.Translate(this.lblPreviewHeader.Text);
            this.lblLoading.Text = StringTranslator.Translate(this.lblLoading.Text);
            this.tbSerch.KeyUp += this.tbSerch_KeyUp;
            this.pbSearch.Click += this.pbSearch_Click;
            this.btnReset.Click += this.btnReset_Click;
            this.tvFilter.AfterSelect += this.tvFilter_AfterSelect;
            this.btnToolCheckAll.Click += this.btnToolCheckAll_Click;
            this.btnToolUncheckAll.Click += this.btnToolUncheckAll_Click;
            this.btnToolCheckSelected.Click += this.btnToolCheckSelected_Click;
            this.btnToolUncheckSelected.Click += this.btnToolUncheckSelected_Click;
            this.AfterStepChange += this.ucFastScanResultStep_AfterStepChange;
        }

        /// <summary>
        /// Stops the preview loop; the thread notices only at its next loop check, so a RecoverFile
        /// call already running still completes.
        /// </summary>
        private void ucFastScanResultStep_AfterStepChange(ucStep step, bool next)
        {
            this.previewRun = false;
        }

        /// <summary>
        /// SelectedIndices are positions in FilteredItems because the virtual list size comes from
        /// that list.
        /// </summary>
        private void btnToolUncheckSelected_Click(object sender, EventArgs e)
        {
            foreach (int index in this.lvSubElements.SelectedIndices)
            {
                this.SetCheckState(this.FilteredItems[index], index, false);
            }

            // Refreshes the label and buttons and repaints so the rows show their new check
            // images.
            this.UpdateStat();
        }

        private void btnToolCheckSelected_Click(object sender, EventArgs e)
        {
            foreach (int index in this.lvSubElements.SelectedIndices)
            {
                this.SetCheckState(this.FilteredItems[index], index, true);
            }

            this.UpdateStat();
        }

        /// <summary>
        /// Affects only the rows of the current filter, not every item in Items.
        /// </summary>
        private void btnToolUncheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.FilteredItems.Count; i++)
            {
                this.SetCheckState(this.FilteredItems[i], i, false);
            }

            this.UpdateStat();
        }

        private void btnToolCheckAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.FilteredItems.Count; i++)
            {
                this.SetCheckState(this.FilteredItems[i], i, true);
            }

            this.UpdateStat();
        }

        /// <summary>
        /// Rebuilds FilteredItems for the chosen tree node. Level 0 (root) shows everything, level
        /// 1 matches item.Category with the node Tag, and level 2 matches the file extension with
        /// the Tag. A node with a null Tag yields an empty list.
        /// </summary>
        private void tvFilter_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.lvSubElements.BeginUpdate();
            // The list is shrunk to zero before the backing list is swapped, so no row is fetched
            // by an index the new list may not have.
            this.lvSubElements.VirtualListSize = 0;

            // The lock is held on the list FilteredItems referred to on entry, the same object
            // RetrieveVirtualItem locks while it reads rows.
            lock (this.FilteredItems)
            {
                if (e.Node.Level == 0)
                {
                    this.FilteredItems = this.Items;
                }
                else if (e.Node.Level == 1)
                {
                    this.FilteredItems = new List<ResultItem>();
                    foreach (ResultItem item in this.Items)
                    {
                        if (e.Node.Tag != null && item.Category.Equals(e.Node.Tag))
                        {
                            this.FilteredItems.Add(item);
                        }
                    }
                }
                else
                {
                    this.FilteredItems = new List<ResultItem>();
                    foreach (ResultItem item in this.Items)
                    {
                        if (e.Node.Tag != null && item.Element.Extension.Equals(e.Node.Tag))
                        {
                            this.FilteredItems.Add(item);
                        }
                    }
                }
            }

            // The new size makes the view request rows from the new list.
            this.lvSubElements.VirtualListSize = this.FilteredItems.Count;
            this.lvSubElements.EndUpdate();
        }

        /// <summary>
        /// Shows checked count and size, passes whether anything is checked to BtnsEnableChange,
        /// and repaints the list because virtual rows read IsChecked only when they are drawn.
        /// </summary>
        private void UpdateStat()
        {
            this.lblChecked.Text = string.Format(this.sCheckedFiles, this.checkedCount, Utils.SizeToStr(this.checkedSize));
            this.BtnsEnableChange(true, this.checkedCount > 0);
            this.lvSubElements.Invalidate();
        }

        /// <summary>
        /// Unlike the toolbar commands, this clears the checks on every item in Items, including
        /// rows hidden by the filter.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                this.SetCheckState(this.Items[i], i, false);
            }

            this.UpdateStat();
        }

        /// <summary>
        /// With check null the item's state is toggled; otherwise the item is set to check. Totals
        /// change only when the state really changes, so repeated "check all" never counts twice.
        /// Example: an unchecked 2048-byte item with check true adds 2048 to checkedSize and 1 to
        /// checkedCount; a second call with true changes nothing.
        /// </summary>
        private void SetCheckState(ResultItem item, int index, bool? check = null)
        {
            if (check == null)
            {
                if (item.IsChecked)
                {
                    this.checkedSize -= item.Element.Size;
                    this.checkedCount--;
                }
                else
                {
                    this.checkedSize += item.Element.Size;
                    this.checkedCount++;
                }

                item.IsChecked = !item.IsChecked;
                return;
            }

            if (item.IsChecked != check.Value)
            {
                if (item.IsChecked)
                {
                    this.checkedSize -= item.Element.Size;
                    this.checkedCount--;
                }
                else
                {
                    this.checkedSize += item.Element.Size;
                    this.checkedCount++;
                }
            }

            item.IsChecked = check.Value;
        }

        /// <summary>
        /// Space toggles each selected row on its own, so a mixed selection flips each row rather
        /// than aligning them.
        /// </summary>
        private void lvSubElements_KeyUp(object sender, KeyEventArgs e)
        {
            this.lvSubElements.BeginUpdate();

            if (e.KeyCode == Keys.Space)
            {
                lock (this.lvSubElements.SelectedIndices)
                {
                    foreach (int index in this.lvSubElements.SelectedIndices)
                    {
                        this.SetCheckState(this.FilteredItems[index], index);
                    }
                }

                this.UpdateStat();
            }

            this.lvSubElements.EndUpdate();
        }

        /// <summary>
        /// A click in the leftmost 16 pixels, where the state image is drawn, toggles that row's
        /// check; clicks elsewhere only refresh the stats.
        /// </summary>
        private void lvSubElements_MouseClick(object sender, MouseEventArgs e)
        {
            ListViewItem item = this.lvSubElements.GetItemAt(e.X, e.Y);
            if (item != null && e.X < 16)
            {
                this.SetCheckState(this.FilteredItems[item.Index], item.Index);
            }

            this.UpdateStat();
        }

        /// <summary>
        /// Sorts FilteredItems in place by the clicked column. Cases 0 to 5 follow the designer
        /// column order: Name, Drive, Path, Type, Size, Last Modify. Check state lives on each
        /// ResultItem, so it stays with the item through a sort.
        /// </summary>
        private void lvSubElements_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Fields start at column 0 and descending, so the first click on Name flips to
            // ascending and the first click on any other column gives ascending as well.
            this.directionUp = this.selectedColumn == e.Column ? !this.directionUp : true;
            this.selectedColumn = e.Column;
            switch (this.selectedColumn)
            {
                case 0:
                    this.FilteredItems.Sort(
                        delegate(ResultItem p1, ResultItem p2)
                        {
                            return this.directionUp
                                       ? p1.Element.Name.CompareTo(p2.Element.Name)
                                       : p2.Element.Name.CompareTo(p1.Element.Name);
                        });
                    break;
                case 1:
                    this.FilteredItems.Sort(
                        delegate(ResultItem p1, ResultItem p2)
                        {
                            return this.directionUp ? p1.Drive.CompareTo(p2.Drive) : p2.Drive.CompareTo(p1.Drive);
                        });
                    break;
                case 2:
                    this.FilteredItems.Sort(
                        delegate(ResultItem p1, ResultItem p2)
                        {
                            return this.directionUp ? p1.Path.CompareTo(p2.Path) : p2.Path.CompareTo(p1.Path);
                        });
                    break;
                case 3:
                    this.FilteredItems.Sort(
                        delegate(ResultItem p1, ResultItem p2)
                        {
                            return this.directionUp ? p1.Type.CompareTo(p2.Type) : p2.Type.CompareTo(p1.Type);
                        });
                    break;
                case 4:
                    this.FilteredItems.Sort(
                        delegate(ResultItem p1, ResultItem p2)
                        {
                            return this.directionUp
                                       ? p1.Element.Size.CompareTo(p2.Element.Size)
                                       : p2.Element.Size.CompareTo(p1.Element.Size);
                        });
                    break;
                case 5:
                    this.FilteredItems.Sort(
                        delegate(ResultItem p1, ResultItem p2)
                        {
                            return this.directionUp
                                       ? p1.Element.DateWrite.CompareTo(p2.Element.DateWrite)
                                       : p2.Element.DateWrite.CompareTo(p1.Element.DateWrite);
                        });
                    break;
            }

            // Header image 0 is set on every column, then the sorted column gets 2 for ascending
            // or 1 for descending.
            foreach (ColumnHeader item in this.lvSubElements.Columns)
            {
                item.ImageIndex = 0;
            }

            this.lvSubElements.Columns[e.Column].ImageIndex = this.directionUp ? 2 : 1;
            // Virtual rows are rebuilt from the reordered list on the next repaint.
            this.lvSubElements.Invalidate();
        }

        /// <summary>
        /// Builds a fresh ListViewItem each time the view asks for a row, reading the current
        /// FilteredItems entry under the same lock as tvFilter_AfterSelect.
        /// </summary>
        private void lvSubElements_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            ResultItem rItem;
            lock (this.FilteredItems)
            {
                rItem = this.FilteredItems[e.ItemIndex];
                e.Item = new ListViewItem(rItem.Element.Name);
                e.Item.SubItems.Add(rItem.Drive);
                e.Item.SubItems.Add(rItem.Path);
                e.Item.SubItems.Add(rItem.Type);
                e.Item.SubItems.Add(Utils.SizeToStr(rItem.Element.Size));
                e.Item.SubItems.Add(rItem.Element.DateWrite.ToString());
                // The icon index refers to ExtensionsHelper.images, which the constructor set as
                // the list's SmallImageList.
                e.Item.ImageIndex = ExtensionsHelper.GetDescription(rItem.Element.Extension).ImageIndex;
                if (rItem.IsChecked)
                {
                    // State image 0 is the "check.bmp" key and 1 is "uncheck.bmp" in
                    // imagesCheckboxes.
                    e.Item.StateImageIndex = 0;
                    e.Item.ForeColor = SystemColors.WindowText;
                    e.Item.BackColor = this.checkColor;
                }
                else
                {
                    e.Item.StateImageIndex = 1;
                    e.Item.ForeColor = SystemColors.WindowText;
                    e.Item.BackColor = SystemColors.Window;
                }
            }
        }

        /// <summary>
        /// Counts items per category and, inside each category, per extension. Example: photo.jpg
        /// and a.jpg in category "Images" give Images.Count 2 with a nested "jpg" entry of Count 2
        /// (the key is whatever Element.Extension holds).
        /// </summary>
        private Dictionary<string, Category> GetSubCategories()
        {
            Dictionary<string, Category> categories = new Dictionary<string, Category>();

            foreach (ResultItem item in this.Items)
            {
                if (!categories.ContainsKey(item.Category))
                {
                    categories.Add(item.Category, new Category());
                }

                if (!categories[item.Category].Categories.ContainsKey(item.Element.Extension))
                {
                    categories[item.Category].Categories.Add(item.Element.Extension, new Category());
                }

                categories[item.Category].Count++;
                categories[item.Category].Categories[item.Element.Extension].Count++;
            }

            return categories;
        }

        /// <summary>
        /// Rebuilds the filter tree from Items, shows all items, refreshes labels and buttons, then
        /// starts a new lowest-priority preview thread. Each call starts its own thread.
        /// </summary>
        public override void ShowStep()
        {
            this.tvFilter.Nodes.Clear();
            Dictionary<string, Category> categories = this.GetSubCategories();

            TreeNode root = new TreeNode(string.Format(StringTranslator.Translate("All FileTypes ({0})"), this.Items.Count));
            foreach (KeyValuePair<string, Category> category in categories)
            {
                TreeNode node = new TreeNode(string.Format("{0} ({1})", category.Key, category.Value.Count));
                node.Tag = category.Key;
                foreach (KeyValuePair<string, Category> ext in category.Value.Categories)
                {
                    TreeNode extsNode = new TreeNode(string.Format("{0} ({1})", ext.Key, ext.Value.Count));
                    extsNode.Tag = ext.Key;
                    node.Nodes.Add(extsNode);
                }

                root.Nodes.Add(node);
            }

            this.tvFilter.Nodes.Add(root);
            if (this.tvFilter.Nodes.Count > 0)
            {
                this.tvFilter.Nodes[0].Expand();
            }

            this.tvFilter.SelectedNode = root;

            this.FilteredItems = this.Items;

            // When the step is entered by going forward the totals restart at zero; otherwise the
            // earlier totals are kept.
            if (this.GetWizard().IsNextStep)
            {
                this.checkedCount = 0;
                this.checkedSize = 0;
            }

            this.BtnsEnableChange(true, this.checkedCount > 0);
            this.lvSubElements.VirtualListSize = this.FilteredItems.Count;
            this.lblTotalDeleted.Text = string.Format(this.sDeletedFiles, this.Items.Count, Utils.SizeToStr(this.TotalSize));
            this.UpdateStat();

            base.ShowStep();

            this.ucPreviewPanel.Visible = false;
            // A row selected before leaving the step is previewed again when it is selected anew.
            this.previewItem = null;
            // Set before the thread starts so its loop condition holds on the first check.
            this.previewRun = true;
            new Thread(this.Preview) { Priority = ThreadPriority.Lowest }.Start();
        }

        /// <summary>
        /// Polls every 10 ms. When no load is running and the selection has changed, it shows the
        /// loading text on the UI thread, recovers the file into memory and shows the result. If
        /// the user selects A and then B while A loads, A finishes first and B is loaded next;
        /// selections made in between are skipped.
        /// </summary>
        private void Preview()
        {
            while (this.previewRun && !this.isDisposed)
            {
                if (this.prevewCompleted && this.tempItem != this.previewItem)
                {
                    this.tempItem = this.previewItem;
                    if (this.tempItem != null)
                    {
                        try
                        {
                            // Display loading screen
                            ControlSafeInvoker.SafeInvoke(
                                this.ucPreviewPanel,
                                new MethodInvoker(
                                    () =>
                                        {
                                            this.ShowPreview(null, true);
                                        }), true);

                            // Set only after the loading text is marshalled, and reset at the end
                            // of the block, even when tempItem is null.
                            this.prevewCompleted = false;
                            MemoryStream memoryStream;
                            // Recovers the selected element into a MemoryStream instead of a file;
                            // the null second argument is passed as is.
                            this.tempItem.FileSystem.RecoverFile(this.tempItem.Element, null, out memoryStream);

                            ControlSafeInvoker.SafeInvoke(
                                this.ucPreviewPanel,
                                new MethodInvoker(
                                    () =>
                                        {
                                            this.ShowPreview(memoryStream);
                                        }), true);
                        }
                        catch
                        {
                            // Any failure during recovery ends with ShowPreview(null), which hides
                            // the whole preview panel.
                            ControlSafeInvoker.SafeInvoke(
                                this.ucPreviewPanel,
                                new MethodInvoker(
                                    () =>
                                        {
                                            this.ShowPreview(null);
                                        }), true);
                        }
                    }

                    this.prevewCompleted = true;
                }

                Thread.Sleep(10);
            }
        }

        private void lvSubElements_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            this.previewItem = this.FilteredItems[e.ItemIndex];
        }

        /// <summary>
        /// Runs on the UI thread. Every child is hidden first, then at most one kind of content is
        /// shown: the loading label, an image, or text. A null stream (and not loading) hides the
        /// panel.
        /// </summary>
        private void ShowPreview(MemoryStream memoryStream, bool loading = false)
        {
            this.ucPicturePanel.Visible = false;
            this.lblDimension.Visible = false;
            this.lblStingPreview.Visible = false;
            this.lblLoading.Visible = false;

            if (loading)
            {
                this.lblLoading.Visible = true;
                this.ucPreviewPanel.Visible = true;
                return;
            }

            if (memoryStream != null)
            {
                try
                {
                    // The Bitmap constructor throws for data that is not a readable image, which
                    // sends control to the text fallback.
                    Bitmap objBmpImage = new Bitmap(memoryStream, true);
                    // The previous preview bitmap is disposed before it is replaced, so earlier
                    // images are released.
                    if (this.ucPicturePanel.BackgroundImage != null)
                    {
                        this.ucPicturePanel.BackgroundImage.Dispose();
                    }
                    this.ucPicturePanel.BackgroundImage = objBmpImage;
                    this.lblDimension.Text = string.Format("{0}x{1}", objBmpImage.Width, objBmpImage.Height);
                    this.ucPicturePanel.Visible = true;
                    this.lblDimension.Visible = true;
                    this.ucPreviewPanel.Visible = true;
                }
                catch
                {
                    try
                    {
                        // The text path does not set ucPreviewPanel visible itself; it relies on
                        // the loading call having shown the panel. Output is cut to 5000
                        // characters by StringCut.Cut.
                        string text = Encoding.ASCII.GetString(memoryStream.ToArray());
                        if (!string.IsNullOrEmpty(text))
                        {
                            this.lblStingPreview.Text = StringCut.Cut(text, 5000);
                            this.lblStingPreview.Visible = true;
                        }
                    }
                    catch
                    {
                        this.ucPreviewPanel.Visible = false;
                    }
                }
            }
            else
            {
                this.ucPreviewPanel.Visible = false;
            }
        }

        /// <summary>
        /// Case-insensitive substring search on file names, starting after the first selected row
        /// and wrapping to the top once. Example: 10 rows with row 3 selected scans 4 to 9; if
        /// nothing matches, i becomes -1 and the loop goes on from 0 through 9. An empty list gives
        /// startIndex 0 and no loop, so the "not found" message is shown.
        /// </summary>
        private void Search()
        {
            bool found = false;
            bool again = false;
            if (!string.IsNullOrEmpty(this.tbSerch.Text))
            {
                // Text of only spaces trims to an empty string, which every name contains, so the
                // first row scanned matches.
                string serch = this.tbSerch.Text.Trim().ToLower();

                // The start is clamped to the last row, so with row 9 of 10 selected the search
                // begins again at row 9.
                int startIndex = Math.Max(0, Math.Min(
                    this.FilteredItems.Count - 1,
                    this.lvSubElements.SelectedIndices.Count > 0 ? this.lvSubElements.SelectedIndices[0] + 1 : 0));

                lock (this.FilteredItems)
                {
                    for (int i = startIndex; i < this.FilteredItems.Count; i++)
                    {
                        string name = string.IsNullOrEmpty(this.FilteredItems[i].Element.Name)
                                          ? string.Empty
                                          : this.FilteredItems[i].Element.Name.ToLower();

                        if (name.Contains(serch))
                        {
                            // Selecting and focusing the match makes the next search start just
                            // after it.
                            this.lvSubElements.Focus();
                            this.lvSubElements.EnsureVisible(i);
                            this.lvSubElements.SelectedIndices.Clear();
                            this.lvSubElements.SelectedIndices.Add(i);
                            this.lvSubElements.FocusedItem = this.lvSubElements.Items[i];
                            this.lvSubElements.Update();
                            found = true;
                            break;
                        }

                        // The wrap happens only once; without the again flag, a search with no
                        // match would loop forever.
                        if (i == this.FilteredItems.Count - 1 && !found && !again)
                        {
                            again = true;
                            i = -1;
                        }
                    }
                }
            }

            if (!found)
            {
                MessageBox.Show(this.FindForm(), StringTranslator.Translate("Files not found."), StringTranslator.Translate("Search"));
            }
        }

        private void tbSerch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Find next
                this.Search();
            }
        }

        private void pbSearch_Click(object sender, EventArgs e)
        {
            this.Search();
        }

        /// <summary>
        /// Wired by the designer; F3 in the list repeats the search with the current text.
        /// </summary>
        private void lvSubElements_KeyUp_1(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F3)
            {
                // Find next
                this.Search();
            }
        }

        /// <summary>
        /// A node of the GetSubCategories tree: an item count and child entries keyed by extension.
        /// </summary>
        private class Category
        {
            public Category()
            {
                this.Count = 0;
                this.Categories = new Dictionary<string, Category>();
            }

            public int Count { get; set; }

            public Dictionary<string, Category> Categories { get; set; }
        }
    }
}
