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
        public ucBuferedListView()
        {
            DoubleBuffered = true;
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
