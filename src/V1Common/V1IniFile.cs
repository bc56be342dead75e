using System;
using System.Collections.Generic;
using System.IO;

namespace V1Common
{
    /// <summary>
    /// An ini file held in memory: [SECTION] lines, each followed by its KEY=VALUE lines. Sections
    /// and keys are matched ignoring case; other lines, such as comments, are kept where they
    /// stand.
    /// </summary>
    public class V1IniFile
    {
        /// <summary>
        /// Each section's lines; a key of null marks a line kept as it was read. Lines before the
        /// first section sit under a section named "".
        /// </summary>
        private List<KeyValuePair<string, List<KeyValuePair<string, string>>>> m_sections = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

        /// <summary>
        /// Reads the file. A missing file is an empty one when create is set; otherwise, as on any
        /// read failure, false is returned with the reason in err.
        /// </summary>
        public bool OpenIni(string file, bool create, ref string err)
        {
            m_sections.Clear();
            try
            {
                if (!File.Exists(file))
                {
                    if (create) return true;
                    err = "Unable to find " + file;
                    return false;
                }

                List<KeyValuePair<string, string>> lines = Section("", true);
                foreach (string line in File.ReadAllLines(file))
                {
                    string text = line.Trim();
                    int equals = text.IndexOf('=');
                    if (text.StartsWith("[") && text.EndsWith("]"))
                        lines = Section(text.Substring(1, text.Length - 2).Trim(), true);
                    else if (equals > 0 && !text.StartsWith(";"))
                        lines.Add(new KeyValuePair<string, string>(text.Substring(0, equals).Trim(), text.Substring(equals + 1).Trim()));
                    else
                        lines.Add(new KeyValuePair<string, string>(null, line));
                }
                return true;
            }
            catch (Exception e)
            {
                err = e.Message;
                return false;
            }
        }

        public void SaveSetting(string section, string key, string value)
        {
            List<KeyValuePair<string, string>> lines = Section(section, true);
            int index = lines.FindIndex(n => Same(n.Key, key));
            if (index < 0)
                lines.Add(new KeyValuePair<string, string>(key, value));
            else
                lines[index] = new KeyValuePair<string, string>(lines[index].Key, value);
        }

        public void DeleteSetting(string section, string key)
        {
            List<KeyValuePair<string, string>> lines = Section(section, false);
            if (lines != null) lines.RemoveAll(n => Same(n.Key, key));
        }

        /// <summary>
        /// Writes every section back; false, with the reason in err, when the file cannot be
        /// written.
        /// </summary>
        public bool SaveIni(string file, ref string err)
        {
            List<string> output = new List<string>();
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> section in m_sections)
            {
                if (section.Key != "") output.Add("[" + section.Key + "]");
                foreach (KeyValuePair<string, string> line in section.Value)
                    output.Add(line.Key == null ? line.Value : line.Key + "=" + line.Value);
            }

            try
            {
                File.WriteAllLines(file, output.ToArray());
                return true;
            }
            catch (Exception e)
            {
                err = e.Message;
                return false;
            }
        }

        private List<KeyValuePair<string, string>> Section(string name, bool create)
        {
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> section in m_sections)
            {
                if (Same(section.Key, name)) return section.Value;
            }
            if (!create) return null;

            List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
            m_sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(name, lines));
            return lines;
        }

        private static bool Same(string a, string b)
        {
            return a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
