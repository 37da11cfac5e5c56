/*
 * Builds the launcher's settings from two embedded resources: updater.ini for the plain values and
 * public.xml for PublicKeyXml. Load parses the ini into a case-insensitive dictionary, skipping
 * blank lines, comment lines and section headers, then fills each field through Get, which uses
 * the default whenever a key is absent or its value is empty. Missing resources or non-numeric
 * ports make Load throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace MeldaLin
{
    internal sealed class Config
    {
        public string Name;
        public bool ShowTitle;
        public string ExeName;
        public Color Accent;
        public string PatchUrl;
        public string ServerHost;
        public int ServerPort;
        public int GamePort;
        public string GameExe;
        public string Website;
        public string Discord;
        public string Badge;

        public string PublicKeyXml;

        /// <summary>
        /// Returns null when no manifest resource has this exact name; ReadResource turns that into
        /// an InvalidDataException.
        /// </summary>
        public static Stream Resource(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        }

        private static string ReadResource(string name)
        {
            using (Stream s = Resource(name))
            {
                if (s == null)
                    throw new InvalidDataException("Missing resource " + name);
                using (StreamReader r = new StreamReader(s, Encoding.UTF8))
                    return r.ReadToEnd();
            }
        }

        public static Config Load()
        {
            Dictionary<string, string> v = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string ini = ReadResource("updater.ini");
            foreach (string raw in ini.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#") || line.StartsWith("["))
                    continue;
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    continue;
                v[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }

            Config c = new Config();
            c.Name = Get(v, "Name", "Lineage II");
            // Only the word False, in any case, hides the title; "0" or "no" leave it shown.
            c.ShowTitle = !Get(v, "ShowTitle", "True").Equals("False", StringComparison.OrdinalIgnoreCase);
            c.ExeName = Get(v, "ExeName", "Updater.exe");
            c.Accent = ParseColor(Get(v, "Accent", "#C8283C"));
            c.PatchUrl = Get(v, "PatchUrl", "");
            // PatchUrl always ends with a slash, so an empty value becomes "/".
            if (!c.PatchUrl.EndsWith("/"))
                c.PatchUrl += "/";
            c.ServerHost = Get(v, "ServerHost", "");
            // int.Parse throws FormatException on non-numeric text, so a bad port aborts Load.
            c.ServerPort = int.Parse(Get(v, "ServerPort", "2106"), CultureInfo.InvariantCulture);
            c.GamePort = int.Parse(Get(v, "GamePort", "0"), CultureInfo.InvariantCulture);
            c.GameExe = Get(v, "GameExe", "system\\L2.exe");
            c.Website = Get(v, "Website", "");
            c.Discord = Get(v, "Discord", "");
            c.Badge = Get(v, "Badge", "");
            c.PublicKeyXml = ReadResource("public.xml");
            return c;
        }

        private static string Get(Dictionary<string, string> v, string key, string def)
        {
            string s;
            return v.TryGetValue(key, out s) && s.Length > 0 ? s : def;
        }

        private static Color ParseColor(string s)
        {
            // "#1E90FF" parses to 0x1E90FF, giving R 30, G 144, B 255. Any length other than six
            // falls back to 200,40,60, the same colour as the #C8283C default.
            s = s.TrimStart('#');
            if (s.Length != 6)
                return Color.FromArgb(200, 40, 60);
            int rgb = int.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return Color.FromArgb((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
        }
    }
}
