/*
 * Sets the game up from a lone launcher. Run suggests a folder under Games on the system drive and
 * loops, offering a folder browser after each refusal, until Prepare accepts a folder or the user
 * cancels. It then puts shortcuts on the desktop and in the Start menu and starts the copied
 * launcher. Prepare rejects system folders, copies the running file in and creates updater.cache.
 * Under compares normalised paths, and Safe turns the free-form Name into a usable folder and
 * shortcut name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MeldaLin
{
    // A fresh download has nothing but this launcher, so it sets the game up itself: asks where
    // to put it, copies the launcher in, and drops an empty updater.cache there.
    internal static class Installer
    {
        // An existing install is detectable by the game exe or by the cache left from a previous run.
        public static bool IsGameFolder(Config cfg, string root)
        {
            return File.Exists(Path.Combine(root, cfg.GameExe))
                || File.Exists(Path.Combine(root, "updater.cache"));
        }

        /// <summary>
        /// self is the path of the running launcher. Every exit returns true, whether the user
        /// cancelled or the install went ahead.
        /// </summary>
        public static bool Run(Config cfg, string self)
        {
            string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            // "C:\Windows" gives the root "C:\", so the suggestion is "C:\Games\<Name>". If the
            // Windows path is empty, the drive of self is used.
            string drive = Path.GetPathRoot(windows.Length > 0 ? windows : self);
            string suggested = Path.Combine(drive, "Games\\" + Safe(cfg.Name));
            DialogResult ask = MessageBox.Show(
                "Install " + cfg.Name + " to\n\n" + suggested + "\n\n" +
                "The game needs about 37 GB of disk space (a download of about 20 GB).\n\n" +
                "Yes: install there\n" +
                "No: choose another folder\n" +
                "Cancel: exit",
                cfg.Name + " setup", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            // Cancel leaves the disk untouched.
            if (ask == DialogResult.Cancel)
                return true;

            string target = suggested;
            // Yes goes straight to Prepare with the suggested folder. A refused folder sets ask to
            // No, so the next pass opens the folder browser.
            while (true)
            {
                if (ask == DialogResult.No)
                {
                    using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                    {
                        dlg.Description = "Choose where to install " + cfg.Name +
                                          ". A '" + Safe(cfg.Name) + "' folder is made inside it.";
                        dlg.ShowNewFolderButton = true;
                        if (dlg.ShowDialog() != DialogResult.OK)
                            return true;
                        // A picked folder that already holds the game exe or cache is used as is.
                        // Any other folder gets a subfolder, so picking D:\Stuff installs to
                        // D:\Stuff\<Name>.
                        target = IsGameFolder(cfg, dlg.SelectedPath) ? dlg.SelectedPath
                            : Path.Combine(dlg.SelectedPath, Safe(cfg.Name));
                    }
                }

                string problem = Prepare(cfg, self, target);
                if (problem == null)
                    break;
                MessageBox.Show(problem + "\n\nChoose another folder.",
                    cfg.Name + " setup", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                ask = DialogResult.No;
            }

            // The started exe is the copy Prepare placed, or self when self already sat at that
            // path.
            string exe = Path.Combine(target, cfg.ExeName);
            Shortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), cfg.Name, exe);
            Shortcut(Environment.GetFolderPath(Environment.SpecialFolder.Programs), cfg.Name, exe);

            ProcessStartInfo run = new ProcessStartInfo(exe);
            // The started launcher runs with the install folder as its current directory.
            run.WorkingDirectory = target;
            Process.Start(run);
            return true;
        }

        // Error text if the folder isn't usable, null once the launcher is in place.
        private static string Prepare(Config cfg, string self, string target)
        {
            // On systems without an x86 Program Files this path is empty, and that check is then
            // skipped.
            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            if (Under(target, programFiles) || (programFilesX86.Length > 0 && Under(target, programFilesX86))
                || Under(target, Environment.GetFolderPath(Environment.SpecialFolder.Windows)))
                return "The game can't be installed in Program Files or Windows: " +
                       "it needs to update its own files.";
            try
            {
                Directory.CreateDirectory(target);
                string dest = Path.Combine(target, cfg.ExeName);
                // Copying is skipped when dest is the running file itself, as when the launcher is
                // run from inside the chosen install folder.
                if (!string.Equals(Path.GetFullPath(dest), Path.GetFullPath(self), StringComparison.OrdinalIgnoreCase))
                    File.Copy(self, dest, true);
                string cache = Path.Combine(target, "updater.cache");
                // An existing cache is kept. A new empty one makes the folder count as a game
                // folder for IsGameFolder.
                if (!File.Exists(cache))
                    File.WriteAllText(cache, "");
                return null;
            }
            catch (Exception ex)
            {
                // Any failure, such as denied access, becomes message text, so Run asks for
                // another folder instead of crashing.
                return "Can't write to " + target + ":\n" + ex.Message;
            }
        }

        private static bool Under(string path, string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return false;
            // The trailing backslash stops sibling names from matching: "C:\Program Files (x86)\"
            // does not start with "C:\Program Files\". A path equal to the folder counts as under
            // it.
            string p = Path.GetFullPath(path).TrimEnd('\\') + "\\";
            string f = Path.GetFullPath(folder).TrimEnd('\\') + "\\";
            return p.StartsWith(f, StringComparison.OrdinalIgnoreCase);
        }

        // Folder and shortcut names come from the Name key, which can hold anything.
        private static string Safe(string name)
        {
            // "A:B" becomes "A_B". A name that is empty after trimming falls back to the default.
            foreach (char ch in Path.GetInvalidFileNameChars())
                name = name.Replace(ch, '_');
            return name.Trim().Length > 0 ? name.Trim() : "Lineage II";
        }

        // A .lnk is ~30 lines written by hand or a COM call; late binding keeps this file small.
        private static void Shortcut(string folder, string name, string exe)
        {
            try
            {
                // Everything goes through late-bound calls on the shell object. If the ProgID is
                // missing or any call fails, the catch below drops the shortcut. The ",0" icon
                // location takes the first icon in the exe.
                Type t = Type.GetTypeFromProgID("WScript.Shell");
                object shell = Activator.CreateInstance(t);
                object link = t.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell,
                    new object[] { Path.Combine(folder, name + ".lnk") });
                Type lt = link.GetType();
                lt.InvokeMember("TargetPath", BindingFlags.SetProperty, null, link, new object[] { exe });
                lt.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, link, new object[] { Path.GetDirectoryName(exe) });
                lt.InvokeMember("IconLocation", BindingFlags.SetProperty, null, link, new object[] { exe + ",0" });
                lt.InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
            }
            catch (Exception)
            {
                // A missing shortcut is a minor annoyance, not a reason to fail the setup.
            }
        }
    }
}
