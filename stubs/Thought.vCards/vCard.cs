// Stand-in for the Thought.vCards library (not served here): reads a vCard from text and keeps
// the members the program calls.
using System;
using System.IO;

namespace Thought.vCards
{
    public class vCard
    {
        /// <summary>
        /// Reads the card; folded lines (starting with a space or tab) continue the line before.
        /// </summary>
        public vCard(TextReader input)
        {
            string line;
            string current = null;
            while ((line = input.ReadLine()) != null)
            {
                if (current != null && (line.StartsWith(" ") || line.StartsWith("\t")))
                {
                    current += line.Substring(1);
                    continue;
                }
                ReadProperty(current);
                current = line;
            }
            ReadProperty(current);
        }

        /// <summary>
        /// The FN property, the name as it is shown.
        /// </summary>
        public string FormattedName { get; set; }

        void ReadProperty(string line)
        {
            int colon = line == null ? -1 : line.IndexOf(':');
            if (colon < 0)
            {
                return;
            }
            string name = line.Substring(0, colon).Split(';')[0];
            int dot = name.IndexOf('.');
            if (string.Equals(name.Substring(dot + 1), "FN", StringComparison.OrdinalIgnoreCase))
            {
                FormattedName = line.Substring(colon + 1).Replace("\\,", ",").Replace("\\;", ";").Replace("\\n", "\n").Replace("\\\\", "\\");
            }
        }
    }
}
