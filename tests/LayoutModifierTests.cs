/*
 * Checks the layout modifier against a fresh copy of the sample database. Modify copies a contact
 * layout under a name with a suffix added and puts a picture tab into the copy. It declines when
 * the layout has no tab panel, and writes nothing when the target is already tagged in the lists
 * passed to it. The other tests check the static helpers: one lists a database's layouts, two
 * detect or find suffixed layout names, and one writes the database file's location attribute.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using LayoutModifier;
using Xunit;

namespace Tests
{
    public class LayoutModifierTests
    {
        /// <summary>
        /// Sets the three field names that Modify stores, base64-encoded, in the FieldDescriptor of
        /// the logo, back side and front side controls on the new tab.
        /// </summary>
        private static Modifier NewModifier()
        {
            Modifier modifier = new Modifier();
            modifier.FieldName_NameCardFront = "TBL_CONTACT.CUST_FRONT";
            modifier.FieldName_NameCardBack = "TBL_CONTACT.CUST_BACK";
            modifier.FieldName_Logo = "TBL_CONTACT.CUST_LOGO";
            return modifier;
        }

        /// <summary>
        /// Undoes the Binary node's encoding: its text is base64 of UTF-8 bytes, so this gives back
        /// the stored field name.
        /// </summary>
        private static string Decode(XmlNode in_Binary)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(in_Binary.InnerText));
        }

        [Fact]
        public void Modify_AddsPictureTabToCopyOfLayout()
        {
            string layouts = TestFiles.LayoutsOf(TestFiles.CopySampleDatabase());
            string source = Path.Combine(layouts, "Contacts.cly");
            string target;

            // The path and flag arrays are empty and the count is 0, so no entry can match the
            // target and Modify writes the copy.
            Assert.True(NewModifier().Modify(source, layouts, out target, "WorldCard", new string[0], new bool[0], 0));

            // The copy's name is the source name plus " - " and the tab name, both in the file
            // name and in the root's name attribute.
            Assert.True(File.Exists(Path.Combine(layouts, "Contacts - WorldCard.cly")));
            XmlDocument copy = new XmlDocument();
            copy.Load(Path.Combine(layouts, "Contacts - WorldCard.cly"));
            Assert.Equal("Contacts - WorldCard", copy.DocumentElement.GetAttribute("name"));
            XmlNode tabs = copy.SelectSingleNode("/Layout/Object[@name='Layout']/Object[@name='PanelTabs']/Object[@name='Tabs']");
            XmlNode tab = tabs.SelectSingleNode("Object[@name='tabPicture']");
            // The new tab must sit directly after the personal tab, so the test compares that
            // tab's NextSibling with the new tab by identity.
            Assert.Same(tab, tabs.SelectSingleNode("Object[@name='tabPersonal']").NextSibling);
            Assert.Equal("Act.UI.Designer.Controls.TabPage, Act.UI.Designer.Controls", ((XmlElement)tab).GetAttribute("type"));
            Assert.Equal("WorldCard", tab.SelectSingleNode("Property[@name='Text']").InnerText);
            Assert.Equal(new[] { "Logo", "Back side", "Front side" },
                tab.SelectNodes("Object/Property[@name='Text']").Cast<XmlNode>().Select(n => n.InnerText));
            // The decoded field names follow the same document order as the control texts above:
            // logo, back, front.
            Assert.Equal(new[] { "TBL_CONTACT.CUST_LOGO", "TBL_CONTACT.CUST_BACK", "TBL_CONTACT.CUST_FRONT" },
                tab.SelectNodes("Object/Property[@name='FieldDescriptor']/Binary").Cast<XmlNode>().Select(Decode));
            // The source stays as it was.
            XmlDocument original = new XmlDocument();
            original.Load(source);
            Assert.Null(original.SelectSingleNode("//Object[@name='tabPicture']"));
        }

        [Fact]
        public void Modify_LayoutWithoutTabsIsRefused()
        {
            string folder = TestFiles.NewFolder();
            string source = Path.Combine(folder, "Plain.cly");
            // The root has a Layout object but no PanelTabs/Tabs path, so Modify has nowhere to
            // insert the tab.
            File.WriteAllText(source, "<Layout type=\"contact\" version=\"7.0\" name=\"Plain\"><Object type=\"x\" name=\"Layout\" /></Layout>");
            string target;

            // A refusal returns false and leaves no copy on disk.
            Assert.False(NewModifier().Modify(source, folder, out target, "WorldCard", new string[0], new bool[0], 0));
            Assert.False(File.Exists(Path.Combine(folder, "Plain - WorldCard.cly")));
        }

        [Fact]
        public void Modify_TaggedTargetIsLeftAlone()
        {
            string layouts = TestFiles.LayoutsOf(TestFiles.CopySampleDatabase());
            string source = Path.Combine(layouts, "Contacts.cly");
            string target;
            string expected = layouts + "\\Contacts - WorldCard.cly";

            // The tag list holds the target path in lower case, so the match ignores case. A
            // matching entry flagged true makes Modify succeed and return the path without writing
            // the file.
            Assert.True(NewModifier().Modify(source, layouts, out target, "WorldCard", new[] { expected.ToLower() }, new[] { true }, 1));
            Assert.Equal(expected, target);
            Assert.False(File.Exists(Path.Combine(layouts, "Contacts - WorldCard.cly")));
        }

        [Fact]
        public void GetLayouts_ListsLayoutsOfPadLocation()
        {
            string pad = TestFiles.CopySampleDatabase();
            XmlDocument doc = new XmlDocument();
            doc.Load(pad);
            // The location attribute is pointed at the copy's own folder, so GetLayouts looks in
            // that copy and not in the database's usual place.
            doc.DocumentElement.SetAttribute("location", Path.GetDirectoryName(pad));
            doc.Save(pad);

            string[] layouts = Modifier.GetLayouts(pad);

            // The names are sorted ordinally because the order that GetLayouts returns is not
            // relied on. Exactly the two sample layouts must come back.
            Assert.Equal(new[] { "Contacts Compact.cly", "Contacts.cly" }, layouts.Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            // A database path that does not exist gives null, not an empty array.
            Assert.Null(Modifier.GetLayouts(Path.Combine(TestFiles.NewFolder(), "Missing.pad")));
        }

        [Fact]
        public void WorldCardLayoutNames()
        {
            string layouts = TestFiles.LayoutsOf(TestFiles.CopySampleDatabase());
            // Only the Contacts layout gets a suffixed copy, so the path check returns true for
            // Contacts and false for the compact layout.
            File.WriteAllText(Path.Combine(layouts, "Contacts - WorldCard.cly"), "<Layout />");

            // The suffix check ignores case: a lower-case suffix still matches.
            Assert.True(Modifier.HasWorldCardLayout("Contacts - worldcard.cly", "WorldCard"));
            Assert.False(Modifier.HasWorldCardLayout("Contacts.cly", "WorldCard"));
            Assert.True(Modifier.CreateWorldCardLayoutPath(Path.Combine(layouts, "Contacts.cly"), "WorldCard"));
            Assert.False(Modifier.CreateWorldCardLayoutPath(Path.Combine(layouts, "Contacts Compact.cly"), "WorldCard"));
        }

        [Fact]
        public void CheckLocationTag_RewritesMovedLocationOnly()
        {
            string pad = TestFiles.CopySampleDatabase();

            // The first call on a fresh copy writes the file's folder into the location attribute.
            Assert.True(Modifier.CheckLocationTag(pad));
            XmlDocument doc = new XmlDocument();
            doc.Load(pad);
            Assert.Equal(Path.GetDirectoryName(pad), doc.DocumentElement.GetAttribute("location"));

            DateTime written = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Setting a known write time shows whether the second call saves the file again.
            File.SetLastWriteTimeUtc(pad, written);
            Assert.True(Modifier.CheckLocationTag(pad));
            // An unchanged write time proves that a location which already matches the folder is
            // not rewritten.
            Assert.Equal(written, File.GetLastWriteTimeUtc(pad));
        }
    }
}
