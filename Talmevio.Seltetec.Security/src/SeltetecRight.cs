/*
 * Pairs a right's name with its description. Both start as empty strings, but the two-argument
 * constructor stores whatever it is given, null included.
 */
namespace Talmevio.Seltetec.Security {
    public class SeltetecRight {
        private string name = "";
        public string Name { get => this.name; set => this.name = value; }
        private string description = "";
        public string Description { get => this.description; set => this.description = value; }

        public SeltetecRight() {
        }

        public SeltetecRight(string name, string description) {
            this.name = name;
            this.description = description;
        }
    }
}
