/*
 * String extension helpers: ToLog appends timestamped lines to a daily log file, and ContainsAny
 * and IndexOfAny search for the first of several substrings.
 */
using System.Linq;
using System.Text;
using System;
using System.IO;
using Microsoft.Win32;

namespace PatchProgram
{
    public static class Extension
    {
        public static void ToLog(this string Content)
        {
            // Logging happens only when this registry key exists; otherwise nothing is written and
            // no error is raised for the missing key.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\EDMR13"))
            {
                string LogPath = string.Empty;
                if (key != null)
                {
                    
                    object ServerPath = key.GetValue("Serverpath");
                    if (ServerPath != null)
                    {
                        LogPath = ServerPath.ToString() + @"\Logs";
                    }
                    else
                    {
                        // Without a Serverpath value, logs go under the temp path instead.
                        LogPath = Path.GetTempPath() + @"\Logs";
                    }
                    bool exists = Directory.Exists(LogPath);
                    if (!exists)
                    {
                        Directory.CreateDirectory(LogPath);
                    }
                    // The date in the file name changes daily, so each day starts a new file; the
                    // line prefix uses a 12-hour clock with an AM/PM marker.
                    string LogFile = LogPath + @"\PatchProgram_" + DateTime.Now.ToString("MM_dd_yyyy") + ".log";
                    string LogFormat = "[" + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss:tt") + "] ";
                    if (!File.Exists(LogFile))
                    {
                        File.WriteAllText(LogFile, LogFormat + Content + Environment.NewLine, Encoding.UTF8);
                    }
                    else
                    {
                        File.AppendAllText(LogFile, LogFormat + Content + Environment.NewLine, Encoding.UTF8);
                    }
                }
            }
        }
        /// <summary>
        /// Needles are checked in order and the first match ends the search; with no needles the
        /// result is false.
        /// </summary>
        public static bool ContainsAny(this string haystack, params string[] needles)
        {
            foreach (string needle in needles)
            {
                if (haystack.Contains(needle))
                    return true;
            }
            return false;
        }

        public static int IndexOfAny(this string haystack, params string[] needles)
        {
            foreach (string needle in needles)
            {
                // Only a match after position 0 counts: for "abcd" with needles "ab","cd", "ab"
                // sits at 0 and is skipped, so the result is 2 from "cd"; 0 means no qualifying
                // match.
                if (haystack.IndexOf(needle) > 0)
                {
                    return haystack.IndexOf(needle);
                }
            }
            return 0;
        }
    }
}
