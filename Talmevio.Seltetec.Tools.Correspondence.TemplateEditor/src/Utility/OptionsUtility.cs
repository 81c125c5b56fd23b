using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    /// <summary>
    /// The user's remembered options, such as the last values typed into the parameter prompt,
    /// kept in a file under the user's local application data. Each call to GetOptions returns a
    /// new dictionary, so values a caller adds are stored only when it saves them.
    /// </summary>
    public static class OptionsUtility
    {
        private static readonly string optionsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Example Software, Inc", "PensionGold Template Editor", "Options.xml");
        private static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>), new[] { typeof(DBNull) });

        public static Dictionary<string, object> GetOptions()
        {
            if (!File.Exists(optionsFile))
                return new Dictionary<string, object>();

            using (var stream = File.OpenRead(optionsFile))
            {
                return (Dictionary<string, object>)serializer.ReadObject(stream);
            }
        }

        public static void SaveOptions(Dictionary<string, object> options)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(optionsFile));
            using (var stream = File.Create(optionsFile))
            {
                serializer.WriteObject(stream, options);
            }
        }
    }
}
