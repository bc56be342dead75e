using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using PatchProgram.Upgrade;

namespace PatchProgram
{
    /// <summary>
    /// Helpers shared by the components: quoting, registry, services, files and folders.
    /// </summary>
    public static class CommonFunctions
    {
        #region Strings

        public static string Quote(this string text)
        {
            return "\"" + text + "\"";
        }

        /// <summary>
        /// An interval stored in the settings as a whole number; anything else gives 0.
        /// </summary>
        public static int GetIntervalValue(string interval)
        {
            int value;
            return int.TryParse(interval.Trim(), out value) ? value : 0;
        }

        #endregion

        #region Registry

        /// <summary>
        /// True when this user may write to the machine's software settings.
        /// </summary>
        public static bool TestRegistryAccess()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ElviRa"))
                {
                    key.SetValue("RegistryAccessTest", 1);
                    key.DeleteValue("RegistryAccessTest");
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// keyPath may start with a backslash and may name its hive; without one it is under
        /// HKEY_CURRENT_USER, where the other callers keep the same settings.
        /// </summary>
        public static void SaveRegSetting(string keyPath, string name, string value)
        {
            string path = keyPath.TrimStart('\\');
            if (!path.StartsWith("HKEY_", StringComparison.OrdinalIgnoreCase))
                path = @"HKEY_CURRENT_USER\" + path;

            Registry.SetValue(path, name, value);
        }

        /// <summary>
        /// The manifest entry that V1ServerInstall.V1ManifestGetEntries reads; null when it cannot
        /// be opened (or, without create, does not exist).
        /// </summary>
        public static RegistryKey OpenManifestKey(string section, string name, bool writable, bool create)
        {
            string path = string.Format(@"SOFTWARE\WOW6432Node\JALVERIA Limited\Manifest\{0}\{1}", section, name);
            try
            {
                return create ? Registry.LocalMachine.CreateSubKey(path) : Registry.LocalMachine.OpenSubKey(path, writable);
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Services

        /// <summary>
        /// Registers an automatic Windows service whose command line is the exe followed by the
        /// ini file, then sets its description. False, with msg, when sc fails.
        /// </summary>
        public static bool InstallV1Service(string exe, string name, string displayName, string description, string iniParam, ref string msg)
        {
            string binPath = (exe.Quote() + " " + iniParam.Quote()).Replace("\"", "\\\"");

            return RunSc(string.Format("create {0} binPath= \"{1}\" DisplayName= {2} start= auto", name.Quote(), binPath, displayName.Quote()), ref msg)
                && RunSc(string.Format("description {0} {1}", name.Quote(), description.Quote()), ref msg);
        }

        private static bool RunSc(string args, ref string msg)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("sc.exe", args)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };
                using (Process process = Process.Start(psi))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode == 0) return true;

                    msg = "sc " + args + " failed: " + output;
                    return false;
                }
            }
            catch (Exception e)
            {
                msg = "sc " + args + " failed: " + e.Message;
                return false;
            }
        }

        #endregion

        #region Files

        public static bool TryCreateDirectory(string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool TryDeleteFile(string file)
        {
            try
            {
                File.Delete(file);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            return UpgradeManifestProcessor.CopyAll(source, target);
        }

        /// <summary>
        /// Gives the local users full control of every file in the folder and below it, so a
        /// service account can load them. Throws when a file's rights cannot be changed.
        /// </summary>
        public static void PermissionsAllFilesInFolder(string folder)
        {
            SecurityIdentifier users = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                FileSecurity security = File.GetAccessControl(file);
                security.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(file, security);
            }
        }

        /// <summary>
        /// The version information of the program in a service's path name as WMI gives it: the
        /// path may be quoted and followed by arguments. Null when no such file exists.
        /// </summary>
        public static FileVersionInfo GetFileInformation(string pathname)
        {
            if (string.IsNullOrEmpty(pathname)) return null;

            string path = pathname.Trim();
            if (path.StartsWith("\""))
            {
                int end = path.IndexOf('"', 1);
                path = end > 0 ? path.Substring(1, end - 1) : path.Substring(1);
            }
            else
            {
                // Unquoted, the program is the longest start of the text, cut at a space, that
                // names a file.
                while (!File.Exists(path) && path.LastIndexOf(' ') > 0)
                    path = path.Substring(0, path.LastIndexOf(' '));
            }

            return File.Exists(path) ? FileVersionInfo.GetVersionInfo(path) : null;
        }

        #endregion
    }
}
