/*
 * Declares the COM contract the add-in uses: numeric field identifiers, a field-kind enum and two
 * COM interfaces. FieldID is typed ulong, so its members cast directly to the defineFieldID
 * parameters of WorldCard_Interface10. Contacts are addressed by Guid. The read, modify and delete
 * methods take one, while the Add methods take none, and UpdateNewContact hands back the new
 * contact's Guid through an out parameter.
 */
using System;
using System.Runtime.InteropServices;

namespace ACT10Addin
{
    /// <summary>
    /// Six kinds of field value, while the interface has typed Get, Add and Modify methods only for
    /// string, DateTime and bool.
    /// </summary>
    internal enum FieldType
    {
        String,
        DateTime,
        Boolean,
        Int32,
        Currency,
        ByteArray
    }

    #region WorldCard Contact Information/Field Definition Code
    /// <summary>
    /// Numbers are fixed and not contiguous, with 10, 27, 30, 44, 54 and 57 absent, so members must
    /// not be renumbered or derived from position. Values 75 to 79 have no same-named field in
    /// ACT9ContactFields.
    /// </summary>
    public enum FieldID : ulong
    {

        CREATEUSERNAME = 0,
        EDITUSERNAME = 1,
        MANAGERUSERNAME = 2,
        TYPENUM = 3,
        BUSINESS_LINE2 = 4,
        BIRTHDATE = 5,
        HOME_LINE3 = 6,
        MOBILE_PHONE = 7,
        ALTERNATE_PHONE = 8,
        CONTACTWEBADDRESS = 9,
        SPOUSENAME = 11,
        BUSINESS_PHONE = 12,
        BUSINESS_COUNTRYNAME = 13,
        DEPARTMENT = 14,
        FAX_SUFFIX = 15,
        NAMESUFFIX = 16,
        CATEGORY = 17,
        MOBILE_SUFFIX = 18,
        USER5 = 19,
        USER3 = 20,
        HOME_LINE1 = 21,
        NAMEPREFIX = 22,
        BUSINESS_LINE1 = 23,
        HOME_CITY = 24,
        LASTATTEMPTDATE = 25,
        LASTRESULTS = 26,
        LASTEMAILDATE = 28,
        LASTMEETDATE = 29,
        PERSONAL_EMAIL = 31,
        EDITDATE = 32,
        HOME_PHONE = 33,
        INSTANTMSGID = 34,
        FIRSTNAME = 35,
        COMPANYNAME = 36,
        BUSINESS_SUFFIX = 37,
        PAGER_SUFFIX = 38,
        SALUTATION = 39,
        PAGER_PHONE = 40,
        LASTNAME = 41,
        FAX_PHONE = 42,
        HOME_LINE2 = 43,
        BUSINESS_EMAIL = 45,
        HOME_COUNTRYNAME = 46,
        HOME_SUFFIX = 47,
        LASTREACHDATE = 48,
        BUSINESS_STATE = 49,
        FULLNAME = 50,
        ISIMPORTED = 51,
        REFERREDBY = 52,
        USER10 = 53,
        USER7 = 55,
        USER6 = 56,
        USER4 = 58,
        CREATEDATE = 59,
        USER2 = 60,
        USER1 = 61,
        BUSINESS_CITY = 62,
        BUSINESS_LINE3 = 63,
        ISPRIVATE = 64,
        USER9 = 65,
        USER8 = 66,
        HOME_STATE = 67,
        ALTERNATE_SUFFIX = 68,
        JOBTITLE = 69,
        LASTLETTERDATE = 70,
        HOME_POSTALCODE = 71,
        BUSINESS_POSTALCODE = 72,
        MIDDLENAME = 73,
        ACCESS_LEVEL = 74,
        BUSINESS_ADDRESS = 75,
        HOME_ADDRESS = 76,
        CUST_CARD_FRONT = 77,
        CUST_CARD_BACK = 78,
        CUST_LOGO = 79
    }

    /// <summary>
    /// The fixed Guid is the interface identifier COM clients bind to. InterfaceIsDual exposes the
    /// methods both through the vtable and through IDispatch for late-bound callers.
    /// </summary>
    [Guid("B3D5988C-6292-4338-8C57-E750B54CC1CA"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface WorldCard_Interface10
    {
	    /// <summary>
	    /// Most members report only success as a bool. This method and GetErrorCode hand back a
	    /// string and an int through out and ref parameters instead.
	    /// </summary>
	    void GetErrorMessage(out string out_ErrorMessage);
	    bool LogOn(string in_XmlPADFile, string in_UserName, string in_Password);
	    bool Initialize(string in_XmlPADFile);
	    void LogOff();
	    bool GetContactListCount(ref int out_Count);
	    bool BeforeGetContactGuid();
	    bool GetContactGuid(int in_Index, ref Guid out_GUID);
	    void AfterGetContactGuid();
	    bool DeleteContact(ref Guid in_GUID);
	    bool GetStringFieldValue(ref Guid GUID, ulong defineFieldID, out string FieldValue);
	    bool GetDateTimeFieldValue(ref Guid GUID, ulong defineFieldID, out DateTime FieldValue);
	    bool GetBoolFieldValue(ref Guid GUID, ulong defineFieldID, out bool FieldValue);
	    void CloseExistedContact();
	    bool IsAddingNewContact();
	    /// <summary>
	    /// The Add methods take no Guid, so the contact they fill gets an identity only when
	    /// UpdateNewContact returns one.
	    /// </summary>
	    bool AddStringFieldValue(ulong defineFieldID, string FieldValue);
	    bool AddDateTimeFieldValue(ulong defineFieldID, DateTime FieldValue);
	    bool AddBoolFieldValue(ulong defineFieldID, bool FieldValue);
	    bool UpdateNewContact(out Guid GUID, bool bCheckDuplicate);
        void AfterAddContact();
	    /// <summary>
	    /// Each Modify call names its target by Guid, passed by ref, and so does
	    /// UpdateModifiedContact.
	    /// </summary>
	    bool ModifyStringFieldValue(ref Guid GUID, ulong defineFieldID, string FieldValue);
	    bool ModifyDateTimeFieldValue(ref Guid GUID, ulong defineFieldID, DateTime FieldValue);
	    bool ModifyBoolFieldValue(ref Guid GUID, ulong defineFieldID, bool FieldValue);
	    bool UpdateModifiedContact(ref Guid GUID);
	    bool GetMD5Hash(out string out_Result, ref int in_Length);
	    void GetErrorCode(ref int out_ErrorCode);
    }

    /// <summary>
    /// The COM event interface of WorldCard10. No events are raised, so it declares none.
    /// </summary>
    [Guid("FA4EFA0C-348F-4EDD-867E-F967B188A35F"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WorldCard_Events10
    {
    }
    #endregion //WorldCard Contact Inforamtion/Field Definition Code
}
