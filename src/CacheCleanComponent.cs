/*
 * Sets up a cache-cleaning Windows service beside an archive server component on the local
 * machine. LoadFromXML reads the archive home directory and server name, then the poll time and
 * maximum age from the first CacheClean element. InstallMe uses those values to check
 * prerequisites, write a marker file and an ini file, register and start the service, and record
 * the result in the update document and CurrentSettings.xml. GenerateServerXML writes the two
 * interval values back under the archive server section.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;

using System.ServiceProcess;
using System.Threading;

namespace PatchProgram
{
    public class CacheCleanComponent : CoreComponent
    {

        /// <summary>
        /// Maximum age read from ArchiveMaxAge and written unchanged as CACHEMAXAGE.
        /// </summary>
        public int archivefileage = 0;
        /// <summary>
        /// Poll interval read from ArchivePollTime; WriteIni multiplies it by 60 before writing
        /// CACHEPOLLTIME.
        /// </summary>
        public int archivepurge = 0;

        #region XML generated after user has completed install setup and definition

        public bool GenerateServerXML()
        {

            try
            {
                // Needs the iManager, ServerComponent and DbArchive elements to exist; if one is
                // missing, Element returns null, the Add throws, and the catch reports failure in
                // a message box.
                updatedoc.Element("iManager").Element("ServerComponent").Element("DbArchive").Add(new XElement("CacheClean",
               new XElement("ArchivePollTime", archivepurge),
               new XElement("ArchiveMaxAge", archivefileage)
               ));

                GenerateXml("DbArchive", "CacheClean");
            }
            catch
            {
                MessageBox.Show("Unable to create <CacheClean> Node");
                return false;
            }

            return true;
        }
        #endregion

        public bool InstallMe()
        {


            string iniconfigfile = homeDIR + @"\dbarchivecacheclean.ini";
            string msg = "";
            string svcdesc = "DbArchive Cache Cleaner";
            string execonfigfile = homeDIR + @"\CacheClean.exe";
            string svcname = "DbArchiveCacheClean";
            string configfilepath = iniconfigfile;
            string svcdescription = "Periodically purges the DbArchive cache area of temporary files.";

            // Returns success without doing anything when the component is not chosen, not
            // offered, or already installed.
            if (!selected) return true;
            if (!available) return true;
            if (installed) return true;

            // Machine names are compared without regard to case, and an install meant for another
            // machine counts as success here. servername must be non-null, since this check runs
            // outside the try.
            if (servername.ToUpper() != System.Environment.MachineName.ToUpper())
            {
                AddProgressMessage("Cache Clean is configured to be installed on another machine");
                return true;
 
            }

 
            AddProgressMessage("***********About to start Cache Clean Server Installation " + DateTime.Now.ToString() + "***********************");

            // Looked up before the try, so Single throws unless exactly one Installed element sits
            // under the CacheClean elements, and that exception leaves the method instead of
            // reaching the catch below.
            XElement xnode = updatedoc.Descendants("CacheClean").Descendants("Installed").Single();

            ProgressUpdate(5, "DbArchive Cache Clean Install");
            Application.DoEvents();
            Thread.Sleep(300);

            //ok now start to install the Cache Clean Service

            try
            {


                //first do a check to see if we have permissions to add details to the local machine registry
                if (!CommonFunctions.TestRegistryAccess())
                {
                    AddProgressMessage("You do not have require permissions to install component.");
                    // Each failure inside the try throws only to reach the outer catch, which
                    // records the failure and returns false; the exception text itself is not
                    // kept.
                    throw new Exception("You do not have require permissions to install component.");

                }

                // The service needs the archive server component installed first; that state is
                // read through CoreComponents.dbarch_server.
                if (!CoreComponents.dbarch_server.installed)
                {
                    AddProgressMessage("An installation of DbArchive is required before cache clean installation can commence.");
                    throw new Exception("An installation of DbArchive is required before cache clean installation can commence.");

                }

                string cachedir = homeDIR + @"\cache";
                if (!Directory.Exists(cachedir))
                {
                    AddProgressMessage("DbArchive cache folder could not be accessed.");
                    throw new Exception("DbArchive cache folder could not be accessed.");

                }

                // WriteAllText creates the marker, or empties an existing one; any IO or
                // permission error becomes an install failure.
                string markerfile = cachedir + @"\cclean.txt";

                try
                { 
                File.WriteAllText(markerfile, string.Empty);
                }
                catch
                {
                    AddProgressMessage("Failed to write dbarchive cache clean marker");
                    throw new Exception("Failed to write dbarchive cache clean marker");
                    
                }

                ProgressUpdate(10, "DbArchive Cache Clean Install");

                //Now update the ini file appropriately
                AddProgressMessage("Writing " + iniconfigfile);
                Application.DoEvents();
                Thread.Sleep(300);

                // The ini path written here is the same path later passed to InstallV1Service as
                // the configuration file.
                if (!WriteIni(iniconfigfile, cachedir))
                {
                    throw new Exception("Failed to write " + iniconfigfile);
                }

                ProgressUpdate(20, "DbArchive Cache Clean Install");



                AddProgressMessage("About to install service " + svcname);
                Application.DoEvents();
                Thread.Sleep(300);

                // Registers CacheClean.exe from the home directory under the service name, display
                // name and description set above.
                if (!CommonFunctions.InstallV1Service(execonfigfile, svcname, svcdesc, svcdescription, configfilepath, ref msg))
                {

                    AddProgressMessage("Failed to install " + svcname);
                    throw new Exception("Failed to install " + svcname);
            
                }

                ProgressUpdate(30, "DbArchive Cache Clean Install");

                AddProgressMessage("About to start service " + svcname);
                Application.DoEvents();
                Thread.Sleep(300);

                ServiceController sc = new ServiceController(svcname);

                try
                {
                    sc.Start();
                    // WaitForStatus throws a timeout exception if the service is not running
                    // within 10 seconds; that, like a failed Start, is turned into an install
                    // failure.
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));

                    Thread.Sleep(300);

                    AddProgressMessage(svcname + " started succesully");

                }
                catch
                {
                    AddProgressMessage(svcname + " failed to start");
                    throw new Exception(svcname + " failed to start");

                }
                finally
                {
                    // The controller is released on both paths before the outer catch can run.
                    sc.Dispose();
                }


                ProgressUpdate(80, "DbArchive Cache Clean Install");
                ProgressUpdate(90, "DbArchive Cache Clean Install");
                ProgressUpdate(100, "DbArchive Cache Clean Install");

                Application.DoEvents();
                Thread.Sleep(300);

                // Success is recorded in three places: the in-memory flag, the Installed node of
                // the update document, and the saved CurrentSettings.xml.
                installed = true;

                xnode.Value = "true";
                updatedoc.Save(installation + @"\CurrentSettings.xml");

                AddProgressMessage("Cache Clean component for DbArchive successfully installed");

                return true;


            }
            catch
            {
                // Failure still moves progress to 100 and saves the false state, so the settings
                // file reflects this attempt.
                ProgressUpdate(100, "DbArchive Cache Clean Install");
                Application.DoEvents();

                installed = false;

                xnode.Value = "false";
                updatedoc.Save(installation + @"\CurrentSettings.xml");
                AddProgressMessage("Cache Clean component for DbArchive");

                return false;

            }



        }

        /// <summary>
        /// Opens the ini file, writes four SETTINGS keys and saves it, returning false after a
        /// progress message if opening or saving fails. For example, with homeDIR D:\Arch, cleandir
        /// D:\Arch\cache, archivepurge 5 and archivefileage 7, it writes HOMEDIR=D:\Arch\,
        /// CACHEDIR=D:\Arch\cache, CACHEPOLLTIME=300 and CACHEMAXAGE=7.
        /// </summary>
        private bool WriteIni(string filename,string cleandir)
        {
            string strerrmsg = "";

            V1Common.V1IniFile objIni = new V1Common.V1IniFile();
            if (!objIni.OpenIni(filename, true, ref strerrmsg))
            {
               AddProgressMessage("Failed to open " + filename);
                return false;
            }

            objIni.SaveSetting("SETTINGS", "HOMEDIR", homeDIR + @"\");
            objIni.SaveSetting("SETTINGS", "CACHEDIR", cleandir);
            objIni.SaveSetting("SETTINGS", "CACHEPOLLTIME", (archivepurge*60).ToString());
            objIni.SaveSetting("SETTINGS", "CACHEMAXAGE", archivefileage.ToString());

            if (!objIni.SaveIni(filename, ref strerrmsg))
            {
                AddProgressMessage("Failed to write " + filename);
                return false;
            }

          return true;
        }



        /// <summary>
        /// Archive home directory taken from the DbArchive element; the cache folder, the ini file
        /// and the service executable are all resolved under it.
        /// </summary>
        public string homeDIR = string.Empty;

        public string nodename = "CacheCleanNode";

        public void LoadFromXML()
        {

            // Every DbArchive element is visited, so a later non-empty HomeDirectory or Server
            // overwrites an earlier one, while missing or empty values keep the current field
            // values.
            var q = from x in xmldoc.Descendants("DbArchive") select new { HomeDirectory = (string)x.Element("HomeDirectory") ?? "", Server = (string)x.Element("Server") ?? "" };

            foreach (var x in q)
            {

                if (!string.IsNullOrEmpty(x.HomeDirectory))
                {
                    homeDIR = x.HomeDirectory;
                }
                if (!string.IsNullOrEmpty(x.Server))
                {
                    servername = x.Server;
                }
            }

            var r = from f in xmldoc.Descendants("CacheClean") select new { QueryPollTime = (string)f.Element("QueryPollTime") ?? "", QueryMaxAge = (string)f.Element("QueryMaxAge") ?? "", ImagesFolder = (string)f.Element("ImagesFolder") ?? "", ArchivePollTime = (string)f.Element("ArchivePollTime") ?? "", ArchiveMaxAge = (string)f.Element("ArchiveMaxAge") ?? "" };
            foreach (var e in r)
            {

                if (!string.IsNullOrEmpty(e.ArchivePollTime))
                {
                    archivepurge = CommonFunctions.GetIntervalValue(e.ArchivePollTime);
                }
                if (!string.IsNullOrEmpty(e.ArchiveMaxAge))
                {
                    archivefileage = CommonFunctions.GetIntervalValue(e.ArchiveMaxAge);
                }
                // Only the first CacheClean element is used; an empty value there leaves the
                // matching field at its previous value.
                break;
            }

            LoadFromXML("CacheClean");

        }
    }
}
