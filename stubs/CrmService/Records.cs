// Stand-in for the SOAP CRM web service: its object types and the records it keeps in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;

namespace CrmService
{
    /// <summary>
    /// A refusal of one record, reported in its result rather than as a fault.
    /// </summary>
    internal class RecordError : Exception
    {
        /// <summary>
        /// Records builds one ObjectType for each entry in s_Types and keeps every record in a
        /// single list. Describe, Query, Save and Delete each write one result element. A refusal
        /// of a single record is written as a RecordError inside that element, while a bad type,
        /// field or query raises a SoapFault for the whole call.
        /// </summary>
        public string StatusCode;

        public RecordError(string statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }
    }

    internal class ObjectType
    {
        public string Name;
        public string[] Required;
        public List<string[]> Fields = new List<string[]>();

        public string[] Field(string name)
        {
            return Fields.Find(f => string.Compare(f[0], name, true) == 0);
        }
    }

    internal class Record
    {
        public ObjectType Type;
        public Dictionary<string, string> Values = new Dictionary<string, string>();
    }

    internal class Records
    {
        private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly string[] s_SystemFields =
        {
            "Id", "CreatedDate", "CreatedById", "LastModifiedDate", "LastModifiedById", "SystemModstamp"
        };

        // Per object: its name, its required fields, then "name type length" for each field;
        // Id comes first, and the owner and system fields are added after the others.
        private static readonly string[][] s_Types =
        {
            new[] { "Account", "Name", "Name string 255", "AccountNumber string 40", "Phone phone 40",
                "Fax phone 40", "BillingStreet textarea 255", "BillingCity string 40", "BillingState string 80",
                "BillingPostalCode string 20", "BillingCountry string 80", "ShippingStreet textarea 255",
                "ShippingCity string 40", "ShippingState string 80", "ShippingPostalCode string 20",
                "ShippingCountry string 80" },
            new[] { "Contact", "LastName", "AccountId reference 18", "LastName string 80", "FirstName string 40",
                "Salutation picklist 40", "RecordTypeId reference 18", "OtherStreet textarea 255",
                "OtherCity string 40", "OtherState string 80", "OtherPostalCode string 20", "OtherCountry string 80",
                "MailingStreet textarea 255", "MailingCity string 40", "MailingState string 80",
                "MailingPostalCode string 20", "MailingCountry string 80", "Phone phone 40", "Fax phone 40",
                "MobilePhone phone 40", "HomePhone phone 40", "OtherPhone phone 40", "AssistantPhone phone 40",
                "ReportsToId reference 18", "Email email 80", "Title string 128", "Department string 80",
                "AssistantName string 40", "LeadSource picklist 40", "Birthdate date 0", "Description textarea 32000",
                "LastCURequestDate datetime 0", "LastCUUpdateDate datetime 0" },
            new[] { "Lead", "LastName,Company", "LastName string 80", "FirstName string 40", "Salutation picklist 40",
                "Title string 128", "Company string 255", "Street textarea 255", "City string 40", "State string 80",
                "PostalCode string 20", "Country string 80", "Phone phone 40", "MobilePhone phone 40", "Fax phone 40",
                "Email email 80", "Website url 255", "Description textarea 32000", "LeadSource picklist 40",
                "Status picklist 40", "Industry picklist 40", "Rating picklist 40", "AnnualRevenue currency 0",
                "NumberOfEmployees int 0", "IsConverted boolean 0", "ConvertedDate date 0",
                "ConvertedAccountId reference 18", "ConvertedContactId reference 18",
                "ConvertedOpportunityId reference 18", "IsUnreadByOwner boolean 0", "SICCode__c string 15",
                "Primary__c picklist 255", "NumberofLocations__c double 0", "ProductInterest__c picklist 255",
                "CurrentGenerators__c string 100" },
            new[] { "Case", "", "ContactId reference 18", "Subject string 255" }
        };

        private List<ObjectType> m_Types = new List<ObjectType>();
        private List<Record> m_Records = new List<Record>();
        private int m_LastId;
        private DateTime m_LastStamp;

