/*
 * Defines the value-type records that carry data across the COM boundary between MitaNix_Class and
 * its COM callers. One struct describes a single field of a described object, one carries a full
 * contact row and one a full lead row. MitaNix_Class fills these structs from query results in its
 * Get methods and reads them back through its CRDto helpers when creating or updating records, so
 * member names and types here must stay in step with those copy methods. Every string member is
 * marshalled as a BSTR, so COM clients receive ordinary automation strings.
 */
using MitaNix.sforce;   
using System.Runtime.InteropServices;


namespace MitaNix
{
	    
	/// <summary>
	/// Filled by GetContactField and GetContactAccountField from one entry of a describe result.
	/// Callers pass it by ref, and each call overwrites all four members below.
	/// </summary>
	public struct COM_CONTACT_FIELD_DATA 
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string strName;
			
		[MarshalAs(UnmanagedType.BStr)]		
		public string strLabel;
			
		public int nLength;
			
		/// <summary>
		/// Holds the service's own field type enumeration value, copied from the describe result;
		/// this member is the reason the sforce namespace is imported.
		/// </summary>
		public fieldType type;
	    
	}
	     
		/// <summary>
		/// Contact row passed by ref to GetContactRecord and by value to CreateContactRecord and
		/// UpdateContactRecord. strAccountName is not a contact field: on read it is filled from a
		/// second account query, and on write it names the account that is looked up or created
		/// before the contact is saved.
		/// </summary>
		public struct COM_CONTACT_RECORD_DATA
		{
			[MarshalAs(UnmanagedType.BStr)]
			public string strId;                                 
		    
		    
			[MarshalAs(UnmanagedType.BStr)]
			public string strAccountName;                                
		    
			[MarshalAs(UnmanagedType.BStr)]
			public string strAccountId;
		    
		    
			[MarshalAs(UnmanagedType.BStr)]
			public string strLastName;                                   
		    
		    
			[MarshalAs(UnmanagedType.BStr)]
			public string strFirstName;                                  
		    
		    
			[MarshalAs(UnmanagedType.BStr)]
			public string strSalutation;   

			[MarshalAs(UnmanagedType.BStr)]
			public string strRecordTypeId;
		    
		    
			/// <summary>
			/// On save, the Other* address members also become the account's shipping address and
			/// the Mailing* members become its billing address.
			/// </summary>
			[MarshalAs(UnmanagedType.BStr)]
			public string strOtherStreet;  

			[MarshalAs(UnmanagedType.BStr)]
			public string strOtherCity;    

			[MarshalAs(UnmanagedType.BStr)]
			public string strOtherState;  

			[MarshalAs(UnmanagedType.BStr)]
			public string strOtherPostalCode;

			[MarshalAs(UnmanagedType.BStr)]
			public string strOtherCountry;                               
		    
			[MarshalAs(UnmanagedType.BStr)]
			public string strMailingStreet;

			[MarshalAs(UnmanagedType.BStr)]
			public string strMailingCity;

			[MarshalAs(UnmanagedType.BStr)]
			public string strMailingState;

			[MarshalAs(UnmanagedType.BStr)]
			public string strMailingPostalCode;

			[MarshalAs(UnmanagedType.BStr)]
			public string strMailingCountry;
		    
			[MarshalAs(UnmanagedType.BStr)]
			public string strPhone;

			[MarshalAs(UnmanagedType.BStr)]
			public string strFax;

			[MarshalAs(UnmanagedType.BStr)]
			public string strMobilePhone;

			[MarshalAs(UnmanagedType.BStr)]
			public string strHomePhone;

			[MarshalAs(UnmanagedType.BStr)]
			public string strOtherPhone;

			[MarshalAs(UnmanagedType.BStr)]
			public string strAssistantPhone;

			[MarshalAs(UnmanagedType.BStr)]
			public string strReportsToId;

		    
			[MarshalAs(UnmanagedType.BStr)]
			public string strEmail;

			[MarshalAs(UnmanagedType.BStr)]  
			public string strTitle;

			[MarshalAs(UnmanagedType.BStr)]
			public string strDepartment;

			[MarshalAs(UnmanagedType.BStr)]
			public string strAssistantName;

		    
			[MarshalAs(UnmanagedType.BStr)]
			public string strLeadSource;

			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strDescription;

			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strOwnerId;

			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strCreatedById;

			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strLastModifiedById;
		    
			/// <summary>
			/// On read, date members are written only when the service returns a value, so a struct
			/// reused across calls keeps earlier dates for fields the new record lacks. On write,
			/// only dtBirthdate is sent, and only when it differs from the OLE Automation zero
			/// date, which is what a COM client's empty DATE becomes.
			/// </summary>
			public System.DateTime dtBirthdate;

			public System.DateTime dtCreatedDate;                        
			
			public System.DateTime dtLastModifiedDate;                   

			public System.DateTime dtSystemModstamp;                     

			public System.DateTime dtLastCURequestDate;

			public System.DateTime dtLastCUUpdateDate;
		}
		   
		/// <summary>
		/// Lead row used by GetLeadRecord, CreateLeadRecord and UpdateLeadRecord, in the same way
		/// as the contact struct. Members ending in __c map one to one onto the lead fields of the
		/// same name.
		/// </summary>
		public struct COM_LEAD_RECORD_DATA
		{
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strId;     

			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strLastName;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strFirstName;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strSalutation;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strTitle;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strCompany;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strStreet;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strCity;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strState;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strPostalCode;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strCountry;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strPhone;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strMobilePhone;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strFax;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strEmail;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strWebsite;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strDescription;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strLeadSource;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strStatus;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strIndustry;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strRating;
		    
			/// <summary>
			/// Holds a double copied from the lead's revenue field. On read it is set only when the
			/// service returns a value; otherwise the caller's value stays.
			/// </summary>
			public double iAnnualRevenue;
		    
			public int iNumberOfEmployees;
		    
			/// <summary>
			/// Carries the lead's OwnerId in both directions.
			/// </summary>
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strOwenerId;
		    
			/// <summary>
			/// Read back with a direct cast, so the lead must carry this flag. On write, it is
			/// always copied from this member.
			/// </summary>
			public bool bIsConverted;
		    
			public System.DateTime dtConvertedDate;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strConvertedAccountId;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strConvertedContactId;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strConvertedOpportunityId;
		    
			public bool bIsUnreadByOwner;
		    
			public System.DateTime dtCreatedDate;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strCreatedById;
		    
			public System.DateTime dtLastModifiedDate;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strLastModifiedById;
		    
			public System.DateTime dtSystemModstamp;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strSICCode__c;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strPrimary__c;
		    
			/// <summary>
			/// Held as a double, like the revenue member, and set on read only when the service
			/// returns a value.
			/// </summary>
			public double iNumberofLocations__c;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strProductInterest__c;
		    
			[MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
			public string strCurrentGenerators__c;
		}
		
}
