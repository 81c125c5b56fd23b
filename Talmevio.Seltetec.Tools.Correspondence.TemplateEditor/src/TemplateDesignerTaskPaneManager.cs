using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

using Talmevio.Seltetec.Client.Profiles;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
   /// <summary>
   /// Used as a replacement for <see cref="Globals.ThisAddIn.CustomTaskPanes"/> so that the collection can be updated independent of an actual add-in module
   /// </summary>
   public class TemplateDesignerTaskPaneManager
   {
      public event EventHandler RequestUpdateRibbon;
      private ICTPFactory ctpFactory;
      private List<CustomTaskPane> activePanes;
      private ISeltetecConnectionProfileService profileService;
      private TemplateEditor templateEditor;

      public TemplateDesignerTaskPaneManager(Application applicationObject, ISeltetecConnectionProfileService profileService, TemplateEditor templateEditor) {
         this.profileService = profileService;
         this.templateEditor = templateEditor;
         activePanes = new List<CustomTaskPane>();
         applicationObject.DocumentBeforeClose += OnDocumentBeforeClose;
      }

      /// <summary>
      /// Must be called before panes are created, since ctpFactory is only set here.
      /// </summary>
      public void Initialize(ICTPFactory ctpFactory) {
         this.ctpFactory = ctpFactory;
      }

      #region task pane management
      /// <summary>
      /// The ribbon is refreshed only when a pane is hidden, so a toggle button can be brought back
      /// in line with the pane's state.
      /// </summary>
      private void OnTaskPaneVisibilityChanged(CustomTaskPane ctpInstance) {
         if (!ctpInstance.Visible) {
            OnRequestUpdateRibbon();
         }
      }

      private void OnRequestUpdateRibbon() {
         RequestUpdateRibbon?.Invoke(this, EventArgs.Empty);
      }

      #region document events
      private void OnDocumentBeforeClose(Microsoft.Office.Interop.Word.Document Doc, ref bool Cancel) {
         try {
            // Reading ActiveWindow can throw a COMException for a document that has no window.
            CloseTaskPane(Doc.ActiveWindow);
         } catch (System.Runtime.InteropServices.COMException) {
            //Ignore any exceptions due to already opened documents not having a windows handle
         }
      }
      #endregion
      /// <summary>
      /// Shows the designer pane of the window, creating it on first use; a pane the user hid is
      /// shown again with the template it already holds.
      /// </summary>
      public void ShowTemplateDesigner(Window currentWindow, TemplateRecord template) {
         var pane = activePanes.FirstOrDefault(ctp => ctp.Window == currentWindow);
         if (pane == null) {
            pane = ctpFactory.CreateCTP("SeltetecTemplateEditorWord2007.TemplateDesignerTaskPane", "Template Designer", currentWindow);
            var designer = pane.ContentControl as ITemplateTaskPane;
            designer.TemplateEditor = templateEditor;
            designer.CurrentTemplate = template;
            pane.VisibleStateChange += OnTaskPaneVisibilityChanged;
            activePanes.Add(pane);
         }
         pane.Visible = true;
      }

      public bool IsVisible(Window currentWindow) {
         // Panes are matched to a window by reference, so each Word window has its own pane.
         return activePanes.Any(ctp => ctp.Window == currentWindow && ctp.Visible);
      }

      public void CloseTaskPane(Window currentWindow) {
         var pane = activePanes.FirstOrDefault(ctp => ctp.Window == currentWindow);
         if (pane != null) {
            (pane.ContentControl as ITemplateTaskPane).Close();
            pane.Delete();
            activePanes.Remove(pane);
         }
      } 
      #endregion
   }
}
