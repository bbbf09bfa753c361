using System;
using System.Text;
using System.Xml;

namespace LayoutModifier
{
    /// <summary>
    /// Builds one layout "Object" element for an Act! contact picture box. Each setter creates its
    /// own "Property" element in the owning document, and GetXmlElement gathers them under the
    /// object.
    /// </summary>
    class XMLPictureBoxControl
    {
        public string Type
        {
            set { m_Type = value; }
        }
        public string Name
        {
            set { m_Name = value; }
        }
        public System.Windows.Forms.BorderStyle BorderStyle
        {
            set 
            {
                // The element exists only once the property is set. Setting the property again
                // replaces the stored element instead of adding a second one.
                this.xeBorderStyle = m_XmlDocument.CreateElement("Property");
                this.xeBorderStyle.SetAttribute("name", "BorderStyle");

                this.xeBorderStyle.InnerText = value.ToString();
            }
        }

        public System.Windows.Forms.PictureBoxSizeMode SizeMode
        {
            set
            {               
                this.xeSizeMode = m_XmlDocument.CreateElement("Property");
                this.xeSizeMode.SetAttribute("name", "SizeMode");

                this.xeSizeMode.InnerText = value.ToString();               
            }
        }

        public System.Drawing.Size Size
        {
            set
            {
                this.xeSize = m_XmlDocument.CreateElement("Property");
                this.xeSize.SetAttribute("name", "Size");

                // Written as "width, height", so a size of 306 by 306 becomes "306, 306".
                this.xeSize.InnerText = string.Format("{0}, {1}", value.Width, value.Height);              
            }
        }

        public System.Drawing.Color BackColor
        {
            set
            {
                this.xeBackColor = m_XmlDocument.CreateElement("Property");
                this.xeBackColor.SetAttribute("name", "BackColor");

                // Color.Name gives the known-color name, such as "Transparent". A color built from
                // ARGB values gives its hex form instead.
                this.xeBackColor.InnerText = value.Name;              
            }
        }

        public int TabIndex
        {
            set
            {
                this.xeTabIndex = m_XmlDocument.CreateElement("Property");
                this.xeTabIndex.SetAttribute("name", "TabIndex");

                this.xeTabIndex.InnerText = value.ToString();               
            }
        }

        public System.Drawing.Point Location
        {
            set
            {
                this.xeLocation = m_XmlDocument.CreateElement("Property");
                this.xeLocation.SetAttribute("name", "Location");

                // Written as "x, y", so the point (640, 30) becomes "640, 30".
                this.xeLocation.InnerText = string.Format("{0}, {1}", value.X, value.Y);               
            }
        }

        public string Value
        {
            set
            {
                this.xeValue = m_XmlDocument.CreateElement("Property");
                this.xeValue.SetAttribute("name", "Value");

                this.xeValue.InnerText = value.ToString();
            }
        }

        public string InputKeys
        {
            set
            {
                this.xeInputKeys = m_XmlDocument.CreateElement("Property");
                this.xeInputKeys.SetAttribute("name", "InputKeys");

                this.xeInputKeys.InnerText = value.ToString();
            }
        }

        public string ContactFieldDescriptor
        {
            set
            {
                // The field descriptor is stored as a nested "Binary" element holding the UTF-8
                // bytes of the string in Base64. For example, "ab" becomes "YWI=".
                XmlElement xeInnerXmlOfContactFieldDescriptor = m_XmlDocument.CreateElement("Binary");
                UTF8Encoding utf8Encoder = new UTF8Encoding();
                Byte[] encodedBytes = utf8Encoder.GetBytes(value.ToCharArray());
                xeInnerXmlOfContactFieldDescriptor.InnerText = Convert.ToBase64String(encodedBytes, 0, encodedBytes.Length);

                this.xeContactFieldDescriptor = m_XmlDocument.CreateElement("Property");
                this.xeContactFieldDescriptor.SetAttribute("name", "FieldDescriptor");
                this.xeContactFieldDescriptor.AppendChild(xeInnerXmlOfContactFieldDescriptor);
            }
        }

        public bool TabStop
        {
            set
            {
                this.xeTabStop = m_XmlDocument.CreateElement("Property");
                this.xeTabStop.SetAttribute("name", "TabStop");

                // Written out so the layout gets the capitalised "True" or "False".
                this.xeTabStop.InnerText = (value == true) ? "True" : "False";
            }
        }

        XmlDocument m_XmlDocument;
        XmlElement xePictureBoxControl;

        public XMLPictureBoxControl(XmlDocument in_XmlDocument)
        {
            this.m_XmlDocument = in_XmlDocument;
            // The element is created by the supplied document, so it can be inserted into that
            // same document without importing it.
            this.xePictureBoxControl = in_XmlDocument.CreateElement("Object");
        }

        /// <summary>
        /// All ten properties and Name must be set before this is called. Children are appended in
        /// the fixed order below, whatever order the setters ran in.
        /// </summary>
        public XmlElement GetXmlElement()
        {
            this.xePictureBoxControl.SetAttribute("type", this.m_Type);
            this.xePictureBoxControl.SetAttribute("name", this.m_Name);

            this.xePictureBoxControl.AppendChild(xeBackColor);
            this.xePictureBoxControl.AppendChild(xeContactFieldDescriptor);
            this.xePictureBoxControl.AppendChild(xeTabIndex);
            this.xePictureBoxControl.AppendChild(xeValue);
            this.xePictureBoxControl.AppendChild(xeSizeMode);
            this.xePictureBoxControl.AppendChild(xeInputKeys);
            this.xePictureBoxControl.AppendChild(xeSize);
            this.xePictureBoxControl.AppendChild(xeLocation);
            this.xePictureBoxControl.AppendChild(xeTabStop);
            this.xePictureBoxControl.AppendChild(xeBorderStyle);

            return this.xePictureBoxControl;
        }

        /// <summary>
        /// Type defaults to the Act! contact picture box class. Name has no default.
        /// </summary>
        private string m_Type = "Act.Framework.ComponentModel.ContactPictureBox, Act.Framework.ComponentModel";
        private string m_Name;

        XmlElement xeBorderStyle;
        XmlElement xeSizeMode;
        XmlElement xeSize;
        XmlElement xeBackColor;
        XmlElement xeTabIndex;
        XmlElement xeLocation;
        XmlElement xeContactFieldDescriptor;
        XmlElement xeTabStop;
        XmlElement xeValue;
        XmlElement xeInputKeys;
    }
}
