// Stand-in for the contact manager's SDK: contacts, their field values and the contact list.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Act.Framework.Fields;

namespace Act.Framework.Contacts
{
    public enum ContactType
    {
        Person
    }

    public class ContactList : ReadOnlyCollection<Contact>
    {
        internal ContactList(IList<Contact> contacts)
            : base(contacts)
        {
        }
    }

    public class ContactManager
    {
        private ContactDatabase m_Database;
        private string m_UserName;

        internal ContactManager(ContactDatabase database, string userName)
        {
            m_Database = database;
            m_UserName = userName;
        }

        /// <summary>
        /// A new contact with an ID of its own; it is saved by Update.
        /// </summary>
        public Contact CreateContact()
        {
            return new Contact(m_Database, m_UserName, Guid.NewGuid(), new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// sortCriteria is not read in this stub, and contacts come back in the order Update first
        /// saved them, unlike the SDK, which sorts the list by the given criteria.
        /// </summary>
        public ContactList GetContacts(SortCriteria[] sortCriteria)
        {
            lock (m_Database)
            {
                return Load(m_Database.RecordOrder);
            }
        }

        public ContactList GetContactsByID(SortCriteria[] sortCriteria, Guid[] ids)
        {
            lock (m_Database)
            {
                return Load(m_Database.RecordOrder.FindAll(id => Array.IndexOf(ids, id) >= 0));
            }
        }

        private ContactList Load(List<Guid> ids)
        {
            List<Contact> contacts = new List<Contact>();
            foreach (Guid id in ids)
                contacts.Add(new Contact(m_Database, m_UserName, id, new Dictionary<string, object>(m_Database.Records[id], StringComparer.OrdinalIgnoreCase)));
            return new ContactList(contacts);
        }

        public void DeleteContact(Contact contact)
        {
            lock (m_Database)
            {
                if (!m_Database.Records.Remove(contact.ID))
                    throw new ArgumentException("The contact is not in the database.");
                m_Database.RecordOrder.Remove(contact.ID);
            }
        }

        /// <summary>
        /// True when another saved contact has the same full name and company, ignoring case.
        /// </summary>
        public bool HasDuplicates(Contact contact, bool useDuplicateRules)
        {
            lock (m_Database)
            {
                foreach (KeyValuePair<Guid, Dictionary<string, object>> record in m_Database.Records)
                {
                    Contact saved = new Contact(m_Database, m_UserName, record.Key, record.Value);
                    if (record.Key != contact.ID &&
                        string.Compare(saved.FullName, contact.FullName, true) == 0 &&
                        string.Compare(saved.Company, contact.Company, true) == 0)
                        return true;
                }
                return false;
            }
        }

        public ContactFieldDescriptor[] GetContactFieldDescriptors()
        {
            lock (m_Database)
            {
                return m_Database.Fields.ConvertAll(f => new ContactFieldDescriptor(f)).ToArray();
            }
        }

        /// <summary>
        /// Finds a field by its "TABLE.COLUMN" name; an unknown name gives null.
        /// </summary>
        public ContactFieldDescriptor GetContactFieldDescriptor(string name, bool isRealName)
        {
            FieldDescriptor field = m_Database.FindField(name);
            return field == null ? null : new ContactFieldDescriptor(field);
        }
    }

    public class ContactFieldDescriptor
    {
        internal FieldDescriptor Field;

        internal ContactFieldDescriptor(FieldDescriptor field)
        {
            Field = field;
        }

        public string DisplayName
        {
            get { return Field.DisplayName; }
        }

        public string ColumnName
        {
            get { return Field.ColumnName; }
        }

        public FieldDataType FieldDataType
        {
            get { return Field.FieldDataType; }
        }

        public bool IsReadOnly
        {
            get { return Field.ReadOnly; }
        }

        public FieldAttributeCollection Attributes
        {
            get { return Field.Attributes; }
        }

        public object GetValue(Contact contact)
        {
            return contact.GetValue(Field);
        }

        public void SetValue(Contact contact, object value)
        {
            contact.SetValue(Field, value);
        }
    }

    /// <summary>
    /// Field values by "TABLE.COLUMN" name.
    /// </summary>
    public class ContactFieldValues
    {
        private Contact m_Contact;

        internal ContactFieldValues(Contact contact)
        {
            m_Contact = contact;
        }

        /// <summary>
        /// isRealName is not read in this stub, and name always goes to the same lookup. In the SDK
        /// the flag tells whether name is the real table-and-column name or the field's display
        /// name.
        /// </summary>
        public object this[string name, bool isRealName]
        {
            get { return m_Contact.GetValue(m_Contact.GetField(name)); }
            set { m_Contact.SetValue(m_Contact.GetField(name), value); }
        }
    }

    /// <summary>
    /// One contact with its own copy of the values; Update saves them to the database. Card
    /// fields hold pictures, kept as image data, so each read gives a new Image.
    /// </summary>
    public class Contact
    {
        private ContactDatabase m_Database;
        private string m_UserName;
        private Dictionary<string, object> m_Values;

        internal Contact(ContactDatabase database, string userName, Guid id, Dictionary<string, object> values)
        {
            m_Database = database;
            m_UserName = userName;
            m_Values = values;
            ID = id;
        }

        public Guid ID { get; private set; }

        public ContactType ContactType
        {
            get { return ContactType.Person; }
        }

        public string FullName
        {
            get { return (string)GetValue(GetField("TBL_CONTACT.FULLNAME")); }
            set { SetValue(GetField("TBL_CONTACT.FULLNAME"), value); }
        }

        public string Company
        {
            get { return (string)GetValue(GetField("TBL_CONTACT.COMPANYNAME")); }
            set { SetValue(GetField("TBL_CONTACT.COMPANYNAME"), value); }
        }

        public ContactFieldValues Fields
        {
            get { return new ContactFieldValues(this); }
        }

        /// <summary>
        /// Saves the contact, filling the fields the database keeps itself.
        /// </summary>
        public void Update()
        {
            lock (m_Database)
            {
                DateTime now = DateTime.Now;
                if (!m_Database.Records.ContainsKey(ID))
                {
                    m_Values["TBL_CONTACT.CREATEDATE"] = now;
                    m_Values["TBL_CONTACT.CREATEUSERNAME"] = m_UserName;
                    if (GetValue(GetField("TBL_CONTACT.MANAGERUSERNAME")) == null)
                        m_Values["TBL_CONTACT.MANAGERUSERNAME"] = m_UserName;
                    m_Database.RecordOrder.Add(ID);
                }
                m_Values["TBL_CONTACT.EDITDATE"] = now;
                m_Values["TBL_CONTACT.EDITUSERNAME"] = m_UserName;
                m_Values["TBL_CONTACT.TYPENUM"] = ContactType.ToString();
                m_Values["VWT_CONTACTACCESS.ACCESS_LEVEL"] = true.Equals(GetValue(GetField("TBL_CONTACT.ISPRIVATE"))) ? "Private" : "Public";
                m_Database.Records[ID] = new Dictionary<string, object>(m_Values, StringComparer.OrdinalIgnoreCase);
            }
        }

        internal FieldDescriptor GetField(string name)
        {
            FieldDescriptor field = m_Database.FindField(name);
            if (field == null)
                throw new ArgumentException("The field " + name + " does not exist.");
            return field;
        }

        internal object GetValue(FieldDescriptor field)
        {
            object value;
            if (!m_Values.TryGetValue(field.TableName + "." + field.ColumnName, out value))
                return null;
            if (field.FieldDataType == FieldDataType.Card)
                return new Bitmap(new MemoryStream((byte[])value));
            return value;
        }

        internal void SetValue(FieldDescriptor field, object value)
        {
            if (field.ReadOnly)
                throw new InvalidOperationException("The field " + field.ColumnName + " is read-only.");
            Type type = field.FieldDataType == FieldDataType.String ? typeof(string)
                : field.FieldDataType == FieldDataType.YesNo ? typeof(bool)
                : field.FieldDataType == FieldDataType.Card ? typeof(Image) : typeof(DateTime);
            if (value != null && !type.IsInstanceOfType(value))
                throw new ArgumentException("A " + value.GetType().Name + " value does not fit the field " + field.ColumnName + ".");
            if (value is Image)
            {
                MemoryStream data = new MemoryStream();
                ((Image)value).Save(data, ImageFormat.Png);
                value = data.ToArray();
            }
            m_Values[field.TableName + "." + field.ColumnName] = value;
        }
    }
}
