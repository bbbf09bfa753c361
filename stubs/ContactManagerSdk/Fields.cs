// Stand-in for the contact manager's SDK: field descriptors and the database's field list.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace Act.Framework.Fields
{
    /// <summary>
    /// ContactSchema expands its spec strings into the field list every database starts with,
    /// marking a trailing "!" as read-only and giving text columns a StringSize attribute.
    /// FieldManager then adds, lists and removes fields on that list while holding a lock on the
    /// database. Save builds a new column name from CUST_, then the upper-cased letters and digits
    /// of the display name, then a three-digit count kept per database, so a first field called
    /// "Sales Rep" becomes CUST_SALESREP_001.
    /// </summary>
    public enum FieldDataType
    {
        String,
        Date,
        DateTime,
        YesNo,
        Card
    }

    public enum RecordType
    {
        Person
    }

    public enum FieldProperty
    {
        StringSize
    }

    public class LengthAttribute
    {
        public LengthAttribute(int length)
        {
        }
    }

    /// <summary>
    /// A field's attributes, in the order they were set, found by position or by property.
    /// </summary>
    public class FieldAttributeCollection
    {
        private List<FieldProperty> m_Properties = new List<FieldProperty>();
        private List<object> m_Values = new List<object>();

        public int Count
        {
            get { return m_Values.Count; }
        }

        public object this[int index]
        {
            get { return m_Values[index]; }
        }

        public object this[FieldProperty property]
        {
            get
            {
                int index = m_Properties.IndexOf(property);
                return index < 0 ? null : m_Values[index];
            }
            set
            {
                int index = m_Properties.IndexOf(property);
                if (index < 0)
                {
                    m_Properties.Add(property);
                    m_Values.Add(value);
                }
                else
                {
                    m_Values[index] = value;
                }
            }
        }
    }

    public class FieldDescriptor
    {
        internal string TableName = "TBL_CONTACT";
        internal bool ReadOnly;

        public FieldDescriptor(string displayName, RecordType recordType, FieldDataType fieldDataType)
        {
            DisplayName = displayName;
            FieldDataType = fieldDataType;
            Attributes = new FieldAttributeCollection();
        }

        public string DisplayName { get; private set; }
        public FieldDataType FieldDataType { get; private set; }
        /// <summary>
        /// Empty until the field is saved, when the database gives it a column of its own.
        /// </summary>
        public string ColumnName { get; internal set; }
        public bool IsPrimary { get; set; }
        public bool IsTracked { get; set; }
        public bool AllowEmpty { get; set; }
        public FieldAttributeCollection Attributes { get; private set; }
    }

    public class FieldDescriptorCollection : ReadOnlyCollection<FieldDescriptor>
    {
        internal FieldDescriptorCollection(IList<FieldDescriptor> fields)
            : base(fields)
        {
        }

        public FieldDescriptor FindByColumnName(string columnName)
        {
            foreach (FieldDescriptor field in this)
            {
                if (string.Compare(field.ColumnName, columnName, true) == 0)
                    return field;
            }
            return null;
        }
    }

    public class FieldManager
    {
        private ContactDatabase m_Database;

        internal FieldManager(ContactDatabase database)
        {
            m_Database = database;
        }

        /// <summary>
        /// Adds a new field to the contact table under a column name of its own. Display names
        /// are unique, ignoring case.
        /// </summary>
        public void Save(FieldDescriptor field)
        {
            lock (m_Database)
            {
                if (m_Database.Fields.Contains(field))
                    return;
                if (m_Database.Fields.Exists(f => string.Compare(f.DisplayName, field.DisplayName, true) == 0))
                    throw new ArgumentException("A field named " + field.DisplayName + " already exists.");
                StringBuilder column = new StringBuilder("CUST_");
                foreach (char c in field.DisplayName.ToUpperInvariant())
                {
                    if (char.IsLetterOrDigit(c))
                        column.Append(c);
                }
                m_Database.CustomFieldCount++;
                column.AppendFormat("_{0:000}", m_Database.CustomFieldCount);
                field.ColumnName = column.ToString();
                m_Database.Fields.Add(field);
            }
        }

        public FieldDescriptorCollection GetFields(RecordType recordType)
        {
            lock (m_Database)
            {
                return new FieldDescriptorCollection(m_Database.Fields.FindAll(f => f.TableName == "TBL_CONTACT"));
            }
        }

        /// <summary>
        /// Only fields added with Save can be deleted.
        /// </summary>
        public void Delete(FieldDescriptor field)
        {
            lock (m_Database)
            {
                if (!field.ColumnName.StartsWith("CUST_") || !m_Database.Fields.Remove(field))
                    throw new ArgumentException("The field " + field.DisplayName + " cannot be deleted.");
            }
        }
    }

    /// <summary>
    /// The contact fields every database has. Fields the database keeps itself are read-only.
    /// </summary>
    internal static class ContactSchema
    {
        // column, then its size for text fields or its type for the others; "!" marks read-only.
        private static readonly string[] s_Columns =
        {
            "FULLNAME 64", "COMPANYNAME 128", "FIRSTNAME 32", "MIDDLENAME 32", "LASTNAME 32",
            "NAMEPREFIX 16", "NAMESUFFIX 16", "SALUTATION 32", "JOBTITLE 64", "DEPARTMENT 64",
            "BUSINESS_PHONE 32", "BUSINESS_SUFFIX 16", "MOBILE_PHONE 32", "MOBILE_SUFFIX 16",
            "FAX_PHONE 32", "FAX_SUFFIX 16", "ALTERNATE_PHONE 32", "ALTERNATE_SUFFIX 16",
            "HOME_PHONE 32", "HOME_SUFFIX 16", "PAGER_PHONE 32", "PAGER_SUFFIX 16",
            "BUSINESS_LINE1 64", "BUSINESS_LINE2 64", "BUSINESS_LINE3 64", "BUSINESS_CITY 32",
            "BUSINESS_STATE 32", "BUSINESS_POSTALCODE 16", "BUSINESS_COUNTRYNAME 32",
            "HOME_LINE1 64", "HOME_LINE2 64", "HOME_LINE3 64", "HOME_CITY 32", "HOME_STATE 32",
            "HOME_POSTALCODE 16", "HOME_COUNTRYNAME 32", "CONTACTWEBADDRESS 128",
            "BUSINESS_EMAIL 128", "PERSONAL_EMAIL 128", "INSTANTMSGID 64", "SPOUSENAME 64",
            "CATEGORY 64", "REFERREDBY 64", "LASTRESULTS 128", "MANAGERUSERNAME 64",
            "USER1 64", "USER2 64", "USER3 64", "USER4 64", "USER5 64", "USER6 64", "USER7 64",
            "USER8 64", "USER9 64", "USER10 64", "BIRTHDATE Date", "LASTATTEMPTDATE DateTime",
            "LASTREACHDATE DateTime", "LASTMEETDATE DateTime", "LASTLETTERDATE DateTime",
            "LASTEMAILDATE DateTime", "ISIMPORTED YesNo", "ISPRIVATE YesNo",
            "TYPENUM 16!", "CREATEUSERNAME 64!", "EDITUSERNAME 64!", "CREATEDATE DateTime!",
            "EDITDATE DateTime!", "VWT_CONTACTACCESS.ACCESS_LEVEL 16!"
        };

        public static List<FieldDescriptor> CreateFields()
        {
            List<FieldDescriptor> fields = new List<FieldDescriptor>();
            foreach (string spec in s_Columns)
            {
                string[] parts = spec.TrimEnd('!').Split(' ');
                string[] name = parts[0].Split('.');
                ushort size;
                bool isText = ushort.TryParse(parts[1], out size);
                string column = name[name.Length - 1];
                string displayName = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(column.ToLowerInvariant().Replace('_', ' '));
                FieldDescriptor field = new FieldDescriptor(displayName, RecordType.Person,
                    isText ? FieldDataType.String : (FieldDataType)Enum.Parse(typeof(FieldDataType), parts[1]));
                field.ColumnName = column;
                field.ReadOnly = spec.EndsWith("!");
                if (name.Length > 1)
                    field.TableName = name[0];
                if (isText)
                    field.Attributes[FieldProperty.StringSize] = new Act.Framework.MutableEntities.StringSizeAttribute(size);
                fields.Add(field);
            }
            return fields;
        }
    }
}

namespace Act.Framework.MutableEntities
{
    public class StringSizeAttribute
    {
        internal StringSizeAttribute(ushort size)
        {
            Size = size;
        }

        public ushort Size { get; private set; }
    }
}
