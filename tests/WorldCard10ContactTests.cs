/*
 * Exercises the contact side of WorldCard10 against a fresh copy of the sample database, with each
 * test logged on as "Chris" and initialized. Contacts are added in one of two ways: field by
 * field, where Add*FieldValue calls are committed by UpdateNewContact and closed by
 * AfterAddContact, or in one AddContact call. They are then read back by guid through
 * Get*FieldValue or GetContact, listed between BeforeGetContactGuid and AfterGetContactGuid, and
 * changed through Modify*FieldValue calls committed by UpdateModifiedContact. They are also
 * deleted by guid. After a false result, the tests check the error code the object keeps.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ACT10Addin;
using Xunit;

namespace Tests
{
    public class WorldCard10ContactTests
    {
        /// <summary>
        /// Each call copies the sample database into a new folder, so contacts added by one test
        /// never appear in another; LogOn comes before Initialize on the same pad.
        /// </summary>
        private static WorldCard10 LoggedOn()
        {
            string pad = TestFiles.CopySampleDatabase();
            WorldCard10 worldCard = new WorldCard10();
            Assert.True(worldCard.LogOn(pad, "Chris", ""));
            Assert.True(worldCard.Initialize(pad));
            return worldCard;
        }

        /// <summary>
        /// Stages name and company, commits them as a new contact and returns the guid
        /// UpdateNewContact gives; AfterAddContact ends the add, after which IsAddingNewContact
        /// reports false.
        /// </summary>
        private static Guid AddCard(WorldCard10 in_WorldCard, string in_FullName, string in_Company)
        {
            Guid guid;
            Assert.True(in_WorldCard.AddStringFieldValue((ulong)FieldID.FULLNAME, in_FullName));
            Assert.True(in_WorldCard.AddStringFieldValue((ulong)FieldID.COMPANYNAME, in_Company));
            Assert.True(in_WorldCard.UpdateNewContact(out guid, true));
            in_WorldCard.AfterAddContact();
            return guid;
        }

        /// <summary>
        /// Draws a 40 by 20 PNG of one colour in its own temporary folder, so every image path
        /// handed to the add-in is distinct.
        /// </summary>
        private static string NewImage(Color in_Color)
        {
            string path = Path.Combine(TestFiles.NewFolder(), "card.png");
            using (Bitmap bitmap = new Bitmap(40, 20))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(in_Color);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Fails the test if the read itself returns false, so callers only compare the value.
        /// </summary>
        private static string Get(WorldCard10 in_WorldCard, Guid in_Guid, FieldID in_Field)
        {
            string value;
            Assert.True(in_WorldCard.GetStringFieldValue(ref in_Guid, (ulong)in_Field, out value));
            return value;
        }

        [Fact]
        public void List_GivesEveryContactGuid()
        {
            WorldCard10 worldCard = LoggedOn();
            Guid first = AddCard(worldCard, "Jane Doe", "Acme");
            Guid second = AddCard(worldCard, "John Smith", "Globex");

            // Two contacts added in order give a count of 2 and guids at indexes 0 and 1 in that
            // order; index 2 is past the end and returns false.
            int count = 0;
            Assert.True(worldCard.GetContactListCount(ref count));
            Assert.Equal(2, count);
            Assert.True(worldCard.BeforeGetContactGuid());
            Guid guid = Guid.Empty;
            Assert.True(worldCard.GetContactGuid(0, ref guid));
            Assert.Equal(first, guid);
            Assert.True(worldCard.GetContactGuid(1, ref guid));
            Assert.Equal(second, guid);
            Assert.False(worldCard.GetContactGuid(2, ref guid));
            // After AfterGetContactGuid even index 0 returns false, so every pass over the list
            // sits between BeforeGetContactGuid and AfterGetContactGuid.
            worldCard.AfterGetContactGuid();
            Assert.False(worldCard.GetContactGuid(0, ref guid));
        }

        [Fact]
        public void AddFieldByField_ThenReadBack()
        {
            WorldCard10 worldCard = LoggedOn();
            string front = NewImage(Color.Blue);
            // Nothing has been staged yet, so no new contact is in progress until the first
            // Add*FieldValue call.
            Assert.False(worldCard.IsAddingNewContact());
            // A 100-character full name is accepted here but reads back cut to its first 64
            // characters.
            Assert.True(worldCard.AddStringFieldValue((ulong)FieldID.FULLNAME, new string('x', 100)));
            Assert.True(worldCard.AddStringFieldValue((ulong)FieldID.JOBTITLE, "Buyer"));
            // Addresses are given as semicolon-separated parts: the six-part business address is
            // accepted, while the two-part home address is refused with MSG_ILLEGAL_ADDRESS_VALUE
            // and the add in progress still commits afterwards.
            Assert.True(worldCard.AddStringFieldValue((ulong)FieldID.BUSINESS_ADDRESS, "12 Main;Suite 4;Springfield;IL;62701;USA"));
            Assert.False(worldCard.AddStringFieldValue((ulong)FieldID.HOME_ADDRESS, "1 Elm Road;Shelbyville"));
            Assert.Equal((int)ACT9MSG_ErrorCode.MSG_ILLEGAL_ADDRESS_VALUE, WorldCard10LogOnTests.ErrorCode(worldCard));
            // The card front is given as the path of the PNG drawn above.
            Assert.True(worldCard.AddStringFieldValue((ulong)FieldID.CUST_CARD_FRONT, front));
            Assert.True(worldCard.AddDateTimeFieldValue((ulong)FieldID.BIRTHDATE, new DateTime(1980, 4, 1)));
            Assert.True(worldCard.AddBoolFieldValue((ulong)FieldID.ISPRIVATE, true));
            Assert.True(worldCard.IsAddingNewContact());
            Guid guid;
            Assert.True(worldCard.UpdateNewContact(out guid, true));
            worldCard.AfterAddContact();
            Assert.False(worldCard.IsAddingNewContact());

            Assert.Equal(new string('x', 64), Get(worldCard, guid, FieldID.FULLNAME));
            Assert.Equal("Buyer", Get(worldCard, guid, FieldID.JOBTITLE));
            // The first two address parts come back joined with no separator, "12 Main" and "Suite
            // 4" becoming "12 MainSuite 4", while the later parts keep their semicolons.
            Assert.Equal("12 MainSuite 4;Springfield;IL;62701;USA", Get(worldCard, guid, FieldID.BUSINESS_ADDRESS));
            // ISPRIVATE set to true reads back as access level "Private", and the logo, never
            // staged, reads as an empty string.
            Assert.Equal("Private", Get(worldCard, guid, FieldID.ACCESS_LEVEL));
            Assert.Equal("", Get(worldCard, guid, FieldID.CUST_LOGO));
            // An image field reads as the path of a file that is JPEG although a PNG went in, and
            // the 40 by 20 size is kept.
            string image = Get(worldCard, guid, FieldID.CUST_CARD_FRONT);
            using (Image jpeg = Image.FromFile(image))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, jpeg.RawFormat.Guid);
                Assert.Equal(new Size(40, 20), jpeg.Size);
            }
            DateTime birthdate;
            Assert.True(worldCard.GetDateTimeFieldValue(ref guid, (ulong)FieldID.BIRTHDATE, out birthdate));
            Assert.Equal(new DateTime(1980, 4, 1), birthdate);
            bool isPrivate;
            Assert.True(worldCard.GetBoolFieldValue(ref guid, (ulong)FieldID.ISPRIVATE, out isPrivate));
            Assert.True(isPrivate);

            // Closing the contact deletes the image file the read handed out, so such a path is
            // only usable until CloseExistedContact.
            worldCard.CloseExistedContact();
            Assert.False(File.Exists(image));
        }

        [Fact]
        public void UpdateNewContact_RefusesDuplicate()
        {
            WorldCard10 worldCard = LoggedOn();
            AddCard(worldCard, "Jane Doe", "Acme");

            // The same name and company in different letter case count as a duplicate:
            // UpdateNewContact returns false with MSG_RECORD_DUPLICATE and the count stays at 1.
            Assert.True(worldCard.AddStringFieldValue((ulong)FieldID.FULLNAME, "JANE DOE"));
            Assert.True(worldCard.AddStringFieldValue((ulong)FieldID.COMPANYNAME, "acme"));
            Guid guid;
            Assert.False(worldCard.UpdateNewContact(out guid, true));
            Assert.Equal((int)ACT9MSG_ErrorCode.MSG_RECORD_DUPLICATE, WorldCard10LogOnTests.ErrorCode(worldCard));
            worldCard.AfterAddContact();

            int count = 0;
            Assert.True(worldCard.GetContactListCount(ref count));
            Assert.Equal(1, count);
        }

        [Fact]
        public void AddContact_InOneCall_ThenGetContactFillsAllFields()
        {
            WorldCard10 worldCard = LoggedOn();
            ACT9ContactFields fields = new ACT9ContactFields();
            fields.FULLNAME = "Max Mustermann";
            fields.COMPANYNAME = "Initech";
            fields.MOBILE_PHONE = "+49 170 1234567";
            fields.MOBILE_SUFFIX = "22";
            fields.BIRTHDATE = new DateTime(1975, 2, 3);
            // AddContact stores the set fields in one call; this test calls neither
            // UpdateNewContact nor AfterAddContact for it.
            Assert.True(worldCard.AddContact(ref fields));

            Assert.True(worldCard.BeforeGetContactGuid());
            Guid guid = Guid.Empty;
            Assert.True(worldCard.GetContactGuid(0, ref guid));
            ACT9ContactFields read = new ACT9ContactFields();
            Assert.True(worldCard.GetContact(ref guid, ref read));
            Assert.Equal("Max Mustermann", read.FULLNAME);
            Assert.Equal("Initech", read.COMPANYNAME);
            Assert.Equal("+49 170 1234567", read.MOBILE_PHONE);
            Assert.Equal("22", read.MOBILE_SUFFIX);
            Assert.Equal(new DateTime(1975, 2, 3), read.BIRTHDATE);
            // GetContact also fills fields never set by the caller: the creator is the user given
            // to LogOn and the type is "Person".
            Assert.Equal("Chris", read.CREATEUSERNAME);
            Assert.Equal("Person", read.TYPENUM);

            // GetContact keeps the name prefix and suffix apart.
            Assert.True(worldCard.AddStringFieldValue((ulong)FieldID.NAMEPREFIX, "Dr."));
            Assert.True(worldCard.AddStringFieldValue((ulong)FieldID.NAMESUFFIX, "Jr."));
            // The staged prefix and suffix are committed with UpdateNewContact passing false, and
            // the guid it gives is read straight back.
            Assert.True(worldCard.UpdateNewContact(out guid, false));
            Assert.True(worldCard.GetContact(ref guid, ref read));
            Assert.Equal("Dr.", read.NAMEPREFIX);
            Assert.Equal("Jr.", read.NAMESUFFIX);

            // A guid never added fails both reads, and GetStringFieldValue leaves
            // MSG_OPEN_EXISTED_CONTACT_ERROR.
            Guid unknown = Guid.NewGuid();
            string value;
            Assert.False(worldCard.GetStringFieldValue(ref unknown, (ulong)FieldID.FULLNAME, out value));
            Assert.Equal((int)ACT9MSG_ErrorCode.MSG_OPEN_EXISTED_CONTACT_ERROR, WorldCard10LogOnTests.ErrorCode(worldCard));
            Assert.False(worldCard.GetContact(ref unknown, ref read));
        }

        [Fact]
        public void Modify_WritesStagedValuesAndImages()
        {
            WorldCard10 worldCard = LoggedOn();
            ACT9ContactFields fields = new ACT9ContactFields();
            fields.FULLNAME = "Jane Doe";
            fields.MOBILE_PHONE = "+1 555 0101";
            Assert.True(worldCard.AddContact(ref fields));
            Guid guid = Guid.Empty;
            Assert.True(worldCard.BeforeGetContactGuid());
            Assert.True(worldCard.GetContactGuid(0, ref guid));

            // The modify calls stage values for this guid; UpdateModifiedContact writes them
            // together and CloseExistedContact ends the open contact.
            Assert.True(worldCard.ModifyStringFieldValue(ref guid, (ulong)FieldID.MOBILE_SUFFIX, "12"));
            Assert.True(worldCard.ModifyStringFieldValue(ref guid, (ulong)FieldID.HOME_ADDRESS, "7 Rua;Porto;PO;4050;Portugal"));
            Assert.True(worldCard.ModifyStringFieldValue(ref guid, (ulong)FieldID.CUST_LOGO, NewImage(Color.Red)));
            Assert.True(worldCard.ModifyDateTimeFieldValue(ref guid, (ulong)FieldID.BIRTHDATE, new DateTime(1980, 4, 1)));
            Assert.True(worldCard.ModifyBoolFieldValue(ref guid, (ulong)FieldID.ISPRIVATE, true));
            Assert.True(worldCard.UpdateModifiedContact(ref guid));
            worldCard.CloseExistedContact();

            // The mobile phone, untouched by the modify calls, keeps its value beside the new
            // suffix, and the logo now reads as a non-empty path.
            Assert.Equal("+1 555 0101", Get(worldCard, guid, FieldID.MOBILE_PHONE));
            Assert.Equal("12", Get(worldCard, guid, FieldID.MOBILE_SUFFIX));
            Assert.Equal("7 Rua;Porto;PO;4050;Portugal", Get(worldCard, guid, FieldID.HOME_ADDRESS));
            Assert.NotEqual("", Get(worldCard, guid, FieldID.CUST_LOGO));
            ACT9ContactFields read = new ACT9ContactFields();
            Assert.True(worldCard.GetContact(ref guid, ref read));
            Assert.Equal(new DateTime(1980, 4, 1), read.BIRTHDATE);
            Assert.True(read.ISPRIVATE);
            worldCard.CloseExistedContact();

            Guid other = Guid.NewGuid();
            // Committing a guid that was never added fails with MSG_MODIFY_CONTACT_ERROR.
            Assert.False(worldCard.UpdateModifiedContact(ref other));
            Assert.Equal((int)ACT9MSG_ErrorCode.MSG_MODIFY_CONTACT_ERROR, WorldCard10LogOnTests.ErrorCode(worldCard));

            // An image staged for one contact is not written onto the next contact modified.
            Guid second = AddCard(worldCard, "John Smith", "Globex");
            Assert.True(worldCard.ModifyStringFieldValue(ref guid, (ulong)FieldID.CUST_CARD_FRONT, NewImage(Color.Blue)));
            Assert.True(worldCard.ModifyStringFieldValue(ref second, (ulong)FieldID.JOBTITLE, "Buyer"));
            Assert.True(worldCard.UpdateModifiedContact(ref second));
            worldCard.CloseExistedContact();
            Assert.Equal("", Get(worldCard, second, FieldID.CUST_CARD_FRONT));
        }

        [Fact]
        public void DeleteContact_RemovesPerson()
        {
            WorldCard10 worldCard = LoggedOn();
            Guid guid = AddCard(worldCard, "Jane Doe", "Acme");
            AddCard(worldCard, "John Smith", "Globex");

            // Deleting one of two contacts leaves a count of 1, and deleting the same guid again
            // returns false.
            Assert.True(worldCard.DeleteContact(ref guid));
            int count = 0;
            Assert.True(worldCard.GetContactListCount(ref count));
            Assert.Equal(1, count);
            Assert.False(worldCard.DeleteContact(ref guid));
        }
    }
}
