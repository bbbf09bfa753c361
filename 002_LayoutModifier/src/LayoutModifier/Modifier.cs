using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using ACT12Addin;

namespace LayoutModifier
{
    /// <summary>
    /// This class offers methods to insert controls into a CLY(XML format) file.
    /// </summary>
    public class Modifier
    {
        /// <summary>
        /// Field names for the three picture boxes. Each becomes a FieldDescriptor, so all three
        /// must be set before Modify.
        /// </summary>
        private string m_FieldName_Logo;
        private string m_FieldName_NameCardFront;
        private string m_FieldName_NameCardBack;
        private util logUtil;

        public string FieldName_Logo
        {
            set { m_FieldName_Logo = value; }
        }

        public string FieldName_NameCardFront
        {
            set { m_FieldName_NameCardFront = value; }
        }

        public string FieldName_NameCardBack
        {
            set { m_FieldName_NameCardBack = value; }
        }

        public Modifier()
        {
            logUtil = new util();
        }

        /// <summary>
        /// The element name is compared case-sensitively and attribute values case-insensitively.
        /// Only nodes whose name matches must carry both attributes, because the name test returns
        /// first.
        /// </summary>
        private bool CheckValues(XmlNode in_Node,
                                 string in_Name,
                                 string in_Attribute1,
                                 string in_Value1,
                                 string in_Attribute2,
                                 string in_Value2)
        {
            if (string.Compare(in_Node.Name, in_Name) != 0)
                return false;

            if (string.Compare(in_Node.Attributes[in_Attribute1].Value, in_Value1, true) != 0)
                return false;

            if (string.Compare(in_Node.Attributes[in_Attribute2].Value, in_Value2, true) != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the first matching node. A null list, an empty list or no match gives null.
        /// </summary>
        private XmlNode GetChildNode(XmlNodeList in_NodeList, string in_Name, string in_Attribute1, string in_Value1, string in_Attribute2, string in_Value2)
        {
            if (in_NodeList == null)
                return null;

            if (in_NodeList.Count <= 0)
                return null;

            foreach (XmlNode item in in_NodeList)
            {
                if (CheckValues(item, in_Name, in_Attribute1, in_Value1, in_Attribute2, in_Value2) == true)
                    return item;
            }

            return null;
        }

        private bool CheckValues(XmlNode in_Node,
                                 string in_Name,
                                 string in_Attribute1,
                                 string in_Value1)
        {
            if (string.Compare(in_Node.Name, in_Name) != 0)
                return false;

            if (string.Compare(in_Node.Attributes[in_Attribute1].Value, in_Value1, true) != 0)
                return false;

            return true;
        }

        private XmlNode GetChildNode(XmlNodeList in_NodeList, string in_Name, string in_Attribute1, string in_Value1)
        {
            if (in_NodeList == null)
                return null;

            if (in_NodeList.Count <= 0)
                return null;

            foreach (XmlNode item in in_NodeList)
            {
                if (CheckValues(item, in_Name, in_Attribute1, in_Value1) == true)
                    return item;
            }

            return null;
        }

        //An auxiliary function to get right location to insert new controls.
        private void GetInsertLocation(XmlNode in_RootNode, out XmlNode out_ParentNode, out XmlNode out_PreviousNode, out XmlNode out_NextNode)
        {
            //Initialize
            out_ParentNode = null;
            out_PreviousNode = null;
            out_NextNode = null;

            //Check if root node is matched, if not, return directly.
            if (CheckValues(in_RootNode, "Layout", "type", "contact", "version", "7.0") == false)
                return;

            //Go to Layout node and look for PanelTabs node
            XmlNode layoutNode = GetChildNode(in_RootNode.ChildNodes, "Object", "name", "Layout");
            if (layoutNode == null)
                return;

            XmlNode panelTabsNode = GetChildNode(layoutNode.ChildNodes, "Object", "name", "PanelTabs");
            if (panelTabsNode == null)
                return;

            //Go to PanelTabs node and look for Tabs node
            XmlNode tabsNode = GetChildNode(panelTabsNode.ChildNodes, "Object", "name", "Tabs");
            if (tabsNode == null)
                return;

            //All nodes are ready, now start to find the insert location
            XmlNode previousNode = null;
            XmlNode nextNode = null;
            // The new tab goes just before the first Property child of Tabs. previousNode is the
            // last node before that point. It stays null if the first child is already a Property,
            // and nextNode stays null if there is no Property at all.
            foreach (XmlNode item in tabsNode.ChildNodes)
            {
                if (string.Compare(item.Name, "Property", true) == 0)
                {
                    nextNode = item;
                    break;
                }

                previousNode = item;
            }

            // Once Tabs is found, the parent is always set. Previous or next may still be null,
            // which Modify treats as failure.
            out_NextNode = nextNode;
            out_PreviousNode = previousNode;
            out_ParentNode = tabsNode;
        }

        /// <summary>
        /// If the stored name has a directory, that directory is kept and the new file name is
        /// appended with its extension. A bare name becomes the new base name. For example,
        /// "D:\a\Basic.cly" becomes "D:\a\Basic - Card.cly", while "Basic" becomes "Basic - Card".
        /// </summary>
        private string GetNewLayoutName(string in_LayoutName, string in_NewFileName)
        {
            System.Text.StringBuilder nameBuilder = new System.Text.StringBuilder();
            int pos = in_LayoutName.LastIndexOf('\\');
            if (pos == -1)//this is only file name
            {
                nameBuilder.Append(Path.GetFileNameWithoutExtension(in_NewFileName));//File name without extension
            }
            else
            {
                nameBuilder.Append(in_LayoutName.Remove(pos + 1));//copy original directory of file name
                nameBuilder.Append(Path.GetFileName(in_NewFileName));//Add new file name
            }
            return nameBuilder.ToString();
        }
        //Get target output path from source path and product name
        private string GetOutputPath(string in_SourcePath, string in_TargetDirectory, string in_ProductName)
        {
            System.Text.StringBuilder targetPath = new System.Text.StringBuilder();

            if (Directory.Exists(in_TargetDirectory) == false)
                throw new ArgumentException("Target directory doesn't exist.", "in_TargetDirectory");

            targetPath.Append(in_TargetDirectory);
            if (in_TargetDirectory.EndsWith("\\") == false)
                targetPath.Append('\\');

            targetPath.Append(Path.GetFileNameWithoutExtension(in_SourcePath));
            targetPath.Append(" - ");
            targetPath.Append(in_ProductName);
            targetPath.Append(Path.GetExtension(in_SourcePath));

            return targetPath.ToString();
        }

        //Modify layout function
        public bool Modify(string in_SourcePath, string in_TargetDirectory, out string out_TargetPath, string in_ProductName, string[] allFile, Boolean[] allTag, int nCount)
        {
            try
            {
                //Initialize value and get target file name
                out_TargetPath = GetOutputPath(in_SourcePath, in_TargetDirectory, in_ProductName);

                //Check if target file has wc tag
                for (int i = 0; i < nCount; i++)
                {
                    // Paths are compared case-insensitively but otherwise character for character.
                    if (allFile[i].ToUpper().CompareTo(out_TargetPath.ToUpper()) == 0 && allTag[i] == true)
                    {
                        return true;
                    }
                }
                //Check if target file has existed, if so, delete it.
                if (File.Exists(out_TargetPath))
                {
                    // An existing target without the tag is replaced. It is deleted before the
                    // source loads, so a load failure leaves no target file.
                    File.Delete(out_TargetPath);
                }

                //Load source xml file
                XmlDocument document = new XmlDocument();
                // A null resolver stops the loader from fetching external DTDs or entities
                // referenced by the file.
                document.XmlResolver = null;
                document.Load(in_SourcePath);

                //Get the right location to insert our controls.
                XmlNode rootNode = document.DocumentElement;

                XmlNode parentNode;
                XmlNode previousNode;
                XmlNode nextNode;

                GetInsertLocation(rootNode,
                                  out parentNode,
                                  out previousNode,
                                  out nextNode);
                if (parentNode == null ||
                    previousNode == null ||
                    nextNode == null)
                    return false;

                //Prepare data of controls which need to be inserted
                //All the following controls will be placed in a XcTab control which allow user to switch different contact information.

                rootNode.Attributes["name"].InnerText = GetNewLayoutName(rootNode.Attributes["name"].Value, out_TargetPath);

                //XcTab Control
                logUtil.WriteLine("xcTab");
                XMLTabControl xePictureTabControl = new XMLTabControl(document);
                // The new tab copies the "type" of the tab before it, so it uses the same tab
                // class as the layout's existing tabs.
                xePictureTabControl.Type = previousNode.Attributes["type"].Value;
                xePictureTabControl.Name = "tabPicture";
                xePictureTabControl.BackColor = SystemColors.Control;
                xePictureTabControl.Text = in_ProductName;
                xePictureTabControl.AutoScroll = true;

                //logo
                logUtil.WriteLine("xcLabel1");
                // Controls sit in three columns: front picture at x 10, back at 325 (10 + 306 +
                // 9), and logo at 640 (325 + 306 + 9). Labels are at y 5 and pictures at y 30.
                XMLLabelControl xeLogoLabelControl = new XMLLabelControl(document);
                xeLogoLabelControl.Name = "New Text4";
                xeLogoLabelControl.TabIndex = 5;
                xeLogoLabelControl.AutoSize = true;
                xeLogoLabelControl.TextAlign = ContentAlignment.MiddleRight;
                xeLogoLabelControl.Size = new Size(28, 18);
                xeLogoLabelControl.Text = "Logo";
                xeLogoLabelControl.Location = new Point(640, 5);

                //logo pic
                XMLPictureBoxControl xeLogoPictureBoxControl = new XMLPictureBoxControl(document);
                xeLogoPictureBoxControl.Name = "New Picture Field3";
                xeLogoPictureBoxControl.BackColor = Color.Transparent;
                xeLogoPictureBoxControl.ContactFieldDescriptor = m_FieldName_Logo;
                xeLogoPictureBoxControl.TabIndex = 4;
                xeLogoPictureBoxControl.Value = "";
                xeLogoPictureBoxControl.InputKeys = "";
                xeLogoPictureBoxControl.SizeMode = PictureBoxSizeMode.Zoom;
                xeLogoPictureBoxControl.Size = new Size(96,96);
                xeLogoPictureBoxControl.Location = new Point(640, 30);
                xeLogoPictureBoxControl.TabStop = false;
                xeLogoPictureBoxControl.BorderStyle = BorderStyle.None;

                //Back side
                XMLLabelControl xeBackLabelControl = new XMLLabelControl(document);
                xeBackLabelControl.Name = "New Text3";
                xeBackLabelControl.TabIndex = 3;
                xeBackLabelControl.AutoSize = true;
                xeBackLabelControl.Size = new Size(50, 18);
                xeBackLabelControl.TextAlign = ContentAlignment.MiddleRight;
                xeBackLabelControl.Text = "Back side"; 
                xeBackLabelControl.Location = new Point(325, 5);
  
                //back pic
                XMLPictureBoxControl xeBackPictureBoxControl = new XMLPictureBoxControl(document);
                xeBackPictureBoxControl.Name = "New Picture Field2";
                xeBackPictureBoxControl.BorderStyle = BorderStyle.None;
                xeBackPictureBoxControl.SizeMode = PictureBoxSizeMode.Zoom;
                xeBackPictureBoxControl.Size = new Size(306, 306);
                xeBackPictureBoxControl.BackColor = Color.Transparent;
                xeBackPictureBoxControl.TabIndex = 2;
                xeBackPictureBoxControl.Location = new Point(325, 30);
                xeBackPictureBoxControl.ContactFieldDescriptor = m_FieldName_NameCardBack;
                xeBackPictureBoxControl.TabStop = false;
                xeBackPictureBoxControl.Value = "";
                xeBackPictureBoxControl.InputKeys = "";

                //Front side
                XMLLabelControl xeFrontLabelControl = new XMLLabelControl(document);
                xeFrontLabelControl.Name = "New Text2";
                xeFrontLabelControl.TabIndex = 1;
                xeFrontLabelControl.AutoSize = true;
                xeFrontLabelControl.Size = new Size(52, 18);
                xeFrontLabelControl.TextAlign = ContentAlignment.MiddleRight;
                xeFrontLabelControl.Text = "Front side"; 
                xeFrontLabelControl.Location = new Point(10, 5);

                //Front pic
                XMLPictureBoxControl xeFrontPictureBoxControl = new XMLPictureBoxControl(document);
                xeFrontPictureBoxControl.Name = "New Picture Field1";
                xeFrontPictureBoxControl.BorderStyle = BorderStyle.None;
                xeFrontPictureBoxControl.SizeMode = PictureBoxSizeMode.Zoom;
                xeFrontPictureBoxControl.Size = new Size(306, 306);
                xeFrontPictureBoxControl.BackColor = Color.Transparent;
                xeFrontPictureBoxControl.TabIndex = 0;
                xeFrontPictureBoxControl.Location = new Point(10, 30);
                xeFrontPictureBoxControl.ContactFieldDescriptor = m_FieldName_NameCardFront;
                xeFrontPictureBoxControl.TabStop = false;
                xeFrontPictureBoxControl.Value = "";
                xeFrontPictureBoxControl.InputKeys = "";


                // TabIndex runs from 0 on the front picture to 5 on the logo label, although the
                // controls are appended in the reverse order.
                xePictureTabControl.AppendControl(xeLogoLabelControl.GetXmlElement());
                xePictureTabControl.AppendControl(xeLogoPictureBoxControl.GetXmlElement());
                xePictureTabControl.AppendControl(xeBackLabelControl.GetXmlElement());
                xePictureTabControl.AppendControl(xeBackPictureBoxControl.GetXmlElement());
                xePictureTabControl.AppendControl(xeFrontLabelControl.GetXmlElement());
                xePictureTabControl.AppendControl(xeFrontPictureBoxControl.GetXmlElement());

                // The tab is inserted before the first Property of Tabs, so it follows the
                // existing tab objects. The file is saved only after the tree is complete.
                parentNode.InsertBefore(xePictureTabControl.GetXmlElement(), nextNode);
                document.Save(out_TargetPath);

                return true;
            }
            catch (Exception ex)
            {
                logUtil.WriteLine("Exception occurs while inserting xml doc: " + ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Returns the .cly files in the database's Layouts folder, or null when the pad file or
        /// folder is missing. The root must carry "name" and "location". For example, location
        /// "C:\DB" and name "Sales" give "C:\DB\Sales-database files\Layouts\".
        /// </summary>
        public static string[] GetLayouts(string in_padPath)
        {
            if (File.Exists(in_padPath) == false)
                return null;

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(in_padPath);

            XmlElement root = document.DocumentElement;

            string databaseName = root.Attributes["name"].Value;
            string databaseLocation = root.Attributes["location"].Value;
            string[] layoutFiles = null;

            if (databaseLocation.Length > 0)//we can comfirm the layout location, just get the layout data out of it.
            {
                System.Text.StringBuilder databaseFolder = new System.Text.StringBuilder();
                databaseFolder.Append(databaseLocation);
                if (databaseLocation.EndsWith("\\") == false)
                    databaseFolder.Append('\\');
                databaseFolder.Append(databaseName);
                databaseFolder.Append("-database files\\Layouts\\");

                string layoutFolder = databaseFolder.ToString();

                if (Directory.Exists(layoutFolder) == true)
                {
                    layoutFiles = Directory.GetFiles(layoutFolder, "*.cly", SearchOption.TopDirectoryOnly);
                }
            }
            else//the database is an Act demo, location is blank, so we need get the layout folder from known folders.
            {
                int nDemoYear = 0;
                // Accepts "act", then one to four digits, then "demo", ignoring case. For example,
                // "Act2010Demo" is trimmed to "2010Demo" and then to "2010".
                System.Text.RegularExpressions.Regex rxDatabaseFormat = new System.Text.RegularExpressions.Regex(@"^act[0-9]?[0-9]?[0-9]?[0-9]demo$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (rxDatabaseFormat.IsMatch(databaseName) == true)
                {
                    string yearPart = databaseName.Remove(0, 3);//delete act
                    yearPart = yearPart.Remove(yearPart.Length - 4);//delete demo

                    nDemoYear = Convert.ToInt32(yearPart);
                    // With at most four digits the value is 0 to 9999, so this rejects only 0.
                    if (nDemoYear < 1 || nDemoYear > 9999)//the year string is wrong
                        nDemoYear = 0;
                }

                int nActVersion = 0;
                // Demo year 2010 maps to version 12 in the folder name. Any other year is also
                // used as the version number.
                if (nDemoYear == 2010)
                    nActVersion = 12;
                else nActVersion = nDemoYear;

                if (nDemoYear > 0)
                {
                    // Uses the parent of the common application data folder. "Documents" is tried
                    // before "Shared Documents".
                    System.IO.DirectoryInfo di = System.IO.Directory.GetParent(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData));
                    System.Text.StringBuilder databaseFile = new System.Text.StringBuilder();
                    databaseFile.Append(di.FullName);
                    if (di.FullName.EndsWith("\\") == false)
                        databaseFile.Append('\\');

                    if (Directory.Exists(databaseFile.ToString() + "Documents\\") == true)
                    {
                        databaseFile.Append(string.Format("Documents\\ACT\\ACT for Windows {0}\\Databases\\Act{1}Demo-database files\\Layouts\\", nActVersion, nDemoYear));
                    }
                    else if (Directory.Exists(databaseFile.ToString() + "Shared Documents\\") == true)
                    {
                        databaseFile.Append(string.Format("Shared Documents\\ACT\\ACT for Windows {0}\\Databases\\Act{1}Demo-database files\\Layouts\\", nActVersion, nDemoYear));
                    }
                    else
                    {
                        // Neither documents folder exists, so there is no demo layout folder.
                        databaseFile.Length = 0;
                    }

                    string layoutFolder = databaseFile.ToString();
                    if (Directory.Exists(layoutFolder) == true)
                    {
                        layoutFiles = Directory.GetFiles(layoutFolder, "*.cly", SearchOption.TopDirectoryOnly);
                    }
                }
            }

            return layoutFiles;
        }

        /// <summary>
        /// True when the base name ends with the product name, ignoring case. For example, "Basic -
        /// Card.cly" matches "Card".
        /// </summary>
        public static bool HasWorldCardLayout(string in_Path, string in_ProductName)
        {
            string layoutBaseName = Path.GetFileNameWithoutExtension(in_Path);
            return (layoutBaseName.EndsWith(in_ProductName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// True when "&lt;base&gt; - &lt;product&gt;&lt;ext&gt;" exists beside the given file,
        /// following the same naming as GetOutputPath.
        /// </summary>
        public static bool CreateWorldCardLayoutPath(string in_Path, string in_ProductName)
        {
            //Check whether a WorldCard version of the selected layout exists.
            string sourcePath = Path.GetDirectoryName(in_Path);
            System.Text.StringBuilder displayName = new System.Text.StringBuilder();
            displayName.Append(sourcePath);
            if (sourcePath.EndsWith("\\") == false)
                displayName.Append('\\');

            displayName.Append(Path.GetFileNameWithoutExtension(in_Path));
            displayName.Append(" - ");
            displayName.Append(in_ProductName);
            displayName.Append(Path.GetExtension(in_Path));

            return File.Exists(displayName.ToString());
        }

        /// <summary>
        /// For a pad file on host "." with a stored location, rewrites that location to the pad
        /// file's folder when the two differ, ignoring case, and saves the pad file. Returns true
        /// in every branch, so only an exception signals failure. The root must carry "name",
        /// "host" and "location".
        /// </summary>
        public static bool CheckLocationTag(string in_padPath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(in_padPath);
                XmlElement root = doc.DocumentElement;

                string dbName = root.Attributes["name"].Value;
                string dbHostName = root.Attributes["host"].Value;
                string dbLocation = root.Attributes["location"].Value;


                if (string.Compare(dbHostName, ".") == 0 &&
                    dbLocation.Length > 0)//have the value
                {
                    // GetParent gives the folder without a trailing backslash. For example,
                    // "C:\DB\Sales.pad" gives "C:\DB", so a stored "C:\DB\" counts as different
                    // and is rewritten.
                    System.IO.DirectoryInfo padPathInfo = Directory.GetParent(in_padPath);
                    string locationFromPadPath = padPathInfo.ToString();
                    if (string.Compare(locationFromPadPath, dbLocation, true) == 0)//the parent folder of pad file is the same as the database location
                    {
                        return true;
                    }
                    else//different, this indicate that the user move his database, and the location value wasn't changed.
                    {
                        root.Attributes["location"].Value = locationFromPadPath;//set location to the parent folder of .pad file
                        doc.Save(in_padPath);

                        return true;
                    }
                }
                else if (string.Compare(dbHostName, "(local)", true) == 0 &&
                         dbLocation.Length == 0)
                {
                    return true;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
