// Stand-in for the contact manager's SDK: the framework object that logs on to a database.
// Databases live in memory, one per pad file, for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Act.Framework.Contacts;
using Act.Framework.Fields;

namespace Act.Framework
{
    public class ActFramework
    {
        private ContactDatabase m_Database;
        private string m_UserName;
        private global::Act.Framework.Database.DatabaseManager m_DatabaseManager;

        public ActFramework()
        {
            m_DatabaseManager = new global::Act.Framework.Database.DatabaseManager(this);
        }

        public bool IsLoggedOn
        {
            get { return m_Database != null; }
        }

        /// <summary>
        /// Reads the pad file and opens its database; a pad that cannot be read throws.
        /// </summary>
        public void LogOn(string padFile, string userName, string password)
        {
            XmlDocument pad = new XmlDocument();
            pad.XmlResolver = null;
            try
            {
                pad.Load(padFile);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("The database could not be opened: " + ex.Message, ex);
            }
            m_Database = ContactDatabase.Open(Path.GetFullPath(padFile), pad.DocumentElement);
            m_UserName = userName;
        }

        public void LogOff()
        {
            m_DatabaseManager.UnlockDatabase();
            m_Database = null;
        }

        public global::Act.Framework.Database.DatabaseManager Database
        {
            get { return m_DatabaseManager; }
        }

        public global::Act.Framework.Database.ActDatabase ActDatabase
        {
            get { return new global::Act.Framework.Database.ActDatabase(LoggedOnDatabase); }
        }

        public FieldManager Fields
        {
            get { return new FieldManager(LoggedOnDatabase); }
        }

        public ContactManager Contacts
        {
            get { return new ContactManager(LoggedOnDatabase, m_UserName); }
        }

        internal ContactDatabase LoggedOnDatabase
        {
            get
            {
                ContactDatabase database = m_Database;
                if (database == null)
                    throw new InvalidOperationException("Not logged on to a database.");
                return database;
            }
        }
    }

    /// <summary>
    /// Sort order for contact lists; contacts come back in the order they were first saved.
    /// </summary>
    public class SortCriteria
    {
    }

    /// <summary>
    /// One database in memory: its fields, its saved contacts and its lock.
    /// </summary>
    internal class ContactDatabase
    {
        private static Dictionary<string, ContactDatabase> s_Databases = new Dictionary<string, ContactDatabase>(StringComparer.OrdinalIgnoreCase);

        public string Name;
        public string Location;
        public bool IsSubscriber;
        public List<FieldDescriptor> Fields = ContactSchema.CreateFields();
        public Dictionary<Guid, Dictionary<string, object>> Records = new Dictionary<Guid, Dictionary<string, object>>();
        public List<Guid> RecordOrder = new List<Guid>();
        public object LockOwner;
        public int CustomFieldCount;

        public static ContactDatabase Open(string padPath, XmlElement pad)
        {
            lock (s_Databases)
            {
                ContactDatabase database;
                if (!s_Databases.TryGetValue(padPath, out database))
                {
                    database = new ContactDatabase();
                    s_Databases.Add(padPath, database);
                }
                database.Name = pad.GetAttribute("name");
                database.Location = pad.GetAttribute("location");
                database.IsSubscriber = string.Compare(pad.GetAttribute("subscriber"), "true", true) == 0;
                return database;
            }
        }

        /// <summary>
        /// The contact layouts: "&lt;location&gt;/&lt;name&gt;-database files/Layouts".
        /// </summary>
        public string LayoutsFolder
        {
            get { return Path.Combine(Path.Combine(Location, Name + "-database files"), "Layouts"); }
        }

        /// <summary>
        /// Finds a field by its "TABLE.COLUMN" name, ignoring case; null when there is none.
        /// </summary>
        public FieldDescriptor FindField(string name)
        {
            lock (this)
            {
                return Fields.Find(f => string.Compare(f.TableName + "." + f.ColumnName, name, true) == 0);
            }
        }
    }
}

namespace Act.Framework.Database
{
    public enum DatabaseLockReason
    {
        BatchTransaction
    }

    public class DatabaseLockInformation
    {
    }

    public delegate void DatabaseLockHandler(object sender, DatabaseLockInformation databaseLockInformation);

    public class DatabaseManager
    {
        private ActFramework m_Framework;

        internal DatabaseManager(ActFramework framework)
        {
            m_Framework = framework;
        }

        public event DatabaseLockHandler BeforeDatabaseLock;

        /// <summary>
        /// True unless another framework object holds the lock.
        /// </summary>
        public bool CanILockImmediately()
        {
            object owner = m_Framework.LoggedOnDatabase.LockOwner;
            return owner == null || owner == m_Framework;
        }

        public void LockDatabase(DatabaseLockReason reason)
        {
            ContactDatabase database = m_Framework.LoggedOnDatabase;
            if (BeforeDatabaseLock != null)
                BeforeDatabaseLock(this, new DatabaseLockInformation());
            lock (database)
            {
                if (database.LockOwner != null && database.LockOwner != m_Framework)
                    throw new InvalidOperationException("The database is locked by another user.");
                database.LockOwner = m_Framework;
            }
        }

        /// <summary>
        /// Releases this framework's lock; without a lock or a logon it does nothing.
        /// </summary>
        public void UnlockDatabase()
        {
            if (!m_Framework.IsLoggedOn)
                return;
            ContactDatabase database = m_Framework.LoggedOnDatabase;
            lock (database)
            {
                if (database.LockOwner == m_Framework)
                    database.LockOwner = null;
            }
        }
    }

    public class ActDatabase
    {
        private ContactDatabase m_Database;

        internal ActDatabase(ContactDatabase database)
        {
            m_Database = database;
        }

        public bool IsSubscriber
        {
            get { return m_Database.IsSubscriber; }
        }
    }
}
