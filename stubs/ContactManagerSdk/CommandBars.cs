// Stand-in for the contact manager's SDK: the host's menus and toolbars (command bars), whose
// controls are found by URN.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Act.UI.Core
{
    public class CommandBarControl
    {
        public enum ItemDisplayStyle
        {
            Text,
            Picture,
            Icon
        }

        private List<CommandBarControl> m_SubItems = new List<CommandBarControl>();

        public CommandBarControl(string text, string toolTip, string help, string urn, Icon icon, ItemDisplayStyle displayStyle, bool visible)
        {
            Text = text;
            ToolTip = toolTip;
            Urn = urn;
            Icon = icon;
            DisplayStyle = displayStyle;
            Visible = visible;
        }

        public string Text { get; private set; }
        public string ToolTip { get; private set; }
        public string Urn { get; private set; }
        public Icon Icon { get; private set; }
        public ItemDisplayStyle DisplayStyle { get; private set; }
        public bool Visible { get; private set; }

        public IList<CommandBarControl> SubItems
        {
            get { return m_SubItems.AsReadOnly(); }
        }

        /// <summary>
        /// An item is added even when another has its URN, so adding one twice shows it twice.
        /// </summary>
        public void AddSubItem(CommandBarControl item)
        {
            m_SubItems.Add(item);
        }

        public void RemoveSubItem(CommandBarControl item)
        {
            m_SubItems.Remove(item);
        }

        internal CommandBarControl Find(string urn)
        {
            if (Urn == urn)
                return this;
            foreach (CommandBarControl item in m_SubItems)
            {
                CommandBarControl found = item.Find(urn);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        public CommandBarButton(string text, string toolTip, string help, string urn, Icon icon, ItemDisplayStyle displayStyle, bool visible)
            : base(text, toolTip, help, urn, icon, displayStyle, visible)
        {
        }
    }

    public class CommandBarControlCollection : List<CommandBarControl>
    {
        /// <summary>
        /// The control with this URN, sub-items included, or null.
        /// </summary>
        public CommandBarControl this[string urn]
        {
            get
            {
                foreach (CommandBarControl control in this)
                {
                    CommandBarControl found = control.Find(urn);
                    if (found != null)
                        return found;
                }
                return null;
            }
        }

        public bool Contains(string urn)
        {
            return this[urn] != null;
        }

        /// <summary>
        /// URNs are unique in a bar: a control with the URN of another replaces it.
        /// </summary>
        public new void Add(CommandBarControl control)
        {
            RemoveAll(c => c.Urn == control.Urn);
            base.Add(control);
        }
    }

    public class CommandBar
    {
        internal CommandBar(string name)
        {
            Name = name;
            ControlCollection = new CommandBarControlCollection();
        }

        public string Name { get; private set; }
        public CommandBarControlCollection ControlCollection { get; private set; }
    }

    public class CommandBarCollection
    {
        private List<CommandBar> m_Bars = new List<CommandBar>();

        internal CommandBarCollection(params string[] names)
        {
            foreach (string name in names)
                m_Bars.Add(new CommandBar(name));
        }

        public CommandBar this[string name]
        {
            get { return m_Bars.Find(b => b.Name == name); }
        }
    }
}
