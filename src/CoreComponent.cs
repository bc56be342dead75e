using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;
using PatchProgram.Upgrade;

namespace PatchProgram
{
    /// <summary>
    /// Base of every component: the state each one keeps under its own node of the settings XML,
    /// and the install steps they share. The static part is shared by all components: the loaded
    /// settings, the settings being written, the distribution folder and the progress output.
    /// </summary>
    public class CoreComponent
    {
        public enum OperationModes { Inactive }

        public enum InstallerTypes { New }

        #region Shared state

        /// <summary>
        /// The settings loaded from CurrentSettings.xml.
        /// </summary>
        public static XDocument xmldoc = new XDocument();

        /// <summary>
        /// The settings being written; InstallMe saves it to installation\CurrentSettings.xml.
        /// </summary>
        public static XDocument updatedoc = new XDocument();

        /// <summary>
        /// The patch's distribution folder.
        /// </summary>
        public static string installation = string.Empty;

        /// <summary>
        /// The folder the client components install under.
        /// </summary>
        public static string clienthomeDIR = string.Empty;

        public static event LogMessageGenerated ProgressMessage;
        public static event ProgressUpdated ProgressChanged;

        #endregion

        #region Instance Fields

        public bool selected = false;
        public bool available = false;
        public bool installed = false;
        public bool running = false;
        public string servername = string.Empty;
        public string failMSG = string.Empty;
        public string UpdateState = string.Empty;
        public string RollbackState = string.Empty;
        public List<string> installedapps = new List<string>();

        #endregion

        #region Progress

        public static void AddProgressMessage(string message)
        {
            message.ToLog();
            if (ProgressMessage != null) ProgressMessage(message);
        }

        public static void ProgressUpdate(int percent, string title)
        {
            if (ProgressChanged != null) ProgressChanged(title, percent);
        }

        #endregion

        #region Settings XML

        /// <summary>
        /// Writes the shared fields into the last node named node under parent in updatedoc.
        /// </summary>
        public void GenerateXml(string parent, string node)
        {
            updatedoc.Descendants(parent).Elements(node).Last().Add(
                new XElement("Selected", selected),
                new XElement("Available", available),
                new XElement("Installed", installed),
                new XElement("Server", servername),
                new XElement("UpdateState", UpdateState),
                new XElement("RollbackState", RollbackState));
        }

        /// <summary>
        /// Reads the shared fields from the first node of that name in xmldoc. A missing or empty
        /// value keeps the field as it is.
        /// </summary>
        public void LoadFromXML(string node)
        {
            XElement element = xmldoc.Descendants(node).FirstOrDefault();
            if (element == null) return;

            LoadFromXML(name => (string)element.Element(name));
        }

        public void LoadFromXML(XmlNode node)
        {
            if (node == null) return;

            LoadFromXML(name => node[name] == null ? null : node[name].InnerText);
        }

        private void LoadFromXML(Func<string, string> value)
        {
            string text;
            if (!string.IsNullOrEmpty(text = value("Selected"))) selected = bool.Parse(text);
            if (!string.IsNullOrEmpty(text = value("Available"))) available = bool.Parse(text);
            if (!string.IsNullOrEmpty(text = value("Installed"))) installed = bool.Parse(text);
            if (!string.IsNullOrEmpty(text = value("Server"))) servername = text;
            if (!string.IsNullOrEmpty(text = value("UpdateState"))) UpdateState = text;
            if (!string.IsNullOrEmpty(text = value("RollbackState"))) RollbackState = text;
        }

        #endregion

        #region Installs

        /// <summary>
        /// The display name of every application in the uninstall lists, 32 and 64 bit.
        /// </summary>
        public List<string> DisplayInstalledApplications()
        {
            List<string> apps = new List<string>();
            foreach (string path in new[] { @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall" })
            {
                using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(path))
                {
                    if (uninstall == null) continue;
                    foreach (string subkey in uninstall.GetSubKeyNames())
                    {
                        using (RegistryKey app = uninstall.OpenSubKey(subkey))
                        {
                            object name = app == null ? null : app.GetValue("DisplayName");
                            if (name != null) apps.Add(name.ToString());
                        }
                    }
                }
            }
            return apps;
        }

        public bool InstallClient(string msi, string targetDir, string name)
        {
            AddProgressMessage("About to install " + name + " from " + msi);
            return RunMsi(string.Format("/i \"{0}\" TARGETDIR=\"{1}\" /qn /norestart", msi, targetDir));
        }

        public bool InstallPrinterDriver(string msi)
        {
            AddProgressMessage("About to install the printer driver " + msi);
            return InstallSilentlyToDefaults(msi);
        }

        public bool InstallSilentlyToDefaults(string msi)
        {
            return RunMsi(string.Format("/i \"{0}\" /qn /norestart", msi));
        }

        private bool RunMsi(string args)
        {
            string errmsg = string.Empty;
            if (UpgradeManifestProcessor.ExecuteMsi(args, ref errmsg)) return true;

            AddProgressMessage("Failed to run msiexec " + args + ": " + errmsg);
            return false;
        }

        /// <summary>
        /// Starts the service and waits for it to run; false when it does not within wait.
        /// </summary>
        public static bool StartService(string name, TimeSpan wait)
        {
            try
            {
                using (ServiceController sc = new ServiceController(name))
                {
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, wait);
                }
                return true;
            }
            catch (Exception e)
            {
                AddProgressMessage("Unable to start " + name + ": " + e.Message);
                return false;
            }
        }

        public ServiceInfo GetService(string name)
        {
            return new V1ServerInstall(name).GetService(name);
        }

        public bool AbbyInstalled
        {
            get { return System.IO.File.Exists(CoreComponents.global_server.AbbyyLicenseManager); }
        }

        #endregion
    }
}
