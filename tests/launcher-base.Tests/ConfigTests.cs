/*
 * Checks that Config.Load reads the settings shipped beside the tests, and that the private
 * ParseColor falls back to its default colour.
 */
using System.Drawing;
using System.Reflection;
using Xunit;

namespace MeldaLin.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void LoadReadsTheShippedSettings()
        {
            Config c = Config.Load();
            Assert.Equal("MeldaLin", c.Name);
            Assert.True(c.ShowTitle);
            Assert.Equal(Color.FromArgb(0x2E, 0x8B, 0xC0), c.Accent);
            Assert.Equal("http://localhost/patch/", c.PatchUrl);
            Assert.Equal(0, c.GamePort); // left empty in updater.ini
            Assert.Equal("system\\L2.exe", c.GameExe);
            Assert.StartsWith("<RSAKeyValue><Modulus>", c.PublicKeyXml);
        }

        [Fact]
        public void AnAccentThatIsNotSixDigitsTakesTheDefault()
        {
            // ParseColor is non-public and static, so it is reached through reflection.
            MethodInfo parse = typeof(Config).GetMethod("ParseColor", BindingFlags.NonPublic | BindingFlags.Static);
            // "#FFF" has three digits, not six, so the default colour is returned instead of a
            // parse.
            Assert.Equal(Color.FromArgb(200, 40, 60), parse.Invoke(null, new object[] { "#FFF" }));
        }
    }
}
