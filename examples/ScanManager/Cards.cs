/*
 * Parses a plain-text cards file into Card objects in file order. Blank lines separate blocks, the
 * first line of a block gives the action and the name, and each later line is split at its first
 * equals sign into a field/value pair kept in order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ScanManager
{
    /// <summary>
    /// One block of a cards file (see cards.txt): what to do, the full name it acts on, and its
    /// "FieldID = value" lines in order.
    /// </summary>
    internal class Card
    {
        public string Action;
        public string Name;
        public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Reads a cards file; image paths are made full paths beside the file.
        /// </summary>
        public static List<Card> Read(string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            List<Card> cards = new List<Card>();
            Card card = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                // Comment lines are skipped without ending the block, so they may sit between
                // field lines.
                if (line.StartsWith("#"))
                    continue;
                if (line.Length == 0)
                {
                    card = null;
                    continue;
                }
                if (card == null)
                {
                    card = new Card();
                    // The split is at the first space: "change Jane Doe" gives the action change
                    // and the name Jane Doe, and a lone "card" gives an empty name.
                    int space = line.IndexOf(' ');
                    card.Action = space < 0 ? line : line.Substring(0, space);
                    card.Name = space < 0 ? "" : line.Substring(space + 1).Trim();
                    cards.Add(card);
                    continue;
                }
                // Only the first = splits, so "NOTE = a=b" keeps the value a=b.
                int equals = line.IndexOf('=');
                string field = line.Substring(0, equals).Trim();
                string value = line.Substring(equals + 1).Trim();
                if (field.StartsWith("CUST_"))
                    value = Path.Combine(folder, value);
                card.Fields.Add(new KeyValuePair<string, string>(field, value));
            }
            return cards;
        }

        public string this[string field]
        {
            get
            {
                // This is an ordinal, case-sensitive match: with duplicate keys the first one
                // wins, and null means the field is absent.
                foreach (KeyValuePair<string, string> pair in Fields)
                {
                    if (pair.Key == field)
                        return pair.Value;
                }
                return null;
            }
        }

        public static bool IsDate(string field)
        {
            return field.EndsWith("DATE");
        }

        public static bool IsYesNo(string field)
        {
            return field.StartsWith("IS");
        }
    }
}
