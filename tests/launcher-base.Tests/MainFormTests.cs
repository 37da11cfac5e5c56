/*
 * Drives MainForm by invoking its protected mouse handlers through reflection, at points inside
 * each button. The game and the browser are small shell scripts written into the temporary folder.
 * Because started processes run on their own, each test waits for a file the script writes and
 * checks its content. Writing the scripts needs /bin/sh and chmod.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MeldaLin.Tests
{
    // Clicks go through the form's own mouse handlers, at the button's place.
    public class MainFormTests : TempFolder
    {
        /// <summary>
        /// Builds a left-button, single-click event; the coordinates are truncated to whole pixels.
        /// </summary>
        private static void Mouse(MainForm form, string handler, float x, float y)
        {
            typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)x, (int)y, 0) });
        }

        /// <summary>
        /// Presses and releases one pixel inside the button's top-left corner, for example (477,
        /// 293) for Play at (476, 292).
        /// </summary>
        private static void Click(MainForm form, string text)
        {
            UiButton b = form.Buttons.Find(x => x.Text == text);
            Mouse(form, "OnMouseDown", b.Rect.X + 1, b.Rect.Y + 1);
            Mouse(form, "OnMouseUp", b.Rect.X + 1, b.Rect.Y + 1);
        }

        // A stand-in for the game or the browser: an executable script.
        private static string Script(string path, string body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            // The script is only runnable once chmod has finished, hence the WaitForExit.
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        private static string WaitFor(string file)
        {
            // Polls up to 100 times at 100 ms, about ten seconds, until the file exists and is
            // non-empty. Trim drops the newline written by pwd or echo.
            for (int i = 0; i < 100 && !(File.Exists(file) && new FileInfo(file).Length > 0); i++)
                Thread.Sleep(100);
            return File.ReadAllText(file).Trim();
        }

        [Fact]
        public void PlayStartsTheGameInItsFolderOnlyWhereItIsThere()
        {
            // Path.Combine gives the current platform's separator, so File.Exists finds the
            // script.
            cfg.GameExe = Path.Combine("system", "game.sh");
            using (MainForm form = new MainForm(cfg, dir))
            {
                Assert.False(form.Buttons.Find(b => b.Text == "Play").Enabled);
                // Play is disabled, so Hit rejects it on press and the missing game is never
                // started.
                Click(form, "Play"); // would throw if it tried to start the missing game
            }

            Script(Path.Combine(dir, cfg.GameExe), "pwd > started");
            using (MainForm form = new MainForm(cfg, dir))
                Click(form, "Play");
            string system = Path.Combine(dir, "system");
            // pwd ran in the system folder, which proves the working directory was set.
            Assert.Equal(system, WaitFor(Path.Combine(system, "started")));
        }

        [Fact]
        public void ALinkOpensItsAddressAndOneWithoutIsHidden()
        {
            string opened = Path.Combine(dir, "opened");
            // BROWSER points at a script that writes its first argument to the opened file. On
            // Unix, Open passes the address to xdg-open.
            Environment.SetEnvironmentVariable("BROWSER", Script(Path.Combine(dir, "browser.sh"), "echo \"$1\" > " + opened));
            cfg.Discord = "";
            using (MainForm form = new MainForm(cfg, dir))
            {
                UiButton discord = form.Buttons.Find(b => b.Text == "Discord");
                Assert.False(discord.Visible);
                // If the hidden link's click were ever reached, the test would fail.
                discord.Click = () => Assert.Fail("a hidden link took a click");
                Click(form, "Discord");
                Click(form, "Website");
            }
            Assert.Equal(cfg.Website, WaitFor(opened));
        }

        [Fact]
        public void AClickCountsOnlyWhereTheMouseIsLetGoOverTheButton()
        {
            using (MainForm form = new MainForm(cfg, dir))
            {
                UiButton close = form.Buttons.Find(b => b.Text == "X");
                Mouse(form, "OnMouseDown", close.Rect.X + 1, close.Rect.Y + 1);
                Assert.True(close.Pressed);
                // Releasing at (0, 0), outside the X button at (608, 0), only releases it, so
                // Close never runs and the form stays undisposed.
                Mouse(form, "OnMouseUp", 0, 0);
                Assert.False(close.Pressed);
                Assert.False(form.IsDisposed);
            }
        }
    }
}
