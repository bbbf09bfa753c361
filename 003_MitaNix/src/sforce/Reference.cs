// The client of the CRM web service, in the form of a web reference generated from the
// service's description: only the calls and members that MitaNix_Class uses. The address is the
// setting "MitaNix.sforce.SforceService" in the calling program's configuration file.
namespace MitaNix.sforce {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Calls go to the address in Url, and the XmlInclude of sObject lets the serializer write and
    /// read the record types declared below wherever an sObject is expected.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="SoapBinding", Namespace=SforceService.Namespace)]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(sObject))]
    public class SforceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// This value is both the SOAP body namespace of every request and response and the XML
        /// namespace of every type below, so it has to match the service's enterprise description.
        /// </summary>
        internal const string Namespace = "urn:enterprise.soap.sforce.com";
        
        /// <summary>
        /// Sent as a SOAP header by each method whose SoapHeader attribute names this field, which
        /// is every method but login; it holds the session id those calls send.
        /// </summary>
        public SessionHeader SessionHeaderValue;
        
        public SforceService() {
            // ConfigurationManager.AppSettings returns null for a missing key, so without the
            // setting Url is null and no call has an address.
            this.Url = System.Configuration.ConfigurationManager.AppSettings["MitaNix.sforce.SforceService"];
        }
        
