/*
 * Runs the CRM wrapper class against a local SOAP service process, which CrmServiceFixture starts
 * once for the test class and kills afterwards. Each test logs in on its own instance, then
 * creates, reads, updates and deletes contacts, leads and accounts through the wrapper. Records
 * are read back by scanning the indexed record lists for an id. Failed calls are checked through
 * GetErrorMessage, whose text names the fault, field or id involved.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using MitaNix;
using MitaNix.sforce;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the CRM service stand-in on the port that App.config names, for user "tester".
    /// </summary>
    public class CrmServiceFixture : IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can stop the service it started.
        /// </summary>
        private Process m_Service;

        public CrmServiceFixture()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CrmService.exe");
            // Starts the service under mono with the port and the one user and password the tests
            // log in with. Output is redirected so that the constructor can wait for the service
            // to report that it is ready.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" 8096 tester secret");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            m_Service = Process.Start(start);
            // The service prints its first line once it listens.
            m_Service.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            // Kills the process and then waits for it, so the service has exited before Dispose
            // returns.
            m_Service.Kill();
            m_Service.WaitForExit();
        }
    }

    public class MitaNixTests : IClassFixture<CrmServiceFixture>
    {
        /// <summary>
        /// Each test gets its own logged-in instance, and a failed login fails the test right here.
        /// </summary>
        private static MitaNix_Class LoggedIn()
        {
            MitaNix_Class crm = new MitaNix_Class();
            Assert.True(crm.Login("tester", "secret"));
            return crm;
        }

        /// <summary>
        /// Returns the wrapper's last error text, which the tests search for the field, fault code
        /// or id of the failing call.
        /// </summary>
        private static string Message(MitaNix_Class in_Crm)
        {
            string message;
            in_Crm.GetErrorMessage(out message);
            return message;
        }

        private static COM_CONTACT_RECORD_DATA NewContact(string in_LastName, string in_Account)
        {
            COM_CONTACT_RECORD_DATA contact = new COM_CONTACT_RECORD_DATA();
            contact.strLastName = in_LastName;
            contact.strFirstName = "Jane";
            contact.strAccountName = in_Account;
            contact.strEmail = "jane@example.com";
            contact.dtBirthdate = DateTime.FromOADate(0);
            return contact;
        }

        /// <summary>
        /// Scans record indexes 0 to count-1 and stops at the first matching id. When nothing
        /// matches it still sets the out value, as C# requires, and returns false.
        /// </summary>
        private static bool FindContact(MitaNix_Class in_Crm, string in_Id, out COM_CONTACT_RECORD_DATA out_Contact)
        {
            // The field count is read before the record count, the order every helper here keeps
            // before reading records by index.
            Assert.True(in_Crm.GetContactFieldCount() > 0);
            int count = in_Crm.GetContactRecordCount();
            for (int i = 0; i < count; i++)
            {
                // A new instance for each index, so no field from an earlier record carries over
                // into the next read.
                out_Contact = new COM_CONTACT_RECORD_DATA();
                Assert.True(in_Crm.GetContactRecord(i, ref out_Contact));
                if (out_Contact.strId == in_Id)
                    return true;
            }
            out_Contact = new COM_CONTACT_RECORD_DATA();
            return false;
        }

        /// <summary>
        /// Same scan for leads, except that a missing id fails the test instead of returning false.
        /// </summary>
        private static COM_LEAD_RECORD_DATA FindLead(MitaNix_Class in_Crm, string in_Id)
        {
            Assert.True(in_Crm.GetLeadFieldCount() > 0);
            int count = in_Crm.GetLeadRecordCount();
            for (int i = 0; i < count; i++)
            {
                COM_LEAD_RECORD_DATA lead = new COM_LEAD_RECORD_DATA();
                Assert.True(in_Crm.GetLeadRecord(i, ref lead));
                if (lead.strId == in_Id)
                    return lead;
            }
            throw new Xunit.Sdk.XunitException("No lead " + in_Id);
        }

        [Fact]
        public void Login_RefusesWrongPassword()
        {
            // A correct login first shows the service is up, so the later false comes from the
            // wrong password alone.
            LoggedIn();
            MitaNix_Class crm = new MitaNix_Class();

            Assert.False(crm.Login("tester", "wrong"));
            // The wrapper keeps the service's fault code in its error message.
            Assert.Contains("INVALID_LOGIN", Message(crm));
        }

        [Fact]
        public void ContactFields_DescribeContactsAndAccountName()
        {
            MitaNix_Class crm = LoggedIn();
            int count = crm.GetContactFieldCount();

            COM_CONTACT_FIELD_DATA field = new COM_CONTACT_FIELD_DATA();
            bool foundLastName = false;
            for (int i = 0; i < count; i++)
            {
                Assert.True(crm.GetContactField(i, ref field));
                // The flag turns true only when some field is LastName, typed string, with a
                // length of 80.
                foundLastName |= field.strName == "LastName" && field.type == fieldType.@string && field.nLength == 80;
            }
            Assert.True(foundLastName);
            // Index count is one past the last field, so the call returns false.
            Assert.False(crm.GetContactField(count, ref field));
            // The account field that contacts point to is the account's Name.
            Assert.True(crm.GetContactAccountField(ref field));
            Assert.Equal("Name", field.strName);
        }

        [Fact]
        public void CreateContactRecord_WithItsAccount()
        {
            MitaNix_Class crm = LoggedIn();
            // A unique account name keeps this run from finding accounts left by earlier runs.
            string account = "Acme " + Guid.NewGuid().ToString("N");
            COM_CONTACT_RECORD_DATA created = NewContact("Doe", account);
            created.dtBirthdate = new DateTime(1980, 4, 1);
            string id;
            DateTime modified;

            Assert.True(crm.CreateContactRecord(created, out id, out modified));
            // The returned modified time is compared with local DateTime.Now and must fall within
            // a minute of it.
            Assert.True(Math.Abs((DateTime.Now - modified).TotalMinutes) < 1);
            string secondId;
            // The second contact uses the same account name in upper case. Both contacts are
            // expected to get the same account id below, so the account lookup ignores case and
            // does not make a second account.
            Assert.True(crm.CreateContactRecord(NewContact("Roe", account.ToUpper()), out secondId, out modified));

            COM_CONTACT_RECORD_DATA first, second;
            Assert.True(FindContact(crm, id, out first));
            Assert.True(FindContact(crm, secondId, out second));
            Assert.Equal("Doe", first.strLastName);
            Assert.Equal(account, first.strAccountName);
            Assert.Equal(new DateTime(1980, 4, 1), first.dtBirthdate);
            Assert.Equal(first.strAccountId, second.strAccountId);

            // A contact with no last name is refused, and the error text names the LastName field.
            Assert.False(crm.CreateContactRecord(NewContact(null, account), out id, out modified));
            Assert.Contains("LastName", Message(crm));
        }

        [Fact]
        public void UpdateContactRecord_SetsAndClearsFields()
        {
            MitaNix_Class crm = LoggedIn();
            string id;
            DateTime created;
            Assert.True(crm.CreateContactRecord(NewContact("Doe", "Globex"), out id, out created));

            COM_CONTACT_RECORD_DATA contact = NewContact("Doe", "Globex");
            contact.strId = id;
            // Email is set to null and also listed for clearing, while Title is set, so one update
            // both writes and clears fields.
            contact.strEmail = null;
            contact.strTitle = "Buyer";
            DateTime modified;
            Assert.True(crm.UpdateContactRecord(contact, new[] { "Email" }, out modified));

            // The update's modified time must be strictly later than the create time.
            Assert.True(modified > created);
            Assert.True(FindContact(crm, id, out contact));
            Assert.Equal("Buyer", contact.strTitle);
            Assert.Null(contact.strEmail);
        }

        [Fact]
        public void DeleteContactRecord_DeletesItsCasesFirst()
        {
            MitaNix_Class crm = LoggedIn();
            string id;
            DateTime modified;
            Assert.True(crm.CreateContactRecord(NewContact("Doe", "Initech"), out id, out modified));
            // Builds a raw SOAP create request for a Case linked to the new contact, using the
            // wrapper's own session id so the service accepts it.
            string envelope = "<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:sf='urn:enterprise.soap.sforce.com'>"
                + "<s:Header><sf:SessionHeader><sf:sessionId>" + crm.m_LoginResult.sessionId + "</sf:sessionId></sf:SessionHeader></s:Header>"
                + "<s:Body><sf:create><sf:sObjects xsi:type='sf:Case'><sf:ContactId>" + id + "</sf:ContactId></sf:sObjects></sf:create></s:Body></s:Envelope>";
            using (WebClient client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                // The reply must report success before the case count means anything.
                Assert.Contains(">true</success>", client.UploadString(crm.m_Binding.Url, envelope));
            }
            string cases = "Select Id from case where ContactId = '" + id + "'";
            // Exactly one case points at the contact before the delete.
            Assert.Equal(1, crm.m_Binding.query(cases).size);

            // Deleting the contact also removes its cases; the same query afterwards finds none.
            Assert.True(crm.DeleteContactRecord(id));

            Assert.Equal(0, crm.m_Binding.query(cases).size);
            COM_CONTACT_RECORD_DATA contact;
            Assert.False(FindContact(crm, id, out contact));
            // A second delete of the same id fails, and the message names that id.
            Assert.False(crm.DeleteContactRecord(id));
            Assert.Contains(id, Message(crm));
        }

        [Fact]
        public void Leads_CreateReadUpdateDelete()
        {
            MitaNix_Class crm = LoggedIn();
            COM_LEAD_RECORD_DATA lead = new COM_LEAD_RECORD_DATA();
            lead.strLastName = "Lima";
            lead.strCompany = "Umbrella";
            lead.strTitle = "Owner";
            // The converted-contact id is only checked to read back unchanged.
            lead.strConvertedContactId = "CON000000000042";
            lead.iNumberOfEmployees = 12;
            string id;
            DateTime created;
            Assert.True(crm.CreateLeadRecord(lead, out id, out created));

            COM_LEAD_RECORD_DATA read = FindLead(crm, id);
            Assert.Equal("Umbrella", read.strCompany);
            Assert.Equal("CON000000000042", read.strConvertedContactId);
            Assert.Equal(12, read.iNumberOfEmployees);

            read.strTitle = null;
            read.strCity = "Porto";
            DateTime modified;
            // Title is listed for clearing while City is newly set, and both changes must show on
            // the next read.
            Assert.True(crm.UpdateLeadRecord(read, new[] { "Title" }, out modified));
            Assert.True(modified > created);
            read = FindLead(crm, id);
            Assert.Null(read.strTitle);
            Assert.Equal("Porto", read.strCity);

            Assert.True(crm.DeleteLeadRecord(id));
            // Deleting again returns false because the lead is already gone.
            Assert.False(crm.DeleteLeadRecord(id));
            lead.strCompany = null;
            // Without a company the create fails, and the error names the Company field.
            Assert.False(crm.CreateLeadRecord(lead, out id, out created));
            Assert.Contains("Company", Message(crm));
        }

        [Fact]
        public void Accounts_CountAndCreateOnce()
        {
            MitaNix_Class crm = LoggedIn();
            Account account = new Account();
            account.Name = "Soylent " + Guid.NewGuid().ToString("N");
            string id;
            Assert.True(crm.CreateAccountRecord(account, out id));
            // The count is taken after the first account exists, so only the second create may
            // raise it.
            int before = crm.GetAccountNameCount();

            Account other = new Account();
            other.Name = "Tyrell " + Guid.NewGuid().ToString("N");
            string otherId;
            Assert.True(crm.CreateAccountRecord(other, out otherId));
            Assert.Equal(before + 1, crm.GetAccountNameCount());
            string again;
            // Creating an account whose name already exists returns false but hands back the
            // existing id.
            Assert.False(crm.CreateAccountRecord(account, out again));
            Assert.Equal(id, again);
        }
    }
}
