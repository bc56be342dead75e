/*
 * Installs and records the FTS indexing service on the machine whose name matches servername.
 * GenerateServerXML appends an ArchiveFTS element to the DbArchive node of updatedoc, holding the
 * port, credentials and Abbyy bin folder. LoadFromXML reads those values back from xmldoc into the
 * public fields. InstallMe first runs a series of gated checks, then copies the FTS payload into
 * homeDIR and rewrites the FTS section of dbarchive.ini through WriteIni. It then registers and
 * starts the service, and on any exception it restores the ini from a backup. Either outcome is
 * written to the Installed element under ArchiveFTS and saved to CurrentSettings.xml.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PatchProgram
{
    public class FTSIndexerComponent : CoreComponent
    {
        /// <summary>
        /// Written into the ini as ABBYY_BIN. InstallMe replaces any loaded value with
        /// CoreComponents.global_server.AbbyyBinDirectory before WriteIni runs.
        /// </summary>
        public string abbyybinfolder = string.Empty;
        public int dbaport = 0;
        /// <summary>
        /// Quoted and written as the ini PASSWORD, and stored in the settings XML as the
        /// ArchivePassword element.
        /// </summary>
        public string dblpwd = string.Empty;
        public string dbluname = string.Empty;
        /// <summary>
        /// Target folder for the copied FTS files, the service executable and dbarchive.ini.
        /// LoadFromXML takes it from the last non-empty HomeDirectory under any DbArchive element.
        /// </summary>
        public string homeDIR = string.Empty;
        /// <summary>
        /// Kept as text because it is used as text: it forms the service name checked by
        /// ServiceIsRunning and is written unquoted as the ini PORT.
        /// </summary>
        public string dbarchiveport = "";

        /// <summary>
        /// Adds a new ArchiveFTS element under iManager/ServerComponent/DbArchive and then calls
        /// GenerateXml with the parent and child names. Each call appends another ArchiveFTS
        /// element rather than replacing one. A missing element in the
        /// iManager/ServerComponent/DbArchive chain raises an exception, which the catch turns into
        /// a message box and a false result.
        /// </summary>
        public bool GenerateServerXML()
        {
            try
            {
                updatedoc.Element("iManager").Element("ServerComponent").Element("DbArchive")
                .Add
                    (
                    new XElement("ArchiveFTS",
                        new XElement("ArchivePort", dbarchiveport),
                        new XElement("ArchiveUsername", dbluname),
                        new XElement("ArchivePassword", dblpwd),
                        new XElement("AbbyBinFolder", abbyybinfolder)
                    )
                    );

                // Runs after the Add, so the new ArchiveFTS element already exists when
                // GenerateXml is given its name.
                GenerateXml("DbArchive", "ArchiveFTS");
            }
            catch
            {
                MessageBox.Show("Unable to create <FTSindexer> Node");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when there is nothing to do: not selected, not available, already
        /// installed, or servername names another machine. It returns false only when an attempted
        /// install fails. The checks run in this order: registry access, dbarch_server.installed,
        /// AbbyInstalled, and the archive service running on dbarchiveport. The copy, ini backup
        /// and rewrite, service install and service start follow. Each failing step throws, so
        /// control jumps to the outer catch.
        /// </summary>
        public bool InstallMe()
        {
            // The same path is passed as the service's ini parameter, so the service starts
            // against the file that WriteIni edits.
            string _filepath = homeDIR + @"\dbarchive.ini";
            // Backup taken before WriteIni. It is copied back in the outer catch and deleted after
            // either outcome.
            string _backupfilepath = homeDIR + @"\dbarchive.ini.prefts";
            string _errormessage = "";
            string _servicename = "DbArchive FTS Indexing Server";
            string _serviceexe = homeDIR + @"\dbftsiserver.exe";
            string _servicealias = "DbFTSIServer";
            string _serviceiniparam = _filepath;
            string _servicedescription = "DbArchive full text indexing server.";
            // Single requires exactly one Installed element under ArchiveFTS in updatedoc. This
            // lookup runs before the early-return checks below.
            XElement _element = updatedoc.Descendants("ArchiveFTS").Descendants("Installed").Single();

            if (!selected)
            {
                return true;
            }

            if (!available)
            {
                return true;
            }

            if (installed)
            {
                return true;
            }

            // Both names are upper-cased, so the match ignores case. A mismatch is not treated as
            // a failure, and the method still returns true.
            if (servername.ToUpper() != Environment.MachineName.ToUpper())
            {
                AddProgressMessage("FTS indexer is configured to be installed on another machine");
                return true;
            }

            try
            {
                AddProgressMessage("***********About to start DbArchive FTS Server Installation " + DateTime.Now.ToString() + "***********************");
                ProgressUpdate(5, "DbArchive FTS Server Install");
                // DoEvents lets the form repaint the progress bar and messages during this
                // synchronous install, and the Sleep holds each stage for 300 ms.
                Application.DoEvents();
                System.Threading.Thread.Sleep(300);

                //1 - Can we make registry changes ?
                if (!CommonFunctions.TestRegistryAccess())
                {
                    // Each precondition failure logs its message and then throws. The throw
                    // reaches the outer catch, which restores any backup and saves Installed as
                    // false.
                    AddProgressMessage("You do not have the required permissions to install component.");
                    throw new Exception("You do not have the required permissions to install component.");
                }

                //2 - Is DbArchive installed ?
                if (!CoreComponents.dbarch_server.installed)
                {
                    AddProgressMessage("An installation of DbArchive is required before FTS installation can commence.");
                    throw new Exception("An installation of DbArchive is required before FTS installation can commence.");
                }

                //3 - Is Abby installed ?
                if (!AbbyInstalled)
                {
                    AddProgressMessage("An installation of ABBYY Finereader is required before installation can commence.");
                    throw new Exception("An installation of ABBYY Finereader is required before installation can commence.");
                }
                
                //4 - Is dbarchive port accessible
                if (!ServiceIsRunning(dbarchiveport))
                {
                    //Service not runnning and has not been installed.
                    throw new Exception("Problem accessing first write server.");
                }

                // Taken from the global settings rather than from the loaded XML, so ABBYY_BIN in
                // the ini follows CoreComponents.global_server.AbbyyBinDirectory.
                abbyybinfolder = CoreComponents.global_server.AbbyyBinDirectory;

                ProgressUpdate(20, "DbArchive FTS Server Install");
                Application.DoEvents();
                System.Threading.Thread.Sleep(300);

                //6 - is FTS installation available.
                if (!Directory.Exists(installation + @"\DbArchive\Server\FTS\"))
                {
                    AddProgressMessage("FTS installation could not be located");
                    throw new Exception("FTS installation could not be located");
                }

                //7 - copy server dlls
                try
                {
                    // CopyAll copies the payload folder into homeDIR, and permissions are then
                    // applied to every file there. An exception from either step is replaced by a
                    // generic one for the outer catch.
                    DirectoryInfo _sourcedir = new DirectoryInfo(installation + @"\DbArchive\Server\FTS");
                    DirectoryInfo _destdir = new DirectoryInfo(homeDIR);
                    CommonFunctions.CopyAll(_sourcedir, _destdir);

                    CommonFunctions.PermissionsAllFilesInFolder(homeDIR);
                }
                catch
                {
                    AddProgressMessage("Failed to copy all fts core files.");
                    throw new Exception("Failed to copy all server files.");
                }

                ProgressUpdate(40, "DbArchive FTS Server Install");
                AddProgressMessage("Amending DbArchive.ini ...");

                Application.DoEvents();
                System.Threading.Thread.Sleep(300);

                try
                {
                    // A failed copy, for example when the ini does not exist yet, is ignored and
                    // the install goes on without a backup. The restore in the outer catch is
                    // guarded the same way.
                    File.Copy(_filepath, _backupfilepath, true);
                }
                catch
                {

                }

                AddProgressMessage("Configuring FTS server for DbArchine name:" + servername + " port:" + dbarchiveport);
                // WriteIni logs its own open or save failure, and the throw here only routes
                // control to the rollback.
                if (!WriteIni(_filepath))
                {
                    throw new Exception("Unable to create dbarchive.ini");
                }


                //install fts server
                ProgressUpdate(60, "DbArchive FTS Server Install");
                AddProgressMessage("About to install " + _servicealias);
                Application.DoEvents();
                System.Threading.Thread.Sleep(300);

                // Registers the executable in homeDIR under _servicealias, with the display name,
                // description and ini path. A false result throws.
                if (!CommonFunctions.InstallV1Service(_serviceexe, _servicealias, _servicename, _servicedescription, _serviceiniparam, ref _errormessage))
                {
                    AddProgressMessage("Failed to install " + _servicealias);
                    throw new Exception("Failed to install " + _servicealias);
                }

                //start dbftsislserver
                ProgressUpdate(80, "DbArchive FTS Server Install");
                AddProgressMessage("About to start " + _servicealias);
                Application.DoEvents();
                System.Threading.Thread.Sleep(300);

                // Waits up to 10 seconds for the service to start, and the result also sets the
                // inherited running flag.
                running = CoreComponent.StartService(_servicealias, new TimeSpan(0,0,10));

                //must be an error condition
                if (!running)
                {
                    AddProgressMessage(_servicealias + " failed to start");
                    throw new Exception(_servicealias + " failed to start");
                }

                // The backup is discarded only once the service is running, so every earlier
                // failure can still restore it.
                CommonFunctions.TryDeleteFile(_backupfilepath);

                AddProgressMessage("The relevant settings have been applied to the DbArchive environment(s).\r\r"
                    + "Please restart the DbArchive service(s) at a convenient time and the additions will take effect.");

                ProgressUpdate(100, "DbArchive FTS Server Install");
                Application.DoEvents();

                // Success is recorded both in memory and in updatedoc, which is then saved to
                // CurrentSettings.xml under the installation root.
                installed = true;
                _element.Value = "true";
                updatedoc.Save(installation + @"\CurrentSettings.xml");

                return true;
            }

            catch
            {
                // Copies the backup over whatever WriteIni left. Failures are swallowed so the
                // rollback always reaches the save below.
                try
                {
                    File.Copy(_backupfilepath, _filepath, true);
                }
                catch
                {

                }

                CommonFunctions.TryDeleteFile(_backupfilepath);

                // Progress is set to 100 on failure as well, so the bar completes either way.
                ProgressUpdate(100, "DbArchive FTS Server Install");
                Application.DoEvents();

                installed = false;
                // The failure is persisted as Installed = false in CurrentSettings.xml before
                // returning false.
                _element.Value = "false";
                updatedoc.Save(installation + @"\CurrentSettings.xml");

                return false;
            }
            
        }




        /// <summary>
        /// Writes the settings to the file.INIfile.
        /// </summary>
        /// <returns>true if the settings have been written</returns>
        private bool WriteIni(string filename)
        {
            // Opens the given ini through V1IniFile, sets eight keys in the FTS section, and saves
            // back to the same file. It logs and returns false if either the open or the save
            // fails.
            string errorMessage = "";

            // open the file
            V1Common.V1IniFile iniFile = new V1Common.V1IniFile();

            // run the test on it.
            if (!iniFile.OpenIni(filename, true, ref errorMessage))
            {
                AddProgressMessage("Failed to open " + filename);
                return false;
            }

            // Credentials, server name and paths are wrapped with CommonFunctions.Quote, while
            // PORT and POLLTIME are written bare.
            iniFile.SaveSetting("FTS", "USERNAME", CommonFunctions.Quote(dbluname));
            iniFile.SaveSetting("FTS", "PASSWORD", CommonFunctions.Quote(dblpwd));
            iniFile.SaveSetting("FTS", "SERVER", CommonFunctions.Quote(servername));
            iniFile.SaveSetting("FTS", "PORT", dbarchiveport);
            iniFile.SaveSetting("FTS", "POLLTIME", "5");
            // ABBYY_CMD and ABBYY_SERIAL point into dbarch_server's homeDIR, not this component's,
            // so they rely on that component's home directory being set.
            iniFile.SaveSetting("FTS", "ABBYY_CMD", CommonFunctions.Quote(CoreComponents.dbarch_server.homeDIR + @"\dbocrfile.exe"));
            iniFile.SaveSetting("FTS", "ABBYY_BIN", CommonFunctions.Quote(abbyybinfolder));
            iniFile.SaveSetting("FTS", "ABBYY_SERIAL", CommonFunctions.Quote(CoreComponents.dbarch_server.homeDIR + @"\SerialNumber.ini"));

            // try and save the values
            if (!iniFile.SaveIni(filename, ref errorMessage))
            {
                AddProgressMessage("Failed to write " + filename);
                return false;
            }

            return true;

        }


        /// <summary>
        /// Check that we can communicate with an instance of dba first
        /// </summary>
        /// <param name="strport"></param>
        /// <returns></returns>
        private bool ServiceIsRunning(string strport)
        {
            // The service name is built from the port: for example, port 5000 gives
            // DbCSArchiveServer-5000. A null from GetService is logged as not installed. Any state
            // other than RUNNING (compared upper-cased) is logged as not running. Either case
            // returns false.
            string servicename = "DbCSArchiveServer-" + strport;
            ServiceInfo service = GetService(servicename);

            if (service == null)
            {
                AddProgressMessage("Service " + servicename + " has not been installed");
                return false;
            }

            if (service.State.ToUpper() != "RUNNING")
            {
                AddProgressMessage("Service " + servicename + " is not running");
                return false;
            }

            return true;
        }

        public void LoadFromXML()
        {
            // Reads from xmldoc. The loop keeps overwriting homeDIR, so the last non-empty
            // HomeDirectory under any DbArchive element wins.
            var sources = from f in xmldoc.Descendants("DbArchive")
                          select new
                          {
                              HomeDirectory = (string)f.Element("HomeDirectory") ?? "",
                          };

            foreach (var _source in sources)
            {
                if (_source.HomeDirectory == "") { continue; }
                if (!String.IsNullOrEmpty(_source.HomeDirectory)) { homeDIR = _source.HomeDirectory; }
            }

            // Missing child elements become empty strings through ??. Empty values leave the
            // current field unchanged.
            var sources2 = from f in xmldoc.Descendants("ArchiveFTS")
                           select new
                           {
                               Port = (string)f.Element("ArchivePort") ?? "",
                               Username = (string)f.Element("ArchiveUsername") ?? "",
                               Password = (string)f.Element("ArchivePassword") ?? "",
                               AbbyBinFolder = (string)f.Element("AbbyBinFolder") ?? "",
                           };

            // The break means only the first ArchiveFTS element is used, even if the document
            // holds several.
            foreach (var _source in sources2)
            {
                if (!String.IsNullOrEmpty(_source.Username)) { dbluname = _source.Username; }
                if (!String.IsNullOrEmpty(_source.Password)) { dblpwd = _source.Password; }
                if (!String.IsNullOrEmpty(_source.Port)) { dbarchiveport = _source.Port; }
                if (!String.IsNullOrEmpty(_source.AbbyBinFolder)) { abbyybinfolder = _source.AbbyBinFolder; }
                break;  //only want first record
            }

            // Then calls the string overload with the ArchiveFTS element name.
            LoadFromXML("ArchiveFTS");
        }
    }
}
