// Stand-in for Office's CustomXMLParts and CustomXMLPart on a Word document: the package parts linked from the main document part as customXml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace WordHost.Model
{
    public class WordCustomXmlParts : CustomXMLParts
    {
        private readonly List<WordCustomXmlPart> parts;

        internal WordCustomXmlParts(List<WordCustomXmlPart> parts)
        {
            this.parts = parts;
        }

        public int Count => parts.Count;

        public CustomXMLPart this[object Index]
        {
            get
            {
                // A part ID string given as the index fails this conversion, whereas Office's
                // collection also accepts a part's ID as well as its number.
                int index = Convert.ToInt32(Index);
                if (index < 1 || index > parts.Count)
                {
                    throw new COMException("The requested member of the collection does not exist.");
                }

                return parts[index - 1];
            }
        }

        public CustomXMLParts SelectByNamespace(string NamespaceURI)
        {
            return new WordCustomXmlParts(parts.Where(p => p.NamespaceUri == NamespaceURI).ToList());
        }

        public IEnumerator GetEnumerator()
        {
            return parts.GetEnumerator();
        }
    }

    public class WordCustomXmlPart : CustomXMLPart
    {
        private readonly WordDocument document;

        internal WordCustomXmlPart(WordDocument document, Uri partUri, string relationshipId, string xml, string namespaceUri)
        {
            this.document = document;
            PartUri = partUri;
            RelationshipId = relationshipId;
            XML = xml;
            NamespaceUri = namespaceUri;
        }

        internal Uri PartUri { get; }

        internal string RelationshipId { get; }

        internal string NamespaceUri { get; }

        public string XML { get; }

        public void Delete()
        {
            document.DeleteXmlPart(this);
        }
    }
}
