/*
 * Pairs an integer key with a string value, both set by the constructor and changeable later.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    public class EdmDocumentType
    {
        private int key = 0;
        private string value = string.Empty;

        public int Key 
        { 
            get => key;
            set => key = value;
        }
        public string Value 
        { 
            get => value;
            // this. is required because the setter's implicit value parameter hides the field of
            // the same name.
            set => this.value = value; 
        }

        public EdmDocumentType(int key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
