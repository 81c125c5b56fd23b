/*
 * Pairs an integer key with a display name; ToString returns the name, so a ComboBox shows the
 * name while code reads Key.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE
{
    public class ComboBoxItem
    {
        public int Key { get; private set; }
        public string Name { get; private set; }

        public ComboBoxItem(int key, string name)
        {
            this.Key = key;
            this.Name = name;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
