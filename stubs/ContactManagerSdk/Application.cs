// Stand-in for the contact manager's SDK: the host's application window, its views, its
// commands and its layouts, as far as a plug-in reaches them. The window shows the menus and the
// current view's toolbar as real controls, the current view and layout, and how often the views
// were refreshed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Act.Framework;
using Act.UI.Core;
using Act.UI.Designer.Layout;
using Act.UI.LayoutDesigner;

namespace Act.UI
{
    public interface IPlugin
    {
        void OnLoad(ActApplication actApplication);
        void OnUnLoad();
    }

    public interface IView
    {
        CommandBar[] GetCommandBarCollection();
    }

    public delegate void CommandHandler(string urn);

    public enum RegisterType
    {
        Handler
    }

    public class ViewEventArgs : EventArgs
    {
    }

    public delegate void ViewEventHandler(object sender, ViewEventArgs e);

    public class ActExplorer
    {
        internal ActExplorer(CommandBarCollection commandBars)
        {
            CommandBarCollection = commandBars;
        }

        public CommandBarCollection CommandBarCollection { get; private set; }
    }

    /// <summary>
    /// A contact view's command bars: the host's general toolbar, then the view's own.
    /// </summary>
    internal class ContactView : IView
    {
        private CommandBar[] m_Toolbars;

        public ContactView(params CommandBar[] toolbars)
        {
            m_Toolbars = toolbars;
        }

        public CommandBar[] GetCommandBarCollection()
        {
            return m_Toolbars;
        }
    }

    public class ActApplication : Form
    {
        public const string ContactDetailView = "Act.UI.IContactDetailView";
        public const string ContactListView = "Act.UI.IContactListView";
        private const string MenuUrn = "act-ui://com.act/application/menu/";

        private Dictionary<string, CommandHandler> m_Commands = new Dictionary<string, CommandHandler>();
        private Dictionary<string, IView> m_Views = new Dictionary<string, IView>();
        private MenuStrip m_Menu = new MenuStrip();
        private ToolStrip m_Toolbar = new ToolStrip();
        private Label m_Status = new Label();

        public ActApplication()
        {
            Text = "Contact manager (stand-in)";
            Size = new Size(640, 360);
            m_Status.Dock = DockStyle.Fill;
            m_Status.Padding = new Padding(12);
            Controls.Add(m_Status);
            Controls.Add(m_Toolbar);
            Controls.Add(m_Menu);
            MainMenuStrip = m_Menu;

            ActFramework = new ActFramework();
            Explorer = new ActExplorer(new CommandBarCollection("Connected Menus", "ACT! Toolbar", "Contact Detail Toolbar", "Contact List Toolbar"));
            CommandBarCollection bars = Explorer.CommandBarCollection;
            m_Views.Add(ContactDetailView, new ContactView(bars["ACT! Toolbar"], bars["Contact Detail Toolbar"]));
            m_Views.Add(ContactListView, new ContactView(bars["ACT! Toolbar"], bars["Contact List Toolbar"]));

            CommandBarControlCollection menus = bars["Connected Menus"].ControlCollection;
            menus.Add(new CommandBarControl("File", null, null, MenuUrn + "file", null, CommandBarControl.ItemDisplayStyle.Text, true));
            menus.Add(new CommandBarControl("View", null, null, MenuUrn + "view", null, CommandBarControl.ItemDisplayStyle.Text, true));
            menus.Add(new CommandBarControl("Tools", null, null, MenuUrn + "tools", null, CommandBarControl.ItemDisplayStyle.Text, true));
            AddHostCommand(menus[MenuUrn + "file"], "Exit", "exit", delegate { Close(); });
            AddHostCommand(menus[MenuUrn + "view"], "Contact Detail", "contactdetail", delegate { ShowView(ContactDetailView); });
            AddHostCommand(menus[MenuUrn + "view"], "Contact List", "contactlist", delegate { ShowView(ContactListView); });
            UpdateWindow();
        }

        private void AddHostCommand(CommandBarControl menu, string text, string name, CommandHandler handler)
        {
            string urn = menu.Urn + "/" + name;
            menu.AddSubItem(new CommandBarButton(text, text, null, urn, null, CommandBarControl.ItemDisplayStyle.Text, true));
            RegisterCommand(urn, handler, RegisterType.Handler);
        }

        public event EventHandler AfterLogon;
        public event EventHandler BeforeLogoff;
        public event ViewEventHandler ViewLoaded;
        public event EventHandler CurrentViewChanged;

        public ActFramework ActFramework { get; private set; }
        public ActExplorer Explorer { get; private set; }
        public UILayoutDesignerManager UILayoutDesignerManager { get; private set; }
        public string CurrentViewName { get; private set; }
        /// <summary>
        /// How often RefreshLoadedViews was called.
        /// </summary>
        public int RefreshCount { get; private set; }

        public IView CurrentView
        {
            get { return CurrentViewName == null ? null : m_Views[CurrentViewName]; }
        }

        public void RegisterCommand(string urn, CommandHandler handler, RegisterType registerType)
        {
            m_Commands[urn] = handler;
        }

        public void RevokeCommand(string urn)
        {
            m_Commands.Remove(urn);
        }

