/*
 * Reads a cards file and replays it against MitaNix_Class. After logging in and printing field
 * details, each card or record block creates a contact and a lead, while change and delete blocks
 * find the existing pair by full name and update or delete both. Record fields are written by
 * reflection through the s_Fields table, and fields left empty are collected, with their "str"
 * prefix removed, into the lists passed to the update calls. Every service call goes through
 * Report, and at the end all contacts and leads are read back and printed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MitaNix;

namespace ScanManager
{
    /// <summary>
    /// The scan manager's part with the CRM web service: each card of a cards file becomes a
    /// contact (with its account) and a lead; "change" and "delete" blocks act on both.
    /// </summary>
    internal static class Crm
    {
        // card field, then the contact's and the lead's field that takes it (null: none)
        private static readonly string[][] s_Fields =
        {
            new[] { "FIRSTNAME", "strFirstName", "strFirstName" },
            new[] { "LASTNAME", "strLastName", "strLastName" },
            new[] { "COMPANYNAME", "strAccountName", "strCompany" },
            new[] { "JOBTITLE", "strTitle", "strTitle" },
            new[] { "DEPARTMENT", "strDepartment", null },
            new[] { "BUSINESS_PHONE", "strPhone", "strPhone" },
            new[] { "MOBILE_PHONE", "strMobilePhone", "strMobilePhone" },
            new[] { "FAX_PHONE", "strFax", "strFax" },
            new[] { "HOME_PHONE", "strHomePhone", null },
            new[] { "BUSINESS_EMAIL", "strEmail", "strEmail" },
            new[] { "CONTACTWEBADDRESS", null, "strWebsite" },
            new[] { "BUSINESS_ADDRESS", "strMailing", "str" },
            new[] { "HOME_ADDRESS", "strOther", null }
        };

        /// <summary>
        /// Returns false only when Login fails; failures of later calls are printed and the run
        /// goes on.
        /// </summary>
        public static bool Run(string user, string password, string cardsFile)
        {
            MitaNix_Class crm = new MitaNix_Class();
            if (!Report(crm, "Login", crm.Login(user, password)))
                return false;
            Console.WriteLine("GetContactFieldCount: " + crm.GetContactFieldCount());
            COM_CONTACT_FIELD_DATA accountField = new COM_CONTACT_FIELD_DATA();
            if (Report(crm, "GetContactAccountField", crm.GetContactAccountField(ref accountField)))
                Console.WriteLine("  {0} ({1}, {2}, {3})", accountField.strName, accountField.strLabel, accountField.type, accountField.nLength);

            foreach (Card card in Card.Read(cardsFile))
            {
                Console.WriteLine();
                Console.WriteLine((card.Action + " " + card.Name).Trim());
                string id;
                DateTime modified;
                // Actions other than card, record, change and delete are printed and otherwise
                // ignored.
                if (card.Action == "card" || card.Action == "record")
                {
                    // The records are held as object so that reflection's SetValue writes into the
                    // very instance that is then cast and sent. Create calls take no list of
                    // cleared fields, so one shared list collects the names for both records and
                    // is not used afterwards.
                    object contact = NewContact();
                    object lead = new COM_LEAD_RECORD_DATA();
                    List<string> cleared = new List<string>();
                    Fill(card, contact, lead, cleared, cleared);
                    if (Report(crm, "CreateContactRecord", crm.CreateContactRecord((COM_CONTACT_RECORD_DATA)contact, out id, out modified)))
                        Console.WriteLine("  contact {0}, modified {1:u}", id, modified);
                    if (Report(crm, "CreateLeadRecord", crm.CreateLeadRecord((COM_LEAD_RECORD_DATA)lead, out id, out modified)))
                        Console.WriteLine("  lead {0}, modified {1:u}", id, modified);
                }
                else if (card.Action == "change" || card.Action == "delete")
                {
                    // Both whole lists are read back from the service for each such block, and the
                    // first record whose first name, a space and last name exactly equal the
                    // card's name is used.
                    COM_CONTACT_RECORD_DATA contact = Contacts(crm).Find(c => c.strFirstName + " " + c.strLastName == card.Name);
                    COM_LEAD_RECORD_DATA lead = Leads(crm).Find(l => l.strFirstName + " " + l.strLastName == card.Name);
                    if (card.Action == "delete")
                    {
                        Report(crm, "DeleteContactRecord", crm.DeleteContactRecord(contact.strId));
                        Report(crm, "DeleteLeadRecord", crm.DeleteLeadRecord(lead.strId));
                        continue;
                    }
                    object changedContact = contact;
                    object changedLead = lead;
                    List<string> contactNulls = new List<string>();
                    List<string> leadNulls = new List<string>();
                    // Separate lists are needed here because each update call gets the cleared
                    // names of its own record, for example MobilePhone when the card gives
                    // MOBILE_PHONE an empty value.
                    Fill(card, changedContact, changedLead, contactNulls, leadNulls);
                    if (Report(crm, "UpdateContactRecord", crm.UpdateContactRecord((COM_CONTACT_RECORD_DATA)changedContact, contactNulls.ToArray(), out modified)))
                        Console.WriteLine("  modified {0:u}", modified);
                    if (Report(crm, "UpdateLeadRecord", crm.UpdateLeadRecord((COM_LEAD_RECORD_DATA)changedLead, leadNulls.ToArray(), out modified)))
                        Console.WriteLine("  modified {0:u}", modified);
                }
            }

            // Both lists are read once more so the printout shows the service's state after every
            // block.
            Console.WriteLine();
            foreach (COM_CONTACT_RECORD_DATA contact in Contacts(crm))
                Console.WriteLine("contact {0} {1} {2}, account {3} ({4}), {5}, {6}, {7}, mobile {8}, modified {9:u}", contact.strId,
                    contact.strFirstName, contact.strLastName, contact.strAccountName, contact.strAccountId, contact.strTitle,
                    contact.strEmail, contact.strMailingCity, contact.strMobilePhone, contact.dtLastModifiedDate);
            foreach (COM_LEAD_RECORD_DATA lead in Leads(crm))
                Console.WriteLine("lead {0} {1} {2}, {3}, {4}, {5}, mobile {6}, modified {7:u}", lead.strId, lead.strFirstName,
                    lead.strLastName, lead.strCompany, lead.strTitle, lead.strCity, lead.strMobilePhone, lead.dtLastModifiedDate);
            Console.WriteLine("GetAccountNameCount: " + crm.GetAccountNameCount());
            return true;
        }

        /// <summary>
        /// A contact whose birthdate is COM's zero date, which counts as no birthdate.
        /// </summary>
        private static object NewContact()
        {
            COM_CONTACT_RECORD_DATA contact = new COM_CONTACT_RECORD_DATA();
            contact.dtBirthdate = DateTime.FromOADate(0);
            return contact;
        }

        /// <summary>
        /// Copies a card's fields into a contact and a lead; an empty value clears the field.
        /// </summary>
        private static void Fill(Card card, object contact, object lead, List<string> contactNulls, List<string> leadNulls)
        {
            // Column 1 of s_Fields names contact fields and column 2 lead fields, so
            // CONTACTWEBADDRESS reaches only the lead and HOME_PHONE only the contact.
            Fill(card, contact, 1, contactNulls);
            Fill(card, lead, 2, leadNulls);
        }

        /// <summary>
        /// Copies a card's fields into the record whose names stand in the given column of
        /// s_Fields. Addresses "line1;city;state;postal code;country" are read from the right.
        /// </summary>
        private static void Fill(Card card, object record, int column, List<string> nulls)
        {
            foreach (KeyValuePair<string, string> field in card.Fields)
            {
                // Card fields with no row in s_Fields, or with a null in this column, are skipped.
                string[] map = Array.Find(s_Fields, m => m[0] == field.Key);
                if (map == null || map[column] == null)
                    continue;
                string name = map[column];
                if (!field.Key.EndsWith("_ADDRESS"))
                {
                    Set(record, name, field.Value, nulls);
                    continue;
                }
                // Missing leading parts are padded so that the last four are always city, state,
                // postal code and country, and everything before them is street. "12 Main St;Unit
                // 4;Springfield;IL;62701;US" gives the street "12 Main St, Unit 4";
                // "Springfield;IL;62701;US" gets one empty part in front, so its street is empty
                // and is cleared.
                List<string> parts = new List<string>(field.Value.Split(';'));
                while (parts.Count < 5)
                    parts.Insert(0, "");
                // Trim drops the separators left by empty leading parts: ";Unit 4;a;b;c;d" joins
                // to ", Unit 4" and trims to "Unit 4".
                string street = string.Join(", ", parts.GetRange(0, parts.Count - 4).ToArray()).Trim(',', ' ');
                Set(record, name + "Street", street, nulls);
                Set(record, name + "City", parts[parts.Count - 4], nulls);
                Set(record, name + "State", parts[parts.Count - 3], nulls);
                Set(record, name + "PostalCode", parts[parts.Count - 2], nulls);
                Set(record, name + "Country", parts[parts.Count - 1], nulls);
            }
        }

        private static void Set(object record, string name, string value, List<string> nulls)
        {
            // The member is looked up by its exact public field name, for example strMailingCity
            // for BUSINESS_ADDRESS on a contact.
            FieldInfo field = record.GetType().GetField(name);
            // An empty value stores null and records the name minus its first three characters, so
            // strMobilePhone becomes MobilePhone.
            field.SetValue(record, value.Length > 0 ? value : null);
            if (value.Length == 0)
                nulls.Add(name.Substring(3));
        }

        private static List<COM_CONTACT_RECORD_DATA> Contacts(MitaNix_Class crm)
        {
            List<COM_CONTACT_RECORD_DATA> contacts = new List<COM_CONTACT_RECORD_DATA>();
            // The field count call comes first, with its result unused, before the record count
            // and the reads by index; Leads does the same.
            crm.GetContactFieldCount();
            int count = crm.GetContactRecordCount();
            for (int i = 0; i < count; i++)
            {
                // Each contact starts from NewContact and is passed by ref. A contact that fails
                // to read is reported and left out, so list positions need not match the service's
                // indexes.
                COM_CONTACT_RECORD_DATA contact = (COM_CONTACT_RECORD_DATA)NewContact();
                if (Report(crm, "GetContactRecord " + i, crm.GetContactRecord(i, ref contact)))
                    contacts.Add(contact);
            }
            return contacts;
        }

        private static List<COM_LEAD_RECORD_DATA> Leads(MitaNix_Class crm)
        {
            List<COM_LEAD_RECORD_DATA> leads = new List<COM_LEAD_RECORD_DATA>();
            crm.GetLeadFieldCount();
            int count = crm.GetLeadRecordCount();
            for (int i = 0; i < count; i++)
            {
                COM_LEAD_RECORD_DATA lead = new COM_LEAD_RECORD_DATA();
                if (Report(crm, "GetLeadRecord " + i, crm.GetLeadRecord(i, ref lead)))
                    leads.Add(lead);
            }
            return leads;
        }

        /// <summary>
        /// Prints a failed call with the service's message; a call that worked prints nothing
        /// unless it is named in the output anyway.
        /// </summary>
        private static bool Report(MitaNix_Class crm, string call, bool result)
        {
            string message;
            // The message is fetched before the result is checked and is shown only on failure: a
            // true "Login" prints "Login: True", while a true "GetContactRecord 3" prints nothing.
            crm.GetErrorMessage(out message);
            if (!result || !call.StartsWith("Get"))
                Console.WriteLine("{0}: {1}{2}", call, result, result ? "" : " (" + message + ")");
            return result;
        }
    }
}
