/*
 * Builds the XML description of one label control: an Object element with type and name attributes
 * and one Property child per setting. Each write-only property creates a detached Property element
 * from the shared XmlDocument and keeps it in a field. GetXmlElement then stamps the attributes
 * and appends the stored elements in a fixed order. The returned element is not yet part of the
 * document, so the caller must insert it.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace LayoutModifier
{
    internal class XMLLabelControl
    {
        #region Member Variables...

        // Constructor and Initialization...
        private XmlDocument m_XmlDocument;

        // Member Control Elements...
        private XmlElement xeLabelControl;

        // Member Variables for the following Properties...
        private string m_Name;

        // Properties...
        private XmlElement xeTabIndex;
        /// <summary>
        /// Each field holds the element from the latest set of its property. Setting the property
        /// again replaces it, and the earlier element is never appended.
        /// </summary>
        private XmlElement xeAutoSize;
        private XmlElement xeSize;
        private XmlElement xeTextAlign;
        private XmlElement xeText;
        private XmlElement xeLocation;

        #endregion

        #region Properties...

        /// <summary>
        /// Replaces the default type string held in m_Type below; GetXmlElement writes whatever
        /// value is current at that point.
        /// </summary>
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

        public int TabIndex
        {
            set
            {
                xeTabIndex = m_XmlDocument.CreateElement("Property");
                xeTabIndex.SetAttribute("name", "TabIndex");
                xeTabIndex.InnerText = value.ToString();
            }
        }

        public bool AutoSize
        {
            set
            {
                xeAutoSize = m_XmlDocument.CreateElement("Property");
                xeAutoSize.SetAttribute("name", "AutoSize");
                // Writes True or False with a capital first letter, the same form bool.ToString
                // gives.
                xeAutoSize.InnerText = (value) ? "True" : "False";
            }
        }

        public Size Size
        {
            set
            {
                // Convert size object to a string...
                string sizeString = string.Format("{0}, {1}", value.Width, value.Height);

                // A width of 120 and a height of 20 give the text "120, 20"; Location uses the
                // same comma-and-space form for X and Y.
                xeSize = m_XmlDocument.CreateElement("Property");
                xeSize.SetAttribute("name", "Size");
                xeSize.InnerText = sizeString;
            }
        }

        public ContentAlignment TextAlign
        {
            set
            {
                xeTextAlign = m_XmlDocument.CreateElement("Property");
                xeTextAlign.SetAttribute("name", "TextAlign");
                // Writes the enum member name, so ContentAlignment.MiddleLeft becomes
                // "MiddleLeft".
                xeTextAlign.InnerText = value.ToString();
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

        public Point Location
        {
            set
            {
                // Convert location object to a string...
                string locationString = string.Format("{0}, {1}", value.X, value.Y);

                xeLocation = m_XmlDocument.CreateElement("Property");
                xeLocation.SetAttribute("name", "Location");
                xeLocation.InnerText = locationString;
            }
        }


        #endregion

        // The 'Type' of label...
        string m_Type = "Act.UI.Designer.Controls.Label, Act.UI.Designer.Controls";

        public XMLLabelControl(XmlDocument in_XmlDocument)
        {
            m_XmlDocument = in_XmlDocument;

            // CreateElement only makes a node owned by the document; it is not inserted anywhere.
            xeLabelControl = in_XmlDocument.CreateElement("Object");
        }


        public XmlElement GetXmlElement()
        {
            // Setup the LabelContol element...
            xeLabelControl.SetAttribute("type", m_Type);
            // Attributes are set here rather than in the setters, so Type and Name may be assigned
            // in any order before this call.
            xeLabelControl.SetAttribute("name", m_Name);

            // Append the properties...
            xeLabelControl.AppendChild(xeTabIndex);
            // This order fixes the order of the Property children in the output.
            xeLabelControl.AppendChild(xeAutoSize);
            xeLabelControl.AppendChild(xeSize);
            xeLabelControl.AppendChild(xeTextAlign);
            xeLabelControl.AppendChild(xeText);
            xeLabelControl.AppendChild(xeLocation);

            return xeLabelControl;
        }
    }
}
