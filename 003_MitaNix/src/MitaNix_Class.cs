/*
 * Exposes a COM-callable wrapper over the service's SOAP binding. It lets an automation client log
 * in, describe contacts and leads, list their record ids, and read, create, update or delete
 * single records. Login must run first, because every other service call uses the binding and
 * session it sets up. The field-count and record-count calls store their results in two shared
 * fields that the indexed get calls read, so the client calls the field count, then the record
 * count, then fetches rows by index; the lead calls reuse the same two fields, so the last count
 * calls decide which object is read. Most public methods catch every exception, store its message
 * for GetErrorMessage and return false, 0 or -1.
 */
using System;
using System.Runtime.InteropServices;
using MitaNix.sforce;

namespace MitaNix
{   
	/// <summary>
	/// Dispatch interface seen by COM clients. Late-bound callers bind to the Guid and to the
	/// DispId on each member, so renumbering or reusing an id changes which method an existing
	/// client calls.
	/// </summary>
	[Guid("6A225145-BE38-4d3b-867B-1190C6C79335")]
    public interface MitaNix_Interface
    {
        [DispId(1)]
        void GetErrorMessage(out string strMessage);
        [DispId(2)]
        bool Login(string strName, string strPwd);
        [DispId(3)]
        int GetContactFieldCount();
        [DispId(4)]
        bool GetContactField(int iIndex, ref COM_CONTACT_FIELD_DATA cfd);
        [DispId(5)]
        int GetContactRecordCount();
        [DispId(6)]
        bool GetContactRecord(int iIndex, ref COM_CONTACT_RECORD_DATA crd);
        [DispId(7)]
        bool CreateContactRecord(COM_CONTACT_RECORD_DATA crd, out string strId, out DateTime dtLastModified);
        [DispId(8)]
        bool UpdateContactRecord(COM_CONTACT_RECORD_DATA crd, string[] arNullField, out DateTime dtLastModified);
        [DispId(9)]
        bool DeleteContactRecord(string strId);

     
        [DispId(10)]
        int GetAccountNameCount();
        
        [DispId(11)]
        bool CreateAccountRecord(MitaNix.sforce.Account account
			, out string strId);

        [DispId(12)]
        int GetLeadFieldCount();

        [DispId(13)]
        int GetLeadRecordCount();

        [DispId(14)]
        bool GetLeadRecord(int iIndex, ref COM_LEAD_RECORD_DATA crd);
        
        [DispId(15)]
        bool CreateLeadRecord(COM_LEAD_RECORD_DATA crd, out string strId, out DateTime dtLastModified);
        
        [DispId(16)]
        bool UpdateLeadRecord(COM_LEAD_RECORD_DATA crd, string[] arNullField, out DateTime dtLastModified);
        
