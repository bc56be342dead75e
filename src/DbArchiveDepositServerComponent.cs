/*
 * Keeps the settings of a deposit service that polls a folder and writes to a DbArchive write
 * server, and installs that service on the local machine. LoadFromXML fills the fields from
 * xmldoc, and GenerateServerXML writes them back as a DbaDepServer node in updatedoc. InstallMe
 * checks its preconditions, writes depserver.ini through WriteIni, registers and starts the
 * Windows service, then stores the outcome in the Installed element and saves CurrentSettings.xml.
 */
namespace PatchProgram {
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Management;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.ServiceProcess;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using V1Common;

    public class DbArchiveDepositServerComponent : CoreComponent {
        #region Instance Fields
        /// <summary>
        /// Credentials for the archive write server; they are copied unchanged into both the XML
        /// node and depserver.ini.
        /// </summary>
        public string dbapwd = string.Empty;
        /// <summary>
        /// Port of the archive write server; it also builds the service name that ServiceIsRunning
        /// looks up.
        /// </summary>
        public string dbarchiveport = "";
        public string dbauser = string.Empty;
        public string depositdir = string.Empty;

        /// <summary>
        /// Folder that must already hold dbadepserver.exe; depserver.ini is created here.
        /// </summary>
        public string homeDIR = string.Empty;
        /// <summary>
        /// Written to depserver.ini as POLLINTERVAL; the registry description written during
        /// install calls it seconds.
        /// </summary>
        public int pollTime = 0;
        public string tags = string.Empty;
        #endregion

        #region Constructors
        public DbArchiveDepositServerComponent() {}
        #endregion

