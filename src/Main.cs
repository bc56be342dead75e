using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;
using PatchProgram.Upgrade;

namespace PatchProgram
{
    /// <summary>
    /// The main window, opened by Preconfig once the styles are in place. On Load it reads the
    /// components' settings and the patch manifest; Update applies the manifest to each
    /// component's folder and installs the components. Every progress message and progress step
    /// shows in its list and bar.
    /// </summary>
    public partial class Main : Form
    {
        #region Instance Fields

        private V1Services services = new V1Services();
        private UpgradeManifestProcessor processor = null;

        private CacheCleanComponent cacheclean = new CacheCleanComponent();
        private DbArchiveDepositServerComponent dbadepserver = new DbArchiveDepositServerComponent();
        private FTSIndexerComponent ftsindexer = new FTSIndexerComponent();
        private WebQueryComponent webquery = CoreComponents.web_query;
        private DbWebAuthServerComponent dbwebauth = new DbWebAuthServerComponent();

        private BlobTypeManagerClient blobtypemanager = new BlobTypeManagerClient();
        private CapExportClient capexport = new CapExportClient();
        private CaptureInteractiveClient captureinteractive = new CaptureInteractiveClient();
        private CaptureUtilClient captureutil = new CaptureUtilClient();
        private DbWebQueryClients dbwebqueryclients = new DbWebQueryClients();
        private DocDeliveryV1PrinterClient docdelivery = new DocDeliveryV1PrinterClient();
        private DocumentationClient documentation = new DocumentationClient();
        private FailedEntryManagerClient failedentrymanager = new FailedEntryManagerClient();
        private IndexManagerClient indexmanager = new IndexManagerClient();

        /// <summary>
        /// The FailedEntryManager node as loaded; that client keeps its settings as an XmlNode.
        /// </summary>
        private XmlNode failedentrynode = null;

        #endregion

        /// <summary>
        /// Only builds the controls: Program makes a Main just to ask GetOSArchitecture.
        /// </summary>
        public Main()
        {
            InitializeComponent();
        }

        #region GetOSArchitecture

        public string GetOSArchitecture()
        {
            return Preconfig.GetOSArchitecture();
        }

        #endregion

        private void Main_Load(object sender, EventArgs e)
        {
            CoreComponent.ProgressMessage += ShowMessage;
            CoreComponent.ProgressChanged += ShowProgress;

            LoadSettings(Environment.CurrentDirectory);
        }

        #region Load

        /// <summary>
        /// Reads the settings saved in the distribution folder into every component, finds the
        /// installed services and reads the patch manifest. Update stays disabled without a
        /// readable manifest.
        /// </summary>
        public void LoadSettings(string distribution)
        {
            CoreComponent.installation = distribution;
            CoreComponent.clienthomeDIR = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\JALVERIA";
            GlobalValues.settingsxml = CoreComponent.installation + @"\CurrentSettings.xml";

            if (!File.Exists(GlobalValues.settingsxml))
            {
                CoreComponent.AddProgressMessage("No settings file was found at " + GlobalValues.settingsxml);
            }
            else
            {
                try
                {
                    CoreComponent.xmldoc = XDocument.Load(GlobalValues.settingsxml);
                    XmlDocument settings = new XmlDocument();
                    settings.Load(GlobalValues.settingsxml);
                    failedentrynode = settings.SelectSingleNode("//FailedEntryManager");

                    CoreComponents.global_server.LoadFromXML();
                    CoreComponents.dbarch_server.LoadFromXML();
                    CoreComponents.dblogin_server.LoadFromXML();
                    cacheclean.LoadFromXML();
                    dbadepserver.LoadFromXML();
                    ftsindexer.LoadFromXML();
                    webquery.LoadFromXML();
                    dbwebauth.LoadFromXML();
                    blobtypemanager.LoadFromXML();
                    capexport.LoadFromXML();
                    captureinteractive.LoadFromXML();
                    captureutil.LoadFromXML();
                    dbwebqueryclients.LoadFromXML();
                    docdelivery.LoadFromXML();
                    documentation.LoadFromXML();
                    failedentrymanager.LoadFromXML(failedentrynode);
                    indexmanager.LoadFromXML();
                    CoreComponent.AddProgressMessage("Settings loaded from " + GlobalValues.settingsxml);
                }
                catch (Exception ex)
                {
                    CoreComponent.AddProgressMessage("Unable to read the settings in " + GlobalValues.settingsxml + ": " + ex.Message);
                }
            }

            services.GetServiceData();
            CoreComponent.AddProgressMessage(services.ServerInstallsDetected() + " server installs detected");

            try
            {
                processor = new UpgradeManifestProcessor(CoreComponent.installation, CoreComponent.installation + @"\UpgradeManifest.xml");
                processor.LogMessageGenerated += CoreComponent.AddProgressMessage;
                processor.ProgressUpdated += ShowProgress;
                CoreComponent.AddProgressMessage("Components to update: " + string.Join(", ", processor.GetUpgradeComponentNames()));
                btnUpdate.Enabled = true;
            }
            catch (UpgradeManifestReaderException ex)
            {
                CoreComponent.AddProgressMessage(ex.Message);
                btnUpdate.Enabled = false;
            }
        }

