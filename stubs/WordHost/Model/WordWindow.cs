// Stand-in for Word's document window, its view and its selection.
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Word;

namespace WordHost.Model
{
    /// <summary>
    /// Each document has one window, as in Word 2013 and later; the window is handed out as the
    /// same object by Application.Windows, ActiveWindow and Document.ActiveWindow.
    /// </summary>
    public class WordWindow : Window
    {
        private readonly WordApplication application;
        private readonly string caption;

        internal WordWindow(WordApplication application, WordDocument document, string caption)
        {
            this.application = application;
            this.caption = caption;
            WordDocument = document;
            WordSelection = new WordSelection(document);
        }

        public WordDocument WordDocument { get; }

        public WordSelection WordSelection { get; }

        public Document Document => WordDocument;

        public View View { get; } = new WordView();

        public Selection Selection => WordSelection;

        public string Caption => caption ?? WordDocument.Name;

        public void SetFocus()
        {
            application.Activate(this);
        }

        public void Close(ref object SaveChanges, ref object RouteDocument)
        {
            object missing = Type.Missing;
            WordDocument.Close(ref SaveChanges, ref missing, ref RouteDocument);
        }

        public void ScrollIntoView(object obj, ref object Start)
        {
        }
    }

    public class WordView : View
    {
        public bool ReadingLayout { get; set; }
    }

    public class WordSelection : Selection
    {
        private readonly object sync = new object();
        private readonly WordDocument document;
        private int start;
        private int end;

        internal WordSelection(WordDocument document)
        {
            this.document = document;
        }

        public int Start
        {
            get { lock (sync) return start; }
        }

        public int End
        {
            get { lock (sync) return end; }
        }

        /// <summary>
        /// The fields wholly inside a selection that is not collapsed.
        /// </summary>
        public Fields Fields
        {
            get
            {
                lock (sync) return start == end ? new WordFields(document, 0, -1) : new WordFields(document, start, end);
            }
        }

        public Range Range
        {
            get { lock (sync) return new WordRange(document, start, end); }
        }

        public void SetRange(int Start, int End)
        {
            int length = document.Length;
            lock (sync)
            {
                start = Math.Max(0, Math.Min(Start, length));
                end = Math.Max(start, Math.Min(End, length));
            }
        }

        public void TypeText(string Text)
        {
            document.Replace(this.Start, this.End, Text, null);
        }

        /// <summary>
        /// Follows a replacement of [replacedStart, replacedEnd) by text ending at insertedEnd: a
        /// selection that was the replaced range ends up after the new text.
        /// </summary>
        internal void Move(int replacedStart, int replacedEnd, int insertedEnd)
        {
            lock (sync)
            {
                if (start == replacedStart && end == replacedEnd)
                {
                    start = end = insertedEnd;
                    return;
                }

                start = Follow(start, replacedStart, replacedEnd, insertedEnd);
                end = Follow(end, replacedStart, replacedEnd, insertedEnd);
            }
        }

        private static int Follow(int position, int replacedStart, int replacedEnd, int insertedEnd)
        {
            return position >= replacedEnd ? position + insertedEnd - replacedEnd : position > replacedStart ? insertedEnd : position;
        }
    }
}
