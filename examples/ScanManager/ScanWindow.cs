using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ScanManager
{
    /// <summary>
    /// The scan manager's hidden window, captioned "WCExpressWnd": the plug-in posts the
    /// registered message "WCExpressScanToACT" to it when its command is clicked.
    /// </summary>
    internal class ScanWindow : NativeWindow
    {
        [DllImport("user32.dll")]
        private static extern UInt32 RegisterWindowMessage(String lpString);

        private uint m_ScanToAct = RegisterWindowMessage("WCExpressScanToACT");
        private Action m_Scan;
        private bool m_Scanning;

        public ScanWindow(Action scan)
        {
            m_Scan = scan;
            CreateParams cp = new CreateParams();
            cp.Caption = "WCExpressWnd";
            CreateHandle(cp);
        }

        protected override void WndProc(ref Message m)
        {
            // A click while the cards are being added is not queued again.
            if (m.Msg == m_ScanToAct && !m_Scanning)
            {
                m_Scanning = true;
                Console.WriteLine();
                Console.WriteLine("WCExpressScanToACT from the contact manager's window {0}", m.WParam);
                m_Scan();
                Console.WriteLine("Waiting for \"Scan Business Cards\"");
                m_Scanning = false;
            }
            base.WndProc(ref m);
        }
    }
}
