/*
 * Builds the XML description of one contact picture box the same way the label builder does.
 * Write-only properties each create a detached Property element from the shared XmlDocument.
 * GetXmlElement wraps the latest ones in an Object element carrying type and name.
 * ContactFieldDescriptor differs: its string is stored as UTF-8 bytes in Base64 inside a nested
 * Binary element, not as plain text. The caller inserts the returned element into the document.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace LayoutModifier
{
    internal class XMLPictureBoxControl
    {
        #region Member Variables...

        // Constructor and Initialization...
        private XmlDocument m_XmlDocument;

        // Member Control Elements...
        private XmlElement xePictureBoxControl;

        // Member Variables for the following Properties...
        private string m_Name;

        // Properties...
        private XmlElement xeBorderStyle;
        /// <summary>
        /// Each field holds the element from the latest assignment of its property. Reassigning
        /// replaces it, and only the current elements are appended.
        /// </summary>
        private XmlElement xeSizeMode;
        private XmlElement xeSize;
        private XmlElement xeBackColor;
        private XmlElement xeTabIndex;
        private XmlElement xeLocation;
        private XmlElement xeContactFieldDescriptor;
        private XmlElement xeTabStop;

        #endregion

        #region Properties...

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

        public BorderStyle BorderStyle
        {
            set
            {
                xeBorderStyle = m_XmlDocument.CreateElement("Property");
                xeBorderStyle.SetAttribute("name", "BorderStyle");
                // Writes the enum member name, so BorderStyle.FixedSingle becomes "FixedSingle";
                // SizeMode below works the same way.
                xeBorderStyle.InnerText = value.ToString();
            }
        }

        public PictureBoxSizeMode SizeMode
        {
            set
            {
                xeSizeMode = m_XmlDocument.CreateElement("Property");
                xeSizeMode.SetAttribute("name", "SizeMode");
                xeSizeMode.InnerText = value.ToString();
            }
        }

        public Size Size
        {
            set
            {
                // Convert size object to a string...
                string sizeString = string.Format("{0}, {1}", value.Width, value.Height);

                xeSize = m_XmlDocument.CreateElement("Property");
                xeSize.SetAttribute("name", "Size");
                xeSize.InnerText = sizeString;
            }
        }

        public Color BackColor
        {
            set
            {
                xeBackColor = m_XmlDocument.CreateElement("Property");
                xeBackColor.SetAttribute("name", "BackColor");
                // Color.Name gives the known colour's name, so Color.Transparent is written as
                // "Transparent".
                xeBackColor.InnerText = value.Name;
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

        public string ContactFieldDescriptor
        {
            set
            {
                // This Binary element becomes the only child of the Property element, so the
                // descriptor travels as element content rather than as the property's own text.
                XmlElement xeBinary = m_XmlDocument.CreateElement("Binary");

                // value must not be null, because ToCharArray is called on it.
                UTF8Encoding utf8Encoder = new UTF8Encoding();

                // Convert string to byte buffer...
                byte[] byteArray = utf8Encoder.GetBytes(value.ToCharArray());

                // Convert byte buffer to base64 string...
                xeBinary.InnerText = Convert.ToBase64String(byteArray, 0, byteArray.Length);

                // For "AB" the UTF-8 bytes 0x41 0x42 encode to "QUI=". Base64 output uses only
                // letters, digits, '+', '/' and '=', so any descriptor text fits as plain XML
                // content.
                xeContactFieldDescriptor = m_XmlDocument.CreateElement("Property");
                xeContactFieldDescriptor.SetAttribute("name", "ContactFieldDescriptor");
                xeContactFieldDescriptor.AppendChild(xeBinary);
            }
        }

        public bool TabStop
        {
            set
            {
                xeTabStop = m_XmlDocument.CreateElement("Property");
                xeTabStop.SetAttribute("name", "TabStop");
                // Written as True or False, like AutoSize in the label builder.
                xeTabStop.InnerText = (value) ? "True" : "False";
            }
        }

        #endregion

        // The 'Type' of picture box...
        string m_Type = "Act.Framework.ComponentModel.ContactPictureBox, Act.Framework.ComponentModel";

        public XMLPictureBoxControl(XmlDocument in_XmlDocument)
        {
            m_XmlDocument = in_XmlDocument;

            xePictureBoxControl = in_XmlDocument.CreateElement("Object");
        }


        public XmlElement GetXmlElement()
        {
            // Setup the PictureBoxControl element...
            xePictureBoxControl.SetAttribute("type", m_Type);
            // Type and Name are applied only here, so their setters may run in any order before
            // this call.
            xePictureBoxControl.SetAttribute("name", m_Name);

            // Append the properties...
            xePictureBoxControl.AppendChild(xeBorderStyle);
            xePictureBoxControl.AppendChild(xeSizeMode);
            xePictureBoxControl.AppendChild(xeSize);
            xePictureBoxControl.AppendChild(xeBackColor);
            xePictureBoxControl.AppendChild(xeTabIndex);
            xePictureBoxControl.AppendChild(xeLocation);
            xePictureBoxControl.AppendChild(xeContactFieldDescriptor);
            xePictureBoxControl.AppendChild(xeTabStop);

            return xePictureBoxControl;
        }
    }
}