        #region Public methods
        /// <summary>
        /// Each call appends another DbaDepServer element, so repeated calls leave duplicates. A
        /// missing iManager, ServerComponent or DbArchive element throws inside the try, which
        /// shows a message box and returns false.
        /// </summary>
        public bool GenerateServerXML() {
            try {
                updatedoc.Element("iManager").Element("ServerComponent").Element("DbArchive").Add(
                    new XElement("DbaDepServer",
                        new XElement("ArchiveWritePort", this.dbarchiveport),
                        new XElement("ArchiveUsername", this.dbauser),
                        new XElement("ArchivePassword", this.dbapwd),
                        new XElement("DepositFolder", this.depositdir),
                        new XElement("PollTime", this.pollTime)
                        )
                    );
                GenerateXml("DbArchive", "DbaDepServer");
            }
            catch {
                MessageBox.Show("Unable to create <DbaDepServer> Node");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true both after a successful install and whenever no install is needed (not
        /// selected, not available, already installed, or meant for another machine). It returns
        /// false only when a step inside the try fails.
        /// </summary>
        public bool InstallMe() {
            string _err = "";
            string _depServicedescrp = "DbArchive Deposit Server";
            string _depServicebinarypath = homeDIR + @"\dbadepserver.exe";
            string _depServiceiniPath = homeDIR + @"\depserver.ini";
            string _depServicename = "DbADepServer";
            string _depServiceparameters = _depServiceiniPath;
            string _description = "Periodically polling the " + depositdir + " folder.";
            // This lookup runs before every check and outside the try, so zero or several
            // Installed elements throw even when the component is not selected.
            XElement el = updatedoc.Descendants("DbaDepServer").Descendants("Installed").Single();
            //check if installation is required
            if (!this.selected) {
                return true;
            }

            if (!this.available) {
                return true;
            }

            // Check if installed
            if (this.installed == true) {
                return true;
            }

            // Compares the names case-insensitively, so "srv01" matches a machine named "SRV01".
            if (servername.ToUpper() != System.Environment.MachineName.ToUpper()) {
                AddProgressMessage("DbArchive deposit server is configured to be installed on another machine");
                return true;
            }
            try {
                //begin installation
                AddProgressMessage("***********About to start DbaDeposit Server Installation " + System.DateTime.Now.ToString()
                                   + "***********************");
                ProgressUpdate(5, "DbArchive Deposit Server Install");
                // Pumps the form's message queue so the new progress value is drawn before the
                // short pause.
                Application.DoEvents();
                Thread.Sleep(300);
                //check if user has correct permission otherwise throw exception
                if (!CommonFunctions.TestRegistryAccess()) {
                    AddProgressMessage("You do not have require permissions to install component.");
                    throw new Exception("You do not have require permissions to install component.");
                }

                // Depends on the DbArchive server component having set its own installed flag
                // earlier.
                if (!CoreComponents.dbarch_server.installed) {
                    AddProgressMessage("An installation of DbArchive is required before cache clean installation can commence.");
                    throw new Exception("An installation of DbArchive is required before cache clean installation can commence.");
                }

                // With port "5001" this requires a service named DbCSArchiveServer-5001 in the
                // RUNNING state.
                if (!ServiceIsRunning(this.dbarchiveport))
                    throw new Exception("Problem accessing first write server.");
                // checking deposit folder
                if (!CommonFunctions.TryCreateDirectory(depositdir)) {
                    AddProgressMessage("Unable to create " + depositdir + " check permissions");
                    throw new Exception("Unable to create " + depositdir + " check permissions");
                }
                ProgressUpdate(20, "DbArchive Deposit Server Install");
                Application.DoEvents();
                Thread.Sleep(300);
                //checking that the service binary is present
                if (!File.Exists(homeDIR + @"\dbadepserver.exe")) {
                    AddProgressMessage("Unable to find dbadepserver.exe");
                    throw new Exception("Unable to find dbadepserver.exe");
                }


                //create depserver.ini with correct parameters

                ProgressUpdate(40, "DbArchive Deposit Server Install");
                AddProgressMessage("Creating depserver.ini...");
                Application.DoEvents();
                Thread.Sleep(300);
                AddProgressMessage("Configuring FTS server for DbArchine name:"+servername+" port:"+this.dbarchiveport);
                // The ini is written before the service is registered, because its path is passed
                // to the service as its only parameter.
                if (!WriteIni(_depServiceiniPath)) {
                    throw new Exception("Unable to create depserver.ini");

                }
                // Install the Dbadepserver service
                ProgressUpdate(60, "DbArchive Deposit Server Install");
                AddProgressMessage("About to install " + _depServicename);
                Application.DoEvents();
                Thread.Sleep(300);
                // _err receives any error text from the install call, but only the service name is
                // reported here.
                if (!CommonFunctions.InstallV1Service(_depServicebinarypath, _depServicename, _depServicedescrp,
                                                      _description, _depServiceparameters, ref _err)) {
                    AddProgressMessage("Failed to install " + _depServicename);
                    throw new Exception("Failed to install " + _depServicename);
                }
                // Writes this text under HKEY_CURRENT_USER, so it is stored for the account
                // running the installer.
                CommonFunctions.SaveRegSetting(
                    @"HKEY_CURRENT_USER\Software\ElviRa\iManager\Settings",
                    "description", 
                    "Polling the " + depositdir + " folder every " + pollTime + " seconds."
                    );

                ProgressUpdate(80, "DbArchive Deposit Server Install");
                AddProgressMessage("About to start DbaDeposit");
                Application.DoEvents();
                Thread.Sleep(300);
				
                // Start Deposit Service
                running = StartService(_depServicename, new TimeSpan(0, 0, 10));
                if (!running) {
                    AddProgressMessage("DbaDeposit Server failed to start");
                    throw new Exception("DbaDeposit Server failed to start");

                }
                ProgressUpdate(100, "DbArchive Deposit Server Install");
                AddProgressMessage("DbaDeposit Server started successfully");
                Application.DoEvents();
                // The flag, the XML value and the saved file are updated together so the next run
                // sees the component as installed.
                installed = true;
                el.Value = "true";
                updatedoc.Save(installation + @"\CurrentSettings.xml");

                return true;
            }
            catch {
                ProgressUpdate(100, "DbArchive Deposit Server Install");
                Application.DoEvents();
                installed = false;
                el.Value = "false";
                updatedoc.Save(installation + @"\CurrentSettings.xml");
                return false;
            }
        }

        /// <summary>
        /// Opens or creates the ini, writes seven keys under DEFAULTS, and saves it. It returns
        /// false if opening or saving fails, after adding a progress message.
        /// </summary>
        private bool WriteIni(string filename) {
            string err = "";
            V1IniFile ini = new V1IniFile();
            if (!ini.OpenIni(filename, true, ref err)) {
                AddProgressMessage("Failed to open " + filename);
                return false;
            }

            // write settings

            ini.SaveSetting("DEFAULTS", "SERVER", servername);
            // The port is written as text without any check; ServiceIsRunning has already
            // confirmed that a service exists for it.
            ini.SaveSetting("DEFAULTS", "PORT", dbarchiveport);
            ini.SaveSetting("DEFAULTS", "USERNAME",dbauser);
            ini.SaveSetting("DEFAULTS", "PASSWORD",dbapwd);
            ini.SaveSetting("DEFAULTS", "DEPOSITDIR",depositdir);
            ini.SaveSetting("DEFAULTS", "POLLINTERVAL", this.pollTime.ToString());
            // slow_mode is always written as "0"; no field controls it.
            ini.SaveSetting("DEFAULTS", "slow_mode", "0");

            if (!ini.SaveIni(filename, ref err)) {
                AddProgressMessage("Failed to write " + filename);
                return false;
            }

            return true;
        }

        #endregion
        /// <summary>
        /// Looks up the archive server service for the given port by name. It returns false and
        /// logs why when the service is missing or its state is not RUNNING, compared
        /// case-insensitively.
        /// </summary>
        private bool ServiceIsRunning(string strport) {
            string servicename = "DbCSArchiveServer-" + strport;
            ServiceInfo service = GetService(servicename);
            if (service == null) {
                AddProgressMessage("Service "+servicename+" has not been installed");
                return false;
            }
            if (service.State.ToUpper() != "RUNNING") {
                AddProgressMessage("Service "+servicename +" is not running");
                return false;
            }
            return true;
        }
        #region Public methods
        /// <summary>
        /// Only the first DbaDepServer element is read, because the loop breaks after one pass.
        /// Missing or empty values keep the field's current value.
        /// </summary>
        public void LoadFromXML() {
            var query = from r in xmldoc.Descendants("DbaDepServer")
                        select new {
                            dbarchive = (string)r.Element("ArchiveFolder") ?? "",
                            port = (string)r.Element("ArchiveWritePort") ?? "",
                            username = (string)r.Element("ArchiveUsername") ?? "",
                            password = (string)r.Element("ArchivePassword") ?? "",
                            depositdir = (string)r.Element("DepositFolder") ?? "",
                            polltime = (string)r.Element("PollTime") ?? ""
                        };
            foreach (var d in query) {
                if (!string.IsNullOrEmpty(d.port)) {
                    this.dbarchiveport = d.port;
                }
                if (!string.IsNullOrEmpty(d.username)) {
                    this.dbauser = d.username;
                }
                if (!string.IsNullOrEmpty(d.password)) {
                    this.dbapwd = d.password;
                }
                if (!string.IsNullOrEmpty(d.depositdir)) {
                    this.depositdir = d.depositdir;
                }
                if (!string.IsNullOrEmpty(d.polltime)) {
                    // A PollTime that is not a whole number makes int.Parse throw, and nothing
                    // here catches it.
                    this.pollTime = int.Parse(d.polltime);
                }

                break;
            }

            // Passes the same element name to the inherited overload after the type-specific
            // fields are set.
            LoadFromXML("DbaDepServer");
        }

        #endregion
    }
}
