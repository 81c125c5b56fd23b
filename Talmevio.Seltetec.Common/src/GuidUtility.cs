/*
 * Checks whether a string is a GUID written in one of three textual layouts. It uses
 * case-insensitive regular expressions, built once, and picks one by the string's length.
 */
using System.Text.RegularExpressions;

namespace Talmevio.Seltetec.Common
{
	public class GuidUtility
	{

		private static System.Text.RegularExpressions.Regex hyphenatedGuidFormatRegEx;
		private static System.Text.RegularExpressions.Regex guidFormatRegEx;
		private static System.Text.RegularExpressions.Regex hexadecimalGuidFormatRegEx;

		static GuidUtility()
		{
			hyphenatedGuidFormatRegEx = new Regex(@"^[{|(]?(([0-9A-F]){8}((-([0-9A-F]){4}){3}-([0-9A-F]){12}))[}|)]?$", RegexOptions.IgnoreCase);
			guidFormatRegEx			  = new Regex(@"^([0-9A-F]){32}$", RegexOptions.IgnoreCase);
			// Format = "{0x11111111,0x1111,0x1111,{0x11,0x11,0x11,0x11,0x11,0x11,0x11,0x11}}"
			hexadecimalGuidFormatRegEx			  = new Regex(@"^\{0x([0-9A-F]){8},(0x([0-9A-F]){4},){2}\{(0x([0-9A-F]){2},){7}0x([0-9A-F]){2}\}\}$", RegexOptions.IgnoreCase);
		}
		public static bool IsGuidValid(string guid)
		{
			// A null string maps to length -1 and is rejected. Length 32 is bare hex, 36 is the
			// hyphenated form, 38 is that form wrapped in braces or parentheses, and 68 is the
			// hexadecimal structure form shown above. Any other length fails without running a
			// regex.
			switch (guid?.Length ?? -1)
			{
				case 32:
					return guidFormatRegEx.IsMatch(guid);
				case 36:
				case 38:
					return hyphenatedGuidFormatRegEx.IsMatch(guid);
				case 68:
					return hexadecimalGuidFormatRegEx.IsMatch(guid);
				default:
					return false;
			}
		}
	}
}
