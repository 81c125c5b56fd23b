// Stand-in for Word's Application object: its documents, windows, selection, dialogs and document events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Office.Interop.Word;

namespace WordHost.Model
{
    /// <summary>
    /// Any thread may call in. Locks guard only the window list and are never held while an event
    /// or handler runs, so a handler may close or open documents from another thread.
    /// </summary>
    public class WordApplication : Application
    {
        private readonly object sync = new object();
        private readonly List<WordWindow> windows = new List<WordWindow>();
        private WordWindow activeWindow;
        private int newDocumentCount;
        private int compareResultCount;

        public WordApplication()
        {
            Documents = new WordDocuments(this);
            Windows = new WordWindows(this);
            Dialogs = new WordDialogs(this);
        }

        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;

        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;

        public event ApplicationEvents4_DocumentBeforePrintEventHandler DocumentBeforePrint;

        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;

        /// <summary>
        /// Raised after a document is opened, added, closed, activated, renamed or edited.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Shows one of Word's dialogs: (dialog, true) asks the user and does the work, returning
        /// -1 for OK and 0 for cancel, as Dialog.Show does; (dialog, false) does the work without
        /// asking, as Dialog.Execute does. Unset, every dialog is cancelled.
        /// </summary>
        public Func<WdWordDialog, bool, int> DialogHandler { get; set; }

        /// <summary>
        /// Asked when a modified document is closed without saying whether to save: true saves,
        /// false discards, null keeps it open. Unset, the changes are discarded.
        /// </summary>
        public Func<WordDocument, bool?> SaveChangesPrompt { get; set; }

        public Documents Documents { get; }

        public Windows Windows { get; }

        /// <summary>
        /// With no window open this gives null (and Selection below does too), while Word throws a
        /// COMException when no document is open.
        /// </summary>
        public Document ActiveDocument => activeWindow?.Document;

        public Window ActiveWindow => activeWindow;

        public Selection Selection => activeWindow?.Selection;

        public Dialogs Dialogs { get; }

        /// <summary>
        /// Always reports "16.0", whereas Word reports the version that is actually installed.
        /// </summary>
        public string Version => "16.0";

        public string Caption => "Word";

        internal List<WordWindow> WindowList
        {
            get { lock (sync) return windows.ToList(); }
        }

        internal WordDocument Open(string fileName)
        {
            WordDocument document = WindowList.Select(w => w.WordDocument).FirstOrDefault(d => d.FullName == fileName);
            if (document != null)
            {
                document.Activate();
                return document;
            }

            try
            {
                document = new WordDocument(this, File.ReadAllBytes(fileName), fileName, null);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidDataException || ex is FormatException || ex is System.Xml.XmlException)
            {
                throw new COMException($"Word could not open {fileName}: {ex.Message}", ex);
            }

            AddWindow(document, null);
            DocumentOpen?.Invoke(document);
            return document;
        }

        internal WordDocument Add(string templateName)
        {
            byte[] package = templateName == null ? DocxPackage.CreateBlank() : File.ReadAllBytes(templateName);
            var document = new WordDocument(this, package, null, "Document" + Interlocked.Increment(ref newDocumentCount));
            AddWindow(document, null);
            return document;
        }

        internal WordDocument AddCompareResult(byte[] package, string text)
        {
            string name = "Compare Result " + Interlocked.Increment(ref compareResultCount);
            var document = new WordDocument(this, package, null, name);
            document.ReplaceAll(text);
            AddWindow(document, name);
            return document;
        }

        private void AddWindow(WordDocument document, string caption)
        {
            var window = new WordWindow(this, document, caption);
            document.Window = window;
            lock (sync)
            {
                windows.Add(window);
                activeWindow = window;
            }

            OnChanged();
        }

        internal void RemoveWindow(WordWindow window)
        {
            lock (sync)
            {
                windows.Remove(window);
                if (activeWindow == window)
                {
                    activeWindow = windows.LastOrDefault();
                }
            }

            OnChanged();
        }

        internal void Activate(WordWindow window)
        {
            lock (sync)
            {
                if (!windows.Contains(window))
                {
                    return;
                }

                activeWindow = window;
            }

            OnChanged();
        }

        internal bool RaiseDocumentBeforeClose(WordDocument document)
        {
            bool cancel = false;
            DocumentBeforeClose?.Invoke(document, ref cancel);
            return cancel;
        }

        internal bool RaiseDocumentBeforeSave(WordDocument document, ref bool saveAsUI)
        {
            bool cancel = false;
            DocumentBeforeSave?.Invoke(document, ref saveAsUI, ref cancel);
            return cancel;
        }

        internal bool RaiseDocumentBeforePrint(WordDocument document)
        {
            bool cancel = false;
            DocumentBeforePrint?.Invoke(document, ref cancel);
            return cancel;
        }

        internal int ShowDialog(WdWordDialog dialog, bool show)
        {
            return DialogHandler?.Invoke(dialog, show) ?? 0;
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class WordDocuments : Documents
    {
        private readonly WordApplication application;

        internal WordDocuments(WordApplication application)
        {
            this.application = application;
        }

        public int Count => application.WindowList.Count;

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            // Only FileName is used. ReadOnly, Visible, the passwords, Revert, Format and the
            // other arguments are ignored, while Word honours them.
            return application.Open(Convert.ToString(FileName));
        }

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            // The document is created without raising a new-document event, whereas Word raises
            // NewDocument when Documents.Add runs. NewTemplate, DocumentType and Visible are
            // ignored.
            return application.Add(Template is string templateName ? templateName : null);
        }

        public IEnumerator GetEnumerator()
        {
            return application.WindowList.Select(w => w.WordDocument).GetEnumerator();
        }
    }

    public class WordWindows : Windows
    {
        private readonly WordApplication application;

        internal WordWindows(WordApplication application)
        {
            this.application = application;
        }

        public IEnumerator GetEnumerator()
        {
            return application.WindowList.GetEnumerator();
        }
    }

    public class WordDialogs : Dialogs
    {
        private readonly Dictionary<WdWordDialog, WordDialog> dialogs = new Dictionary<WdWordDialog, WordDialog>();
        private readonly WordApplication application;

        internal WordDialogs(WordApplication application)
        {
            this.application = application;
        }

        public Dialog this[WdWordDialog Index]
        {
            get
            {
                lock (dialogs)
                {
                    if (!dialogs.TryGetValue(Index, out WordDialog dialog))
                    {
                        dialog = new WordDialog(application, Index);
                        dialogs.Add(Index, dialog);
                    }

                    return dialog;
                }
            }
        }
    }

    public class WordDialog : Dialog
    {
        private readonly WordApplication application;
        private readonly WdWordDialog kind;

        internal WordDialog(WordApplication application, WdWordDialog kind)
        {
            this.application = application;
            this.kind = kind;
        }

        public int Show(ref object TimeOut)
        {
            // TimeOut is ignored, whereas Word closes the dialog on its own once that time has
            // passed.
            return application.ShowDialog(kind, true);
        }

        public void Execute()
        {
            application.ShowDialog(kind, false);
        }
    }
}
