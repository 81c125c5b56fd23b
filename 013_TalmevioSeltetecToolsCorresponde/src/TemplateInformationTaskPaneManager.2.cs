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
      // One pane per window; a pane the user hid is shown again with the template it holds.
      var pane = activePanes.FirstOrDefault((ctp) => ctp.Window == currentWindow);
      if (pane == null)
      {
        pane = ctpFactory.CreateCTP("SeltetecTemplateEditorWord2007.TemplateInformationTaskPane", "Template Information", currentWindow);
        var information = pane.ContentControl as ITemplateTaskPane;
        information.TemplateEditor = templateEditor;
        information.CurrentTemplate = template;
        pane.VisibleStateChange += OnTaskPaneVisibilityChanged;
        activePanes.Add(pane);
      }
      pane.Visible = true;
    }
  }
}
