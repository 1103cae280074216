using System;

namespace GalvoZa.PccPlus.Core
{
	public class RpmsString
	{
        public RpmsString()
		{}

        public static string[] SemiColonPeices(string aString)
        {
            string processString = aString.Trim();
            return processString.Split(new char[] { ';' });
        }

        public static string[] PercentPeices(string aString)
        {
            string processString = aString.Trim();
            return processString.Split(new char[] { '%' });
        }

        public static string[] BackslashPeices(string aString)
        {
            string processString = aString.Trim();
            return processString.Split(new char[] { '\\' });
        }

        public static string[] CarrotPeices(string aString)
        {
            string processString = aString.Trim();
            return processString.Split(new char[] { '^' });
        }

        public static string[] TildaPeices(string aString)
        {
            string processString = aString.Trim();
            return processString.Split(new char[] { '~' });
        }
        public static string[] PipePeices(string aString)
        {
            string processString = aString.Trim();
            return processString.Split(new char[] { '|' });
        }
	}
}
