/*
 * Checks the session side of WorldCard10: LogOn against a copy of the sample pad, the MD5 hash it
 * derives, Initialize adding card fields and WorldCard layouts, and LogOff. Results are checked
 * together with the error code the object keeps. SetSubscriber edits the pad between calls to show
 * how Initialize differs for a subscriber database.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using ACT10Addin;
using Act.Framework.Fields;
using Xunit;

namespace Tests
{
    public class WorldCard10LogOnTests
    {
        /// <summary>
        /// The bool from GetErrorCode is ignored; the code starts at 0 and holds whatever the call
        /// writes.
        /// </summary>
        internal static int ErrorCode(WorldCard10 in_WorldCard)
        {
            int code = 0;
            in_WorldCard.GetErrorCode(ref code);
            return code;
        }

        /// <summary>
        /// Display names of Card-typed descriptors, in the order GetFieldDescriptors returns them.
        /// </summary>
        private static string[] CardFields(WorldCard10 in_WorldCard)
        {
            return in_WorldCard.GetFieldDescriptors().Where(f => f.FieldDataType == FieldDataType.Card)
                .Select(f => f.DisplayName).ToArray();
        }

        /// <summary>
        /// Sets the subscriber attribute on the pad's root element and saves in place, so later
        /// LogOn and Initialize calls see it.
        /// </summary>
        private static void SetSubscriber(string in_Pad, bool in_Subscriber)
        {
            XmlDocument pad = new XmlDocument();
            pad.Load(in_Pad);
            pad.DocumentElement.SetAttribute("subscriber", in_Subscriber ? "true" : "false");
            pad.Save(in_Pad);
        }

        [Fact]
        public void LogOn_GivesHashOfPadAndUser()
        {
            string pad = TestFiles.CopySampleDatabase();
            WorldCard10 worldCard = new WorldCard10();

            // The password is not hashed: MD5 runs over the pad path followed by "Chris", encoded
            // with Encoding.Default and written as lowercase hex, so 16 bytes give 32 characters
            // and a length of 32.
            Assert.True(worldCard.LogOn(pad, "Chris", "secret"));

            string hash;
            int length = 0;
            Assert.True(worldCard.GetMD5Hash(out hash, ref length));
            byte[] md5 = MD5.Create().ComputeHash(Encoding.Default.GetBytes(pad + "Chris"));
            Assert.Equal(string.Concat(md5.Select(b => b.ToString("x2"))), hash);
            Assert.Equal(32, length);
        }

        [Fact]
        public void LogOn_MissingPadFailsAfterEarlierLogOn()
        {
            WorldCard10 worldCard = new WorldCard10();
            string hash;
            int length = 0;
            // Before any LogOn there is no hash, and the error code is MSG_GET_CONTACTID_ERROR.
            Assert.False(worldCard.GetMD5Hash(out hash, ref length));
            Assert.Equal((int)ACT9MSG_ErrorCode.MSG_GET_CONTACTID_ERROR, ErrorCode(worldCard));

            string pad = TestFiles.CopySampleDatabase();
            Assert.True(worldCard.LogOn(pad, "Chris", ""));
            // A missing pad fails with MSG_NOT_FOUND_PAD even after an earlier successful LogOn on
            // the same object.
            Assert.False(worldCard.LogOn(Path.Combine(TestFiles.NewFolder(), "Missing.pad"), "Chris", ""));
            Assert.Equal((int)ACT9MSG_ErrorCode.MSG_NOT_FOUND_PAD, ErrorCode(worldCard));
            // Each call gives its own result, not the one left by the call before.
            Assert.True(worldCard.LogOn(pad, "Chris", ""));
        }

        [Fact]
        public void Initialize_AddsCardFieldsAndWorldCardLayoutsOnce()
        {
            string pad = TestFiles.CopySampleDatabase();
            WorldCard10 worldCard = new WorldCard10();
            Assert.True(worldCard.LogOn(pad, "Chris", ""));

            // Initialize adds three Card fields and a "Contacts Compact - WorldCard.cly" layout
            // whose FieldDescriptor entries are base64 of UTF-8 "TBL_CONTACT." plus each card
            // column name, in reverse descriptor order.
            Assert.True(worldCard.Initialize(pad));

            Assert.Equal(new[] { "Name Card-Front", "Name Card-Back", "Logo" }, CardFields(worldCard));
            string layouts = TestFiles.LayoutsOf(pad);
            XmlDocument copy = new XmlDocument();
            copy.Load(Path.Combine(layouts, "Contacts Compact - WorldCard.cly"));
            string[] columns = worldCard.GetFieldDescriptors().Where(f => f.FieldDataType == FieldDataType.Card)
                .Select(f => "TBL_CONTACT." + f.ColumnName).Reverse().ToArray();
            Assert.Equal(columns, copy.SelectNodes("//Property[@name='FieldDescriptor']/Binary").Cast<XmlNode>()
                .Select(n => Encoding.UTF8.GetString(Convert.FromBase64String(n.InnerText))));

            // A second call adds nothing: still three card fields and the same four layout files.
            Assert.True(worldCard.Initialize(pad));
            Assert.Equal(3, CardFields(worldCard).Length);
            Assert.Equal(4, Directory.GetFiles(layouts).Length);
        }

        [Fact]
        public void Initialize_WithoutLayoutsReportsNoLayouts()
        {
            string pad = TestFiles.CopySampleDatabase();
            Directory.Delete(TestFiles.LayoutsOf(pad), true);
            WorldCard10 worldCard = new WorldCard10();
            Assert.True(worldCard.LogOn(pad, "Chris", ""));

            // With no Layouts folder Initialize still returns true and adds the card fields, but
            // leaves MSG_NOT_FOUND_CLY.
            Assert.True(worldCard.Initialize(pad));
            Assert.Equal((int)ACT9MSG_ErrorCode.MSG_NOT_FOUND_CLY, ErrorCode(worldCard));
            Assert.Equal(3, CardFields(worldCard).Length);
        }

        [Fact]
        public void Initialize_SubscriberOnlyChecks()
        {
            string pad = TestFiles.CopySampleDatabase();
            SetSubscriber(pad, true);
            WorldCard10 worldCard = new WorldCard10();
            Assert.True(worldCard.LogOn(pad, "Chris", ""));

            // On a subscriber database without the card fields, Initialize returns false, adds no
            // fields and leaves the two layout files alone.
            Assert.False(worldCard.Initialize(pad));
            Assert.Empty(CardFields(worldCard));
            Assert.Equal(2, Directory.GetFiles(TestFiles.LayoutsOf(pad)).Length);

            // Once a non-subscriber Initialize has added the fields, the database marked as
            // subscriber initializes successfully, even after every layout file is removed.
            SetSubscriber(pad, false);
            Assert.True(worldCard.LogOn(pad, "Chris", ""));
            Assert.True(worldCard.Initialize(pad));
            SetSubscriber(pad, true);
            Assert.True(worldCard.LogOn(pad, "Chris", ""));
            Assert.True(worldCard.Initialize(pad));

            // A subscriber database whose fields exist but whose Layouts folder holds no layout.
            foreach (string layout in Directory.GetFiles(TestFiles.LayoutsOf(pad)))
                File.Delete(layout);
            Assert.True(worldCard.Initialize(pad));
        }

        [Fact]
        public void LogOff_EndsTheSession()
        {
            WorldCard10 worldCard = new WorldCard10();
            Assert.True(worldCard.LogOn(TestFiles.CopySampleDatabase(), "Chris", ""));

            // After LogOff both the hash and the contact count fail.
            worldCard.LogOff();

            string hash;
            int length = 0;
            Assert.False(worldCard.GetMD5Hash(out hash, ref length));
            int count = 0;
            Assert.False(worldCard.GetContactListCount(ref count));
        }
    }
}
