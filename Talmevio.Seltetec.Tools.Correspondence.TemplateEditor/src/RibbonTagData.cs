/*
 * Reads a ribbon tag string of key:value pairs and turns the value under key p into a template
 * editor permission.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    internal class RibbonTagData
    {
        public TemplateEditorPermission SecurityPermission { get; internal set; }

        /// <summary>
        /// Each match is a word-character key, a colon and a word-character value, with an optional
        /// semicolon; for example, "p:Edit;x:1" yields the pairs p=Edit and x=1.
        /// </summary>
        private static Regex tagRegex = new Regex(@"((?<key>\w+)\:(?<value>\w+))+;?", RegexOptions.IgnoreCase);

        public static bool TryParse(string tagText, out RibbonTagData tagData)
        {
            // tagData is non-null even when false is returned, and SecurityPermission keeps its
            // default then.
            tagData = new RibbonTagData();

            var keyValuePairs = new Dictionary<string, string>(System.StringComparer.InvariantCultureIgnoreCase);
            foreach (Match m in tagRegex.Matches(tagText))
            {
                // Keys are compared ignoring case, and a repeated key keeps its last value.
                keyValuePairs[m.Groups["key"].Value] = m.Groups["value"].Value;
            }

            bool matchFound = false;
            // Only key p is read; the result is false when the tag has no p pair.
            if (keyValuePairs.ContainsKey("p"))
            {
                tagData.SecurityPermission = TemplateEditorPermissionsUtility.GetPermission(keyValuePairs["p"]);
                matchFound = true;
            }
            return matchFound;
        }
    }
}
