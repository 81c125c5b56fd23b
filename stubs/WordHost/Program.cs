// Stand-in for Word's executable: the entry point of the Word stand-in (its window is added under Window/).
using System;

namespace WordHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
        }
    }
}
