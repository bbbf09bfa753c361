using System;
using System.Xml;

namespace LayoutModifier
{
    /// <summary>
    /// Builds one layout "Object" element for a tab page. The controls appended to it become its
    /// child objects, and its "Property" children follow them, as in the layout's own tabs.
    /// </summary>
    internal class XMLTabControl
    {
        private XmlDocument m_XmlDocument;
        private XmlElement xeTabControl;

        private string m_Type;
        private string m_Name;

        private XmlElement xeBackColor;
        private XmlElement xeText;
        private XmlElement xeAutoScroll;

        public string Type
        {
            set
            {
                m_Type = value;
            }
        }

        public string Name
        {
            set
            {
                m_Name = value;
            }
        }

        public System.Drawing.Color BackColor
        {
            set
            {
                xeBackColor = m_XmlDocument.CreateElement("Property");
                xeBackColor.SetAttribute("name", "BackColor");
                xeBackColor.InnerText = value.Name;
            }
        }

        public string Text
        {
            set
            {
                xeText = m_XmlDocument.CreateElement("Property");
                xeText.SetAttribute("name", "Text");
                xeText.InnerText = value;
            }
        }

        public bool AutoScroll
        {
            set
            {
                xeAutoScroll = m_XmlDocument.CreateElement("Property");
                xeAutoScroll.SetAttribute("name", "AutoScroll");
                xeAutoScroll.InnerText = (value) ? "True" : "False";
            }
        }

        public XMLTabControl(XmlDocument in_XmlDocument)
        {
            m_XmlDocument = in_XmlDocument;

            xeTabControl = in_XmlDocument.CreateElement("Object");
        }

        public void AppendControl(XmlElement in_Control)
        {
            xeTabControl.AppendChild(in_Control);
        }

        /// <summary>
        /// Type, Name and every property must be set first. The properties are appended after
        /// the controls already added.
        /// </summary>
        public XmlElement GetXmlElement()
        {
            xeTabControl.SetAttribute("type", m_Type);
            xeTabControl.SetAttribute("name", m_Name);

            xeTabControl.AppendChild(xeBackColor);
            xeTabControl.AppendChild(xeText);
            xeTabControl.AppendChild(xeAutoScroll);

            return xeTabControl;
        }
    }
}
