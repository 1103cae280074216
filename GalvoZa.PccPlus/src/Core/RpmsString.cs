/*
 * Static helpers that trim a string and split it on one delimiter character each: semicolon,
 * percent, backslash, caret, tilde or pipe.
 */
using System;

namespace GalvoZa.PccPlus.Core
{
	public class RpmsString
	{
        public RpmsString()
		{}

        public static string[] SemiColonPeices(string aString)
        {
            // Only outer whitespace is trimmed; adjacent delimiters keep empty entries, so "a;;b"
            // gives ["a","","b"], and an empty input gives one empty entry.
            return aString.Trim().Split(new char[] { ';' });
        }

        public static string[] PercentPeices(string aString)
        {
            return aString.Trim().Split(new char[] { '%' });
        }

        public static string[] BackslashPeices(string aString)
        {
            return aString.Trim().Split(new char[] { '\\' });
        }

        public static string[] CarrotPeices(string aString)
        {
            return aString.Trim().Split(new char[] { '^' });
        }

        public static string[] TildaPeices(string aString)
        {
            return aString.Trim().Split(new char[] { '~' });
        }
        public static string[] PipePeices(string aString)
        {
            return aString.Trim().Split(new char[] { '|' });
        }
	}
}
