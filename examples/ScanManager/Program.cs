/*
 * Runs the suite's WorldCard10 COM object from the command line and prints each call's outcome.
 * The "act" mode logs on, prints the database hash and calls Initialize. When a cards file is
 * given, it also applies each card and lists the contacts, then logs off. The "crm" mode hands its
 * three arguments to Crm.Run. The "wait" mode creates a hidden ScanWindow and runs a message loop,
 * and the window runs the "act" sequence each time its registered message arrives. Most
 * WorldCard10 calls go through Report, which prints the call's result together with the error code
 * and message the object holds right after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ACT10Addin;

namespace ScanManager
{
    /// <summary>
    /// Does the scan manager's part and no more: it calls the suite's COM libraries as the scan
    /// manager does, and prints what each call gives.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The exit code is 0 when Act or Crm.Run returns true, 1 when it returns false, and 2 when
        /// the arguments match no mode. For example, "act db.pad user pw" passes a null cards file,
        /// so Act only logs on, reads the hash, initializes and logs off.
        /// </summary>
        private static int Main(string[] args)
        {
            // The "act" mode takes four or more arguments and ignores any after the fifth, while
            // "crm" and "wait" need exactly four and five.
            if (args.Length >= 4 && args[0] == "act")
                return Act(args[1], args[2], args[3], args.Length > 4 ? args[4] : null) ? 0 : 1;
            if (args.Length == 4 && args[0] == "crm")
                return Crm.Run(args[1], args[2], args[3]) ? 0 : 1;
            if (args.Length == 5 && args[0] == "wait")
            {
                // The delegate captures args, so every message repeats Act with the same database,
                // user, password and cards file. Act's result is dropped here, so a failed run
                // does not end the loop.
                ScanWindow window = new ScanWindow(delegate { Act(args[1], args[2], args[3], args[4]); });
                Console.WriteLine("Waiting for \"Scan Business Cards\" (Ctrl+C ends)");
                // No form is passed, so closing a window never ends this loop. It runs only to
                // pump messages to the hidden window.
                Application.Run();
                // Keeps the window object reachable until the loop returns, because the local
                // variable is not otherwise read after construction.
                GC.KeepAlive(window);
                return 0;
            }

            Console.Error.WriteLine("usage: ScanManager act <pad> <user> <password> [<cards-file>]");
            Console.Error.WriteLine("       ScanManager crm <user> <password> <cards-file>");
            Console.Error.WriteLine("       ScanManager wait <pad> <user> <password> <cards-file>");
            return 2;
        }

        /// <summary>
        /// Logs on to the contact manager's database, prepares it for business cards, applies the
        /// cards file (adding, changing and deleting contacts), lists the contacts and logs off.
        /// </summary>
        private static bool Act(string pad, string user, string password, string cardsFile)
        {
            // Each call of Act, including each message in wait mode, uses a fresh WorldCard10
            // object.
            WorldCard10 worldCard = new WorldCard10();
            // A failed LogOn returns false at once, so neither Initialize nor LogOff is called.
            if (!Report(worldCard, "LogOn", worldCard.LogOn(pad, user, password)))
                return false;

            string hash;
            // length goes in as 0 by reference, and the value it comes back with is not read. The
            // hash is printed even when GetMD5Hash reports false.
            int length = 0;
            Report(worldCard, "GetMD5Hash", worldCard.GetMD5Hash(out hash, ref length));
            Console.WriteLine("  database hash: " + hash);

            // Act's result is Initialize's result alone, so a refused card or a failed listing
            // does not make Act return false.
            bool initialized = Report(worldCard, "Initialize", worldCard.Initialize(pad));

            if (cardsFile != null)
            {
                foreach (Card card in Card.Read(cardsFile))
                {
                    Console.WriteLine();
                    // Trim drops the stray space when Action or Name is empty, so an unnamed
                    // "card" entry prints just "card". An action matching none of the four
                    // branches is printed and then skipped.
                    Console.WriteLine((card.Action + " " + card.Name).Trim());
                    if (card.Action == "card")
                        AddCard(worldCard, card);
                    else if (card.Action == "record")
                        AddRecord(worldCard, card);
                    else if (card.Action == "change")
                        ChangeContact(worldCard, card);
                    else if (card.Action == "delete")
                        DeleteContact(worldCard, card);
                }
                ListContacts(worldCard);
            }

            // LogOff runs whenever LogOn succeeded, even if Initialize failed.
            worldCard.LogOff();
            Console.WriteLine("LogOff");
            return initialized;
        }

        /// <summary>
        /// Adds a scanned card field by field; a field that is refused refuses the card.
        /// </summary>
        private static void AddCard(WorldCard10 worldCard, Card card)
        {
            // added starts true, so a card with no fields still reaches UpdateNewContact. The
            // first refused field stops the loop, and later fields are never sent.
            bool added = true;
            foreach (KeyValuePair<string, string> field in card.Fields)
            {
                added = SetField(worldCard, Guid.Empty, field.Key, field.Value);
                if (!added)
                    break;
            }
            if (added)
            {
                Console.WriteLine("IsAddingNewContact: " + worldCard.IsAddingNewContact());
                Guid guid;
                if (Report(worldCard, "UpdateNewContact", worldCard.UpdateNewContact(out guid, true)))
                    Console.WriteLine("  new contact " + guid);
            }
            // Called on both paths, whether the card was saved or refused.
            worldCard.AfterAddContact();
        }

        /// <summary>
        /// Adds a contact in one call, its fields named as in ACT9ContactFields.
        /// </summary>
        private static void AddRecord(WorldCard10 worldCard, Card card)
        {
            // Holding the value as object lets FieldInfo.SetValue change one boxed instance. If
            // ACT9ContactFields is a value type, setting fields on an unboxed local would change
            // only a copy.
            object record = new ACT9ContactFields();
            foreach (KeyValuePair<string, string> field in card.Fields)
            {
                // A key that names no public field gives null here, and the next line then throws.
                FieldInfo info = typeof(ACT9ContactFields).GetField(field.Key);
                // Date fields go through DateTime.Parse, yes/no fields through bool.Parse (which
                // accepts "true" or "false" in any case), and the rest are stored as text. A value
                // that fails to parse throws FormatException.
                info.SetValue(record, Card.IsDate(field.Key) ? DateTime.Parse(field.Value)
                    : Card.IsYesNo(field.Key) ? (object)bool.Parse(field.Value) : field.Value);
            }
            ACT9ContactFields fields = (ACT9ContactFields)record;
            Report(worldCard, "AddContact", worldCard.AddContact(ref fields));
        }

        /// <summary>
        /// Unlike AddCard, a refused field does not stop the others. UpdateModifiedContact is
        /// called even when some fields were refused.
        /// </summary>
        private static void ChangeContact(WorldCard10 worldCard, Card card)
        {
            Guid guid = FindContact(worldCard, card.Name);
            if (guid == Guid.Empty)
                return;
            foreach (KeyValuePair<string, string> field in card.Fields)
                SetField(worldCard, guid, field.Key, field.Value);
            Report(worldCard, "UpdateModifiedContact", worldCard.UpdateModifiedContact(ref guid));
            worldCard.CloseExistedContact();
        }

        private static void DeleteContact(WorldCard10 worldCard, Card card)
        {
            Guid guid = FindContact(worldCard, card.Name);
            if (guid != Guid.Empty)
                Report(worldCard, "DeleteContact", worldCard.DeleteContact(ref guid));
        }

        /// <summary>
        /// Adds (for an empty GUID) or stages a change of one field, by the field's kind.
        /// </summary>
        private static bool SetField(WorldCard10 worldCard, Guid guid, string field, string value)
        {
            // Enum.Parse is case-sensitive here, so the key must spell a FieldID member exactly or
            // it throws ArgumentException.
            ulong id = (ulong)(FieldID)Enum.Parse(typeof(FieldID), field);
            // For an empty GUID and a string field F, {0} becomes "String" and the label reads
            // "AddStringFieldValue F". With a GUID it reads "ModifyStringFieldValue F".
            string call = (guid == Guid.Empty ? "Add" : "Modify") + "{0}FieldValue " + field;
            // The date test comes before the yes/no test, and any field that is neither is sent as
            // a string.
            if (Card.IsDate(field))
                return Report(worldCard, string.Format(call, "DateTime"), guid == Guid.Empty
                    ? worldCard.AddDateTimeFieldValue(id, DateTime.Parse(value))
                    : worldCard.ModifyDateTimeFieldValue(ref guid, id, DateTime.Parse(value)));
            if (Card.IsYesNo(field))
                return Report(worldCard, string.Format(call, "Bool"), guid == Guid.Empty
                    ? worldCard.AddBoolFieldValue(id, bool.Parse(value))
                    : worldCard.ModifyBoolFieldValue(ref guid, id, bool.Parse(value)));
            return Report(worldCard, string.Format(call, "String"), guid == Guid.Empty
                ? worldCard.AddStringFieldValue(id, value)
                : worldCard.ModifyStringFieldValue(ref guid, id, value));
        }

        /// <summary>
        /// Finds a contact by its full name, ignoring case; Guid.Empty when there is none.
        /// </summary>
        private static Guid FindContact(WorldCard10 worldCard, string fullName)
        {
            Guid found = Guid.Empty;
            // count starts at 0, so if the call leaves it unchanged the loop does not run and no
            // contact is found.
            int count = 0;
            worldCard.GetContactListCount(ref count);
            // The index walk is bracketed by BeforeGetContactGuid and AfterGetContactGuid, as in
            // ListContacts.
            worldCard.BeforeGetContactGuid();
            // Testing found in the loop condition stops the walk at the first match, so among
            // contacts sharing a name the lowest index wins.
            for (int i = 0; i < count && found == Guid.Empty; i++)
            {
                Guid guid = Guid.Empty;
                ACT9ContactFields fields = new ACT9ContactFields();
                // Short-circuiting means GetContact runs only after GetContactGuid succeeds, and
                // the name is compared only when both succeed. The true argument makes the
                // comparison ignore case.
                if (worldCard.GetContactGuid(i, ref guid) && worldCard.GetContact(ref guid, ref fields) &&
                    string.Compare(fields.FULLNAME, fullName, true) == 0)
                    found = guid;
            }
            worldCard.AfterGetContactGuid();
            if (found == Guid.Empty)
                Console.WriteLine("  no contact named " + fullName);
            return found;
        }

        /// <summary>
        /// Lists every contact with the fields that hold a value, read back one by one.
        /// </summary>
        private static void ListContacts(WorldCard10 worldCard)
        {
            int count = 0;
            Console.WriteLine();
            Report(worldCard, "GetContactListCount", worldCard.GetContactListCount(ref count));
            Console.WriteLine("  {0} contacts", count);
            Report(worldCard, "BeforeGetContactGuid", worldCard.BeforeGetContactGuid());
            for (int i = 0; i < count; i++)
            {
                Guid guid = Guid.Empty;
                if (!Report(worldCard, "GetContactGuid " + i, worldCard.GetContactGuid(i, ref guid)))
                    continue;
                // Each contact is read once per FieldID member, choosing the getter by the field's
                // kind as SetField does.
                foreach (FieldID field in Enum.GetValues(typeof(FieldID)))
                {
                    string name = field.ToString();
                    string value;
                    if (Card.IsDate(name))
                    {
                        DateTime date;
                        worldCard.GetDateTimeFieldValue(ref guid, (ulong)field, out date);
                        // A DateTime still at its default (year 1, midnight) is shown as empty, so
                        // that field is not printed.
                        value = date == new DateTime() ? "" : date.ToString("yyyy-MM-dd HH:mm");
                    }
                    else if (Card.IsYesNo(name))
                    {
                        bool yes;
                        worldCard.GetBoolFieldValue(ref guid, (ulong)field, out yes);
                        // Yes/no fields are always printed, because "True" and "False" are never
                        // empty.
                        value = yes.ToString();
                    }
                    else if (!worldCard.GetStringFieldValue(ref guid, (ulong)field, out value))
                    {
                        // A failed string read is printed through Report with false, and value
                        // keeps whatever the call gave back.
                        Report(worldCard, "GetStringFieldValue " + name, false);
                    }
                    else if (name.StartsWith("CUST_") && value.Length > 0)
                    {
                        // A non-empty CUST_ value is taken as a file path. FileInfo.Length throws
                        // if no file is there, and the "JPEG" label is fixed text.
                        value += string.Format(" (JPEG, {0} bytes)", new FileInfo(value).Length);
                    }
                    // A value made only of semicolons, such as ";;", counts as empty and is not
                    // printed.
                    if (value.Trim(';').Length > 0)
                        Console.WriteLine("  {0}: {1}", name, value);
                }
                // Reached only for contacts whose GUID was read, because the continue above skips
                // it.
                worldCard.CloseExistedContact();
            }
            worldCard.AfterGetContactGuid();
        }

        /// <summary>
        /// Prints a call's result with the error code and message it left.
        /// </summary>
        private static bool Report(WorldCard10 worldCard, string call, bool result)
        {
            // C# evaluates the result argument before this body runs, so the error code and
            // message read here are the ones left by that call. The result is returned unchanged,
            // which lets callers wrap a call in an if.
            int code = 0;
            string message;
            worldCard.GetErrorCode(ref code);
            worldCard.GetErrorMessage(out message);
            // A code with no ACT9MSG_ErrorCode member prints as its number in both places.
            Console.WriteLine("{0}: {1} (code {2} {3}{4})", call, result, code, (ACT9MSG_ErrorCode)code,
                string.IsNullOrEmpty(message) ? "" : ", " + message);
            return result;
        }
    }
}