        public Records()
        {
            foreach (string[] spec in s_Types)
            {
                ObjectType type = new ObjectType();
                type.Name = spec[0];
                type.Required = spec[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<string> fields = new List<string>(spec);
                fields[1] = "Id id 18";
                fields.AddRange(new[] { "OwnerId reference 18", "CreatedDate datetime 0", "CreatedById reference 18",
                    "LastModifiedDate datetime 0", "LastModifiedById reference 18", "SystemModstamp datetime 0" });
                for (int i = 1; i < fields.Count; i++)
                    type.Fields.Add(fields[i].Split(' '));
                m_Types.Add(type);
            }
        }

        private ObjectType Type(string name)
        {
            ObjectType type = m_Types.Find(t => string.Compare(t.Name, name, true) == 0);
            if (type == null)
                throw new SoapFault("INVALID_TYPE: sObject type '" + name + "' is not supported.");
            return type;
        }

        public void Describe(string typeName, XmlWriter result)
        {
            ObjectType type = Type(typeName);
            result.WriteStartElement("result", Program.Namespace);
            foreach (string[] field in type.Fields)
            {
                result.WriteStartElement("fields", Program.Namespace);
                // Each field here gets only a label, length, name and type, fewer properties than
                // the real service's field results. The label drops __c and splits each
                // lower-to-upper pair, so NumberofLocations__c becomes "Numberof Locations".
                result.WriteElementString("label", Program.Namespace, Regex.Replace(field[0].Replace("__c", ""), "([a-z])([A-Z])", "$1 $2"));
                result.WriteElementString("length", Program.Namespace, field[2]);
                result.WriteElementString("name", Program.Namespace, field[0]);
                result.WriteElementString("type", Program.Namespace, field[1]);
                result.WriteEndElement();
            }
            result.WriteElementString("name", Program.Namespace, type.Name);
            result.WriteEndElement();
        }

        /// <summary>
        /// Runs "select f1, f2 from Object" with an optional "where Field = 'value'", the value
        /// compared ignoring case, with \' and \\ escapes.
        /// </summary>
        public void Query(string soql, XmlWriter result)
        {
            // Only this one query shape is accepted, so anything else, such as order by or limit,
            // faults as MALFORMED_QUERY here.
            Match match = Regex.Match(soql, @"^\s*select\s+(?<fields>.+?)\s+from\s+(?<type>\w+)(\s+where\s+(?<field>\w+)\s*=\s*'(?<value>(?:[^'\\]|\\.)*)')?\s*$",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
                throw new SoapFault("MALFORMED_QUERY: " + soql);
            ObjectType type = Type(match.Groups["type"].Value);
            List<string> fields = new List<string>();
            foreach (string name in match.Groups["fields"].Value.Split(','))
                fields.Add(Field(type, name.Trim())[0]);
            string where = match.Groups["field"].Success ? Field(type, match.Groups["field"].Value)[0] : null;
            string value = Regex.Replace(match.Groups["value"].Value, @"\\(.)", "$1");

            List<Record> found = m_Records.FindAll(r => r.Type == type &&
                (where == null || (r.Values.ContainsKey(where) && string.Compare(r.Values[where], value, true) == 0)));
            result.WriteStartElement("result", Program.Namespace);
            // All matches come back in one reply with done set to true and no query locator,
            // unlike the service, which returns large results in batches.
            result.WriteElementString("done", Program.Namespace, "true");
            foreach (Record record in found)
            {
                result.WriteStartElement("records", Program.Namespace);
                result.WriteAttributeString("xsi", "type", XsiNamespace, "sf:" + type.Name);
                result.WriteElementString("Id", Program.Namespace, record.Values["Id"]);
                foreach (string field in fields)
                {
                    if (field != "Id" && record.Values.ContainsKey(field))
                        result.WriteElementString(field, Program.Namespace, record.Values[field]);
                }
                result.WriteEndElement();
            }
            result.WriteElementString("size", Program.Namespace, found.Count.ToString());
            result.WriteEndElement();
        }

        private static string[] Field(ObjectType type, string name)
        {
            string[] field = type.Field(name);
            if (field == null)
                throw new SoapFault("INVALID_FIELD: No such column '" + name + "' on entity '" + type.Name + "'.");
            return field;
        }

        /// <summary>
        /// Creates a record, or updates the one with the given Id: the fields given are set, the
        /// fields named in fieldsToNull cleared, and the system fields kept by the service.
        /// </summary>
        public void Save(XmlElement element, bool create, XmlWriter result)
        {
            result.WriteStartElement("result", Program.Namespace);
            try
            {
                Record record = null;
                ObjectType type;
                if (create)
                {
                    string typeName = element.GetAttribute("type", XsiNamespace);
                    type = Type(typeName.Substring(typeName.IndexOf(':') + 1));
                }
                else
                {
                    XmlNode id = element.SelectSingleNode("*[local-name()='Id']");
                    record = id == null ? null : m_Records.Find(r => r.Values["Id"] == id.InnerText);
                    if (record == null)
                        throw new RecordError("INVALID_ID_FIELD", "No record with the id " + (id == null ? "(none)" : id.InnerText) + ".");
                    type = record.Type;
                }
                Dictionary<string, string> values = record == null ? new Dictionary<string, string>() : new Dictionary<string, string>(record.Values);
                foreach (XmlElement child in element.SelectNodes("*"))
                {
                    string[] field = type.Field(child.LocalName);
                    if (child.LocalName == "fieldsToNull" || child.GetAttribute("nil", XsiNamespace) == "true")
                        continue;
                    if (field == null)
                        throw new RecordError("INVALID_FIELD", "No such column '" + child.LocalName + "' on entity '" + type.Name + "'.");
                    if (Array.IndexOf(s_SystemFields, field[0]) < 0)
                        values[field[0]] = child.InnerText;
                }
                foreach (XmlElement child in element.SelectNodes("*[local-name()='fieldsToNull']"))
                {
                    string[] field = type.Field(child.InnerText);
                    if (field == null)
                        throw new RecordError("INVALID_FIELD", "No such column '" + child.InnerText + "' on entity '" + type.Name + "'.");
                    values.Remove(field[0]);
                }
                foreach (string required in type.Required)
                {
                    if (!values.ContainsKey(required) || values[required].Length == 0)
                        throw new RecordError("REQUIRED_FIELD_MISSING", "Required fields are missing: [" + required + "]");
                }

                string now = Stamp();
                if (record == null)
                {
                    record = new Record();
                    record.Type = type;
                    // An Id here is the type's first three letters in capitals followed by a
                    // twelve-digit count shared by all types, so if the first record saved is a
                    // Contact it gets CON000000000001, not an id with the service's key prefix.
                    values["Id"] = string.Format("{0}{1:000000000000}", type.Name.Substring(0, 3).ToUpper(), ++m_LastId);
                    values["CreatedDate"] = now;
                    values["CreatedById"] = "USR000000000001";
                    if (!values.ContainsKey("OwnerId"))
                        values["OwnerId"] = "USR000000000001";
                    m_Records.Add(record);
                }
                values["LastModifiedDate"] = now;
                values["SystemModstamp"] = now;
                values["LastModifiedById"] = "USR000000000001";
                record.Values = values;
                result.WriteElementString("id", Program.Namespace, values["Id"]);
                result.WriteElementString("success", Program.Namespace, "true");
            }
            catch (RecordError error)
            {
                WriteError(error, result);
            }
            result.WriteEndElement();
        }

        public void Delete(string id, XmlWriter result)
        {
            result.WriteStartElement("result", Program.Namespace);
            if (m_Records.RemoveAll(r => r.Values["Id"] == id) > 0)
            {
                result.WriteElementString("id", Program.Namespace, id);
                result.WriteElementString("success", Program.Namespace, "true");
            }
            else
            {
                WriteError(new RecordError("INVALID_CROSS_REFERENCE_KEY", "No record with the id " + id + "."), result);
            }
            result.WriteEndElement();
        }

        private static void WriteError(RecordError error, XmlWriter result)
        {
            result.WriteStartElement("errors", Program.Namespace);
            result.WriteElementString("message", Program.Namespace, error.StatusCode + ": " + error.Message);
            result.WriteElementString("statusCode", Program.Namespace, error.StatusCode);
            result.WriteEndElement();
            result.WriteElementString("success", Program.Namespace, "false");
        }

        /// <summary>
        /// The time of a change, to the millisecond and always later than the one before.
        /// </summary>
        private string Stamp()
        {
            DateTime now = DateTime.UtcNow;
            now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
            m_LastStamp = now > m_LastStamp ? now : m_LastStamp.AddMilliseconds(1);
            return m_LastStamp.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }
    }
}
