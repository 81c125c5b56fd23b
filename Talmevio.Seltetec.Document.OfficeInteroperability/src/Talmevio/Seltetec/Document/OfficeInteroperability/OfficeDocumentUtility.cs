/*
 * Stores typed values in Office Open XML packages as custom XML parts, reads or removes them
 * through a document open in Word, and reads and writes string custom properties. Writing runs
 * stream, Package, XmlSerializer output loaded as an XmlDocument, then a new part under the
 * productName folder linked from the main part by a customXml relationship. Reading, removing and
 * existence checks find parts by the namespace derived from the metadata name, so writer and
 * reader must pass names with the same file-name stem. One lazily created instance is shared
 * through Instance.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Office.Core;
using static System.StringComparison;
// ReSharper disable InconsistentNaming

namespace Talmevio.Seltetec.Document.OfficeInteroperability
{
    public class OfficeDocumentUtility
    {
        /// <summary>
        /// Backing field for Instance; set on first access and never reset.
        /// </summary>
        private static OfficeDocumentUtility officeDocumentUtility;
        private const string productName = "pensiongold";
        /// <summary>
        /// Main-part locations GetOfficeDocumentUri probes, one per Word, PowerPoint and Excel
        /// package layout.
        /// </summary>
        private readonly Uri wordUri = new Uri("/word/document.xml", UriKind.Relative);
        private readonly Uri powerPointUri = new Uri("/ppt/presentation.xml", UriKind.Relative);
        private readonly Uri excelUri = new Uri("/xl/workbook.xml", UriKind.Relative);

        protected OfficeDocumentUtility()
        {
        }

        /// <summary>
        /// The constructor is protected, so outside code gets the shared object here; it is created
        /// on first read and reused afterwards.
        /// </summary>
        public static OfficeDocumentUtility Instance
        {
            get
            {
                if (officeDocumentUtility == null)
                {
                    officeDocumentUtility = new OfficeDocumentUtility();
                }

                return officeDocumentUtility;
            }
        }

        public void AddToDocument<T>(Stream officeDocument, string metadataName, T metadata)
        {
            // Rewinds in case the caller left the position at the end after writing the file; the
            // stream must also be writable and seekable for ReadWrite.
            officeDocument.Seek(0, SeekOrigin.Begin);
            using (Package officePackage = Package.Open(officeDocument, FileMode.Open, FileAccess.ReadWrite))
            {
                AddToDocument(officePackage, metadataName, metadata);
                officePackage.Close();
            }
        }

        /// <summary>
        /// Serializes the wrapped value with the name's namespace as the default namespace, e.g.
        /// "Settings.xml" gives a root in the namespace ending "/2008/Settings", then hands the
        /// loaded XmlDocument to the part writer.
        /// </summary>
        public void AddToDocument<T>(Package officePackage, string metadataName, T metadata)
        {
            var xmlDocument = new XmlDocument();
            using (var memoryStream = new MemoryStream())
            {
                string namespaceForDocument = ConvertFileNameToNamespace(metadataName);
                var xmlSerializer = new XmlSerializer(typeof(EmbeddedOfficeData<T>), namespaceForDocument);
                var data = new EmbeddedOfficeData<T>(metadata);
                xmlSerializer.Serialize(memoryStream, data);
                // Without the rewind the stream sits at its end and Load finds no root element.
                memoryStream.Seek(0, SeekOrigin.Begin);
                xmlDocument.Load(memoryStream);
            }

            AddToDocument(officePackage, metadataName, xmlDocument);
        }

        /// <summary>
        /// Replaces any part of the same name with a fresh application/xml part, writes the XML
        /// into it and links it from the main document part.
        /// </summary>
        protected void AddToDocument(Package officePackage, string metadataName, XmlDocument metadata)
        {
            Uri uriForMetadata = ConvertFileNameToUri(metadataName);
            // Throws when the package has none of the three known main parts.
            Uri uriForWordDocument = GetOfficeDocumentUri(officePackage);

            PackagePart wordDocumentPart = officePackage.GetPart(uriForWordDocument);

            // Deleting first turns the write into a replacement; CreatePart throws when the URI is
            // already in use.
            if (wordDocumentPart.Package.PartExists(uriForMetadata))
            {
                wordDocumentPart.Package.DeletePart(uriForMetadata);
            }

            PackagePart metaDataPart = wordDocumentPart.Package.CreatePart(uriForMetadata, "application/xml");
            // These set the whole package's core properties, but only where the document has no
            // Creator, Description or Title of its own.
            if (string.IsNullOrEmpty(metaDataPart.Package.PackageProperties.Creator))
            {
                metaDataPart.Package.PackageProperties.Creator = productName;
            }
            if (string.IsNullOrEmpty(metaDataPart.Package.PackageProperties.Description))
            {
                metaDataPart.Package.PackageProperties.Description = $"Custom metadata used for {productName} office integration.";
            }
            if (string.IsNullOrEmpty(metaDataPart.Package.PackageProperties.Title))
            {
                metaDataPart.Package.PackageProperties.Title = $"{productName} metadata.";
            }

            // FileMode.Create starts the part's stream empty before the XML is saved into it.
            using (var packageStream = metaDataPart.GetStream(FileMode.Create, FileAccess.ReadWrite))
            {
                metadata.Save(packageStream);
            }

            // The relationship id comes from the name's stem, so saving the same name again finds
            // and replaces the old link instead of clashing with an existing id.
            string partRelation = $"schemas.talmevio.com.{productName}.2008.relationships.{Path.GetFileNameWithoutExtension(metadataName)}";
            if (wordDocumentPart.RelationshipExists(partRelation))
            {
                wordDocumentPart.DeleteRelationship(partRelation);
            }

            const string relationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml";
            wordDocumentPart.CreateRelationship(metaDataPart.Uri, TargetMode.Internal, relationshipType, partRelation);

            // Flush pushes the new part, relationship and core properties to the underlying
            // stream.
            wordDocumentPart.Package.Flush();
            officePackage.Flush();
        }

        /// <summary>
        /// Works on a document open in Word, not on a package: selects custom XML parts whose root
        /// namespace matches the name and deserializes the first; returns default(T) when none
        /// match. The collection is 1-based, so [1] is the first match and any later matches are
        /// ignored.
        /// </summary>
        public T GetFromDocument<T>(Microsoft.Office.Interop.Word.Document document, string metadataName)
        {
            CustomXMLParts customXmlParts = document.CustomXMLParts;
            string namespaceForDocument = ConvertFileNameToNamespace(metadataName);
            CustomXMLParts selectedXmlParts = customXmlParts.SelectByNamespace(namespaceForDocument);
            if (selectedXmlParts.Count == 0)
            {
                return default(T);
            }

            var stringReader = new StringReader(selectedXmlParts[1].XML);
            var xmlSerializer = new XmlSerializer(typeof(EmbeddedOfficeData<T>), namespaceForDocument);
            return (xmlSerializer.Deserialize(stringReader) as EmbeddedOfficeData<T>).Value;
        }

        /// <summary>
        /// Deletes only the first matching part; unlike GetFromDocument, a missing part is an error
        /// here.
        /// </summary>
        public void RemoveFromDocument(Microsoft.Office.Interop.Word.Document document, string metadataName)
        {
            CustomXMLParts customXmlParts = document.CustomXMLParts;
            string namespaceForDocument = ConvertFileNameToNamespace(metadataName);
            CustomXMLParts selectedXmlParts = customXmlParts.SelectByNamespace(namespaceForDocument);
            if (selectedXmlParts.Count == 0)
            {
                throw new ApplicationException($"Unable to locate part: {metadataName}");
            }

            selectedXmlParts[1].Delete();
        }

        /// <summary>
        /// True when at least one custom XML part uses the namespace derived from the name.
        /// </summary>
        public bool PackageExists(Microsoft.Office.Interop.Word.Document document, string metadataName)
        {
            CustomXMLParts customXmlParts = document.CustomXMLParts;
            string namespaceForDocument = ConvertFileNameToNamespace(metadataName);
            CustomXMLParts selectedXmlParts = customXmlParts.SelectByNamespace(namespaceForDocument);
            return selectedXmlParts.Count != 0;
        }

        /// <summary>
        /// Returns the first property whose name matches exactly, case-sensitive, or null when none
        /// matches or its value is not a string. If the collection cannot be cast on a non-MTA
        /// thread, it also returns null as if the property were absent.
        /// </summary>
        public string GetCustomProperty(Microsoft.Office.Interop.Word.Document wordDocument, string propertyName)
        {
            var properties = wordDocument.CustomDocumentProperties as DocumentProperties;
            if (properties != null)
            {
                foreach (DocumentProperty property in properties)
                {
                    if (property.Name.Equals(propertyName))
                    {
                        return property.Value as string;
                    }
                }
            }
            else if (System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.MTA)
            {
                // Only if the current thread is in a Multi Threaded Apartment will this exception be thrown, CustomDocumentProperties doesn't work in MTA.
                throw new InvalidOperationException("Document custom properties cannot be read from this thread.");
            }

            return null;
        }

        /// <summary>
        /// Deletes each property whose name matches exactly, case-sensitive; does nothing when the
        /// collection cannot be obtained.
        /// </summary>
        public void RemoveCustomProperty(Microsoft.Office.Interop.Word.Document wordDocument, string propertyName)
        {
            var properties = wordDocument.CustomDocumentProperties as DocumentProperties;
            if (properties != null)
            {
                foreach (DocumentProperty property in properties)
                {
                    if (property.Name.Equals(propertyName))
                    {
                        property.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Creates a string property or overwrites existing ones. Lookup here ignores case while
        /// GetCustomProperty does not: setting "Key" over an existing "key" updates "key", and
        /// reading "Key" afterwards returns null.
        /// </summary>
        public void SetCustomProperty(Microsoft.Office.Interop.Word.Document wordDocument, string propertyName, string propertyValue)
        {
            object missing = Type.Missing;
            var properties = wordDocument.CustomDocumentProperties as DocumentProperties;

            // Add is used only when no property with this name exists, ignoring case and value
            // type.
            if (!CustomPropertyExists(wordDocument, properties, propertyName))
            {
                // New properties are unlinked (false) and typed as string; missing leaves
                // LinkSource unset.
                properties.Add(propertyName, false, MsoDocProperties.msoPropertyTypeString, propertyValue, missing);
            }

            else
            {
                // Each case-insensitive match receives the new value.
                foreach (DocumentProperty property in properties)
                {
                    if (property.Name.Equals(propertyName, OrdinalIgnoreCase))
                    {
                        property.Value = propertyValue;
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive check; when the collection could not be cast it falls back to
        /// GetCustomProperty, which matches case-sensitively and throws on an MTA thread.
        /// </summary>
        private bool CustomPropertyExists(Microsoft.Office.Interop.Word.Document wordDocument, DocumentProperties properties, string propertyName)
        {
            if (properties == null)
            {
                return GetCustomProperty(wordDocument, propertyName) != null;
            }

            foreach (DocumentProperty property in properties)
            {
                if (property.Name.Equals(propertyName, OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The probe order decides only if a package holds more than one main part; Word's is tried
        /// first.
        /// </summary>
        private Uri GetOfficeDocumentUri(Package officePackage)
        {
            if (officePackage.PartExists(wordUri))
            {
                return wordUri;
            }

            if (officePackage.PartExists(excelUri))
            {
                return excelUri;
            }

            if (officePackage.PartExists(powerPointUri))
            {
                return powerPointUri;
            }

            throw new Exception("An error occurred trying to determine MS Office document type.");
        }

        /// <summary>
        /// Appends .xml when no .xml suffix is present in any case, then prefixes the productName
        /// folder and lower-cases everything: "Data.XML" becomes "/&lt;productName&gt;/data.xml",
        /// "Settings" becomes "/&lt;productName&gt;/settings.xml".
        /// </summary>
        private Uri ConvertFileNameToUri(string metadataName)
        {
            if (!metadataName.EndsWith(".xml", CurrentCultureIgnoreCase))
            {
                metadataName += ".xml";
            }

            metadataName = $"/{productName}/{metadataName}".ToLower();
            return new Uri(metadataName, UriKind.Relative);
        }

        /// <summary>
        /// Uses only the file-name stem with its case kept, so "Settings.xml" and "Settings" share
        /// a namespace while "settings" does not, and any directory prefix is dropped.
        /// </summary>
        private string ConvertFileNameToNamespace(string metadataName)
        {
            return $"http://www.{productName}.com/2008/{Path.GetFileNameWithoutExtension(metadataName)}";
        }
    }
}
