using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

namespace Talmevio.Seltetec.Security {
    /// <summary>
    /// This class provides methods to validate XML as compliant
    /// to the SELTETEC Import Schema.  It presently is used to validate
    /// any input to SELTETEC security import driver.
    /// </summary>
    public class SecurityImportSchema {
        /// <summary>
        /// The ValidateImportXml method validates the passed in string
        /// per the SELTETEC Import Schema.  Validation results are stored in
        /// the passed in ImportValidationErrors collection-
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="importValidationErrors"></param>
        /// <returns></returns>
        public bool ValidateImportXml(string xmlData, List<string> importValidationErrors) {
            importValidationErrors.Clear();

            Stream xsdStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Talmevio.Seltetec.Security.Schemas.ImportSchema.xsd");
            if (xsdStream == null) {
                throw new Exception("Unable to load the schema to validate import document.");
            }
            using (XmlReader xsdReader = XmlReader.Create(xsdStream)) {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;

                // Flag validation errors to the collection
                // for return to the caller.
                settings.ValidationEventHandler += (o, e) => {
                    importValidationErrors.Add(string.Format("Line {0}: {1}", e.Exception.LineNumber, e.Message));
                };

                settings.Schemas.Add(null, xsdReader);
                settings.ValidationFlags = XmlSchemaValidationFlags.None;  // We'll do all identity constraint validation on the calling side.

                XmlReader vr = XmlReader.Create(new StringReader(xmlData), settings);
                importValidationErrors.Clear();
                while (vr.Read()) {
                    // Perform actual validation.
                }

                return importValidationErrors.Count == 0;
            }
        }
    }
}
