/*
 * Builds the ribbon XML for a dynamic Word menu of merge fields and merge regions, and handles
 * clicks on its buttons. An instance holds a template record; once that record's merge data set is
 * loaded, each table becomes a submenu with a region button and one button per column, all sorted
 * by name. Each button's tag carries the name to insert after its last '.'. The static click
 * handlers split that name out and pass it to MergeFieldUtility, which inserts at the current
 * selection. Every handler does nothing while Word has no open document.
 */
using System;
using System.Linq;
using Microsoft.Office.Core;
using System.Xml.Linq;
using System.Data;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Talmevio.Seltetec.Client;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    internal class ContextMenuManager
    {
        /// <summary>
        /// Static and built once, so every caller receives the same element instance for the
        /// placeholder shown when no template is open.
        /// </summary>
        static XElement noTemplateOpenMenuItem = new XElement(Connect.RibbonXNamespace + "button",
                                                 new XAttribute("id", "NoTemplateOpenMenuItem"),
                                                 new XAttribute("label", "No Template Open"));

        public static XElement NoTemplateOpenMenuItem { get { return noTemplateOpenMenuItem; } }

        /// <summary>
        /// A null record is rejected here so the menu builders can read MergeDatabase without
        /// further checks.
        /// </summary>
        public ContextMenuManager(TemplateRecord templateRecord)
        {
            this.templateRecord = templateRecord ?? throw new ArgumentNullException("templateRecord");
        }
        TemplateRecord templateRecord;
		public string GetMenuRibbonXml(IRibbonControl ribbonControl)
        {
			// Generic fields always come first. When the data-fields builder returns null, LINQ to
			// XML skips that content, so the menu then holds only the generic submenu.
			return new XElement(Connect.RibbonXNamespace + "menu",
				this.GetGenericFieldsRibbonXml(ribbonControl),
                this.GetTemplateDataFieldsRibbonXml(ribbonControl)
					).ToString();
        }

        /// <summary>
        /// Returns null until the template's merge data set has been loaded, which hides the Data
        /// Fields submenu.
        /// </summary>
        XElement GetTemplateDataFieldsRibbonXml(IRibbonControl ribbonControl)
        {
            if (templateRecord.MergeDatabase != null)
            {
                return new XElement(Connect.RibbonXNamespace + "menu",
                    new XAttribute("id", ribbonControl.Id + ".PGDataFields"),
                    new XAttribute("label", "Data Fields"),
					from DataTable table in templateRecord.MergeDatabase.Tables.Cast<DataTable>().OrderBy(table => table.TableName)
                    select
                        new XElement(Connect.RibbonXNamespace + "menu",
                            new XAttribute("id", ribbonControl.Id + ".PGTable." + table.TableName),
                            new XAttribute("label", table.TableName),
                            new XElement(Connect.RibbonXNamespace + "button",
                                new XAttribute("id", ribbonControl.Id + ".PGRegion." + table.TableName),
                                new XAttribute("label", table.TableName + " Region"),
                                new XAttribute("tag", "PGTableRegion." + table.TableName),
                                new XAttribute("onAction", "InsertMergeRegionClick")),
							from DataColumn col in table.Columns.Cast<DataColumn>().OrderBy(col => col.ColumnName)
                            select
                                new XElement(Connect.RibbonXNamespace + "button",
                                    new XAttribute("id", ribbonControl.Id + ".PGField." + table.TableName + "." + col.ColumnName),
                                    new XAttribute("label", col.ColumnName),
                                    new XAttribute("tag", "PGField." + table.TableName + "." + col.ColumnName),
                                    new XAttribute("onAction", "InsertMergeFieldClick"))
                        ));
            }

            return null;
        }

        /// <summary>
        /// The bar code button reuses InsertMergeFieldClick; its tag "seltetec:Barcode" has no '.', so
        /// the whole tag becomes the field name.
        /// </summary>
        XElement GetGenericFieldsRibbonXml(IRibbonControl ribbonControl)
        {
            // The Region and Field buttons prompt for a name. Their tags "PGTableName" and
            // "PGFieldName" contain no '.', so each whole tag becomes the fallback name when the
            // prompt is left empty.
            return new XElement(Connect.RibbonXNamespace + "menu",
                new XAttribute("id", ribbonControl.Id + ".PGGenericFields"),
                new XAttribute("label", "Generic Fields"),
                new XElement(Connect.RibbonXNamespace + "button",
                    new XAttribute("id", ribbonControl.Id + ".GenericFields.Region"),
                    new XAttribute("label", "Region"),
                    new XAttribute("tag", "PGTableName"),
                    new XAttribute("onAction", "InsertGenericMergeRegionClick")),
                new XElement(Connect.RibbonXNamespace + "button",
                    new XAttribute("id", ribbonControl.Id + ".GenericFields.Field"),
                    new XAttribute("label", "Field"),
                    new XAttribute("tag", "PGFieldName"),
                    new XAttribute("onAction", "InsertGenericMergeFieldClick")),
                new XElement(Connect.RibbonXNamespace + "button",
                    new XAttribute("id", ribbonControl.Id + ".GenericFields.BarCode"),
                    new XAttribute("label", "Bar Code"),
                    new XAttribute("tag", "seltetec:Barcode"),
                    new XAttribute("onAction", "InsertMergeFieldClick")));
        }

        /// <summary>
        /// Shows a modal prompt; a cancelled prompt inserts nothing.
        /// </summary>
        public static void InsertGenericMergeRegionClick(IRibbonControl control, Microsoft.Office.Interop.Word.Application applicationObject)
        {
            if (applicationObject.Documents.Count != 0)
            {
                Forms.TextInputBoxForm inputBoxForm = new Forms.TextInputBoxForm("Merge Region Name", "Input a name for the merge region.");
                if (inputBoxForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The emptiness test runs on the untrimmed text, and trimming happens only in
                    // the other branch.
                    if (string.IsNullOrEmpty(inputBoxForm.TextInput))
                    {
                        // Empty input falls back to the button's tag, so with the "PGTableName"
                        // tag the region inserted is "PGTableName".
                        InsertMergeRegionClick(control, applicationObject);
                    }
                    else
                    {
                        string regionName = inputBoxForm.TextInput.Trim();
                        MergeFieldUtility.InsertMergeRegion(applicationObject, regionName);
                    }
                }
 			}
        }

        /// <summary>
        /// Same flow as the region prompt, but inserts a single merge field named by the user.
        /// </summary>
        public static void InsertGenericMergeFieldClick(IRibbonControl control, Microsoft.Office.Interop.Word.Application applicationObject)
        {
            if (applicationObject.Documents.Count != 0)
            {
                Forms.TextInputBoxForm inputBoxForm = new Forms.TextInputBoxForm("Merge Field Name", "Input a name for the merge field.");
                if (inputBoxForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (string.IsNullOrEmpty(inputBoxForm.TextInput))
                    {
                        // With the "PGFieldName" tag, empty input inserts a field named
                        // "PGFieldName".
                        InsertMergeFieldClick(control, applicationObject);
                    }
                    else
                    {
                        string fieldName = inputBoxForm.TextInput.Trim();
                        MergeFieldUtility.InsertMergeField(applicationObject, fieldName);
                    }
                }
 			}
        }

        public static void InsertMergeFieldClick(IRibbonControl control, Microsoft.Office.Interop.Word.Application applicationObject)
        {
            if(applicationObject.Documents.Count != 0)
            {
                // Only the text after the last '.' is used. "PGField.Member.Name" gives "Name",
                // and a tag with no '.' is used whole.
                MergeFieldUtility.InsertMergeField(applicationObject
                    , control.Tag.Split('.').Last());
            }
        }
        
        public static void InsertMergeRegionClick(IRibbonControl control, Microsoft.Office.Interop.Word.Application applicationObject)
        {
            if (applicationObject.Documents.Count != 0)
            {
                // "PGTableRegion.Member" yields region "Member", inserted as a TableStart/TableEnd
                // pair.
                MergeFieldUtility.InsertMergeRegion(applicationObject
                    , control.Tag.Split('.').Last());
            }
        }

        public static void FormatMergeFieldClick(IRibbonControl control, Microsoft.Office.Interop.Word.Application applicationObject)
        {
            if (applicationObject.Documents.Count != 0)
            {
                // The whole tag is passed on; FormatMergeField reads its last '.'-separated part
                // as a format type name.
                MergeFieldUtility.FormatMergeField(applicationObject, (string)control.Tag);
            }
        }
    }
}
