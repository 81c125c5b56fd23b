// Stand-in for Word's Range, Fields and Field objects over a document's text and merge fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;

namespace WordHost.Model
{
    /// <summary>
    /// A span of the document, or the code or result of one field. Like Word's, the span is fixed
    /// when the range is made.
    /// </summary>
    public class WordRange : Range
    {
        private readonly WordDocument document;
        private readonly int start;
        private readonly int end;
        private readonly WordField ownerField;
        private readonly bool fieldCode;

        internal WordRange(WordDocument document, int start, int end)
        {
            this.document = document;
            this.start = start;
            this.end = end;
        }

        internal WordRange(WordField field, bool fieldCode)
        {
            ownerField = field;
            this.fieldCode = fieldCode;
            document = field.Document;
        }

        public int Start => ownerField?.Start ?? start;

        internal int End => ownerField?.End ?? end;

        public string Text
        {
            get { return ownerField == null ? document.GetText(start, end) : fieldCode ? ownerField.CodeText : document.GetText(ownerField.Start, ownerField.End); }
            set
            {
                if (ownerField == null)
                {
                    document.Replace(start, end, value, null);
                }
                else if (fieldCode)
                {
                    document.SetFieldCode(ownerField, value);
                }
                else
                {
                    throw new COMException("A field's result is read-only here; change its code instead.");
                }
            }
        }

        public Fields Fields => ownerField == null ? new WordFields(document, start, end) : new WordFields(document, 0, -1);
    }

    /// <summary>
    /// The fields wholly inside [start, end] of a document, in order; 1-based like Word's.
    /// </summary>
    public class WordFields : Fields
    {
        private readonly WordDocument document;
        private readonly int start;
        private readonly int end;

        internal WordFields(WordDocument document, int start, int end)
        {
            this.document = document;
            this.start = start;
            this.end = end;
        }

        public int Count => List.Count;

        public Field this[int Index]
        {
            get
            {
                List<WordField> list = List;
                if (Index < 1 || Index > list.Count)
                {
                    throw new COMException("The requested member of the collection does not exist.");
                }

                return list[Index - 1];
            }
        }

        private List<WordField> List => end < start ? new List<WordField>() : document.FieldsWithin(start, end);

        /// <summary>
        /// Only merge fields: Text is the field name, and the field shows «name» in place of the
        /// range; the selection, if it was that range, moves after the field.
        /// </summary>
        public Field Add(Range Range, ref object Type, ref object Text, ref object PreserveFormatting)
        {
            if (Type is System.Reflection.Missing || Type == null || Convert.ToInt32(Type) != (int)WdFieldType.wdFieldMergeField)
            {
                throw new COMException("Only merge fields can be added.");
            }

            var range = (WordRange)Range;
            string code = " MERGEFIELD " + Convert.ToString(Text) + " ";
            return document.Replace(range.Start, range.End, WordField.ResultOf(code), code);
        }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    public class WordField : Field
    {
        internal WordField(WordDocument document, int start, int length, string code)
        {
            Document = document;
            Start = start;
            Length = length;
            CodeText = code;
        }

        internal WordDocument Document { get; }

        internal int Start { get; set; }

        internal int Length { get; }

        internal int End => Start + Length;

        internal string CodeText { get; set; }

        public WdFieldType Type => WdFieldType.wdFieldMergeField;

        public Range Result => new WordRange(this, false);

        public Range Code => new WordRange(this, true);

        public void Select()
        {
            Document.Window?.WordSelection.SetRange(Start, End);
        }

        /// <summary>
        /// What Word shows for a merge field before a merge: its name in chevrons, e.g. «Name».
        /// </summary>
        internal static string ResultOf(string code)
        {
            string[] words = code.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return "«" + (words.Length > 1 ? words[1].Trim('"') : string.Empty) + "»";
        }

        internal static bool IsMergeField(string code)
        {
            return code.TrimStart().StartsWith("MERGEFIELD", StringComparison.OrdinalIgnoreCase);
        }
    }
}
