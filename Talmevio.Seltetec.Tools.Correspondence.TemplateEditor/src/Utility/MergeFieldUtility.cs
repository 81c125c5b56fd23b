/*
 * Inserts MERGEFIELD fields at Word's current selection, both single fields and regions marked by
 * "TableStart:" and "TableEnd:" fields. It also rewrites a field's switches to apply a number or
 * date format. Format names arrive as the last '.'-separated part of a ribbon tag and map to Word
 * picture switches. Every method works on the application's selection and active document.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Word = Microsoft.Office.Interop.Word;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.Security;
using System.Security.Cryptography;
using System.Drawing.Imaging;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
	public static class MergeFieldUtility
	{
		public static void InsertMergeField(Word.Application application, object fieldName)
		{
			// The field text becomes the field name, and Word is told not to keep a formatting
			// switch.
			object fieldType = Word.WdFieldType.wdFieldMergeField;
			object preserveFormatting = false;
			application.Selection.Fields.Add(application.Selection.Range, ref fieldType, ref fieldName, ref preserveFormatting);
		}

		public static void InsertMergeFieldAuto(Word.Application application, object fieldName, string regionName)
		{
			object fieldType = Word.WdFieldType.wdFieldMergeField;
			object preserveFormatting = false;

			// Scans only from the document start up to the selection start.
			object end = application.Selection.Range.Start;
			object start = 0;
			int regionNestLevel = 0;
			Word.Range documentRange = application.ActiveDocument.Range(ref start, ref end);
			// Counts region markers with the given name by their displayed result text, ignoring
			// case. Each start adds one and each end subtracts one.
			foreach (Word.Field field in documentRange.Fields)
			{
				if (field.Type == WdFieldType.wdFieldMergeField)
				{
					string fieldResult = field.Result.Text;
					if (string.Compare(fieldResult, "«TableStart:" + regionName + "»", true) == 0)
					{
						regionNestLevel++;
					}
					else if (string.Compare(fieldResult, "«TableEnd:" + regionName + "»", true) == 0)
					{
						regionNestLevel--;
					}
				}
			}
			// Example: a "«TableStart:Orders»" with no matching end before the cursor leaves the
			// level at 1, so the field is inserted without a new region. At 0 the field is wrapped
			// in its own start and end markers.
			if (regionNestLevel==0)
			{
				InsertMergeRegionStart(application, regionName);
			}
			application.Selection.Fields.Add(application.Selection.Range, ref fieldType, ref fieldName, ref preserveFormatting);
			if (regionNestLevel == 0)
			{
				InsertMergeRegionEnd(application, regionName);
			}
			
		}

		public static void InsertMergeRegionStart(Word.Application application, string regionName)
		{
			object fieldType = Word.WdFieldType.wdFieldMergeField;
			object preserveFormatting = false;
			// Region markers are themselves merge fields, with the name prefixed by "TableStart:"
			// or "TableEnd:".
			object regionFieldRegionName = "TableStart:" + regionName;
			application.Selection.Fields.Add(application.Selection.Range, ref fieldType, ref regionFieldRegionName, ref preserveFormatting);
		}

		public static void InsertMergeRegionEnd(Word.Application application, string regionName)
		{
			object fieldType = Word.WdFieldType.wdFieldMergeField;
			object preserveFormatting = false;
			object regionFieldRegionName = "TableEnd:" + regionName;
			application.Selection.Fields.Add(application.Selection.Range, ref fieldType, ref regionFieldRegionName, ref preserveFormatting);
        }

		/// <summary>
		/// Inserts an empty region: the start marker followed by the end marker at the selection.
		/// </summary>
		public static void InsertMergeRegion(Word.Application application, string regionName)
		{
			InsertMergeRegionStart(application, regionName);
			InsertMergeRegionEnd(application, regionName);
		}

		public static void FormatMergeField(Word.Application application, string formatTag)
		{
			string formatCode = GetFormatCode(formatTag);
			Word.Field field = null;
			// With no field inside the selection, each document field is selected in turn. The
			// last one whose span contains the original selection start is kept.
			if (application.Selection.Fields.Count == 0)
			{
				int start = application.Selection.Start;
				int end = application.Selection.End;

				try
				{
					foreach (Word.Field currentField in application.ActiveDocument.Fields)
					{
						currentField.Select();
						if (start <= application.Selection.End && start >= application.Selection.Start)
						{
							field = currentField;
						}
					}
				}
				finally
				{
					// Runs even if the scan throws, restoring the user's selection and bringing it
					// back into view.
					application.Selection.SetRange(start, end);
					application.ActiveWindow.ScrollIntoView(application.Selection.Range);
				}
			}
			else
			{
				field = application.Selection.Fields[1];
			}
			if (field != null)
			{
				string fieldCode = field.Code.Text;
				// Drops any existing switches by cutting at the first backslash, so formats
				// replace rather than stack. Example: " MERGEFIELD Amount \\# \"0\" " becomes
				// "MERGEFIELD Amount" plus the new switch.
				if (fieldCode.IndexOf('\\') > 0)
				{
					fieldCode = fieldCode.Substring(0, fieldCode.IndexOf('\\'));
				}
				fieldCode = fieldCode.Trim();
				// When the tag maps to no format, the code is empty, and the field is left with
				// its switches removed.
				field.Code.Text = fieldCode + formatCode;
			}
		}

        public static string GetFormatCode(MergeFieldFormatType formatType)
        {
            switch (formatType)
            {
                case MergeFieldFormatType.Currency:
                    // Numeric picture with thousands separators and two decimals; negatives appear
                    // in parentheses.
                    return " \\# \"$,0.00;($,0.00)\"";
                case MergeFieldFormatType.LongDayMonthYear:
                    return " \\@ \"dddd, MMM d, yyyy\"";
                case MergeFieldFormatType.LongMonthDayYear:
                    return " \\@ \"MMMM d, yyyy\"";
                case MergeFieldFormatType.ShortMonthDay4Year:
                    return " \\@ \"M/d/yyyy\"";
                case MergeFieldFormatType.ShortMonthDay2Year:
                    // Example: a date of 3 July 2024 displays as 7/3/24.
                    return " \\@ \"M/d/yy\"";
                default:
                    throw new NotSupportedException("MergeFieldFormatType " + formatType.ToString() + " is not supported");
            }
        }

		static string GetFormatCode(string tag)
		{
			// Only the last '.'-separated part names the format, so "Format.Currency" selects
			// Currency.
			string[] tagFragments = tag.Split('.');
			string fragment = tagFragments[tagFragments.Length - 1];
			try
			{
				// Enum.Parse is case-sensitive here. Unknown names, and types that throw
				// NotSupportedException, are caught and yield an empty string.
				return GetFormatCode((MergeFieldFormatType)Enum.Parse(typeof(MergeFieldFormatType), fragment));
			}
			catch
			{
			}
			return string.Empty;
		}

    }
}