        [DispId(17)]
        bool DeleteLeadRecord(string strId);
        /// <summary>
        /// Returns an account field in cfd, not a contact field, even though it takes the contact
        /// field struct.
        /// </summary>
        [DispId(18)]
        bool GetContactAccountField(ref COM_CONTACT_FIELD_DATA cfd);

    }
    
	
    /// <summary>
    /// No automatic class interface is generated, so COM clients reach members only through
    /// MitaNix_Interface.
    /// </summary>
    [Guid("17377423-59C7-43ba-B47C-495E5E1E6593")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(MitaNix_Events))]
    
    // Class MitaNix_Class : implements MitaNix_Interface
    public class MitaNix_Class : MitaNix_Interface
    {
        
		/// <summary>
		/// Last error text: failing calls set it and successful calls clear it. GetErrorMessage
		/// only reads it, so a client must fetch the message before the next call overwrites it.
		/// </summary>
		public string m_strErrorMessage;
		/// <summary>
		/// Created by Login and null until then, so any service call made before Login throws
		/// inside its try and ends as a stored error message.
		/// </summary>
		public SforceService m_Binding;
		public LoginResult m_LoginResult;
		/// <summary>
		/// Describe result of whichever object GetContactFieldCount or GetLeadFieldCount described
		/// last; GetContactField, GetContactRecord and GetLeadRecord all index into it.
		/// </summary>
		public DescribeSObjectResult m_dsorContact = null;
		/// <summary>
		/// Id list from the latest GetContactRecordCount or GetLeadRecordCount. The record getters
		/// index into this array with iIndex and cast the entry to Contact or Lead.
		/// </summary>
		public QueryResult m_qrContactId = null;
		/// <summary>
		/// Set and read only by GetContactAccountField.
		/// </summary>
		public DescribeSObjectResult m_dsorAccount;

		/// <summary>
		/// Number of filled slots at the front of Vaccount; lookups scan only these.
		/// </summary>
		public int number_incache;
		/// <summary>
		/// Name-to-id cache of accounts found or created through this instance, holding 1024 slots.
		/// Names are stored lower-cased so that lookups ignore case. Once the array is full, new
		/// accounts are still returned to the caller but are no longer cached.
		/// </summary>
		private ACCOUNT_RECORD_CACHE[] Vaccount = new ACCOUNT_RECORD_CACHE[1024];       

		/// <summary>
		/// Escapes a value for use inside a single-quoted SOQL literal. Backslashes are doubled
		/// before quotes are escaped, because the reverse order would double the backslash just
		/// added for a quote: it's becomes it\'s, and a\b becomes a\\b. Null stays null, and
		/// concatenating null into the query yields an empty literal.
		/// </summary>
		private static string EscapeSoqlLiteral(string strValue)
		{
			if (strValue == null)
				return null;
			return strValue.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		/// <summary>
		/// Returns the length of the query's record array, or -1 when the query throws.
		/// </summary>
		public int GetAccountNameCount()
		{
			
			QueryResult qr = null;
			Account account = null;

			try
			{
				string SOQLString = "Select AccountNumber, Name from Account";
				qr = m_Binding.query(SOQLString);
				m_strErrorMessage = null;
				// The service leaves out the record array when no account exists.
				if (qr.records == null)
					return 0;

				string strName;
				for (int i=0; i<qr.records.Length; i++)
				{
					account = (Account)qr.records[i];
					strName = account.Name;
				}
				return qr.records.Length;
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return -1;
			}
		}
        
		/// <summary>
		/// Resolves an account name to an id, first from the cache and then by an exact Name query.
		/// A hit from the query is added to the cache. A miss sets strAccountId to an empty string
		/// and returns false; callers test strAccountId by length rather than using the return
		/// value.
		/// </summary>
		public bool GetAccountNameIs(string strAccountName, out string strAccountId)
		{            
			QueryResult qr = null;
			Account account = null;

		
			string strLowerAccountName = strAccountName.ToLower();
			for (int i=0; i < number_incache; i++)
			{
				// The cache side compares lower-cased names, so Foo and FOO hit the same entry,
				// while the query below matches Name the way the server compares it.
				if (strLowerAccountName.CompareTo(Vaccount[i].strAccountName) == 0)
				{
					strAccountId = Vaccount[i].strAccountId;
					return true;
				}
			}

			try
			{
				string SOQLString = "Select Id from Account where Name = '" + EscapeSoqlLiteral(strAccountName) + "'";
				qr = m_Binding.query(SOQLString);
				m_strErrorMessage = null;
				if (qr.records != null) 
				{                
					// When several accounts share the name, the first record returned wins.
					account = (Account) qr.records[0];
					strAccountId = account.Id; 
					
					//cache
					if (number_incache < Vaccount.Length)
					{
						// Slots in the fixed array start null and are created on first use.
						if (Vaccount[number_incache] == null)
							Vaccount[number_incache] = new ACCOUNT_RECORD_CACHE();
						Vaccount[number_incache].strAccountName = strLowerAccountName;
						Vaccount[number_incache].strAccountId = strAccountId;
						++number_incache;
					}
					return true;
				}
				else
				{
					strAccountId = "";
					return false;
				}
			}
			catch (Exception anyException)
			{
				m_strErrorMessage = anyException.Message;
				strAccountId = "";
				return false;
			}
		}

		/// <summary>
		/// Finds or creates the account for a contact by name. It returns true only when a new
		/// account was created; when the name is already known it returns false with strId set to
		/// the existing id, so strId, not the return value, tells whether an account is available.
		/// Example: if Foo is cached with id X, the call returns false, strId is X, and the contact
		/// is then saved with AccountId X. An empty name yields an empty strId without any query,
		/// and a null name throws inside the try, which also yields an empty strId.
		/// </summary>
		public bool CreateAccountRecord(
			MitaNix.sforce.Account account
			, out string strId
			)
		{
			try
			{
				string strAccountId;
				
				string strAccountName = account.Name;
				if (strAccountName.Length > 0)
				{
					if (GetAccountNameIs(strAccountName, out strAccountId)) 
					{
						strId = strAccountId;
						return false;
					}
					else
					{
						sObject[] sObjects = new sObject[1];
						sObjects[0] = account;
						SaveResult[] sr = m_Binding.create(sObjects);
						if (sr[0].success)
						{
							strId = sr[0].id;
							
							//cache
							if (number_incache < Vaccount.Length)
							{
								if (Vaccount[number_incache] == null)
									Vaccount[number_incache] = new ACCOUNT_RECORD_CACHE();
								Vaccount[number_incache].strAccountName = strAccountName.ToLower();
								Vaccount[number_incache].strAccountId = strId;
								++number_incache;
							}
							
							m_strErrorMessage = null;
							return true;
						}
						else
						{
							// After a failed save, strAccountId still holds the empty string set
							// by GetAccountNameIs, so the contact keeps the AccountId from its own
							// struct.
							m_strErrorMessage = sr[0].errors[0].message;
							strId = strAccountId;
							return false;
						}
					}
				}
				strId = "";
				return false;
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				strId = "";
				return false;
			}
		}

        /// <summary>
        /// Returns the last stored message, which is null after a successful call.
        /// </summary>
        public void GetErrorMessage(out string strMessage)
        {
			strMessage = m_strErrorMessage;
        }

        /// <summary>
        /// Every call replaces the binding, so a second Login drops the earlier session. After
        /// login, the binding is pointed at the server URL the login returned, and the session id
        /// is attached as a SOAP header that all later calls carry.
        /// </summary>
        public bool Login(string strName, string strPwd)
		{
			try
			{
				m_Binding = new SforceService();
				
				m_LoginResult = m_Binding.login(strName, strPwd);
				m_Binding.Url = m_LoginResult.serverUrl;

				m_Binding.SessionHeaderValue = new SessionHeader();
				m_Binding.SessionHeaderValue.sessionId = m_LoginResult.sessionId;
				
				m_strErrorMessage = null;
				
				return true;
			}
			catch (System.Web.Services.Protocols.SoapException se)
			{
				m_strErrorMessage = se.Message;
				return false;
			}
			catch (Exception anyException)
			{
				m_strErrorMessage = anyException.Message;
				return false;
			}
		}

        /// <summary>
        /// Returns 0 both when the describe throws and when there are no fields, so the caller must
        /// check GetErrorMessage to tell the two apart.
        /// </summary>
        public int GetContactFieldCount()
        {

			try
			{
				m_dsorContact = m_Binding.describeSObject("contact");
				m_strErrorMessage = null;
				return m_dsorContact.fields.Length;
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return 0;
			}
        }
        /// <summary>
        /// Stores the lead description in the same field the contact path uses, so after this call
        /// GetContactField and GetLeadRecord read lead fields.
        /// </summary>
        public int GetLeadFieldCount()
        {

			try
			{
				m_dsorContact = m_Binding.describeSObject("lead");
				m_strErrorMessage = null;
				return m_dsorContact.fields.Length;
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return 0;
			}
        }


        /// <summary>
        /// Copies one entry of the last describe result into cfd. An index outside 0 to count-1, or
        /// a call before any describe, throws and returns false.
        /// </summary>
        public bool GetContactField(int iIndex, ref COM_CONTACT_FIELD_DATA cfd)
		{
			try
			{					
                            	
				cfd.strLabel = m_dsorContact.fields[iIndex].label;		
				cfd.nLength = m_dsorContact.fields[iIndex].length;
				cfd.strName = m_dsorContact.fields[iIndex].name;
				cfd.type = m_dsorContact.fields[iIndex].type;

				m_strErrorMessage = null;
				return true;													
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return false;
			}
		}


		/// <summary>
		/// Describes the account object and returns the first field whose name contains Name,
		/// matched case-sensitively. When no field matches, it returns false with the error message
		/// already cleared.
		/// </summary>
		public bool GetContactAccountField(ref COM_CONTACT_FIELD_DATA cfd)
		{
			try
			{
				m_dsorAccount = m_Binding.describeSObject("account");
				m_strErrorMessage = null;

				string strField;

				for (int i = 0; i < m_dsorAccount.fields.Length; i++)
				{
					strField = m_dsorAccount.fields[i].name;
					if (strField.Contains("Name"))
					{
						
						cfd.strLabel = m_dsorAccount.fields[i].label;		
						cfd.nLength = m_dsorAccount.fields[i].length;
						cfd.strName = m_dsorAccount.fields[i].name;
						cfd.type = m_dsorAccount.fields[i].type;
						
						return true;
					}
		
				}
				return false;
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return false;
			}
		}


		/// <summary>
		/// Stores only the Id list in m_qrContactId; GetContactRecord fetches full rows one at a
		/// time. Returns -1 on failure, whereas the field count returns 0.
		/// </summary>
		public int GetContactRecordCount()
		{
			
			try
			{                			                								
				string SOQLString = "Select Id from Contact";
                
				m_qrContactId = m_Binding.query(SOQLString);
				m_strErrorMessage = null;
				if (m_qrContactId.records == null)
					return 0;
				return m_qrContactId.records.Length;
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return -1;
			}
		}

        public int GetLeadRecordCount()
        {

			try
			{
				string SOQLString = "Select Id from Lead";

				m_qrContactId = m_Binding.query(SOQLString);
				m_strErrorMessage = null;
				if (m_qrContactId.records == null)
					return 0;
				return m_qrContactId.records.Length;
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return -1;
			}

        }

        /// <summary>
        /// Takes the id at iIndex from the last record-count query, then runs a second query that
        /// selects every described field for that id. Example: with described fields Id and
        /// LastName, the query is Select Id, LastName from Contact where Id = 'X'. Because crd is
        /// passed by ref, members the code skips, such as dates the service leaves null, keep
        /// whatever the caller passed in.
        /// </summary>
        public bool GetContactRecord(
			int iIndex, 
			ref COM_CONTACT_RECORD_DATA crd)
		{

			try
			{
                QueryResult qr = null;
                Contact contact = (Contact)m_qrContactId.records[iIndex];
				
				//SOQL Query 
				string SOQLString = "Select ";
				int nCount;			
				// A comma follows every field except the last, so no trailing comma reaches the
				// query.
				for (nCount=0; nCount<m_dsorContact.fields.Length; nCount++) 
				{
					SOQLString += m_dsorContact.fields[nCount].name;
					if (nCount < (m_dsorContact.fields.Length - 1) ) 
					{
						SOQLString += ", ";
					}
				}
				SOQLString += " from Contact where Id = '" + contact.Id + "'";
				
				
				qr = m_Binding.query(SOQLString);
				m_strErrorMessage = null;

			    contact = (Contact)qr.records[0];
				
				crd.strId = contact.Id;
				crd.strAccountId = contact.AccountId;
				crd.strLastName = contact.LastName;
				crd.strFirstName = contact.FirstName;
				crd.strSalutation = contact.Salutation;
				crd.strRecordTypeId = contact.RecordTypeId;
				crd.strOtherStreet = contact.OtherStreet;
				crd.strOtherCity = contact.OtherCity;
				crd.strOtherState = contact.OtherState;
				crd.strOtherPostalCode = contact.OtherPostalCode;
				crd.strOtherCountry = contact.OtherCountry;
				crd.strMailingStreet = contact.MailingStreet;
				crd.strMailingCity = contact.MailingCity;
				crd.strMailingState = contact.MailingState;
				crd.strMailingPostalCode = contact.MailingPostalCode;
				crd.strMailingCountry = contact.MailingCountry;
				crd.strPhone = contact.Phone;
				crd.strFax = contact.Fax;
				crd.strMobilePhone = contact.MobilePhone;
				crd.strHomePhone = contact.HomePhone;
				crd.strOtherPhone = contact.OtherPhone;
				crd.strAssistantPhone = contact.AssistantPhone;
				crd.strReportsToId = contact.ReportsToId;
				crd.strEmail = contact.Email;
				crd.strTitle = contact.Title;
				crd.strDepartment = contact.Department;
				crd.strAssistantName = contact.AssistantName;
				crd.strLeadSource = contact.LeadSource;
				crd.strDescription = contact.Description;
				crd.strOwnerId = contact.OwnerId;
				crd.strCreatedById = contact.CreatedById;
				crd.strLastModifiedById = contact.LastModifiedById;

				if (contact.Birthdate != null)
					crd.dtBirthdate = (System.DateTime) contact.Birthdate;
				if (contact.CreatedDate != null)
					crd.dtCreatedDate = (System.DateTime) contact.CreatedDate;
				if (contact.LastModifiedDate != null)
					crd.dtLastModifiedDate = (System.DateTime) contact.LastModifiedDate;
				if (contact.SystemModstamp != null)
					crd.dtSystemModstamp = (System.DateTime) contact.SystemModstamp;
                if (contact.LastCURequestDate != null)
                    crd.dtLastCURequestDate = (System.DateTime)contact.LastCURequestDate;
				if (contact.LastCUUpdateDate != null)
					crd.dtLastCUUpdateDate = (System.DateTime) contact.LastCUUpdateDate;
				
				// get the account name
				if ((contact.AccountId != null) && (contact.AccountId.Length > 0))
				{
					SOQLString = "Select Name from account where id = '" + contact.AccountId + "'";
					qr = m_Binding.query(SOQLString);
					if (qr.size > 0)
					{
						Account account = (Account)qr.records[0];
						if (account.Name.Length > 0)
						{
							crd.strAccountName = account.Name;
						}
					}
				}                

				m_strErrorMessage = null;
				return true;													
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return false;
			}
		}
        /// <summary>
        /// Works like GetContactRecord, but takes its field list from m_dsorContact as filled by
        /// GetLeadFieldCount and its id from GetLeadRecordCount, so both must run for leads first.
        /// </summary>
        public bool GetLeadRecord(
			int iIndex, 
			ref COM_LEAD_RECORD_DATA crd)
		{

			try
			{
                QueryResult qr = null;
                Lead lead = (Lead)m_qrContactId.records[iIndex];

				//SOQL Query 
				string SOQLString = "Select ";
				int nCount;			
				for (nCount=0; nCount<m_dsorContact.fields.Length; nCount++) 
				{
					SOQLString += m_dsorContact.fields[nCount].name;
					if (nCount < (m_dsorContact.fields.Length - 1) ) 
					{
						SOQLString += ", ";
					}
				}
                SOQLString += " from Lead where Id = '" + lead.Id + "'";

				
				qr = m_Binding.query(SOQLString);
				m_strErrorMessage = null;

				lead = (Lead)qr.records[0];

				crd.strId = lead.Id;
				crd.strLastName = lead.LastName;
				crd.strFirstName = lead.FirstName;
				crd.strSalutation = lead.Salutation;
				crd.strTitle = lead.Title;
				crd.strCompany = lead.Company;
				crd.strStreet = lead.Street;
				crd.strCity = lead.City;
				crd.strState = lead.State;
				crd.strPostalCode = lead.PostalCode;
                crd.strCountry = lead.Country;
				crd.strPhone = lead.Phone;
				crd.strMobilePhone = lead.MobilePhone;
				crd.strFax = lead.Fax;
                crd.strEmail = lead.Email;
				crd.strWebsite = lead.Website;
				crd.strDescription = lead.Description;
				crd.strLeadSource = lead.LeadSource;
				crd.strStatus = lead.Status;
				crd.strIndustry = lead.Industry;
				crd.strRating = lead.Rating;
				if (lead.AnnualRevenue != null)
					crd.iAnnualRevenue = (double) lead.AnnualRevenue;
                if (lead.NumberOfEmployees != null)
                    crd.iNumberOfEmployees = (int) lead.NumberOfEmployees;
				crd.strOwenerId = lead.OwnerId;
                // IsConverted, IsUnreadByOwner and SystemModstamp are cast without a null check; a
                // row lacking one of them makes the cast throw, and the method returns false.
                crd.bIsConverted = (bool)lead.IsConverted;
                if (lead.ConvertedDate != null)
                    crd.dtConvertedDate = (System.DateTime)lead.ConvertedDate;
				crd.strConvertedAccountId = lead.ConvertedAccountId;
				crd.strConvertedContactId = lead.ConvertedContactId;
				crd.strConvertedOpportunityId = lead.ConvertedOpportunityId;
                crd.bIsUnreadByOwner = (bool)lead.IsUnreadByOwner;
                if (lead.CreatedDate != null)
                    crd.dtCreatedDate = (System.DateTime)lead.CreatedDate;
                crd.strCreatedById = lead.CreatedById;
                if (lead.LastModifiedDate != null)
                    crd.dtLastModifiedDate = (System.DateTime)lead.LastModifiedDate;
				crd.strLastModifiedById = lead.LastModifiedById;
                crd.dtSystemModstamp = (System.DateTime)lead.SystemModstamp;
				crd.strSICCode__c = lead.SICCode__c;
				crd.strPrimary__c = lead.Primary__c;
				if (lead.NumberofLocations__c != null)
					crd.iNumberofLocations__c = (double) lead.NumberofLocations__c;
				crd.strProductInterest__c = lead.ProductInterest__c;
				crd.strCurrentGenerators__c = lead.CurrentGenerators__c;

				m_strErrorMessage = null;
				return true;													
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return false;
			}
		}
		
	      
		/// <summary>
		/// Reads back the modification stamp after a save. An unknown id returns false with
		/// MinValue and leaves m_strErrorMessage as the previous call left it.
		/// </summary>
		public bool GetLastModifiedDate(string strId, out System.DateTime dtLastModified)
		{
			dtLastModified = System.DateTime.MinValue;
			try
			{                			                				
				Contact contact;

				string SOQLString = "Select LastModifiedDate from contact where Id = '" + EscapeSoqlLiteral(strId) + "'";
				QueryResult qr = m_Binding.query(SOQLString);

				if (qr.size == 0)
				{
					return false;
				}
				contact = (Contact)qr.records[0];

				dtLastModified = (System.DateTime) contact.LastModifiedDate;
				m_strErrorMessage = null;
				return true;
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;				
				return false;
			}
		}
        /// <summary>
        /// Lead counterpart of GetLastModifiedDate, with the same behaviour on an empty result.
        /// </summary>
        public bool GetLastModifiedDate_FromLead(string strId, out System.DateTime dtLastModified)
        {
            dtLastModified = System.DateTime.MinValue;
			try
			{                			                				
				Lead lead;

				string SOQLString = "Select LastModifiedDate from lead where Id = '" + EscapeSoqlLiteral(strId) + "'";
				QueryResult qr = m_Binding.query(SOQLString);

				if (qr.size == 0)
				{
					return false;
				}
				lead = (Lead)qr.records[0];

				dtLastModified = (System.DateTime) lead.LastModifiedDate;
				m_strErrorMessage = null;
				return true;
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;				
				return false;
			}
        }

		/// <summary>
		/// Builds the account that is looked up or created for a contact. The mailing address
		/// becomes the billing address, the other address becomes the shipping address, and phone
		/// and fax are copied as they are.
		/// </summary>
		private void CRDtoAccount(ref MitaNix.sforce.Account account, ref COM_CONTACT_RECORD_DATA crd)
		{
			account.Name = crd.strAccountName;
			account.Phone = crd.strPhone;
			account.Fax = crd.strFax;

			account.BillingCity = crd.strMailingCity;
			account.BillingStreet = crd.strMailingStreet;
			account.BillingState = crd.strMailingState;
			account.BillingCountry = crd.strMailingCountry;
			account.BillingPostalCode = crd.strMailingPostalCode;

			account.ShippingCity = crd.strOtherCity;
			account.ShippingCountry = crd.strOtherCountry;
			account.ShippingPostalCode = crd.strOtherPostalCode;
			account.ShippingState = crd.strOtherState;
			account.ShippingStreet = crd.strOtherStreet;            
		}

		private void CRDtoContact(ref MitaNix.sforce.Contact contact, ref COM_CONTACT_RECORD_DATA crd)
		{
			contact.Id = crd.strId;                                
			contact.AccountId = crd.strAccountId;                             
			contact.LastName = crd.strLastName;                                   
			contact.FirstName = crd.strFirstName;                                  
			contact.Salutation = crd.strSalutation;   
			contact.RecordTypeId = crd.strRecordTypeId;                             
			contact.OtherStreet = crd.strOtherStreet;  
			contact.OtherCity = crd.strOtherCity;    
			contact.OtherState = crd.strOtherState;  
			contact.OtherPostalCode = crd.strOtherPostalCode;
			contact.OtherCountry = crd.strOtherCountry;                               
			contact.MailingStreet = crd.strMailingStreet;
			contact.MailingCity = crd.strMailingCity;
			contact.MailingState = crd.strMailingState;
			contact.MailingPostalCode = crd.strMailingPostalCode;
			contact.MailingCountry = crd.strMailingCountry;
			contact.Phone = crd.strPhone;
			contact.Fax = crd.strFax;
			contact.MobilePhone = crd.strMobilePhone;
			contact.HomePhone = crd.strHomePhone;
			contact.OtherPhone = crd.strOtherPhone;
			contact.AssistantPhone = crd.strAssistantPhone;
			contact.ReportsToId = crd.strReportsToId;
		    contact.Email = crd.strEmail;                                
			contact.Title = crd.strTitle;  
			contact.Department = crd.strDepartment;
		    contact.AssistantName = crd.strAssistantName;                        
			contact.LeadSource = crd.strLeadSource;
			contact.Description = crd.strDescription;
			contact.OwnerId = crd.strOwnerId;
			contact.CreatedById = crd.strCreatedById;
			contact.LastModifiedById = crd.strLastModifiedById; 

			// A COM DATE of zero arrives as DateTime.FromOADate(0), so that value means no
			// birthdate and the field is left unset. Setting BirthdateSpecified is what makes the
			// XML serializer include the date.
			if (crd.dtBirthdate.Ticks != DateTime.FromOADate(0).Ticks)			
			{
				contact.Birthdate = crd.dtBirthdate;
				contact.BirthdateSpecified = true;
			}
		}

        /// <summary>
        /// Copies every member of the struct onto the lead, numbers and flags included. It has no
        /// zero-date check like CRDtoContact's because it copies no date.
        /// </summary>
        private void CRDtoLead(ref MitaNix.sforce.Lead lead, ref COM_LEAD_RECORD_DATA crd)
        {
            lead.Id = crd.strId;                                
			lead.LastName = crd.strLastName;                                   
			lead.FirstName = crd.strFirstName;                                  
			lead.Salutation = crd.strSalutation;                             
			lead.Title  = crd.strTitle;  
			lead.Company = crd.strCompany;                             
			lead.Street = crd.strStreet;                
			lead.City = crd.strCity;                    
			lead.State = crd.strState;  
			lead.PostalCode = crd.strPostalCode;
			lead.Country = crd.strCountry;                               
			lead.Phone = crd.strPhone;
			lead.MobilePhone = crd.strMobilePhone;
			lead.Fax = crd.strFax;
			lead.Email = crd.strEmail;                                
			lead.Website = crd.strWebsite;  
			lead.Description = crd.strDescription;
		    lead.LeadSource = crd.strLeadSource;
			lead.Status = crd.strStatus;
			lead.Industry = crd.strIndustry;                                      
			lead.Rating = crd.strRating;  
			lead.AnnualRevenue = crd.iAnnualRevenue;
		    lead.NumberOfEmployees = crd.iNumberOfEmployees;                               
			lead.OwnerId = crd.strOwenerId;                             
			lead.IsConverted = crd.bIsConverted;                    
			lead.ConvertedAccountId = crd.strConvertedAccountId;  
			lead.ConvertedContactId = crd.strConvertedContactId;
			
			lead.ConvertedOpportunityId = crd.strConvertedOpportunityId;
		    lead.IsUnreadByOwner = crd.bIsUnreadByOwner;                               
			lead.CreatedById = crd.strCreatedById;                        
			lead.LastModifiedById = crd.strLastModifiedById;              
			lead.SICCode__c = crd.strSICCode__c;                       
			lead.Primary__c = crd.strPrimary__c;                          
			lead.NumberofLocations__c = crd.iNumberofLocations__c;
		    lead.ProductInterest__c = crd.strProductInterest__c;             
			lead.CurrentGenerators__c = crd.strCurrentGenerators__c;  
        }
	    
		
		/// <summary>
		/// Resolves or creates the account named in crd first, then updates the contact and reads
		/// back its modification stamp. The account step matters only through strAccountId: when it
		/// is non-empty, it replaces crd.strAccountId on the contact. If the update succeeds but
		/// the stamp cannot be reread, the method still returns false.
		/// </summary>
		public bool UpdateContactRecord(COM_CONTACT_RECORD_DATA crd, 
			string[] arNullField, 
			out DateTime dtLastModified)
		{
			dtLastModified = System.DateTime.MinValue;
			try
			{                			                				
				sObject[] sObjects = new sObject[1];
				Contact contact = new Contact();
                Account account = new Account();
				CRDtoAccount(ref account, ref crd);
				string strAccountId;
				// The return value is not checked because strAccountId is always assigned, and it
				// is empty when no account could be found or created.
				CreateAccountRecord(account, out strAccountId);                

				contact.fieldsToNull = arNullField;
				CRDtoContact(ref contact, ref crd);

				if (strAccountId.Length > 0)
				{
					contact.AccountId = strAccountId;
				}
				sObjects[0] = contact;
				// The update targets the contact whose Id was copied from crd.strId, which is also
				// the id used to reread the stamp.
				SaveResult[] sr = m_Binding.update(sObjects);

				if (sr[0].success == true)
				{
					if (GetLastModifiedDate(crd.strId, out dtLastModified) == false)
					{
						return false;
					}
					m_strErrorMessage = null;
					return true;
				}
				else
				{
					m_strErrorMessage = sr[0].errors[0].message;
					return false;
				}
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return false;
			}
		}

        
        public bool UpdateLeadRecord(COM_LEAD_RECORD_DATA crd,
            string[] arNullField,
            out DateTime dtLastModified)
        {
            dtLastModified = System.DateTime.MinValue;
			try
			{                			                				
				sObject[] sObjects = new sObject[1];
				Lead lead = new Lead();
				
				// Names the fields to clear on the server, as for contacts.
				lead.fieldsToNull = arNullField;
				CRDtoLead(ref lead, ref crd);
                sObjects[0] = lead;
				SaveResult[] sr = m_Binding.update(sObjects);

				if (sr[0].success == true)
				{
					if (GetLastModifiedDate_FromLead(crd.strId, out dtLastModified) == false)
					{
						return false;
					}
					m_strErrorMessage = null;
					return true;
				}
				else
				{
					m_strErrorMessage = sr[0].errors[0].message;
					return false;
				}
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return false;
			}
        }

		/// <summary>
		/// Runs the same account step as UpdateContactRecord, then creates the contact and rereads
		/// its stamp with the new id. strId is set as soon as the create succeeds, so it can be
		/// non-null even when the method returns false.
		/// </summary>
		public bool CreateContactRecord(COM_CONTACT_RECORD_DATA crd, 
			out string strId, 
			out DateTime dtLastModified)
		{
			dtLastModified = System.DateTime.MinValue;
			strId = null;
			try
			{                			                				
				sObject[] sObjects = new sObject[1];
				Contact contact = new Contact();
				Account account = new Account();
				
				CRDtoAccount(ref account, ref crd);
				string strAccountId;
				CreateAccountRecord(account, out strAccountId);

				CRDtoContact(ref contact, ref crd);
				if (strAccountId.Length > 0)
				{
					contact.AccountId = strAccountId;
				}
				sObjects[0] = contact;
				SaveResult[] sr = m_Binding.create(sObjects);
				
				if (sr[0].success == true)
				{
					strId = sr[0].id;
					if (GetLastModifiedDate(strId, out dtLastModified) == false)
					{
						return false;
					}
					m_strErrorMessage = null;
					return true;
				}
				else
				{
					m_strErrorMessage = sr[0].errors[0].message;
					return false;
				}
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return false;
			}
		}

        /// <summary>
        /// Creates the lead from crd with no account step. As in CreateContactRecord, strId is
        /// already set when only the stamp reread fails.
        /// </summary>
        public bool CreateLeadRecord(COM_LEAD_RECORD_DATA crd, 
            out string strId,
			out System.DateTime dtLastModified)
        {
			dtLastModified = System.DateTime.MinValue;
			strId = null;
			try
			{                			                				
				sObject[] sObjects = new sObject[1];
				
				Lead lead = new Lead();
				CRDtoLead(ref lead, ref crd);
				sObjects[0] = lead;
				SaveResult[] sr = m_Binding.create(sObjects);
				if (sr[0].success == true)
				{
					strId = sr[0].id;
					if (GetLastModifiedDate_FromLead(strId, out dtLastModified) == false)
					{
						return false;
					}
					m_strErrorMessage = null;
					return true;
				}
				else
				{
					m_strErrorMessage = sr[0].errors[0].message;
					return false;
				}
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return false;
			}
        }


		/// <summary>
		/// Deletes the cases linked to the contact that the first query batch returns, and fails
		/// on the first delete result that failed.
		/// </summary>
		private bool DelContactCase(string strId) {
            try{
			    string SOQLString = "Select Id from case where ContactId = '" + EscapeSoqlLiteral(strId) + "'";
			    QueryResult qr = m_Binding.query(SOQLString);
			    if(qr.size == 0) {
				    return true;
			    }
			    string[] ids = new string[qr.records.Length];
			    for (int i = 0; i < qr.records.Length; ++i) {
					ids[i] = qr.records[i].Id;
			    }

			    DeleteResult[] drDeleteResult = m_Binding.delete(ids);
			    int iFailed = 0;
			    // iFailed counts the leading successes. Example: with results ok, ok, failed it
			    // stops at 2, and the message comes from the third result; when all succeed it
			    // equals the length.
			    while (iFailed < drDeleteResult.Length && drDeleteResult[iFailed].success == true)
				    ++iFailed;

			    if (iFailed == drDeleteResult.Length)
			    {
				    m_strErrorMessage = null;
				    return true;
			    }
			    m_strErrorMessage = drDeleteResult[iFailed].errors[0].message; 
			    return false;
            }
            catch (Exception e) {
	            m_strErrorMessage = e.Message;
	            return false;
            }
		}


        /// <summary>
        /// Deletes the contact's cases first and returns before touching the contact if that step
        /// fails, so a failed case delete never leaves the contact removed.
        /// </summary>
        public bool DeleteContactRecord(string strId)
		{
			DeleteResult[] drDeleteResult ;
			string[] ids ;
			try
			{
      
				if (DelContactCase(strId) == false) {
					return false;
				}
				ids = new string[1];
				ids[0] = strId;

				drDeleteResult = m_Binding.delete(ids);

				if (drDeleteResult[0].success == true)
				{
					m_strErrorMessage = null;
					return true;
				}
				else
				{
					m_strErrorMessage = drDeleteResult[0].errors[0].message; 
					return false;
				}
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return false;
			}
		}

		/// <summary>
		/// Deletes one lead by id with no related cleanup; the result for that single id decides
		/// the return value.
		/// </summary>
		public bool DeleteLeadRecord(string strId)
		{
			DeleteResult[] drDeleteResult ;
			string[] ids ;
			try
			{
				ids = new string[1];
				ids[0] = strId;

				drDeleteResult = m_Binding.delete(ids);

				if (drDeleteResult[0].success == true)
				{
					m_strErrorMessage = null;
					return true;
				}
				else
				{
					m_strErrorMessage = drDeleteResult[0].errors[0].message; 
					return false;
				}
			}
			catch (Exception e)
			{
				m_strErrorMessage = e.Message;
				return false;
			}
		}
    }
}
