/*
 * Defines a flat record of one contact's field values and the numbered message codes of the
 * add-in. ACT9ContactFields holds the data as public fields, mostly strings with a few bool and
 * DateTime fields. ACT9MSG_ErrorCode gives each message condition a fixed integer. Neither type
 * has behaviour; callers fill, copy and read them directly.
 */
#region NameSpaces...

using System;
using System.Windows.Forms;
using LayoutModifier;
using Act.Framework;
using System.Security.Cryptography;

#endregion

namespace ACT10Addin
{
    /// <summary>
    /// Value type, so assigning it copies every field. A default instance has null strings, false
    /// flags and DateTime.MinValue dates. Each field has a FieldID member of the same name, which
    /// ties it to the numeric identifier for the same data.
    /// </summary>
    public struct ACT9ContactFields
    {
        public string TYPENUM;
        public string ACCESS_LEVEL;
        public bool ISIMPORTED;
        /// <summary>
        /// One of eight DateTime fields, with LASTREACHDATE, LASTMEETDATE, LASTLETTERDATE,
        /// LASTEMAILDATE, EDITDATE, CREATEDATE and BIRTHDATE. Apart from ISIMPORTED and ISPRIVATE,
        /// all other fields are strings.
        /// </summary>
        public DateTime LASTATTEMPTDATE;
        public string COMPANYNAME;
        public string FULLNAME;
        public string FIRSTNAME;
        public string MIDDLENAME;
        public string LASTNAME;
        public string NAMEPREFIX;
        public string NAMESUFFIX;
        public string SALUTATION;
        public string JOBTITLE;
        public string DEPARTMENT;
        public string BUSINESS_PHONE;
        public string BUSINESS_SUFFIX;
        public string MOBILE_PHONE;
        public string MOBILE_SUFFIX;
        public string FAX_PHONE;
        public string FAX_SUFFIX;
        public string ALTERNATE_PHONE;
        public string ALTERNATE_SUFFIX;
        public string BUSINESS_LINE3;
        public string BUSINESS_LINE2;
        public string BUSINESS_LINE1;
        public string BUSINESS_CITY;
        public string BUSINESS_STATE;
        public string BUSINESS_POSTALCODE;
        public string BUSINESS_COUNTRYNAME;
        public string CONTACTWEBADDRESS;
        public string BUSINESS_EMAIL;
        public string CATEGORY;
        public string REFERREDBY;
        public string EDITUSERNAME;
        public string LASTRESULTS;
        public DateTime LASTREACHDATE;
        public DateTime LASTMEETDATE;
        public DateTime LASTLETTERDATE;
        public DateTime LASTEMAILDATE;
        public DateTime EDITDATE;
        public string MANAGERUSERNAME;
        public string CREATEUSERNAME;
        public bool ISPRIVATE;
        public DateTime CREATEDATE;
        /// <summary>
        /// USER1 to USER10 are ten string fields whose FieldID numbers are not in order, for
        /// example USER1 is 61 and USER2 is 60.
        /// </summary>
        public string USER1;
        public string USER2;
        public string USER3;
        public string USER4;
        public string USER5;
        public string USER6;
        public string USER7;
        public string USER8;
        public string USER9;
        public string USER10;
        public string HOME_LINE3;
        public string HOME_LINE2;
        public string HOME_LINE1;
        public string HOME_CITY;
        public string HOME_STATE;
        public string HOME_POSTALCODE;
        public string HOME_COUNTRYNAME;
        public string HOME_PHONE;
        public string HOME_SUFFIX;
        public string PERSONAL_EMAIL;
        public string INSTANTMSGID;
        public DateTime BIRTHDATE;
        public string PAGER_PHONE;
        public string PAGER_SUFFIX;
        public string SPOUSENAME;
    }
    /// <summary>
    /// Every member has an explicit value, so a code keeps its number whatever order the members
    /// are listed in; codes 1 to 21 run without gaps.
    /// </summary>
    public enum ACT9MSG_ErrorCode
    {

        /// <summary>
        /// -1 and NONE (0) are two separate values, so a test against one does not match the other.
        /// </summary>
        WCAddAct9_NO_ERROR = -1,
        NONE = 0,
        MSG_NOT_INSTALL_ACT = 1,
        MSG_REGISTER_ASSEMBLY_ERROR = 2,
        MSG_GET_CONTACTID_ERROR = 3,
        MSG_GET_GUID_ERROR = 4,
        MSG_OPEN_EXISTED_CONTACT_ERROR = 5,
        MSG_PREPARE_GETTING_GUID_ERROR = 6,
        MSG_MODIFY_CONTACT_ERROR = 7,
        MSG_PREPARE_ADDING_CONTACT_ERROR = 8,
        MSG_ILLEGAL_ADDRESS_VALUE = 9,
        MSG_ADD_CONTACT_ERROR = 10,
        MSG_DELETE_CONTACT_ERROR = 11,
        MSG_NOT_INSTALL_DOTNET2 = 12,
        MSG_NOT_FOUND_REGASM_EXE = 13,
        MSG_NOT_FOUND_ACT9ADDIN_DLL = 14,
        MSG_NOT_FOUND_ACT9ADDIN_TLB = 15,
        MSG_ADD_TAB_ERROR = 16,
        MSG_NOT_FOUND_CLY = 17,
        MSG_NOT_FOUND_PAD = 18,
        MSG_WRONG_USERNAME_OR_PASSWORD = 19,
        MSG_ACT_DATABASE_IS_BUSYING = 20,
        MSG_RECORD_DUPLICATE = 21,
    }
}
