/*
 * Tests Installer's folder work directly, each test in its own temporary folder with the shipped
 * settings inherited from TempFolder. Prepare returns null on success and a message on failure. It
 * copies the launcher in under cfg.ExeName and creates an empty updater.cache only when none
 * exists. IsGameFolder accepts a folder holding either the cache or the game. Under compares
 * folders by path rather than by text prefix.
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace MeldaLin.Tests
{
    // The setup's dialogs are modal, so the folder work beneath them is tested directly.
    public class InstallerTests : TempFolder
    {
        /// <summary>
        /// Looks up a non-public static Installer method by name. Any exception it throws arrives
        /// wrapped in a TargetInvocationException.
        /// </summary>
        private static object Call(string name, params object[] args)
        {
            return typeof(Installer).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void PrepareCopiesTheLauncherInAndKeepsAnExistingCache()
        {
            string self = Path.Combine(dir, "download.exe");
            File.WriteAllText(self, "launcher");
            string target = Path.Combine(dir, "Games", "MeldaLin");
            // The target and its missing parent folders (Games, then MeldaLin) do not exist yet,
            // so Prepare must create them.
            Assert.Null(Call("Prepare", cfg, self, target));
            Assert.Equal("launcher", File.ReadAllText(Path.Combine(target, cfg.ExeName)));
            string cache = Path.Combine(target, "updater.cache");
            Assert.Equal("", File.ReadAllText(cache));

            // A second Prepare over the same target must leave the existing cache untouched.
            File.WriteAllText(cache, "kept");
            Assert.Null(Call("Prepare", cfg, self, target));
            Assert.Equal("kept", File.ReadAllText(cache));
        }

        [Fact]
        public void PrepareTellsWhyATargetCantBeMade()
        {
            string file = Path.Combine(dir, "file");
            File.WriteAllText(file, "");
            // The target lies beneath an ordinary file, so no folder can be created there, and
            // Prepare must return a message naming the target.
            string problem = (string)Call("Prepare", cfg, file, Path.Combine(file, "MeldaLin"));
            Assert.StartsWith("Can't write to " + Path.Combine(file, "MeldaLin"), problem);
        }

        [Fact]
        public void IsGameFolderFindsTheCacheOrTheGame()
        {
            Assert.False(Installer.IsGameFolder(cfg, dir));
            File.WriteAllText(Path.Combine(dir, "updater.cache"), "");
            Assert.True(Installer.IsGameFolder(cfg, dir));

            // A folder with no cache still counts as a game folder when the file at cfg.GameExe
            // exists.
            string other = Path.Combine(dir, "other");
            string game = Path.Combine(other, cfg.GameExe);
            Directory.CreateDirectory(Path.GetDirectoryName(game));
            File.WriteAllText(game, "");
            Assert.True(Installer.IsGameFolder(cfg, other));
        }

        [Fact]
        public void UnderTellsAFolderInsideFromANameThatBeginsTheSame()
        {
            Assert.True((bool)Call("Under", @"C:\Program Files\MeldaLin", @"C:\Program Files"));
            // "Program Files2" begins with the same characters as "Program Files" but is not
            // inside it.
            Assert.False((bool)Call("Under", @"C:\Program Files2\MeldaLin", @"C:\Program Files"));
            Assert.False((bool)Call("Under", dir, "")); // no such folder here, as under Mono
        }
    }
}
