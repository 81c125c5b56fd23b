/*
 * Tracks the Word custom task panes that show template information, finding each one by its window
 * in activePanes. Opening a template shows its pane, and closing a document removes the pane for
 * that document's window. Hiding a pane raises RequestUpdateRibbon so the ribbon can refresh.
 * Initialize stores the factory used for panes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Talmevio.Seltetec.Client.Profiles;

using Microsoft.Office.Core;

using Office = Microsoft.Office.Core;
using Word = Microsoft.Office.Interop.Word;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
  public partial class TemplateInformationTaskPaneManager
  {
    private ICTPFactory ctpFactory;

    private List<CustomTaskPane> activePanes;

    private ISeltetecConnectionProfileService profileService;
    private TemplateEditor templateEditor;

    public event EventHandler RequestUpdateRibbon;

    private void OnDocumentBeforeClose(Word.Document Doc, ref bool Cancel)
    {
      // Errors Word raises while the document is closing are ignored, and Cancel is left
      // unchanged, so the close still goes ahead.
      try
      {
        CloseTaskPane(Doc.ActiveWindow);
      }
      catch (System.Runtime.InteropServices.COMException) { }
    }

    public void Initialize(ICTPFactory ctpFactory)
    {
      this.ctpFactory = ctpFactory;
    }

    private void OnTaskPaneVisibilityChanged(CustomTaskPane ctpInstance)
    {
      if (!ctpInstance.Visible)
      {
        OnRequestUpdateRibbon();
      }
    }

    private void OnRequestUpdateRibbon()
    {
      RequestUpdateRibbon?.Invoke(this, EventArgs.Empty);
    }

    private void OnTemplateOpened(object sender, TemplateOpenedEventArgs e)
    {
      ShowTemplateInformation(e.Document.ActiveWindow, e.Template);
    }

    public bool IsVisible(Word.Window currentWindow)
    {
      // A pane that exists for this window but is hidden counts as not visible.
      return activePanes.Any((ctp) => ctp.Window == currentWindow && ctp.Visible);
    }

    public void CloseTaskPane(Word.Window currentWindow)
    {
      try
      {
        // Only the first pane that matches the window is removed.
        var pane = activePanes.FirstOrDefault((ctp) => ctp.Window == currentWindow);
        if (pane != null)
        {
          (pane.ContentControl as ITemplateTaskPane).Close();
          pane.Delete();
          activePanes.Remove(pane);
        }
      }
      catch (System.Runtime.InteropServices.COMException) { }
    }
  }
}