        #endregion

        #region Update

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            btnUpdate.Enabled = false;
            RunUpdate();
        }

        /// <summary>
        /// Writes the loaded settings into a new settings document, applies the manifest to each
        /// component (after a backup of its folder) and installs the components. False when the
        /// user aborted (the backups are then restored) or closed the program.
        /// </summary>
        public bool RunUpdate()
        {
            GenerateSettings();

            // Each backup taken in this run, with the folder it was taken from.
            List<KeyValuePair<string, string>> backups = new List<KeyValuePair<string, string>>();

            foreach (string component in processor.GetUpgradeComponentNames())
            {
                string target = ServiceFolder(component);
                if (string.IsNullOrEmpty(target)) target = CoreComponents.global_server.homeDIR;

                Dictionary<string, string> paths = new Dictionary<string, string>();
                AddPath(paths, "%SERVICEDIR%", target);
                AddPath(paths, "%DBCAPBACKGROUNDDIR%", ServiceFolder("DbCapture"));
                AddPath(paths, "%DBCAPCOMMSDIR%", ServiceFolder("DbCapComms"));
                AddPath(paths, "%DBCAPOCRSERVERDIR%", ServiceFolder("DbCapOCRServer"));
                AddPath(paths, "%cgi-bin%", CoreComponents.global_server.cgibin);
                AddPath(paths, "%htdocs%", CoreComponents.global_server.htdocs);
                if (!string.IsNullOrEmpty(webquery.inetpublocation))
                {
                    paths.Add("%wwwroot%", webquery.inetpublocation + @"\wwwroot");
                    paths.Add("%scripts%", webquery.inetpublocation + @"\scripts");
                }

                string backup = CoreComponent.installation + @"\" + CoreComponents.global_server.backupname + @"\" + component;
                if (!Attempt(backups, null, () =>
                    {
                        CoreComponent.AddProgressMessage("Backing up " + target + " to " + backup);
                        return CommonFunctions.CopyAll(new DirectoryInfo(target), new DirectoryInfo(backup));
                    }))
                    return false;
                backups.Add(new KeyValuePair<string, string>(backup, target));

                if (!Attempt(backups, "Problems were encountered on attempting to update " + component, () => processor.Process(component, target, paths)))
                    return false;
            }

            Install("Cache Clean", cacheclean.InstallMe);
            Install("DbArchive Deposit Server", dbadepserver.InstallMe);
            Install("FTS Indexer", ftsindexer.InstallMe);
            Install("DbWebQuery", webquery.InstallMe);
            Install("DbWebAuth", dbwebauth.InstallMe);
            Install("BLOB Type Manager", blobtypemanager.InstallMe);
            Install("DbCapture Export", capexport.InstallMe);
            Install("DbCapture Client", captureinteractive.InstallMe);
            Install("DbCapUtil", captureutil.InstallMe);
            Install("DbWebQuery clients", dbwebqueryclients.InstallMe);
            Install("Document Delivery printer", docdelivery.InstallMe);
            Install("Documentation", documentation.InstallMe);
            Install("Failed Deposit Manager", failedentrymanager.InstallMe);
            Install("DbArchive Index Manager", indexmanager.InstallMe);

            CoreComponent.ProgressUpdate(100, "Update");
            CoreComponent.AddProgressMessage("Update finished");
            return true;
        }

