using System;
using System.IO;
using System.Windows.Forms;

namespace MeldaLin
{
    internal static class Program
    {
        // A fresh download sets the game up first; inside a game folder the launcher window opens.
        [STAThread]
        private static void Main()
        {
            Config cfg = Config.Load();
            string self = Application.ExecutablePath;
            string root = Path.GetDirectoryName(self);
            // When the folder is not yet a game folder and Run returns true, the program ends
            // here; otherwise the window opens on this executable's folder.
            if (!Installer.IsGameFolder(cfg, root) && Installer.Run(cfg, self))
                return;
            Application.Run(new MainForm(cfg, root));
        }
    }
}
