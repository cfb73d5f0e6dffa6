namespace Garnonex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Plain INI text: "[section]" lines and "key=value" lines, read and written with
    /// Encoding.Default. Section and key names compare without regard to case, as Windows' own INI
    /// functions do, and where a name stands twice the first one counts.
    /// </summary>
    internal class Ini
    {
        /// <summary>
        /// Null where the file, the section or the key is absent.
        /// </summary>
        public static String ReadValue(String section, String key, String file)
        {
            String value;
            return GetSection(section, file).TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// The section's keys and values; empty where the file or the section is absent.
        /// </summary>
        public static Dictionary<String, String> GetSection(String section, String file)
        {
            Dictionary<String, String> dict = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(file))
            {
                return dict;
            }

            Boolean inSection = false;
            foreach (String line in File.ReadAllLines(file, Encoding.Default))
            {
                String name = sectionName(line);
                if (name != null)
                {
                    inSection = name.Equals(section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && keyName(line) != null && !dict.ContainsKey(keyName(line)))
                {
                    dict.Add(keyName(line), line.Substring(line.IndexOf('=') + 1).Trim());
                }
            }
            return dict;
        }

        /// <summary>
        /// Sets the key, adding it at the end of its section, or the section at the end of the
        /// file, where absent. Every other line stays as it was.
        /// </summary>
        public static void Write(String section, String key, String value, String file)
        {
            List<String> lines = File.Exists(file) ? new List<String>(File.ReadAllLines(file, Encoding.Default)) : new List<String>();
            int sectionAt = -1;
            int end = lines.Count;
            for (int i = 0; i < lines.Count; i++)
            {
                String name = sectionName(lines[i]);
                if (name != null && sectionAt >= 0)
                {
                    end = i;
                    break;
                }
                if (name != null && name.Equals(section, StringComparison.OrdinalIgnoreCase))
                {
                    sectionAt = i;
                }
                else if (sectionAt >= 0 && key.Equals(keyName(lines[i]), StringComparison.OrdinalIgnoreCase))
                {
                    lines[i] = key + "=" + value;
                    File.WriteAllLines(file, lines, Encoding.Default);
                    return;
                }
            }

            if (sectionAt < 0)
            {
                lines.Add("[" + section + "]");
                end = lines.Count;
            }
            // A new key follows the section's last line that is not blank.
            while (end > sectionAt + 1 && lines[end - 1].Trim().Equals(""))
            {
                end--;
            }
            lines.Insert(end, key + "=" + value);
            File.WriteAllLines(file, lines, Encoding.Default);
        }

        private static String sectionName(String line)
        {
            String text = line.Trim();
            return text.StartsWith("[") && text.EndsWith("]") ? text.Substring(1, text.Length - 2).Trim() : null;
        }

        private static String keyName(String line)
        {
            int equals = line.IndexOf('=');
            return equals > 0 ? line.Substring(0, equals).Trim() : null;
        }
    }
}
