using System.Collections.Concurrent;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
   /// <summary>
   /// Allow users to access templates by "name" and ignore any extensions in case the user happens to enters an extension
   /// </summary>
   public class TemplateDictionary
   {
      public TemplateRecord this[string name] {
         // A missing name throws KeyNotFoundException; TryGetValue avoids this.
         get => templates[TrimExtension(name)];
         set => templates[TrimExtension(name)] = value;
      }

      /// <summary>
      /// The key is the name with its last extension removed and is case-sensitive, so "Intro.docx"
      /// and "Intro" refer to the same entry.
      /// </summary>
      ConcurrentDictionary<string, TemplateRecord> templates = new ConcurrentDictionary<string, TemplateRecord>();

      /// <summary>
      /// Only the text after the last dot is removed: "a.b.docx" becomes "a.b", and ".docx" becomes
      /// an empty key. A null name throws.
      /// </summary>
      private string TrimExtension(string name) {
         if (name.LastIndexOf('.') > -1) {
            return name.Substring(0, name.LastIndexOf('.'));
         }
         return name;
      }

      /// <summary>
      /// Check if the specified dictionary key is present.
      /// </summary>
      /// <param name="key">The key to look for.</param>
      /// <returns>True if the dictionary contains <paramref name="key"/>, false otherwise.</returns>
      public bool ContainsKey(string key) {
         return templates.ContainsKey(TrimExtension(key));
      }

      /// <summary>
      /// Try getting a value from the dictionary.
      /// </summary>
      /// <param name="key">The key to look for.</param>
      /// <param name="value">The output value.</param>
      /// <returns>True if the dictionary contains <paramref name="key"/>, false otherwise.</returns>
      public bool TryGetValue(string key, out TemplateRecord value) {
         return templates.TryGetValue(TrimExtension(key), out value);
      }

      /// <summary>
      /// Add a new element to the correspondence dictionary.
      /// </summary>
      /// <param name="name">The name of the correspondence item.</param>
      /// <param name="templateRecord">The correspondence item.</param>
      public void Add(string name, TemplateRecord templateRecord) {
         // This overwrites an existing entry instead of throwing, unlike Dictionary.Add.
         templates[TrimExtension(name)] = templateRecord;
      }

      /// <summary>
      /// Remove an element form the correspondence dictionary, if it exists.
      /// </summary>
      /// <param name="name">The name of the correspondence element to remove.</param>
      public void Remove(string name) {
         // A missing name is ignored without error.
         templates.TryRemove(TrimExtension(name), out _);
      }
   }
}
