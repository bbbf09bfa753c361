/*
 * Drives the plug-in inside a host application object logged on to a copy of the sample database
 * that also holds a suffixed copy of the Contacts layout. The tests check the menu item and
 * toolbar buttons the plug-in adds, the one-time switch to the suffixed detail layout, refreshes
 * caused by contact changes from a second session, restoring a removed button, and cleanup on log
 * off and unload. Clicks are checked end to end: a native window with the scan manager's caption
 * records the handle sent with the registered message, and Pump keeps the message loop running
 * until it arrives.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ACT10Addin;
using Act.UI;
using Act.UI.Core;
using Act.UI.Designer.Layout;
using LayoutModifier;
using WorldCard.Plugin;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        /// <summary>
        /// The same URN names the Tools menu item and both toolbar buttons; every lookup here finds
        /// them by it.
        /// </summary>
        private const string Urn = "act-ui://com.act/application/menu/tools/launchwc";

        /// <summary>
        /// A window captioned as the scan manager's, which counts "WCExpressScanToACT".
        /// </summary>
        private class ScanManagerWindow : NativeWindow
        {
            [DllImport("user32.dll")]
            private static extern uint RegisterWindowMessage(string lpString);

            /// <summary>
            /// Stays zero until the registered message arrives; it then holds the message's WParam,
            /// which the tests compare with the host's window handle.
            /// </summary>
            public IntPtr ReceivedFrom = IntPtr.Zero;

            public ScanManagerWindow()
            {
                CreateParams cp = new CreateParams();
                cp.Caption = "WCExpressWnd";
                CreateHandle(cp);
                // A condition that is already true skips Pump's loop and runs a single DoEvents,
                // so the new window is set up before any click.
                Pump(() => true);
            }

            protected override void WndProc(ref Message m)
            {
                // RegisterWindowMessage returns the same id for the same string, so this compares
                // equal to the id the sender registered.
                if (m.Msg == RegisterWindowMessage("WCExpressScanToACT"))
                    ReceivedFrom = m.WParam;
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Calls DoEvents with 20 ms sleeps until the condition holds or 250 rounds pass (about 5
        /// seconds), then once more. It never fails on timeout; the caller's assertion does that.
        /// </summary>
        private static void Pump(Func<bool> in_Until)
        {
            for (int i = 0; i < 250 && !in_Until(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Application.DoEvents();
        }

        /// <summary>
        /// A host with the plug-in loaded, logged on to a copy of the sample database whose
        /// Contacts layout has a WorldCard copy.
        /// </summary>
        private static ActApplication LoggedOnHost(out Plugin out_Plugin, out string out_Pad)
        {
            out_Pad = TestFiles.CopySampleDatabase();
            // Writes the copy's folder into its location attribute before the layout folder is
            // derived from the database.
            Modifier.CheckLocationTag(out_Pad);
            string layouts = TestFiles.LayoutsOf(out_Pad);
            // The copied Contacts layout is the suffixed layout that the detail view is expected
            // to switch to.
            File.Copy(Path.Combine(layouts, "Contacts.cly"), Path.Combine(layouts, "Contacts - WorldCard.cly"));
            ActApplication host = new ActApplication();
            out_Plugin = new Plugin();
            // The plug-in is loaded before LogOn, so it is already attached when the log-on
            // happens.
            out_Plugin.OnLoad(host);
            host.LogOn(out_Pad, "Chris", "");
            return host;
        }

        private static string CurrentLayout(ActApplication in_Host)
        {
            return Path.GetFileName(in_Host.UILayoutDesignerManager.GetCurrentLayout(LayoutType.Detail).fileName);
        }

        private static ToolStripItem Shown(ActApplication in_Host, string in_Urn)
        {
            // Searches top-level strip items and, one level down, the drop-down items of menu
            // items. Returns the first item named with the URN, or null.
            return in_Host.Controls.OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>())
                .SelectMany(i => i is ToolStripMenuItem ? ((ToolStripMenuItem)i).DropDownItems.Cast<ToolStripItem>().Concat(new[] { i }) : new[] { i })
                .FirstOrDefault(i => i.Name == in_Urn);
        }

        [Fact]
        public void LoadAndLogOn_AddsMenuItemAndToolbarButtons()
        {
            Plugin plugin;
            string pad;
            ActApplication host = LoggedOnHost(out plugin, out pad);

            CommandBarCollection bars = host.Explorer.CommandBarCollection;
            CommandBarControl menuItem = bars["Connected Menus"].ControlCollection["act-ui://com.act/application/menu/tools"].SubItems.Single(c => c.Urn == Urn);
            Assert.Equal("Scan Business Cards", menuItem.Text);
            Assert.NotNull(menuItem.Icon);
            Assert.NotNull(bars["Contact Detail Toolbar"].ControlCollection[Urn].Icon);
            Assert.NotNull(bars["Contact List Toolbar"].ControlCollection[Urn].Icon);

            ScanManagerWindow scanManager = new ScanManagerWindow();
            ((ToolStripMenuItem)Shown(host, Urn)).PerformClick();
            Pump(() => scanManager.ReceivedFrom != IntPtr.Zero);
            Assert.Equal(host.Handle, scanManager.ReceivedFrom);
        }

        [Fact]
        public void FirstDetailView_SwitchesToWorldCardLayoutOnce()
        {
            Plugin plugin;
            string pad;
            ActApplication host = LoggedOnHost(out plugin, out pad);
            Assert.Equal("Contacts.cly", CurrentLayout(host));

            // The first detail view switches from Contacts to its suffixed copy.
            host.ShowView(ActApplication.ContactDetailView);
            Assert.Equal("Contacts - WorldCard.cly", CurrentLayout(host));

            LayoutFileInfo chosen = host.UILayoutDesignerManager.GetAvailableLayouts(LayoutType.Detail).First(l => l.fileName.EndsWith("Compact.cly"));
            // A layout chosen afterwards is kept: the next detail view does not switch again.
            host.UILayoutDesignerManager.SetCurrentLayout(chosen);
            host.ShowView(ActApplication.ContactListView);
            host.ShowView(ActApplication.ContactDetailView);
            Assert.Equal("Contacts Compact.cly", CurrentLayout(host));
        }

        [Fact]
        public void ClickScanBusinessCards_SwitchesLayoutAndSignalsScanManager()
        {
            Plugin plugin;
            string pad;
            ActApplication host = LoggedOnHost(out plugin, out pad);
            ScanManagerWindow scanManager = new ScanManagerWindow();
            // From the list view, one toolbar click both selects the suffixed layout and signals
            // the scan manager.
            host.ShowView(ActApplication.ContactListView);

            ((ToolStripButton)Shown(host, Urn)).PerformClick();

            Assert.Equal("Contacts - WorldCard.cly", CurrentLayout(host));
            Pump(() => scanManager.ReceivedFrom != IntPtr.Zero);
            Assert.Equal(host.Handle, scanManager.ReceivedFrom);
        }

        [Fact]
        public void ContactChangesOfWorldCard10_RefreshTheHostsViews()
        {
            Plugin plugin;
            string pad;
            ActApplication host = LoggedOnHost(out plugin, out pad);
            // A second session on the same database adds and saves a contact; the host is expected
            // to refresh exactly once.
            WorldCard10 worldCard = new WorldCard10();
            Assert.True(worldCard.LogOn(pad, "Chris", ""));

            Assert.True(worldCard.AddStringFieldValue((ulong)FieldID.FULLNAME, "Jane Doe"));
            Guid guid;
            Assert.True(worldCard.UpdateNewContact(out guid, true));

            Pump(() => host.RefreshCount > 0);
            Assert.Equal(1, host.RefreshCount);
        }

        [Fact]
        public void ViewChange_PutsBackMissingToolbarButton()
        {
            Plugin plugin;
            string pad;
            ActApplication host = LoggedOnHost(out plugin, out pad);
            CommandBarControlCollection toolbar = host.Explorer.CommandBarCollection["Contact Detail Toolbar"].ControlCollection;
            // Removes the button from the bar so the next view change has to put it back.
            toolbar.Remove(toolbar[Urn]);

            host.ShowView(ActApplication.ContactDetailView);

            Assert.True(toolbar.Contains(Urn));
            Assert.NotNull(Shown(host, Urn));

            // The contact list view leaves the Tools menu with one item.
            host.ShowView(ActApplication.ContactListView);
            CommandBarControl tools = host.Explorer.CommandBarCollection["Connected Menus"].ControlCollection["act-ui://com.act/application/menu/tools"];
            Assert.Single(tools.SubItems, c => c.Urn == Urn);
        }

        [Fact]
        public void LogOff_RemovesItemsAndUnloads()
        {
            Plugin plugin;
            string pad;
            ActApplication host = LoggedOnHost(out plugin, out pad);
            host.ShowView(ActApplication.ContactDetailView);

            // LogOff runs before OnUnLoad. Afterwards no bar and no visible strip may still hold
            // the URN.
            host.LogOff();
            plugin.OnUnLoad();

            CommandBarCollection bars = host.Explorer.CommandBarCollection;
            Assert.False(bars["Connected Menus"].ControlCollection.Contains(Urn));
            Assert.False(bars["Contact Detail Toolbar"].ControlCollection.Contains(Urn));
            Assert.False(bars["Contact List Toolbar"].ControlCollection.Contains(Urn));
            Assert.Null(Shown(host, Urn));
        }
    }
}