        /// <summary>
        /// The settings document that InstallMe saves, holding every value loaded.
        /// </summary>
        private void GenerateSettings()
        {
            CoreComponent.updatedoc = new XDocument(new XElement("iManager",
                new XElement("ServerComponent", new XElement("DbAuthorise")),
                new XElement("ClientComponent")));

            CoreComponents.global_server.GenerateServerXML();
            CoreComponents.dbarch_server.GenerateServerXML();
            CoreComponents.dblogin_server.GenerateServerXML();
            cacheclean.GenerateServerXML();
            dbadepserver.GenerateServerXML();
            ftsindexer.GenerateServerXML();
            webquery.GenerateServerXML();
            dbwebauth.GenerateServerXML();
            blobtypemanager.GenerateClientXML();
            capexport.GenerateClientXML();
            captureinteractive.GenerateClientXML();
            captureutil.GenerateClientXML();
            dbwebqueryclients.GenerateClientXML();
            docdelivery.GenerateClientXML();
            documentation.GenerateClientXML();
            indexmanager.GenerateClientXML();

            XmlNode failedentry = failedentrymanager.GenerateServerXML(failedentrynode);
            if (failedentry != null)
                CoreComponent.updatedoc.Element("iManager").Element("ClientComponent").Add(XElement.Parse(failedentry.OuterXml));
        }

        /// <summary>
        /// The folder of the program of the component's service, or null when it has none here.
        /// </summary>
        private string ServiceFolder(string component)
        {
            ServiceInfo service = services.ComponentExists(component);
            FileVersionInfo program = service == null ? null : CommonFunctions.GetFileInformation(service.ExecutablePath);
            return program == null ? null : Path.GetDirectoryName(program.FileName);
        }

        private static void AddPath(Dictionary<string, string> paths, string name, string path)
        {
            if (!string.IsNullOrEmpty(path)) paths.Add(name, path);
        }

        /// <summary>
        /// Runs the step until it succeeds or the user gives up. Abort restores every backup and
        /// Close closes the program; both give false. A null header is the prompt's own.
        /// </summary>
        private bool Attempt(List<KeyValuePair<string, string>> backups, string header, Func<bool> step)
        {
            while (true)
            {
                try
                {
                    if (step()) return true;
                }
                catch (Exception ex)
                {
                    CoreComponent.AddProgressMessage(ex.Message);
                }

                switch (Prompt(header))
                {
                    case frmUpdateErrorPrompt.UserActions.Retry:
                        continue;

                    case frmUpdateErrorPrompt.UserActions.Abort:
                        // Last to first, so the earliest backup of a folder, taken before any change, stands.
                        for (int i = backups.Count - 1; i >= 0; i--)
                        {
                            CommonFunctions.CopyAll(new DirectoryInfo(backups[i].Key), new DirectoryInfo(backups[i].Value));
                            CoreComponent.AddProgressMessage("Restored " + backups[i].Value + " from " + backups[i].Key);
                        }
                        CoreComponent.AddProgressMessage("Update aborted");
                        return false;

                    default:
                        Close();
                        return false;
                }
            }
        }

        /// <summary>
        /// Asks the user what to do about a failed step.
        /// </summary>
        protected virtual frmUpdateErrorPrompt.UserActions Prompt(string header)
        {
            using (frmUpdateErrorPrompt prompt = new frmUpdateErrorPrompt())
            {
                if (header != null) prompt.Header = header;
                // Its buttons only hide it. Ending it through DialogResult as well gives this
                // window back under Mono, which leaves the owner of a hidden dialog disabled.
                prompt.VisibleChanged += (sender, e) => { if (!prompt.Visible) prompt.DialogResult = DialogResult.OK; };
                prompt.ShowDialog(this);
                return prompt.UserAction;
            }
        }

        private static void Install(string name, Func<bool> installMe)
        {
            try
            {
                CoreComponent.AddProgressMessage(name + (installMe() ? ": done" : ": failed"));
            }
            catch (Exception ex)
            {
                CoreComponent.AddProgressMessage(name + ": failed, " + ex.Message);
            }
        }

        #endregion

        #region Progress

        private void ShowMessage(string message)
        {
            lstMessages.Items.Add(message);
            lstMessages.TopIndex = lstMessages.Items.Count - 1;
            Application.DoEvents();
        }

        private void ShowProgress(string title, int progress)
        {
            lblProgress.Text = title;
            ProgressBar1.Value = Math.Max(ProgressBar1.Minimum, Math.Min(ProgressBar1.Maximum, progress));
            Application.DoEvents();
        }

        #endregion

        private void chkForceClientInstall_CheckedChanged(object sender, EventArgs e)
        {
            CoreComponents.forceclientinstall = chkForceClientInstall.Checked;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Preconfig is only hidden and owns the message loop, so closing this window ends the
        /// program.
        /// </summary>
        private void Main_FormClosed(object sender, FormClosedEventArgs e)
        {
            CoreComponent.ProgressMessage -= ShowMessage;
            CoreComponent.ProgressChanged -= ShowProgress;
            Application.Exit();
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