        /// <summary>
        /// Runs the command registered for a control's URN, as a click on the control does.
        /// </summary>
        public void RunCommand(string urn)
        {
            CommandHandler handler;
            if (m_Commands.TryGetValue(urn, out handler))
                handler(urn);
            // The menus are built again once the click that ran the command is over.
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke((MethodInvoker)UpdateWindow);
        }

        public void RefreshLoadedViews()
        {
            RefreshCount++;
            UpdateWindow();
        }

        /// <summary>
        /// The host logs on to a database and tells the plug-ins.
        /// </summary>
        public void LogOn(string padFile, string userName, string password)
        {
            ActFramework.LogOn(padFile, userName, password);
            UILayoutDesignerManager = new UILayoutDesignerManager(ActFramework.LoggedOnDatabase.LayoutsFolder, UpdateWindow);
            if (AfterLogon != null)
                AfterLogon(this, EventArgs.Empty);
            UpdateWindow();
        }

        public void LogOff()
        {
            if (BeforeLogoff != null)
                BeforeLogoff(this, EventArgs.Empty);
            ActFramework.LogOff();
            UILayoutDesignerManager = null;
            CurrentViewName = null;
            UpdateWindow();
        }

        /// <summary>
        /// Makes a view the current one and loads it.
        /// </summary>
        public void ShowView(string viewName)
        {
            CurrentViewName = viewName;
            if (CurrentViewChanged != null)
                CurrentViewChanged(this, EventArgs.Empty);
            if (ViewLoaded != null)
                ViewLoaded(this, new ViewEventArgs());
            UpdateWindow();
        }

        private ToolStripItem NewItem(CommandBarControl control, bool isMenu)
        {
            ToolStripItem item = isMenu ? (ToolStripItem)new ToolStripMenuItem(control.Text) : new ToolStripButton(control.Text);
            item.Name = control.Urn;
            item.ToolTipText = control.ToolTip;
            item.Visible = control.Visible;
            if (control.Icon != null)
                item.Image = control.Icon.ToBitmap();
            // The text shows beside a picture too, so that a blank placeholder icon can be seen.
            item.DisplayStyle = control.DisplayStyle == CommandBarControl.ItemDisplayStyle.Text
                ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText;
            string urn = control.Urn;
            item.Click += delegate { RunCommand(urn); };
            foreach (CommandBarControl subItem in control.SubItems)
                ((ToolStripMenuItem)item).DropDownItems.Add(NewItem(subItem, true));
            return item;
        }

        /// <summary>
        /// Shows the command bars as they are now, the current view, layout and refreshes.
        /// </summary>
        private void UpdateWindow()
        {
            if (IsDisposed)
                return;
            m_Menu.Items.Clear();
            foreach (CommandBarControl menu in Explorer.CommandBarCollection["Connected Menus"].ControlCollection)
                m_Menu.Items.Add(NewItem(menu, true));
            m_Toolbar.Items.Clear();
            if (CurrentView != null)
            {
                foreach (CommandBar bar in CurrentView.GetCommandBarCollection())
                {
                    foreach (CommandBarControl button in bar.ControlCollection)
                        m_Toolbar.Items.Add(NewItem(button, false));
                }
            }
            string layout = UILayoutDesignerManager == null ? "(none)"
                : Path.GetFileNameWithoutExtension(UILayoutDesignerManager.GetCurrentLayout(LayoutType.Detail).fileName);
            m_Status.Text = string.Format("View: {0}\nDetail layout: {1}\nViews refreshed: {2} times",
                CurrentViewName ?? "(none)", layout, RefreshCount);
        }
    }
}

namespace Act.UI.Designer.Layout
{
    public enum LayoutType
    {
        Detail
    }

    public class LayoutFileInfo
    {
        public string fileName;
    }
}

namespace Act.UI.LayoutDesigner
{
    /// <summary>
    /// The logged-on database's contact layouts (the .cly files in its Layouts folder); the
    /// first by name is current until another is set.
    /// </summary>
    public class UILayoutDesignerManager
    {
        private string m_Folder;
        private Action m_Changed;
        private LayoutFileInfo m_Current;

        internal UILayoutDesignerManager(string folder, Action changed)
        {
            m_Folder = folder;
            m_Changed = changed;
            LayoutFileInfo[] layouts = GetAvailableLayouts(LayoutType.Detail);
            m_Current = layouts.Length > 0 ? layouts[0] : new LayoutFileInfo { fileName = "" };
        }

        public LayoutFileInfo[] GetAvailableLayouts(LayoutType layoutType)
        {
            if (!Directory.Exists(m_Folder))
                return new LayoutFileInfo[0];
            string[] files = Directory.GetFiles(m_Folder, "*.cly");
            Array.Sort(files, (a, b) => string.CompareOrdinal(Path.GetFileNameWithoutExtension(a), Path.GetFileNameWithoutExtension(b)));
            return Array.ConvertAll(files, f => new LayoutFileInfo { fileName = f });
        }

        public LayoutFileInfo GetCurrentLayout(LayoutType layoutType)
        {
            return m_Current;
        }

        public void SetCurrentLayout(LayoutFileInfo layout)
        {
            m_Current = layout;
            m_Changed();
        }
    }
}
