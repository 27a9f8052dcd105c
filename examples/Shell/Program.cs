using System;
using System.IO;
using System.Windows.Forms;
using FTM.Data;

namespace Shell
{
    static class Program
    {
        /// <summary>
        /// Opens the tree named on the command line, or the sample beside the program.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample", "tree.xml");
            Application.Run(new MainForm(DataManager.Open(Path.GetFullPath(path))));
        }
    }
}
