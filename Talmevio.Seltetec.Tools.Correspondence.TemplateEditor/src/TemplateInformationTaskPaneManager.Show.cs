using System;
using System.Collections.Generic;
using System.Linq;

using Talmevio.Seltetec.Client.Profiles;

using Microsoft.Office.Core;

using Word = Microsoft.Office.Interop.Word;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
  public partial class TemplateInformationTaskPaneManager
  {
    public TemplateInformationTaskPaneManager(Word.Application applicationObject, ISeltetecConnectionProfileService profileService, TemplateEditor templateEditor)
    {
      this.profileService = profileService;
      this.templateEditor = templateEditor;
      activePanes = new List<CustomTaskPane>();

      // Opening a template shows its information beside it; closing the document removes the pane.
      templateEditor.TemplateOpened += OnTemplateOpened;
      applicationObject.DocumentBeforeClose += OnDocumentBeforeClose;
    }

    public void ShowTemplateInformation(Word.Window currentWindow, ITemplateRecord template)
    {
      // One pane per window, shown with the template the window holds now (after Save As, the copy).
      var pane = activePanes.FirstOrDefault((ctp) => ctp.Window == currentWindow);
      if (pane == null)
      {
        pane = ctpFactory.CreateCTP("SeltetecTemplateEditorWord2007.TemplateInformationTaskPane", "Template Information", currentWindow);
        pane.VisibleStateChange += OnTaskPaneVisibilityChanged;
        activePanes.Add(pane);
      }
      var information = pane.ContentControl as ITemplateTaskPane;
      information.TemplateEditor = templateEditor;
      if (information.CurrentTemplate != template)
      {
        information.Close();
        information.CurrentTemplate = template;
      }
      pane.Visible = true;
    }
  }
}
