/*
 * Holds the installation-wide settings: home and distribution paths, SQL connection details, web
 * server settings, release numbers and the Abbyy package names. GenerateServerXML writes most of
 * these as children of a Global element appended under iManager in updatedoc. LoadFromXML reads
 * them back from xmldoc and changes a field only when its element is present and non-empty. The
 * Abbyy path properties are computed on each read from homeDIR and the underscored name fields, so
 * changing either changes every derived path.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Security.Principal;
using System.Reflection;

namespace PatchProgram
{
    public class GlobalValues : CoreComponent
    {
        public string webserverlocation = string.Empty;
        /// <summary>
        /// Saved as the overriden attribute of the WebServerLocation element and parsed back from
        /// that attribute.
        /// </summary>
        public bool _WebServerLocationDirty = false;
        public string apachewebserver = string.Empty;
        public string availablesqlservers = string.Empty;
        public string cgibin = string.Empty;
        public string distributionlocation = string.Empty;
        /// <summary>
        /// Root for AbbyyInstallDir and so for the bin folder and LicenseManager.exe beneath it.
        /// </summary>
        public string homeDIR = string.Empty;
        public string htdocs = string.Empty;
        public string httpdconf = string.Empty;
        public string isswebserver = string.Empty;
        public bool mediacopied = false;
        public string servername = string.Empty;
        public string sqlauthentication = string.Empty;
        public string sqllocation = string.Empty;
        public string sqlpassword = string.Empty;
        public string sqlservername = string.Empty;
        public string sqlusername = string.Empty;
        public string sqlversion = string.Empty;
        public string webqini = string.Empty;
        public string backupname = "EMR13";
        /// <summary>
        /// Written and read as decimal text. A stored Release that fails Int32.TryParse leaves this
        /// initial value in place.
        /// </summary>
        public int release = 28062019;
        public int servicepack = 9;
        /// <summary>
        /// A folder name under homeDIR. LoadFromXML can replace it, and the other Abbyy name
        /// fields, from elements named without the leading underscore.
        /// </summary>
        public string _AbbyyInstallDir = "ABBYY11-1-19-048";
        public string _AbbyySelfExtractor = "Abbyy11.exe";
        public string AbbyyProductID = "XXXX-XXXX-XXXX-XXXX-XXXX-XXXX";
        public string _AbbyyDistribDir = "Abbyy11DistribDir";

        /// <summary>
        /// Starts as Inactive and New until loaded. LoadFromXML accepts only names defined in each
        /// enum.
        /// </summary>
        public CoreComponent.OperationModes SystemOperationMode = CoreComponent.OperationModes.Inactive;
        public CoreComponent.InstallerTypes InstallerType = CoreComponent.InstallerTypes.New;
        /// <summary>
        /// Parsed with Boolean.Parse, so a stored value other than true or false (case ignored)
        /// throws.
        /// </summary>
        public bool useapache = true;

        public static string settingsxml = "";

        /// <summary>
        /// Uses Path.Combine: homeDIR C:\App gives C:\App\ followed by _AbbyyInstallDir. If homeDIR
        /// is empty, the result is the folder name alone.
        /// </summary>
        public string AbbyyInstallDir
        {
            get
            {
                return Path.Combine(homeDIR, _AbbyyInstallDir);
            }
        }

        public string AbbyyBinDirectory
        {
            get
            {
                return Path.Combine(AbbyyInstallDir, "bin");
            }
        }

        /// <summary>
        /// Three levels below homeDIR: homeDIR, then _AbbyyInstallDir, then bin, then
        /// LicenseManager.exe.
        /// </summary>
        public string AbbyyLicenseManager
        {
            get
            {
                return Path.Combine(AbbyyBinDirectory, "LicenseManager.exe");
            }
        }

        /// <summary>
        /// A relative path, DbCapture\ plus _AbbyyDistribDir, with no root. It resolves against
        /// whatever base the caller combines it with, or the current directory.
        /// </summary>
        public string AbbyyDistribDir
        {
            get
            {
                return Path.Combine("DbCapture", _AbbyyDistribDir);
            }
        }

        public string AbbyySetupEXE
        {
            get
            {
                // Also relative, inside AbbyyDistribDir. AbbyySelfExtractor below sits directly in
                // DbCapture instead.
                return Path.Combine(AbbyyDistribDir, "Setup.exe");
            }
        }

        public string AbbyySelfExtractor
        {
            get
            {
                return Path.Combine("DbCapture", _AbbyySelfExtractor);
            }
        }
        


        /// <summary>
        /// Appends a new Global element directly under iManager, so each call adds another one.
        /// Bool values are written as true/false, which Boolean.Parse reads back. Enums are written
        /// by name and ints as decimal text. DistributionLocation is written from the inherited
        /// installation value but loaded into distributionlocation. The Abbyy name fields are not
        /// written here. Any failure, such as no iManager root, shows a message box and returns
        /// false.
        /// </summary>
        public bool GenerateServerXML()
        {
            try
            {
                updatedoc.Element("iManager")
                        .Add
                            (
                            new XElement("Global",
                                new XElement("DistributionLocation", installation),
                                new XElement("MediaCopied", mediacopied),
                                new XElement("HomeDirectory", homeDIR),
                                new XElement("HomeServer", servername),
                                new XElement("AvailableSqlServers", availablesqlservers),
                                new XElement("SqlVersion", sqlversion),
                                new XElement("SqlAuthentication", sqlauthentication),
                                new XElement("SqlUsername", sqlusername),
                                new XElement("SqlPassword", sqlpassword),
                                new XElement("InstallerType", InstallerType.ToString()),
                                new XElement("OperationMode", SystemOperationMode.ToString()),
                                new XElement("Release", release.ToString()),
                                new XElement("ServicePack", servicepack.ToString()),
                                new XElement("BackupName", backupname),
                                new XElement("SqlLocation", sqllocation),
                                new XElement("WebQIni", webqini),
                                new XElement("ISSWebServer", isswebserver),
                                new XElement("Apachewebserver", apachewebserver),
                                new XElement("CGIBin", cgibin),
                                new XElement("Htdocs", htdocs),
                                new XElement("HttpdConf", httpdconf),
                                new XElement("UseApache", useapache),
                                new XElement("WebServerLocation", webserverlocation, new XAttribute("overriden", _WebServerLocationDirty))
                            )
                            );
            }
            catch
            {
                MessageBox.Show("Unable to create <Global> Node");
                return false;
            }

            return true;
        }

        public void LoadFromXML()
        {
            // Projects every Global element in xmldoc. Missing elements become empty strings
            // through ??, and the ?. on WebServerLocation keeps a missing element from throwing
            // when its attribute is read. The four Abbyy entries have no ?? and stay null when
            // absent, which IsNullOrEmpty below still handles.
            var sources = from f in xmldoc.Descendants("Global")
                          select new
                          {
                              DistributionLocation = (string)f.Element("DistributionLocation") ?? "",
                              MediaCopied = (string)f.Element("MediaCopied") ?? "",
                              HomeDir = (string)f.Element("HomeDirectory") ?? "",
                              Server = (string)f.Element("HomeServer") ?? "",
                              AvailableSqlServers = (string)f.Element("AvailableSqlServers") ?? "",
                              SqlVersion = (string)f.Element("SqlVersion") ?? "",
                              SqlAuthentication = (string)f.Element("SqlAuthentication") ?? "",
                              SqlUsername = (string)f.Element("SqlUsername") ?? "",
                              SqlLocation = (string)f.Element("SqlLocation") ?? "",
                              SqlPassword = (string)f.Element("SqlPassword") ?? "",
                              InstallerType = (string)f.Element("InstallerType") ?? "",
                              SystemOperationMode = (string)f.Element("OperationMode") ?? "",
                              Release = (string)f.Element("Release") ?? "",
                              ServicePack = (string)f.Element("ServicePack") ?? "",
                              BackupName = (string)f.Element("BackupName") ?? "",
                              WebQini = (string)f.Element("WebQIni") ?? "",
                              ISSWebServer = (string)f.Element("ISSWebServer") ?? "",
                              ApacheWebServer = (string)f.Element("Apachewebserver") ?? "",
                              CGIBin = (string)f.Element("CGIBin") ?? "",
                              Htdocs = (string)f.Element("Htdocs") ?? "",
                              HttpdConf = (string)f.Element("HttpdConf") ?? "",
                              UseApache = (string)f.Element("UseApache") ?? "",
                              WebServerLocation = (string)f.Element("WebServerLocation") ?? "",
                              WebServerLocationDirty =(string)f.Element("WebServerLocation")?.Attribute("overriden") ?? "",
                              AbbyyInstallDir = (string)f.Element("AbbyyInstallDir"),                           
                              AbbyySelfExtractor = (string)f.Element("AbbyySelfExtractor"),                         
                              AbbyyProductID = (string)f.Element("AbbyyProductID"),                           
                              AbbyyDistribDir = (string)f.Element("AbbyyDistribDir")
                              
                          };
            // Shared out-variable for both integer parses.
            int _ret = 0;
            // There is no break, so with several Global elements each later non-empty value
            // overwrites the earlier one.
            foreach (var _source in sources)
            {
                if (!String.IsNullOrEmpty(_source.DistributionLocation)) { distributionlocation = _source.DistributionLocation; }
                // Boolean.Parse throws a FormatException on anything other than true or false, and
                // nothing in this method catches it.
                if (!String.IsNullOrEmpty(_source.MediaCopied)) { mediacopied = Boolean.Parse(_source.MediaCopied); }
                if (!String.IsNullOrEmpty(_source.HomeDir)) { homeDIR = _source.HomeDir; }
                if (!String.IsNullOrEmpty(_source.Server)) { servername = _source.Server; }
                if (!String.IsNullOrEmpty(_source.AvailableSqlServers)) { availablesqlservers = _source.AvailableSqlServers; }
                if (!String.IsNullOrEmpty(_source.SqlVersion)) { sqlversion = _source.SqlVersion; }
                if (!String.IsNullOrEmpty(_source.SqlAuthentication)) { sqlauthentication = _source.SqlAuthentication; }
                if (!String.IsNullOrEmpty(_source.SqlUsername)) { sqlusername = _source.SqlUsername; }
                if (!String.IsNullOrEmpty(_source.SqlPassword)) { sqlpassword = _source.SqlPassword; }
                if (!String.IsNullOrEmpty(_source.SqlLocation)) { sqllocation = _source.SqlLocation; }
                if (!String.IsNullOrEmpty(_source.InstallerType))
                {
                    // IsDefined compares names case-sensitively, so a stored "new" instead of
                    // "New" is skipped and the current value kept, rather than letting Enum.Parse
                    // run.
                    if (Enum.IsDefined(typeof(CoreComponent.InstallerTypes), _source.InstallerType))
                        InstallerType = (CoreComponent.InstallerTypes)Enum.Parse(typeof(CoreComponent.InstallerTypes), _source.InstallerType);
                }
                if (!String.IsNullOrEmpty(_source.SystemOperationMode))
                {
                    if (Enum.IsDefined(typeof(CoreComponent.OperationModes), _source.SystemOperationMode))
                        SystemOperationMode = (CoreComponent.OperationModes)Enum.Parse(typeof(CoreComponent.OperationModes), _source.SystemOperationMode);
                }
                if (!String.IsNullOrEmpty(_source.Release))
                {
                    // A value such as "abc", or one beyond the Int32 range, fails TryParse and
                    // leaves release unchanged.
                    if (Int32.TryParse(_source.Release, out _ret))
                        release = _ret;
                }
                if (!String.IsNullOrEmpty(_source.ServicePack))
                {
                    if (Int32.TryParse(_source.ServicePack, out _ret))
                        servicepack = _ret;
                }
                if (!String.IsNullOrEmpty(_source.BackupName)) { backupname = _source.BackupName; }
                if (!String.IsNullOrEmpty(_source.WebQini)) { webqini = _source.WebQini; }
                if (!String.IsNullOrEmpty(_source.ISSWebServer)) { isswebserver = _source.ISSWebServer; }
                if (!String.IsNullOrEmpty(_source.ApacheWebServer)) { apachewebserver = _source.ApacheWebServer; }
                if (!String.IsNullOrEmpty(_source.CGIBin)) { cgibin = _source.CGIBin; }
                if (!String.IsNullOrEmpty(_source.Htdocs)) { htdocs = _source.Htdocs; }
                if (!String.IsNullOrEmpty(_source.HttpdConf)) { httpdconf = _source.HttpdConf; }
                if (!String.IsNullOrEmpty(_source.UseApache)) { useapache = Boolean.Parse(_source.UseApache); }
                if (!String.IsNullOrEmpty(_source.WebServerLocation)) { webserverlocation = _source.WebServerLocation; }
                // The overriden attribute is parsed separately from the element text, so a
                // location can be loaded without the flag and vice versa.
                if (!String.IsNullOrEmpty(_source.WebServerLocationDirty)) { _WebServerLocationDirty = Boolean.Parse(_source.WebServerLocationDirty); }
                // The four Abbyy elements keep their field initializer values when absent, because
                // GenerateServerXML does not write them.
                if (!String.IsNullOrEmpty(_source.AbbyyInstallDir)) { _AbbyyInstallDir = _source.AbbyyInstallDir; }
                if (!String.IsNullOrEmpty(_source.AbbyySelfExtractor)) { _AbbyySelfExtractor = _source.AbbyySelfExtractor; }
                if (!String.IsNullOrEmpty(_source.AbbyyProductID)) { AbbyyProductID = _source.AbbyyProductID; }
                if (!String.IsNullOrEmpty(_source.AbbyyDistribDir)) { _AbbyyDistribDir = _source.AbbyyDistribDir; }
            }
        }
    }
}
