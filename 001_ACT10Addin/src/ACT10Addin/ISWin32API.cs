using System;
using System.Windows.Forms;

namespace ACT10Addin
{
    /// <summary>
    /// Pumps the calling thread's pending window messages while a worker thread runs.
    /// </summary>
    internal class Win32FuncInvoker
    {
        public void PeekMessage_win32()
        {
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Tells the plug-in's hidden window that contacts changed, so it refreshes the host's views.
    /// </summary>
    internal class ISWin32API
    {
        private const string PLUGIN_CAPTION = "WCExpressPlugin";
        private const string MSG_ACT_REFRESH_LOADED_VIEWS = "ACTRefreshLoadedViews";

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern UInt32 RegisterWindowMessage(
            String lpString);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr FindWindow(
            String lpClassName,
            String lpWindowName
            );

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern Int32 PostMessage(
            IntPtr hWnd,
            UInt32 Msg,
            IntPtr wParam,
            IntPtr lParam
            );

        /// <summary>
        /// Posts "ACTRefreshLoadedViews" to the plug-in's window; without that window nothing is
        /// posted.
        /// </summary>
        public void PostMessage()
        {
            IntPtr pluginWnd = FindWindow(null, PLUGIN_CAPTION);
            if (!pluginWnd.Equals(IntPtr.Zero))
            {
                PostMessage(pluginWnd, RegisterWindowMessage(MSG_ACT_REFRESH_LOADED_VIEWS), IntPtr.Zero, IntPtr.Zero);
            }
        }
    }
}
