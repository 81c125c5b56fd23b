// Stand-in for Word's main window: the add-in's ribbon, the active document's text, task panes and Word's own file commands.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WordHost.Model;
using Word = Microsoft.Office.Interop.Word;

namespace WordHost.Shell
{
    /// <summary>
    /// The File tab holds Word's own commands (New, Open, Save, Save As, Print, Quick Print,
    /// Close), which go through the object model and so raise its events; the add-in's tabs
    /// follow. The text box shows the active document; what is typed goes into it. Task panes of
    /// the active window are shown on the right. Closing the window closes every document, then
    /// the add-in is shut down.
    /// </summary>
    public class WordForm : Form
    {
        /// <summary>
        /// The variable through which the stand-in for user32's FindWindow finds this window.
        /// </summary>
        public const string MainWindowVariable = "WORDHOST_MAIN_WINDOW";

        private readonly WordApplication application;
        private readonly string addInPath;
        private readonly List<string> fileNames;
        private readonly TabControl ribbonTabs = new TabControl { Dock = DockStyle.Top, Height = 260 };
        private readonly ToolStrip fileCommands = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden };
        private readonly TextBox editor = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true, AcceptsTab = true, HideSelection = false, Font = new Font(FontFamily.GenericSansSerif, 11f) };
        private readonly Panel panePanel = new Panel { Dock = DockStyle.Right, Width = 340, Visible = false };
        private readonly TabControl paneTabs = new TabControl { Dock = DockStyle.Fill };
        private readonly ContextMenuStrip contextMenu = new ContextMenuStrip();
        private readonly ToolStripStatusLabel documentStatus = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ToolStripStatusLabel commandStatus = new ToolStripStatusLabel();
        private readonly System.Threading.Thread windowThread = System.Threading.Thread.CurrentThread;
        private RibbonBar ribbon;
        private WordWindow shownWindow;
        private bool updatingEditor;

        public WordForm(WordApplication application, string addInPath, IEnumerable<string> fileNames)
        {
            this.application = application;
            this.addInPath = addInPath;
            this.fileNames = fileNames.ToList();
            Loader = new AddInLoader(application);
            Text = application.Caption;
            Size = new Size(1100, 720);
            KeyPreview = true;

            var fileTab = new TabPage("File") { Name = "TabFile" };
            fileTab.Controls.Add(fileCommands);
            ribbonTabs.TabPages.Add(fileTab);
            var closePane = new Button { Text = "Close pane", Dock = DockStyle.Top };
            closePane.Click += (s, e) => ((paneTabs.SelectedTab?.Tag) as TaskPane).Visible = false;
            panePanel.Controls.Add(paneTabs);
            panePanel.Controls.Add(closePane);
            var statusStrip = new StatusStrip();
            statusStrip.Items.AddRange(new ToolStripItem[] { documentStatus, commandStatus });
            Controls.Add(editor);
            Controls.Add(new Splitter { Dock = DockStyle.Right });
            Controls.Add(panePanel);
            Controls.Add(ribbonTabs);
            Controls.Add(statusStrip);

            editor.ContextMenu = null;
            editor.ContextMenuStrip = contextMenu;
            editor.TextChanged += (s, e) => OnEditorTextChanged();
            editor.MouseUp += (s, e) => SyncSelection();
            editor.KeyUp += (s, e) => SyncSelection();
            contextMenu.Opening += (s, e) => e.Cancel = !FillContextMenu();
            application.DialogHandler = ShowWordDialog;
            application.SaveChangesPrompt = AskSaveChanges;
        }

        public AddInLoader Loader { get; }

        /// <summary>
        /// Word's own commands by idMso, as the File tab and the keyboard run them.
        /// </summary>
        public void RunCommand(string idMso)
        {
            WordDocument document = application.ActiveDocument as WordDocument;
            object missing = Type.Missing;
            try
            {
                switch (idMso)
                {
                    case "FileNew":
                        application.Documents.Add();
                        break;

                    case "FileOpen":
                        using (var dialog = new OpenFileDialog { Filter = "Word documents|*.docx;*.docm;*.dotx;*.doc|All files|*" })
                        {
                            if (dialog.ShowDialog(this) == DialogResult.OK)
                            {
                                application.Documents.Open(dialog.FileName);
                            }
                        }

                        break;

                    case "FileSave":
                        document?.SaveCommand(false);
                        break;

                    case "FileSaveAs":
                        document?.SaveCommand(true);
                        break;

                    case "FilePrint":
                        if (document != null && !ribbon.Repurpose(idMso))
                        {
                            application.Dialogs[Word.WdWordDialog.wdDialogFilePrint].Show(ref missing);
                        }

                        break;

                    case "FilePrintQuick":
                        if (document != null && !ribbon.Repurpose(idMso))
                        {
                            application.Dialogs[Word.WdWordDialog.wdDialogFilePrint].Execute();
                        }

                        break;

                    case "FileClose":
                        document?.Close(ref missing, ref missing, ref missing);
                        break;
                }
            }
            catch (Exception ex) when (ex is COMException || ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                MessageBox.Show(this, ex.Message, application.Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            RefreshDocument();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Environment.SetEnvironmentVariable(MainWindowVariable, Handle.ToInt64().ToString());
            ribbon = new RibbonBar(Loader) { BeforeCallback = SyncSelection, CallbackFailed = (callback, ex) => Console.Error.WriteLine($"{callback}: {ex}") };
            application.Changed += (s, args) => Post(RefreshDocument);
            Loader.TaskPanes.Changed += (s, args) => Post(RefreshPanes);
            // One control is read again before InvalidateControl returns, as the add-in's getters expect:
            // they drop a finished check once they have invalidated its control.
            Loader.Ribbon.Invalidated += (s, id) => (id == null ? (Action<Action>)Post : Send)(() => ribbon.Refresh(id));
            Loader.Ribbon.TabActivated += (s, id) => Post(() => ribbon.Refresh(null));
            Loader.Ribbon.TabActivated += (s, id) => Post(() => ribbonTabs.SelectedTab = ribbonTabs.TabPages[id] ?? ribbonTabs.SelectedTab);
            try
            {
                Loader.Start(addInPath);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                MessageBox.Show(this, $"The add-in at {addInPath} could not be loaded: {ex.Message}", application.Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            CreateFileCommands();
            foreach (TabPage page in ribbon.CreateTabs())
            {
                ribbonTabs.TabPages.Add(page);
            }

            if (ribbonTabs.TabPages.Count > 1)
            {
                ribbonTabs.SelectedIndex = 1;
            }

            foreach (string fileName in fileNames)
            {
                RunOpen(fileName);
            }

            RefreshDocument();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            object missing = Type.Missing;
            foreach (WordDocument document in application.Documents.Cast<WordDocument>().ToList())
            {
                document.Close(ref missing, ref missing, ref missing);
            }

            if (application.Documents.Count > 0)
            {
                e.Cancel = true;
                RefreshDocument();
                return;
            }

            try
            {
                Loader.Shutdown();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }

            base.OnFormClosing(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            string idMso = keyData == (Keys.Control | Keys.N) ? "FileNew" : keyData == (Keys.Control | Keys.O) ? "FileOpen" : keyData == (Keys.Control | Keys.S) ? "FileSave"
                : keyData == Keys.F12 ? "FileSaveAs" : keyData == (Keys.Control | Keys.P) ? "FilePrint" : keyData == (Keys.Control | Keys.W) ? "FileClose" : null;
            if (idMso == null)
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }

            RunCommand(idMso);
            return true;
        }

        private void CreateFileCommands()
        {
            var commands = new[] { "FileNew", "New", "FileOpen", "Open", "FileSave", "Save", "FileSaveAs", "Save As", "FilePrint", "Print", "FilePrintQuick", "Quick Print", "FileClose", "Close" };
            for (int i = 0; i < commands.Length; i += 2)
            {
                string idMso = commands[i];
                var button = new ToolStripButton(commands[i + 1]) { Name = idMso };
                button.Click += (s, e) => RunCommand(idMso);
                fileCommands.Items.Add(button);
                ribbon.BindBuiltIn(button, idMso);
            }

            var switchWindows = new ToolStripDropDownButton("Switch Windows");
            switchWindows.DropDownItems.Add(new ToolStripMenuItem());
            switchWindows.DropDownOpening += (s, e) =>
            {
                switchWindows.DropDownItems.Clear();
                foreach (WordWindow window in application.Windows)
                {
                    var item = new ToolStripMenuItem(window.Caption) { Checked = window == application.ActiveWindow };
                    item.Click += (o, args) => window.SetFocus();
                    switchWindows.DropDownItems.Add(item);
                }
            };
            fileCommands.Items.Add(new ToolStripSeparator());
            fileCommands.Items.Add(switchWindows);
            fileCommands.Items.Add(new ToolStripSeparator());
            fileCommands.Items.AddRange(ribbon.CreateBackstageItems().ToArray());
            ribbon.Refresh(null);
        }

        private void RunOpen(string fileName)
        {
            try
            {
                application.Documents.Open(fileName);
            }
            catch (COMException ex)
            {
                MessageBox.Show(this, ex.Message, application.Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void RefreshDocument()
        {
            WordWindow window = application.ActiveWindow as WordWindow;
            string text = window?.WordDocument.Text.Replace('\r', '\n') ?? string.Empty;
            // Word shows each window's own ribbon: the one ribbon here is read again for another window.
            bool otherWindow = window != shownWindow;
            if (otherWindow || EditorText != text)
            {
                updatingEditor = true;
                editor.Text = text;
                if (window != null)
                {
                    int start = Math.Min(window.WordSelection.Start, text.Length);
                    editor.Select(start, Math.Min(window.WordSelection.End, text.Length) - start);
                }

                updatingEditor = false;
                shownWindow = window;
            }

            WordDocument document = window?.WordDocument;
            editor.Enabled = document != null;
            // Any protection makes the whole text read-only here. In Word, a document protected
            // for comments or form fields still lets the user add comments or fill in its fields.
            editor.ReadOnly = document?.ProtectionType != Word.WdProtectionType.wdNoProtection;
            Text = window == null ? application.Caption : window.Caption + " - " + application.Caption;
            documentStatus.Text = document == null ? "No document" : document.FullName + (document.Saved ? "" : " (modified)") + (editor.ReadOnly ? " (protected)" : "");
            RefreshPanes();
            if (otherWindow)
            {
                ribbon.Refresh(null);
            }
        }

        private string EditorText => editor.Text.Replace("\r\n", "\n").Replace('\r', '\n');

        /// <summary>
        /// Puts what was typed into the document: the changed span between the unchanged start
        /// and end replaces the same span of the document's text.
        /// </summary>
        private void OnEditorTextChanged()
        {
            if (updatingEditor || shownWindow == null)
            {
                return;
            }

            string before = shownWindow.WordDocument.Text.Replace('\r', '\n');
            string after = EditorText;
            int start = 0;
            while (start < before.Length && start < after.Length && before[start] == after[start])
            {
                start++;
            }

            int end = 0;
            while (end < before.Length - start && end < after.Length - start && before[before.Length - 1 - end] == after[after.Length - 1 - end])
            {
                end++;
            }

            try
            {
                shownWindow.WordDocument.Replace(start, before.Length - end, after.Substring(start, after.Length - end - start), null);
            }
            catch (COMException ex)
            {
                commandStatus.Text = ex.Message;
                shownWindow = null;
                Post(RefreshDocument);
            }
        }

        private void SyncSelection()
        {
            if (shownWindow != null && !updatingEditor)
            {
                shownWindow.WordSelection.SetRange(editor.SelectionStart, editor.SelectionStart + editor.SelectionLength);
            }
        }

        /// <summary>
        /// Word's text or field context menu (a field at the selection picks the latter), with
        /// Word's own Cut, Copy and Paste and what the add-in adds to it.
        /// </summary>
        private bool FillContextMenu()
        {
            SyncSelection();
            contextMenu.Items.Clear();
            if (shownWindow == null)
            {
                return false;
            }

            // Only Cut, Copy and Paste come from the host here, whereas Word's own text and field
            // menus hold many more of its commands.
            contextMenu.Items.Add(new ToolStripMenuItem("Cut", null, (s, e) => editor.Cut()) { Name = "Cut" });
            contextMenu.Items.Add(new ToolStripMenuItem("Copy", null, (s, e) => editor.Copy()) { Name = "Copy" });
            contextMenu.Items.Add(new ToolStripMenuItem("Paste", null, (s, e) => editor.Paste()) { Name = "Paste" });
            int position = shownWindow.WordSelection.Start;
            bool inField = shownWindow.WordDocument.FieldsWithin(0, int.MaxValue).Any(f => f.Start <= position && position < f.End);
            ribbon.AddContextMenuItems(contextMenu.Items, inField ? "ContextMenuFields" : "ContextMenuText");
            return true;
        }

        private void RefreshPanes()
        {
            List<TaskPane> panes = Loader.TaskPanes.Panes.Where(p => p.Visible && p.Window == application.ActiveWindow).ToList();
            foreach (TabPage page in paneTabs.TabPages.Cast<TabPage>().Where(p => !panes.Contains(p.Tag)).ToList())
            {
                page.Controls.Clear();
                paneTabs.TabPages.Remove(page);
            }

            // Shown first: a pane added while the panel is hidden is laid out at a size it does not keep, and
            // Mono's text boxes then keep their lines wrapped for it.
            panePanel.Visible = panes.Count > 0;
            foreach (TaskPane pane in panes.Where(p => !paneTabs.TabPages.Cast<TabPage>().Any(page => page.Tag == p)))
            {
                var page = new TabPage(pane.Title) { Tag = pane };
                pane.Control.Dock = DockStyle.Fill;
                page.Controls.Add(pane.Control);
                paneTabs.TabPages.Add(page);
            }
        }

        /// <summary>
        /// Word's Save As and Print dialogs. They may be asked for from any thread (the add-in
        /// calls Word from worker threads while the window's thread waits for them), so they are
        /// shown on the asking thread and own to the window only on its own thread.
        /// </summary>
        private int ShowWordDialog(Word.WdWordDialog dialog, bool show)
        {
            WordDocument document = application.ActiveDocument as WordDocument;
            IWin32Window owner = InvokeRequired ? null : this;
            if (document == null)
            {
                return 0;
            }

            if (dialog == Word.WdWordDialog.wdDialogFileSaveAs)
            {
                string fileName = document.FullName;
                if (show || !System.IO.Path.IsPathRooted(fileName))
                {
                    // Save As here offers only .docx and All files, where Word's Save As dialog
                    // lists its other save formats as well.
                    using (var saveDialog = new SaveFileDialog { FileName = document.Name, DefaultExt = "docx", AddExtension = true, Filter = "Word documents|*.docx|All files|*" })
                    {
                        if (saveDialog.ShowDialog(owner) != DialogResult.OK)
                        {
                            return 0;
                        }

                        fileName = saveDialog.FileName;
                    }
                }

                document.WriteFile(fileName, true);
                return -1;
            }

            if (dialog == Word.WdWordDialog.wdDialogFilePrint)
            {
                // Print only asks whether to use the default printer, where Word's print dialog
                // lets the user choose the printer, copies and pages.
                if (show && MessageBox.Show(owner, $"Print {document.Name} on the default printer?", "Print", MessageBoxButtons.OKCancel) != DialogResult.OK)
                {
                    return 0;
                }

                if (!document.PrintOut())
                {
                    return 0;
                }

                Post(() => commandStatus.Text = $"{document.Name} printed.");
                return -1;
            }

            // Any other built-in dialog returns 0 without showing anything here, unlike Word,
            // which shows it.
            return 0;
        }

        private bool? AskSaveChanges(WordDocument document)
        {
            IWin32Window owner = InvokeRequired ? null : this;
            switch (MessageBox.Show(owner, $"Do you want to save the changes to {document.Name}?", application.Caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
            {
                case DialogResult.Yes:
                    return true;

                case DialogResult.No:
                    return false;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Runs the action on the window's thread and waits for it. Mono's InvokeRequired answers false on any
        /// thread, and its Invoke then runs the action on the caller's: a ribbon group shown there would get its
        /// window on that thread, where nothing paints it or reads its clicks.
        /// </summary>
        private void Send(Action action)
        {
            if (System.Threading.Thread.CurrentThread == windowThread)
            {
                action();
            }
            else if (IsHandleCreated && !IsDisposed)
            {
                EndInvoke(BeginInvoke(action));
            }
        }

        private void Post(Action action)
        {
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(action);
            }
        }
    }
}
