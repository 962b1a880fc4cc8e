using System;
using System.IO;

namespace ZaldaVia
{
    /// <summary>
    /// Reads values from a Windows-style ini file. Section and key are matched without regard to
    /// case, and a missing file, section or key gives "".
    /// </summary>
    class IniFile
    {
        readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        public string IniReadValue(string section, string key)
        {
            string[] lines;
            try
            {
                // Read, not File.Exists first: Mono's MONO_IOMAP maps C:\ paths for reading but
                // not for File.Exists.
                lines = File.ReadAllLines(path);
            }
            catch (IOException)
            {
                return "";
            }

            string current = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }

                int eq = line.IndexOf('=');
                if (eq > 0 && !line.StartsWith(";")
                    && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(eq + 1).Trim();
            }
            return "";
        }
    }
}
