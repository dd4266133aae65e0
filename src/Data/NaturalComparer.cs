/*
 * Orders strings by splitting them into text and digit runs, comparing the text case-insensitively
 * and the digits by value.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Fenvevo.Data
{
    /// <summary>
    /// Compares texts as people read them: the numbers inside them by their value ("A2" before "A10").
    /// </summary>
    public class NaturalComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // The capture group keeps digit runs, so text sits at even indices and digits at odd:
            // "A10" gives "A", "10", "".
            string[] xParts = Regex.Split(x, "([0-9]+)");
            string[] yParts = Regex.Split(y, "([0-9]+)");
            for (int i = 0; i < xParts.Length && i < yParts.Length; i++)
            {
                int result = i % 2 == 1
                    ? CompareNumbers(xParts[i].TrimStart('0'), yParts[i].TrimStart('0'))
                    : string.Compare(xParts[i], yParts[i], System.StringComparison.CurrentCultureIgnoreCase);
                if (result != 0)
                {
                    return result;
                }
            }

            return xParts.Length.CompareTo(yParts.Length);
        }

        private static int CompareNumbers(string x, string y)
        {
            // After trimming zeros a longer run is larger; equal lengths compare digit by digit,
            // with no parsing or overflow.
            return x.Length != y.Length ? x.Length.CompareTo(y.Length) : string.CompareOrdinal(x, y);
        }
    }
}
