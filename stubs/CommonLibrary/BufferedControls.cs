// Stand-in for the maker's CommonLibrary controls: the standard controls, double-buffered.
using System.Windows.Forms;

namespace CommonLibrary.Components
{
    public class ucBufferedPanel : Panel
    {
        public ucBufferedPanel()
        {
            DoubleBuffered = true;
        }
    }

    public class ucBuferedListView : ListView
    {
        private MouseEventArgs pressed;

        public ucBuferedListView()
        {
            DoubleBuffered = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = e;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = null;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Mono takes a press on a row's state image for its own check box and raises ItemCheck where
        /// Windows raises MouseClick; the press is handed on as that click.
        /// </summary>
        protected override void OnItemCheck(ItemCheckEventArgs e)
        {
            base.OnItemCheck(e);
            if (pressed != null)
            {
                MouseEventArgs click = pressed;
                pressed = null;
                OnMouseClick(click);
            }
        }
    }

    public class ucBufferedTreeView : TreeView
    {
        public ucBufferedTreeView()
        {
            DoubleBuffered = true;
        }
    }

    /// <summary>A horizontal line: a label without text whose border draws the line.</summary>
    public class ucHorizontalSeparator : Label
    {
    }
}