        /// <summary>
        /// Document/literal wrapped: the request body is one element named after the method that
        /// holds the parameters, the return value is read from the response child named result, and
        /// the empty action string sends an empty SOAPAction header.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace=Namespace, ResponseNamespace=Namespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public LoginResult login(string username, string password) {
            // Invoke serializes the parameters in order, posts the request to Url and throws a
            // SoapException when the service answers with a fault; element 0 of what it returns
            // holds the return value.
            object[] results = this.Invoke("login", new object[] {
                        username,
                        password});
            return ((LoginResult)(results[0]));
        }
        
        /// <summary>
        /// Login carries no such attribute and sends no session header, since it is the call that
        /// obtains a session; every method below carries it.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace=Namespace, ResponseNamespace=Namespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public DescribeSObjectResult describeSObject(string sObjectType) {
            object[] results = this.Invoke("describeSObject", new object[] {
                        sObjectType});
            return ((DescribeSObjectResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace=Namespace, ResponseNamespace=Namespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public QueryResult query(string queryString) {
            // The query text is sent as written, and each returned record's xsi:type picks which
            // derived class of sObject is created for it.
            object[] results = this.Invoke("query", new object[] {
                        queryString});
            return ((QueryResult)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace=Namespace, ResponseNamespace=Namespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public SaveResult[] create([System.Xml.Serialization.XmlElementAttribute("sObjects")] sObject[] sObjects) {
            // The XmlElement on the parameter writes each record as its own repeated sObjects
            // element rather than inside one wrapping array element; update does the same, and
            // delete does the same with ids.
            object[] results = this.Invoke("create", new object[] {
                        sObjects});
            return ((SaveResult[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace=Namespace, ResponseNamespace=Namespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public SaveResult[] update([System.Xml.Serialization.XmlElementAttribute("sObjects")] sObject[] sObjects) {
            object[] results = this.Invoke("update", new object[] {
                        sObjects});
            return ((SaveResult[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("SessionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace=Namespace, ResponseNamespace=Namespace, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("result")]
        public DeleteResult[] delete([System.Xml.Serialization.XmlElementAttribute("ids")] string[] ids) {
            // Takes record ids rather than records; each DeleteResult reports success or errors
            // for one of them.
            object[] results = this.Invoke("delete", new object[] {
                        ids});
            return ((DeleteResult[])(results[0]));
        }
    }
    
    /// <summary>
    /// Serialized as the SessionHeader element of the SOAP header; sessionId is the only value it
    /// carries.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace=SforceService.Namespace, IsNullable=false)]
    public class SessionHeader : System.Web.Services.Protocols.SoapHeader {
        public string sessionId;
    }
    
    /// <summary>
    /// Only these two response values are kept, because XmlSerializer skips elements that have no
    /// member here, so the service can return more without breaking the read.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class LoginResult {
        public string serverUrl;
        public string sessionId;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class DescribeSObjectResult {
        /// <summary>
        /// A flattened array: every fields element of the response becomes one Field, with no
        /// wrapper element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("fields")]
        public Field[] fields;
    }
    
    /// <summary>
    /// name is the field's API name, label its display text, and length the length the service
    /// reports for it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class Field {
        public string label;
        public int length;
        public string name;
        public fieldType type;
    }
    
    /// <summary>
    /// Element text is matched to member names exactly, so a type the service sends that is not
    /// listed here cannot be read into this enum and fails the read of the whole response.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public enum fieldType {
        /// <summary>
        /// The @ prefix lets the keywords string, int and double serve as member names; in XML they
        /// appear without it.
        /// </summary>
        @string,
        picklist,
        multipicklist,
        combobox,
        reference,
        base64,
        boolean,
        currency,
        textarea,
        @int,
        @double,
        percent,
        phone,
        id,
        date,
        datetime,
        time,
        url,
        email,
        encryptedstring,
        anyType,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class QueryResult {
        /// <summary>
        /// Also flattened, one sObject per records element; size is read from its own element and
        /// is not derived from this array.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("records")]
        public sObject[] records;
        public int size;
    }
    
    /// <summary>
    /// Each XmlInclude lets a derived record travel where sObject is declared, written with an
    /// xsi:type attribute that names it; a record class not listed here cannot be sent or read
    /// through sObject.
    /// </summary>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Account))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Contact))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Lead))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Case))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class sObject {
        /// <summary>
        /// A string member left null is not written to the request, so null alone says nothing
        /// about a field; listing its name here, such as MobilePhone, asks the service to clear it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("fieldsToNull", IsNullable=true)]
        public string[] fieldsToNull;
        /// <summary>
        /// Identifies the record on update and is the kind of value delete takes in its ids list.
        /// </summary>
        public string Id;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class Account : sObject {
        public string Name;
        public string Phone;
        public string Fax;
        public string BillingStreet;
        public string BillingCity;
        public string BillingState;
        public string BillingPostalCode;
        public string BillingCountry;
        public string ShippingStreet;
        public string ShippingCity;
        public string ShippingState;
        public string ShippingPostalCode;
        public string ShippingCountry;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class Contact : sObject {
        public string AccountId;
        public string LastName;
        public string FirstName;
        public string Salutation;
        public string RecordTypeId;
        public string OtherStreet;
        public string OtherCity;
        public string OtherState;
        public string OtherPostalCode;
        public string OtherCountry;
        public string MailingStreet;
        public string MailingCity;
        public string MailingState;
        public string MailingPostalCode;
        public string MailingCountry;
        public string Phone;
        public string Fax;
        public string MobilePhone;
        public string HomePhone;
        public string OtherPhone;
        public string AssistantPhone;
        public string ReportsToId;
        public string Email;
        public string Title;
        public string Department;
        public string AssistantName;
        public string LeadSource;
        /// <summary>
        /// DataType date writes only the date part. BirthdateSpecified follows XmlSerializer's
        /// Specified pattern: Birthdate is written only when the flag is true, reading a Birthdate
        /// element sets it to true, and XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.Nullable<System.DateTime> Birthdate;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BirthdateSpecified;
        public string Description;
        public string OwnerId;
        /// <summary>
        /// These dates have neither a Specified flag nor the date DataType, so they are read as
        /// full date-times.
        /// </summary>
        public System.Nullable<System.DateTime> CreatedDate;
        public string CreatedById;
        public System.Nullable<System.DateTime> LastModifiedDate;
        public string LastModifiedById;
        public System.Nullable<System.DateTime> SystemModstamp;
        public System.Nullable<System.DateTime> LastCURequestDate;
        public System.Nullable<System.DateTime> LastCUUpdateDate;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class Lead : sObject {
        public string LastName;
        public string FirstName;
        public string Salutation;
        public string Title;
        public string Company;
        public string Street;
        public string City;
        public string State;
        public string PostalCode;
        public string Country;
        public string Phone;
        public string MobilePhone;
        public string Fax;
        public string Email;
        public string Website;
        public string Description;
        public string LeadSource;
        public string Status;
        public string Industry;
        public string Rating;
        /// <summary>
        /// Nullable numbers and flags keep a missing element apart from zero or false.
        /// </summary>
        public System.Nullable<double> AnnualRevenue;
        public System.Nullable<int> NumberOfEmployees;
        public string OwnerId;
        public System.Nullable<bool> IsConverted;
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.Nullable<System.DateTime> ConvertedDate;
        public string ConvertedAccountId;
        public string ConvertedContactId;
        public string ConvertedOpportunityId;
        public System.Nullable<bool> IsUnreadByOwner;
        public System.Nullable<System.DateTime> CreatedDate;
        public string CreatedById;
        public System.Nullable<System.DateTime> LastModifiedDate;
        public string LastModifiedById;
        public System.Nullable<System.DateTime> SystemModstamp;
        /// <summary>
        /// Members ending in __c map to elements of exactly that name, because XmlSerializer
        /// matches names as written, case included.
        /// </summary>
        public string SICCode__c;
        public string Primary__c;
        public System.Nullable<double> NumberofLocations__c;
        public string ProductInterest__c;
        public string CurrentGenerators__c;
    }
    
    /// <summary>
    /// Declares no fields of its own, so only Id and fieldsToNull travel with it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class Case : sObject {
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class SaveResult {
        /// <summary>
        /// There is one result per record sent; when success is false the service's messages are in
        /// errors.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("errors")]
        public Error[] errors;
        public string id;
        public bool success;
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class DeleteResult {
        [System.Xml.Serialization.XmlElementAttribute("errors")]
        public Error[] errors;
        public bool success;
    }
    
    /// <summary>
    /// Only message is read from each error; any other error elements are skipped.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace=SforceService.Namespace)]
    public class Error {
        public string message;
    }
}
