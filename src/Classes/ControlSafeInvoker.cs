using System.Windows.Forms;

namespace FileRecovery.Classes
{
    public static class ControlSafeInvoker
    {
        /// <summary>
        /// Runs method on the control's UI thread; wait: until it has finished. Nothing runs once the
        /// control is disposed.
        /// </summary>
        public static void SafeInvoke(Control control, MethodInvoker method, bool wait)
        {
            if (control.IsDisposed)
            {
                return;
            }
            if (!control.InvokeRequired)
            {
                method();
            }
            else if (wait)
            {
                control.Invoke(method);
            }
            else
            {
                control.BeginInvoke(method);
            }
        }
    }
}
