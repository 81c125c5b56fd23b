/*
 * Holds a document's info key, name, form number and type code in mutable backing fields.
 */
using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    public class EdmDocumentInfo
    {
        /// <summary>
        /// Both integer fields start at -1 and both strings start empty, so a new instance has no
        /// null strings until a setter is given one.
        /// </summary>
        private int edmDocumentInfoKey = -1;
        private string documentName = String.Empty;
        private string formNumber = String.Empty;
        private int edmDocumentTypeCd = -1;

        public int EDMDocumentInfoKey 
        { 
            get => edmDocumentInfoKey; 
            set => edmDocumentInfoKey = value; 
        }
        public string DocumentName 
        { 
            get => documentName; 
            set => documentName = value; 
        }
        public string FormNumber 
        { 
            get => formNumber; 
            set => formNumber = value; 
        }
        public int EDMDocumentTypeCd 
        { 
            get => edmDocumentTypeCd; 
            set => edmDocumentTypeCd = value; 
        }
    }
}
