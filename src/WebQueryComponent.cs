/*
 * Installs the DbWebQ query web application either as an IIS site or into an existing Apache
 * layout, and moves its settings to and from the shared settings XML. LoadFromXML fills the public
 * fields from xmldoc. GenerateServerXML writes those fields back as a WebQueryConfiguration
 * element under DbArchive in updatedoc, and InstallMe reads that element's Installed child, so
 * GenerateServerXML must run before InstallMe. InstallMe branches on servertype: "ISS" generates
 * and runs batch files, copies media under inetpub and writes DbWebQ.ini line by line; any other
 * value copies media into the Apache cgi-bin and htdocs folders, edits DbWebQ.ini through WriteIni
 * and records a manifest through WriteManifest. Both branches report through the static progress
 * helpers and save the outcome to CurrentSettings.xml.
 */
using System;
using System.Windows.Forms;
using V1Common;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.XPath;

using Extensions = System.Xml.Linq.Extensions;



namespace PatchProgram
{
    /// <summary>
    /// Keeps every setting in a public field so other components can read it; the Apache branch,
    /// for example, reads apachewebserverlocation through CoreComponents.web_query rather than
    /// through this instance.
    /// </summary>
    public class WebQueryComponent : PatchProgram.CoreComponent
    {
        /// <summary>
        /// The Apache dirty flags are written as the "overriden" attribute on ApacheLocation,
        /// ApacheWebServerLocation and HtdocsLocation, and LoadFromXML parses them back with
        /// bool.Parse.
        /// </summary>
        public bool _isQueryApacheCgibinDirty = false;
        public bool _isQueryApacheExternalWebServerDirty = false;
        public bool _isQueryApacheHtdocsDirty = false;
        public bool _isQueryISSinetpublocation = false;
        public bool _isQueryISSWebQueryServerDirty = false;
        public string apachearchivetag = string.Empty;
        public string apachelocation = string.Empty;
        public string apachewebserverlocation = string.Empty;
        public string archivetag = string.Empty;
        /// <summary>
        /// These are shared by the copy steps in InstallMe, reassigned before each CopyAll and read
        /// by the catch blocks to build failure messages.
        /// </summary>
        DirectoryInfo diSource = null;
        DirectoryInfo diTarget = null;
        public string homeDir = string.Empty;
        public string htdocslocation = string.Empty;
        public string inetpublocation = string.Empty;
        public string issarchivetag = string.Empty;
        public string loginport = string.Empty;
        public string loginserver = string.Empty;
        /// <summary>
        /// This default stays in place when IssPortNum is empty in the loaded XML, and it feeds
        /// both the iisweb.vbs port binding and the server URL.
        /// </summary>
        public string portnum = "8081";
        public string server = string.Empty; //Something like http://<machinename>:<port> or https://etc.
        public string serverlink = string.Empty;
        public string servertype = string.Empty;
        public string webname = string.Empty;
        public string webserver = "http://webhost.example";

        public WebQueryComponent()
        {
        }

        /// <summary>
        /// Appends a new WebQueryConfiguration element on every call, so a second call leaves two
        /// Installed nodes and InstallMe's Single() then throws. If iManager, ServerComponent or
        /// DbArchive is missing, Element returns null and the chained Add throws; the catch turns
        /// that into a message box and false. Bool fields and attributes serialize as
        /// "true"/"false", which is what LoadFromXML's bool.Parse expects.
        /// </summary>
        public bool GenerateServerXML()
        {
            try
            {
                CoreComponent.updatedoc.Element("iManager").Element("ServerComponent").Element("DbArchive")
                .Add(new XElement("WebQueryConfiguration", new XElement("ServerType", servertype),
                new XElement("WebQLoginServer", loginserver),
                new XElement("WebQLoginPort", loginport),
                new XElement("ApacheArchiveTag", apachearchivetag),
                new XElement("ApacheLocation", apachelocation, new XAttribute("overriden", _isQueryApacheCgibinDirty)),
                new XElement("ApacheWebServerLocation", apachewebserverlocation, new XAttribute("overriden", _isQueryApacheExternalWebServerDirty)),
                new XElement("HtdocsLocation", htdocslocation, new XAttribute("overriden", _isQueryApacheHtdocsDirty)),
                new XElement("InetPubLocation", inetpublocation),

                new XElement("ISSArchiveTag", issarchivetag),
                new XElement("IssWebName", webname),
                new XElement("IssPortNum", portnum),

                new XElement("Selected", selected),
                new XElement("Available", available),
                new XElement("Installed", installed),

                new XElement("UpdateState",    UpdateState.ToString()),
                new XElement("RollbackState",  RollbackState.ToString())));
            }
            catch
            {
                MessageBox.Show("Unable to create <WebQueryConfiguration> Node");
                return false;
            }
            return true;
        }

