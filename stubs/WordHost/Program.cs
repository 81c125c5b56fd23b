// Stand-in for Word's executable: starts the Word stand-in with the add-in. Arguments: the add-in's DLL (default:
// the AddInPath setting) and documents to open.
using System;
using System.Linq;
using System.Windows.Forms;
using WordHost.Model;
using WordHost.Shell;

namespace WordHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            string addInPath = args.FirstOrDefault(a => a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)) ?? AddInLoader.DefaultAddInPath;
            Application.Run(new WordForm(new WordApplication(), addInPath, args.Where(a => a != addInPath)));
        }
    }
}