        #region functions

        /// <summary>
        /// Returns false only when an install attempt reaches one of its catch blocks. The skipped,
        /// remote-host and existing-folder cases all return true and leave installed unchanged, so
        /// callers must read installed, not the return value, to learn whether the install
        /// happened.
        /// </summary>
        public bool InstallMe()
        {

            // An unselected, unavailable or already installed component counts as a no-op success.
            if (!this.selected) return true;
            if (!available) return true;
            if (installed) return true;

            // Both sides are upper-cased, so the comparison ignores case; "webhost01" against
            // machine "WEBHOST01" proceeds. On a mismatch the reason goes into failMSG while the
            // method still returns true.
            if (CoreComponents.global_server.webserverlocation.ToUpper() != Environment.MachineName.ToUpper())
            {
                CoreComponent.AddProgressMessage("DbWebQ is configured to be installed on another machine");
                this.failMSG = "DbWebQ is configured to be installed on another machine";
                return true;

            }

            CoreComponent.AddProgressMessage("***********About to start DbWebQuery Server Installation " + DateTime.Now.ToString() + "***********************");
            CoreComponent.ProgressUpdate(5, "DbWeb Query Install");
            // DoEvents lets the window process pending messages so the progress text repaints
            // during the long synchronous steps.
            Application.DoEvents();
            Thread.Sleep(300);

            // This lookup sits outside any try, so it throws unless exactly one Installed element
            // exists under WebQueryConfiguration. It runs before branching so both the success and
            // failure paths can set its value.
            XElement datanode = updatedoc.Descendants("WebQueryConfiguration").Descendants("Installed").Single();

            // Only the exact string "ISS" selects the IIS branch; any other value, including an
            // empty one, takes the Apache branch.
            if (servertype == "ISS")
            {
                Thread.Sleep(300);

                // The host URL saved to the registry and written into DbWebQ.ini uses the site's
                // port, portnum.
                server = "http://" + servername + ":" + portnum;

                // An existing site folder stops the install before anything is written, and
                // installed and the settings file stay untouched. Removing the folder lets a later
                // run proceed.
                if (Directory.Exists(inetpublocation + "\\wwwroot\\" + webname))
                {
                    CoreComponent.AddProgressMessage("ERROR: " + inetpublocation + "\\wwwroot\\" + webname + " already exists.");
                    CoreComponent.AddProgressMessage("ERROR: A " + inetpublocation + "\\wwwroot\\" + webname + " folder already exists.\r\r" + "A possible existing installation has been found, please check in the IIS Management console before continuing.\r");
                    return true;
                }

                CoreComponent.ProgressUpdate(10, "DbWeb Query Install");

                // The exceptions thrown by the cgi-bin, htdocs and DbWebQ.ini steps land in this
                // try's outer catch, which marks the install failed.
                try
                {
                    // Create ISS Website
                    CoreComponent.AddProgressMessage("Creating ISS Website");

                    try
                    {
                        Thread.Sleep(300);
                        // The batch first sets cscript as the default script host, then runs
                        // iisweb.vbs to create a site rooted at wwwroot\webname and bound to
                        // portnum. A write failure is only logged; the Process.Start below then
                        // fails inside the swallowing catch, and the install goes on to the file
                        // copies without the site.
                        string filename = homeDir + @"\iissetup.bat";
                        string[] data = 
                            {
			                    "cscript /H:Cscript",
			                    string.Concat("iisweb.vbs /create ", (inetpublocation + "\\wwwroot\\" + webname).Quote(), " ", webname.Quote() ," /b ", portnum.Quote())
                            };

                        try
                        {
                            StreamWriter sw = new StreamWriter(filename);
                            for (int i = 0; i < data.Length; i++)
                            {
                                sw.WriteLine(data[i]);
                            }
                            sw.Close();
                        }
                        catch
                        {
                            CoreComponent.AddProgressMessage("Failed to write " + homeDir + @"\iissetup.bat");

                        }

                        Thread.Sleep(300);
                        var psi = new ProcessStartInfo
                        {
                            FileName = homeDir + @"\iissetup.bat",
                            WindowStyle = ProcessWindowStyle.Hidden,
                            UseShellExecute = false,
                            CreateNoWindow = true
                        };
                        // The batch file is waited for, so the site exists before the files below
                        // are copied and before the batch file is deleted.
                        Process.Start(psi).WaitForExit();

                        Thread.Sleep(300);
                        CoreComponent.ProgressUpdate(30, "DbWeb Query Install");

                    }
                    catch
                    {
                        //Do nothing, just ignore. the bat execution or translation has been problematic occasionally on vista 64
                    }


                    CoreComponent.AddProgressMessage("Copying V1 files ...");
                    Thread.Sleep(300);
                    CoreComponent.ProgressUpdate(50, "DbWeb Query Install");

                    // The registry values are written before any media is copied, so they remain
                    // even if a later step fails.
                    CommonFunctions.SaveRegSetting("\\HKEY_CURRENT_USER\\SOFTWARE\\ElviRa\\iManager\\Settings", "DbWebQ", "IIS");
                    CommonFunctions.SaveRegSetting("\\HKEY_CURRENT_USER\\SOFTWARE\\ElviRa\\iManager\\Settings", "DbWebQServer", server);


                    CoreComponent.AddProgressMessage("Creating directory " + inetpublocation + "\\wwwroot\\" + webname);
                    Thread.Sleep(300);

                    // The site folder and its v1images subfolder are created here; v1images is the
                    // HostLocalImagePath and RetrievedImagesURL target written into DbWebQ.ini
                    // below.
                    CommonFunctions.TryCreateDirectory(inetpublocation + "\\wwwroot\\" + webname);
                    Thread.Sleep(300);

                    CoreComponent.AddProgressMessage("Creating directory" + inetpublocation + "\\wwwroot\\" + webname + "\\v1images");
                    Thread.Sleep(300);

                    CommonFunctions.TryCreateDirectory(inetpublocation + "\\wwwroot\\" + webname + @"\v1images");

                    Thread.Sleep(300);
                    CoreComponent.ProgressUpdate(70, "DbWeb Query Install");

                    CoreComponent.AddProgressMessage("Copying index.gif to " + inetpublocation + "\\wwwroot\\" + webname + "\\index.gif");
                    Thread.Sleep(300);

                    try
                    {

                        // A failed copy is only logged. This file is what ViewDocIcon in
                        // DbWebQ.ini points at.
                        File.Copy(installation + @"\DbArchive\webquery\icons\index.gif", inetpublocation + "\\wwwroot\\" + webname + @"\index.gif", true);
                    }
                    catch
                    {
                        CoreComponent.AddProgressMessage("Failed to copy " + inetpublocation + "\\wwwroot\\" + webname + @"\index.gif");
                    }

                    Thread.Sleep(300);

                    try
                    {

                        // The cgi-bin and htdocs trees are both copied into the same site folder,
                        // htdocs second. Either copy failing rethrows, so the outer catch records
                        // a failed install.
                        diSource = new DirectoryInfo(installation + @"\DbArchive\webquery\cgi-bin\");
                        diTarget = new DirectoryInfo(inetpublocation + "\\wwwroot\\" + webname);

                        CoreComponent.AddProgressMessage("Copying directory " + installation + @"\DbArchive\webquery\cgi-bin\ to " + inetpublocation + "\\wwwroot\\" + webname);
                        CommonFunctions.CopyAll(diSource, diTarget);
                    }
                    catch
                    {
                        CoreComponent.AddProgressMessage("Failed to copy " + diTarget?.ToString());
                        throw new Exception("Failed to copy " + inetpublocation + diTarget?.ToString());
                    }

                    Thread.Sleep(300);

                    try
                    {

                        diSource = new DirectoryInfo(installation + @"\DbArchive\webquery\htdocs\");
                        diTarget = new DirectoryInfo(inetpublocation + "\\wwwroot\\" + webname);
                        CoreComponent.AddProgressMessage("Copying directory " + installation + @"\DbArchive\webquery\htdocs\ to " + inetpublocation + "\\wwwroot\\" + webname);

                        Thread.Sleep(300);
                        CommonFunctions.CopyAll(diSource, diTarget);
                    }
                    catch
                    {
                        CoreComponent.AddProgressMessage("Failed to copy " + inetpublocation + "\\wwwroot\\" + webname);
                        throw new Exception("Failed to copy " + inetpublocation + "\\wwwroot\\" + webname);
                    }

                    try
                    {
                        // Didnt seem to copy the dbwebq.ini because it was read-only when we tried to overwrite it.
                        File.SetAttributes(inetpublocation + "\\wwwroot\\" + webname + @"\DbWebQ.ini", FileAttributes.Normal);
                        // The DbWebQ.ini that came with the copied media is kept as
                        // DbWebQ.ini.original, overwriting any earlier backup. The delete below
                        // runs whether or not this backup succeeded.
                        File.Copy(inetpublocation + "\\wwwroot\\" + webname + @"\DbWebQ.ini", inetpublocation + "\\wwwroot\\" + webname + @"\DbWebQ.ini.original", true);
                    }
                    catch
                    {
                        CoreComponent.AddProgressMessage("Failed to copy " + inetpublocation + "\\wwwroot\\" + webname + @"\DbWebQ.ini.original");
                    }
                    CommonFunctions.TryDeleteFile(inetpublocation + "\\wwwroot\\" + webname + @"\DbWebQ.ini");

                    string dbwebqini = inetpublocation + "\\wwwroot\\" + webname + @"\DbWebQ.ini";


                    string[] inilines = 
                    {
                        "[SETTINGS]",
                        "DbLoginServerName=" + loginserver,
                        "DbLoginServerPort=" + loginport,
                        "ServerTag=" + issarchivetag,
                        "DbWebQWebHost=" + server,
                        "DbWebQURL = /" + webname + "/dbwebq.exe",
                        "RetrievedImagesURL = " + server + "/" + webname + "/v1images",
                        "HostLocalImagePath = " + inetpublocation + "\\wwwroot\\" + webname + "\\v1images\\",
                        "HostLocalDownloadPath = " + inetpublocation + "\\wwwroot\\" + webname + "\\",
                        "ViewDocIcon = /" + webname + "/index.gif",
                        "ExportMultipleDocs = 1",
                        "PrinterName = \\\\printserver\\printersharename", //default setting
                        "dbcab=DbCAB.ini",
			            "AutoDisplayViewer=1",
			            "HTMLOutput=2",
			            "HTMLViewerOutput=1",
			            "[HTMLFormat]",
			            "stylesheet=/" + webname + "/elvira_dbwebq/DbWebQNoBorder.css",
			            "[HTMLFormatElviRa]",
			            "stylesheet=/" + webname + "/elvira_dbwebq/DbqWebQ.css",
			            "resourcepath=/" + webname + "/elvira_dbwebq",
			            "CopyrightYear=2013",
			            ""
                    };



                    try
                    {
                        // Unlike the batch files, a failure writing DbWebQ.ini throws, because the
                        // site cannot work without it.
                        StreamWriter sw = new StreamWriter(dbwebqini);
                        for (int j = 0; j < inilines.Length; j++)
                        {
                            sw.WriteLine(inilines[j]);
                        }
                        Thread.Sleep(400);
                        sw.Close();
                    }
                    catch
                    {

                        CoreComponent.AddProgressMessage("Failed to write " + dbwebqini);
                        throw new Exception("Failed to write " + dbwebqini);
                    }


                    CoreComponent.ProgressUpdate(80, "DbWeb Query Install");

                    CoreComponent.AddProgressMessage("Adding web service extension to " + homeDir + @"\iiswse.bat");
                    Thread.Sleep(300);

                    string wsebatchfile = homeDir + @"\iiswse.bat";
                    // The command registers the site's own DbWebQ.exe path with iisext. As with
                    // the setup batch, a write failure is only logged.
                    string addfilecommand = "iisext /AddFile " + (inetpublocation + "\\wwwroot\\" + webname + @"\DbWebQ.exe").Quote() + " 1 dbwebq 0 dbwebq";
                    string[] wselines =
                    {
                        addfilecommand
                    };


                    try
                    {
                        StreamWriter sw = new StreamWriter(wsebatchfile);
                        for (int k = 0; k < wselines.Length; k++)
                        {
                            sw.WriteLine(wselines[k]);
                        }
                        sw.Close();
                    }
                    catch
                    {

                        CoreComponent.AddProgressMessage("Failed to write " + wsebatchfile);
                    }


                    Thread.Sleep(300);

                    try
                    {


                        var psi = new ProcessStartInfo
                        {
                            FileName = homeDir + @"\iiswse.bat",
                            WindowStyle = ProcessWindowStyle.Hidden,
                            UseShellExecute = false,
                            CreateNoWindow = true
                        };
                        // The wait keeps the batch file alive until it finishes, because both
                        // batch files are deleted right after.
                        Process.Start(psi).WaitForExit();

                        Thread.Sleep(300);
                        CoreComponent.ProgressUpdate(90, "DbWeb Query Install");

                    }
                    catch
                    {
                        //Do nothing, just swallow, might be a vista issue gettings stuff running as other users, when in this location
                    }

                    // The batch files are removed only on this success path.
                    CommonFunctions.TryDeleteFile(homeDir + @"\iissetup.bat");
                    CommonFunctions.TryDeleteFile(homeDir + @"\iiswse.bat");

                    CoreComponent.AddProgressMessage("DbWebQuery for IIS installed successfully.");
                    CoreComponent.ProgressUpdate(100, "DbWeb Query Install");

                    // The field, the Installed node and CurrentSettings.xml are updated together,
                    // so the guard at the top of the next run sees the component as installed.
                    installed = true;
                    datanode.Value = "true";
                    CoreComponent.updatedoc.Save(installation + @"\CurrentSettings.xml");
                    return true;

                }
                catch
                {
                    // The failure path still completes the progress bar and saves installed=false
                    // to the settings file.
                    CoreComponent.ProgressUpdate(100, "DbWeb Query Install");
                    CoreComponent.AddProgressMessage("DbWebQuery for IIS failed to install.");

                    installed = false;
                    datanode.Value = "false";
                    CoreComponent.updatedoc.Save(installation + @"\CurrentSettings.xml");
                    return false;

                }


            }
            else
            {
                try
                {

                    // Apache installation depends on DbLogin. This throw goes to this branch's own
                    // catch, which records a failed install.
                    if (!CoreComponents.dblogin_server.installed)
                    {
                        CoreComponent.AddProgressMessage("DbLogin has not been installed, aborting process.");
                        throw new Exception("DbLogin has not been installed, aborting process.");
                    }

                    Thread.Sleep(300);

                    serverlink = CoreComponents.web_query.apachewebserverlocation;
                    if (serverlink.Length > 3 && serverlink.EndsWith(":80")) serverlink = (serverlink.Substring(0, serverlink.Length - 3));
                    CommonFunctions.SaveRegSetting(@"SOFTWARE\ElviRa\iManager\Settings", "DbWebQ", "Apache");
                    CommonFunctions.SaveRegSetting(@"SOFTWARE\ElviRa\iManager\Settings", "DbWebQServer", serverlink);


                    CoreComponent.AddProgressMessage("Copying Apache media to " + apachelocation);
                    CoreComponent.ProgressUpdate(10, "DbWeb Query Install");
                    Application.DoEvents();
                    Thread.Sleep(300);

                    try
                    {

                        // The cgi-bin contents go straight into apachelocation, and the
                        // elvira_dbwebq tree goes into htdocs\versionone_dbwebq.
                        diSource = new DirectoryInfo(installation + @"\DbArchive\webquery\cgi-bin");
                        diTarget = new DirectoryInfo(apachelocation);
                        CommonFunctions.CopyAll(diSource, diTarget);
                        CoreComponent.AddProgressMessage("Copied Apache media to " + apachelocation);
                    }
                    catch
                    {

                        CoreComponent.AddProgressMessage("Failed to copy Apache media to " + apachelocation);
                        throw new Exception("Failed to copy Apache media to " + apachelocation);
                    }


                    CoreComponent.ProgressUpdate(25, "DbWeb Query Install");
                    CoreComponent.AddProgressMessage("Copying elvira_dbwebq to " + htdocslocation + @"\versionone_dbwebq");
                    Application.DoEvents();
                    Thread.Sleep(300);


                    try
                    {

                        diSource = new DirectoryInfo(installation + @"\DbArchive\webquery\htdocs\elvira_dbwebq");
                        diTarget = new DirectoryInfo(htdocslocation + @"\versionone_dbwebq");
                        CommonFunctions.CopyAll(diSource, diTarget);
                    }
                    catch
                    {
                        CoreComponent.AddProgressMessage("Failed to copy elvira_dbwebq to " + htdocslocation + @"\versionone_dbwebq");
                        throw new Exception("Failed to copy elvira_dbwebq to " + htdocslocation + @"\versionone_dbwebq");
                    }

                    CoreComponent.ProgressUpdate(40, "DbWeb Query Install");
                    CoreComponent.AddProgressMessage("Copying DbWebQ file ...");
                    Application.DoEvents();
                    Thread.Sleep(300);

                    // These four files are required, and any failed copy aborts the install
                    // through the catch.
                    if (!CopyFile(installation + @"\DbArchive\webquery\htdocs\dbclient.dbini", htdocslocation + @"\dbclient.dbini"))
                    {

                        CoreComponent.AddProgressMessage("Failed to copy " + htdocslocation + @"\dbclient.dbini");
                        throw new Exception(@"Failed to copy \dbclient.dbini");
                    }

                    if (!CopyFile(installation + @"\DbArchive\webquery\htdocs\DbTextVw.CAB", htdocslocation + @"\DbTextVw.CAB"))
                    {
                        CoreComponent.AddProgressMessage("Failed to copy " + htdocslocation + @"\DbTextVw.CAB");
                        throw new Exception(@"Failed to copy \DbTextVw.CAB");
                    }

                    if (!CopyFile(installation + @"\DbArchive\webquery\htdocs\DbWebQViewer.CAB", htdocslocation + @"\DbWebQViewer.CAB"))
                    {
                        CoreComponent.AddProgressMessage("Failed to copy " + htdocslocation + @"\DbWebQViewer.CAB");
                        throw new Exception(@"Failed to copy \DbWebQViewer.CAB");
                    }

                    if (!CopyFile(installation + @"\DbArchive\webquery\htdocs\DbWebQPDFViewer.CAB", htdocslocation + @"\DbWebQPDFViewer.CAB"))
                    {
                        CoreComponent.AddProgressMessage("Failed to copy " + htdocslocation + @"\DbWebQPDFViewer.CAB");
                        throw new Exception(@"Failed to copy \DbWebQPDFViewer.CAB");
                    }

                    // The msi and css copies are optional; their results are ignored.
                    CopyFile(installation + @"\DbArchive\webquery\htdocs\DbTextVw.msi", htdocslocation + @"\DbTextVw.msi");
                    CopyFile(installation + @"\DbArchive\webquery\htdocs\DbWebQ.css", htdocslocation + @"\DbWebQ.css");
                    CopyFile(installation + @"\DbArchive\webquery\htdocs\DbWebQPW.css", htdocslocation + @"\DbWebQPW.css");
                    CopyFile(installation + @"\DbArchive\webquery\htdocs\DbWebQPDFViewer.msi", htdocslocation + @"\DbWebQPDFViewer.msi");
                    CopyFile(installation + @"\DbArchive\webquery\htdocs\DbWebQViewer.msi", htdocslocation + @"\DbWebQViewer.msi");

                    CoreComponent.ProgressUpdate(60, "DbWeb Query Install");
                    CoreComponent.AddProgressMessage("Creating " + apachelocation + @"\v1images Directory");

                    Application.DoEvents();
                    Thread.Sleep(300);

                    // The folder goes under htdocslocation to match the HostLocalImagePath that
                    // WriteIni writes.
                    CommonFunctions.TryCreateDirectory(htdocslocation + @"\v1images");

                    CoreComponent.ProgressUpdate(70, "DbWeb Query Install");

                    CoreComponent.AddProgressMessage("Ammending DbWebQ.ini with Login and Archive Tag information");
                    Application.DoEvents();
                    Thread.Sleep(300);

                    // This is the DbWebQ.ini copied from cgi-bin into apachelocation above.
                    // WriteIni changes its settings in place instead of replacing the file.
                    string dbwebqINI = apachelocation + @"\DbWebQ.ini";
                    if (!WriteIni(dbwebqINI))
                    {
                        throw new Exception("Failed to write " + dbwebqINI);
                    }

                    CoreComponent.ProgressUpdate(95, "DbWeb Query Install");
                    CoreComponent.AddProgressMessage("DbWebQuery for Apache installed successfully");

                    CoreComponent.AddProgressMessage("DbWebQuery for Apache installed");
                    CoreComponent.ProgressUpdate(100, "DbWeb Query Install");
                    Application.DoEvents();
                    Thread.Sleep(300);
                    // On success the manifest is written only after the settings file has been
                    // saved.
                    installed = true;
                    datanode.Value = "true";
                    updatedoc.Save(installation + @"\CurrentSettings.xml");

                    //ADDING MANIFEST
                    WriteManifest();

                    return true;

                }
                catch
                {
                    // This mirrors the IIS failure path: progress completes, installed=false is
                    // saved, and no manifest is written.
                    CoreComponent.ProgressUpdate(100, "DbWeb Query Install");
                    CoreComponent.AddProgressMessage("DbWebQuery for Apache failed to install");
                    Application.DoEvents();
                    installed = false;
                    datanode.Value = "false";
                    updatedoc.Save(installation + @"\CurrentSettings.xml");

                    return false;


                }

            }
        }

        /// <summary>
        /// Opens the given ini and sets the connection, URL and stylesheet keys, then saves it.
        /// DbLoginServerName comes from servername, ServerTag from apachearchivetag and
        /// DbWebQWebHost from serverlink, so serverlink must be set first. If opening or saving
        /// fails, the method logs it and returns false, and InstallMe turns that into an exception.
        /// </summary>
        private bool WriteIni(string filename)
        {
            String iError = String.Empty;
            V1Common.V1IniFile ini = new V1Common.V1IniFile();
            if (!ini.OpenIni(filename, true, ref iError))
            {
                CoreComponent.AddProgressMessage("Failed to open " + filename);
                return false;
            }

            ini.SaveSetting("SETTINGS", "DbLoginServerName", servername);
            ini.SaveSetting("SETTINGS", "DbLoginServerPort", loginport);
            ini.SaveSetting("SETTINGS", "ServerTag", apachearchivetag);
            ini.SaveSetting("SETTINGS", "DbWebQWebHost", serverlink);

            ini.SaveSetting("SETTINGS", "DbWebQURL", "/cgi-bin/dbwebq.exe");
            ini.SaveSetting("SETTINGS", "RetrievedImagesURL", serverlink + "/v1images/");
            ini.SaveSetting("SETTINGS", "HostLocalImagePath", htdocslocation + @"\v1images\");
            ini.SaveSetting("SETTINGS", "HostLocalDownloadPath", htdocslocation + @"\");
            ini.SaveSetting("SETTINGS", "ViewDocIcon", "/icons/index.gif");
            ini.SaveSetting("SETTINGS", "DbCab", "DbCAB.ini");
            ini.SaveSetting("SETTINGS", "HTMLOutput", "2");
            ini.SaveSetting("SETTINGS", "HTMLViewerOutput", "1");

            ini.SaveSetting("HTMLFormat", "stylesheet", "/elvira_dbwebq/DbWebQNoBorder.css");
            ini.SaveSetting("HTMLFormatElviRa", "stylesheet", "/elvira_dbwebq/DbqWebQ.css");
            ini.SaveSetting("HTMLFormatElviRa", "resourcepath", "/elvira_dbwebq");

            if (!ini.SaveIni(filename, ref iError))
            {
                CoreComponent.AddProgressMessage("Failed to write " + filename);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Overwrites the target and turns any exception into false, which leaves each caller to
        /// decide whether a missing file is fatal.
        /// </summary>
        private bool CopyFile(string strfrom, string strto)
        {
            try
            {
                File.Copy(strfrom, strto, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Records InstallDir as apachelocation along with a fixed Version under the DbWebQ
        /// utilities manifest key. If OpenManifestKey returns null, nothing is written. Only the
        /// Apache success path calls it.
        /// </summary>
        private void WriteManifest()
        {
            var sub = CommonFunctions.OpenManifestKey("Utilities", "DbWebQ", true, true);

            if (sub != null)
            {
                sub.SetValue("InstallDir", apachelocation);
                sub.SetValue("Version", "3.5.0000");
                sub.Close();
            }
        }

        /// <summary>
        /// Fills the fields from xmldoc, not updatedoc, and leaves any field whose source value is
        /// missing or empty at its current value, such as portnum's "8081".
        /// </summary>
        public void LoadFromXML()
        {

            //SERVER
            var servertype = xmldoc.Descendants("WebQueryConfiguration").Select(r => new
            {
                ServerType = (string)r.Element("ServerType") ?? ""
            });

            // Every WebQueryConfiguration element is scanned, so the last non-empty ServerType
            // wins.
            foreach (var configuration in servertype)
            {
                if (!string.IsNullOrEmpty(configuration.ServerType))
                {
                    this.servertype = configuration.ServerType;
                }
            }

            // The ?? and ?. operators turn missing elements or attributes into "" instead of
            // throwing, and the empty checks below then skip them.
            var configInfo = xmldoc.Descendants("WebQueryConfiguration").Select(r => new
            {
                WebQLoginServer = (string)r.Element("WebQLoginServer") ?? "",
                WebQLoginPort = (string)r.Element("WebQLoginPort") ?? "",
                ApacheArchiveTag = (string)r.Element("ApacheArchiveTag") ?? "",
                ApacheLocation = (string)r.Element("ApacheLocation") ?? "",
                ApacheLocationDirty = (string)r.Element("ApacheLocation")?.Attribute("overriden") ?? "",
                ApacheWebServerLocation = (string)r.Element("ApacheWebServerLocation") ?? "",
                ApacheWebServerLocationDirty = (string)r.Element("ApacheWebServerLocation")?.Attribute("overriden") ?? "",
                HtdocsLocation = (string)r.Element("HtdocsLocation") ?? "",
                HtdocsLocationDirty = (string)r.Element("HtdocsLocation")?.Attribute("overriden") ?? "",
                InetPubLocation = (string)r.Element("InetPubLocation") ?? "",

                ISSArchiveTag = (string)r.Element("ISSArchiveTag") ?? "",
                IssWebName = (string)r.Element("IssWebName") ?? "",
                IssPortNum = (string)r.Element("IssPortNum") ?? "",
                
            });

            // Only the first WebQueryConfiguration element is applied, because the loop breaks
            // after one pass.
            foreach (var configuration in configInfo)
            {
                if (!string.IsNullOrEmpty(configuration.WebQLoginServer))
                {
                    this.loginserver = configuration.WebQLoginServer;
                }
                if (!string.IsNullOrEmpty(configuration.WebQLoginPort))
                {
                    this.loginport = configuration.WebQLoginPort;
                }
                if (!string.IsNullOrEmpty(configuration.ApacheArchiveTag))
                {
                    this.apachearchivetag = configuration.ApacheArchiveTag;
                }
                if (!string.IsNullOrEmpty(configuration.ApacheLocation))
                {
                    this.apachelocation = configuration.ApacheLocation;
                }
                if (!string.IsNullOrEmpty(configuration.ApacheLocationDirty))
                {
                    // bool.Parse accepts "true" or "false" in any case and throws on other text,
                    // and that exception propagates out of LoadFromXML.
                    this._isQueryApacheCgibinDirty = bool.Parse(configuration.ApacheLocationDirty);
                }
                if (!string.IsNullOrEmpty(configuration.ApacheWebServerLocation))
                {
                    this.apachewebserverlocation = configuration.ApacheWebServerLocation;
                }
                if (!string.IsNullOrEmpty(configuration.ApacheWebServerLocationDirty))
                {
                    this._isQueryApacheExternalWebServerDirty = bool.Parse(configuration.ApacheWebServerLocationDirty);
                }
                if (!string.IsNullOrEmpty(configuration.HtdocsLocation))
                {
                    this.htdocslocation = configuration.HtdocsLocation;
                }
                if (!string.IsNullOrEmpty(configuration.HtdocsLocationDirty))
                {
                    this._isQueryApacheHtdocsDirty = bool.Parse(configuration.HtdocsLocationDirty);
                }
                if (!string.IsNullOrEmpty(configuration.InetPubLocation))
                {
                    this.inetpublocation = configuration.InetPubLocation;
                }
                if (!string.IsNullOrEmpty(configuration.ISSArchiveTag))
                {
                    this.issarchivetag = configuration.ISSArchiveTag;
                }
                if (!string.IsNullOrEmpty(configuration.IssWebName))
                {
                    this.webname = configuration.IssWebName;
                }
                if (!string.IsNullOrEmpty(configuration.IssPortNum))
                {
                    this.portnum = configuration.IssPortNum;
                }
                break;
            }

            // Finishes by calling the single-argument overload with the same element name.
            LoadFromXML("WebQueryConfiguration");

        }
    }
        }
