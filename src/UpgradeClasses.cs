/*
 * Defines an XML-serialized upgrade manifest and applies it to an installation. A manifest holds
 * named components, each with commands that list file and directory copies, deletes, installer
 * runs and configuration settings. UpgradeManifestReader loads and saves the manifest with
 * XmlSerializer, and the Save methods on UpgradeCommand and UpgradeManifest add or update entries
 * matched on key fields. UpgradeManifestProcessor loads a manifest in its constructor, and Process
 * then resolves every path through DeriveTarget against a dictionary of reserved path tokens
 * before running deletes, copies, MSI installs and setting edits, in that order. The events are
 * raised without a null check, so a LogMessageGenerated handler must be attached before Process
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace PatchProgram
{
    #region UpgradeClasses
    namespace Upgrade
    {
        /// <summary>
        /// One named entry in the manifest. Process looks components up by Name with a
        /// case-sensitive comparison and uses only the first entry in Commands.
        /// </summary>
        public class UpgradeComponent
        {
            /// <summary>
            /// Is this a service or utility?
            /// </summary>
            public ComponentTypes Type { get; set; }

            /// <summary>
            /// By itself, what is this component called (DBCAP, JouleIntegration, Connector, etc).
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// The minimum required version of this component necessary to use the accompanied commands.
            /// </summary>
            public string MinVersion { get; set; }

            /// <summary>
            /// If this fix is for a specific version of this component, specify it with this setting.
            /// </summary>
            public string Version { get; set; }

            public UpgradeComponent()
            {
                // The list is created here, so a component built in code can take commands at once
                // without a null check.
                Commands = new List<UpgradeCommand>();
            }

            /// <summary>
            /// List of the commands needed to run this update.
            /// </summary>
            public List<UpgradeCommand> Commands { get; set; }

            /// <summary>
            /// Stored with the component when the manifest is serialized. The processing code shown
            /// here never branches on it.
            /// </summary>
            public enum ComponentTypes
            {
                Service,
                Utility
            }
        }
        /// <summary>
        /// Holds the four kinds of work for a component. Process always runs Deletes, then Copies,
        /// then Processes, then Settings, whatever order they have in the XML.
        /// </summary>
        public class UpgradeCommand
        {
            public UpgradeCommand()
            {
                // All four lists are created up front because the Save methods call FirstOrDefault
                // on them directly.
                Copies = new List<UpgradeCopy>();
                Deletes = new List<UpgradeDelete>();
                Settings = new List<UpgradeSetting>();
                Processes = new List<UpgradeProcess>();
            }
            /// <summary>
            /// List of files which should be copied.
            /// </summary>
            public List<UpgradeCopy> Copies { get; set; }

            /// <summary>
            /// Adds a setting or updates an existing one. The match key is File, Section and Name.
            /// On a match only Value is replaced, and the earlier ConfigType and Rule are kept. For
            /// example, saving ("app.ini", "Main", "Port", "81") over an entry with value "80"
            /// leaves one entry with value "81".
            /// </summary>
            public void SaveSetting(ConfigTypes configType, string file, string name, SettingsRules rule, string section, string value)
            {
                var setting = Settings.FirstOrDefault(n => n.File == file && n.Section == section && n.Name == name);

                if(setting != null)
                {
                    //We update it.
                    setting.Value = value;
                }
                else
                {
                    setting = new UpgradeSetting{ConfigType = configType, File=file, Section = section, Name=name, Value=value, Rule = rule};

                    Settings.Add(setting);    
                }


            }

            /// <summary>
            /// Adds a delete or updates an existing one. The match key is Location alone, so saving
            /// the same location with type "Dir" after "File" leaves one entry of type "Dir".
            /// </summary>
            public void SaveDelete(string location, string type)
            {
                var delete = Deletes.FirstOrDefault(n => n.Location == location);

                if (delete != null)
                {
                    //We update it.
                    delete.Type = type;
                }
                else
                {
                    delete = new UpgradeDelete();
                    delete.Type = type;
                    delete.Location = location;
                    Deletes.Add(delete);
                }
            }

            /// <summary>
            /// Adds a copy or updates an existing one. The match key is the From and To pair, so
            /// one source copied to two destinations gives two entries. On a match Type and Rule
            /// are overwritten.
            /// </summary>
            public void SaveCopy(string from, string to, string type, CopyTypes copyRuleTypes)
            {
                var copy = Copies.FirstOrDefault(n => n.From == from && n.To == to);

                if (copy != null)
                {
                    //We update just the type.
                    copy.Type = type;
                    copy.Rule = copyRuleTypes;
                }
                else
                {
                    UpgradeCopy nCopy = new UpgradeCopy {From = from, To = to, Type = type, Rule = copyRuleTypes};

                    this.Copies.Add(nCopy);
                }
            }
            /// <summary>
            /// List of commands which should be deleted.
            /// </summary>
            public List<UpgradeDelete> Deletes { get; set; }

            public List<UpgradeSetting> Settings { get; set; }

            public List<UpgradeProcess> Processes { get; set; }

            /// <summary>
            /// Adds a process or updates an existing one, matched on CmdLocation. TargetDir is not
            /// set here, so a new entry has a null TargetDir. DeriveTarget resolves a null
            /// TargetDir to the target root.
            /// </summary>
            public void SaveProcess(string cmdlocation, string processType)
            {
                var process = Processes.FirstOrDefault(n => n.CmdLocation == cmdlocation);

                if (process != null)
                {
                    //We update just the type.
                    process.CmdLocation = cmdlocation;
                    process.ProcessType = processType;
                }
                else
                {
                    process = new UpgradeProcess {CmdLocation = cmdlocation, ProcessType = processType};

                    this.Processes.Add(process);
                }
            }
        }
        /// <summary>
        /// From is relative to the installer base path. To is a target specifier that DeriveCopyTo
        /// resolves. A Type of "File" (case-insensitive) means a single file, and any other value
        /// is treated as a directory.
        /// </summary>
        public class UpgradeCopy
        {
            public string From { get; set; }

            public string To { get; set; }

            public string Type { get; set; }

            public CopyTypes Rule { get; set; }
        }
        /// <summary>
        /// Location is a target specifier that DeriveTarget resolves. A Type of "File" deletes one
        /// file, and any other value deletes a directory tree.
        /// </summary>
        public class UpgradeDelete
        {
            public string Location { get; set; }

            public string Type { get; set; }
        }
        /// <summary>
        /// Root object that XmlSerializer reads and writes.
        /// </summary>
        public class UpgradeManifest
        {
            public UpgradeManifest()
            {
                Components = new List<UpgradeComponent>();
            }

            public List<UpgradeComponent> Components { get; set; }

            /// <summary>
            /// Returns false for a null component or an empty name and true otherwise. An existing
            /// component with the same name gets the incoming Commands list reference, MinVersion
            /// and Version. Its Type is not copied.
            /// </summary>
            public bool SaveComponent(UpgradeComponent comp)
            {
                if (comp == null) return false;

                if (String.IsNullOrEmpty(comp.Name)) return false;

                var component = Components.FirstOrDefault(n => n.Name == comp.Name);

                if(component != null)
                {
                    component.Commands = comp.Commands;
                    component.MinVersion = comp.MinVersion;
                    component.Name = comp.Name;
                    component.Version = comp.Version;
                }
                else
                {
                    Components.Add(comp);
                }

                return true;
            }
        }

        /// <summary>
        /// Created once per manifest file. Callers then call Process for each component name,
        /// passing the same target root and reserved-path dictionary.
        /// </summary>
        public class UpgradeManifestProcessor
        {
            /// <summary>
            /// doProcess compares against these constants case-sensitively. Only PROCESS_TYPES_MSI
            /// causes any action, and other process types pass through without effect.
            /// </summary>
            public const string PROCESS_TYPES_MSI = "MSI";
            public const string PROCESS_TYPES_EXE = "EXE";
            public const string PROCESS_TYPES_PS = "PS";

            /// <summary>
            /// Raised directly, not through a null check. If no handler is attached, the first log
            /// call throws NullReferenceException.
            /// </summary>
            public event LogMessageGenerated LogMessageGenerated;
            public event ProgressUpdated ProgressUpdated;

            /// <summary>
            /// Base folder for copy sources in doCopy and for MSI paths in doProcess.
            /// </summary>
            private string _installBasePath = "";

            private UpgradeManifest _manifest = null;
            /// <summary>
            /// Throws UpgradeManifestReaderException when the file cannot be read or parsed, or
            /// when deserialization yields null, so a constructed processor always holds a
            /// manifest.
            /// </summary>
            public UpgradeManifestProcessor(string InstallerBasePath, string pathToUpgradeManifest)
            {
                _installBasePath = InstallerBasePath;

                try
                {
                    _manifest = UpgradeManifestReader.ConstructFromFile(pathToUpgradeManifest);
                    if(_manifest == null) throw new UpgradeManifestReaderException("Unable to find manifest.");
                }
                catch (UpgradeManifestReaderException e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Runs msiexec hidden and blocks until it exits. False is returned when starting or
            /// waiting throws, with the exception text in strerrmsg, or when msiexec exits with a
            /// code other than 0 or 3010 (installed, restart needed), with that code in strerrmsg.
            /// </summary>
            public static bool ExecuteMsi(string args, ref string strerrmsg)
            {
                try
                {
                    Process process = new Process();
                process.StartInfo.FileName = "c:\\windows\\system32\\msiexec";
                    process.StartInfo.Arguments = args;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                         process.Start();
        Console.WriteLine("Applying MSI.....");

            // Blocks with no timeout until msiexec finishes.
            process.WaitForExit();
        Console.WriteLine("MSI Done.....");
                    // ExitCode is read before Close, because the process information is released
                    // once Close is called.
                    int exitcode = process.ExitCode;
                    process.Close();

                    if (exitcode != 0 && exitcode != 3010)
                    {
                        strerrmsg = "msiexec exited with code " + exitcode;
                        return false;
                    }
                    return true;
                }
                catch (Exception e)
                {
                    strerrmsg = e.ToString();
                    return false;
                }
                
            }

            /// <summary>
            /// Splits the specifier at its first backslash into a token and a subpath. For example,
            /// "%wwwroot%\img" gives token "%wwwroot%" and subpath "img". A leading backslash gives
            /// an index of 0, so the whole specifier becomes the token. The source's file name is
            /// appended only for file copies, because every other caller passes "" as the source.
            /// </summary>
            private string DeriveTarget(string source, string targetspecifier, Dictionary<string, string> reservedpaths, string targetroot)
            {
                int sindex = 0;
                String reservedname = "";
                String subpath = "";
                String fulltargetpath = "";
                String sourcefilename;

                // Path.GetFileName returns "" for an empty source, so directory, delete, process
                // and setting targets get no file name appended.
                sourcefilename = Path.GetFileName(source);
                if (!String.IsNullOrEmpty(source))
                    sourcefilename = Path.GetFileName(source);


                if (!String.IsNullOrEmpty(targetspecifier))
                {
                    sindex = targetspecifier.IndexOf('\\');
                    if (sindex > 0)
                    {
                        reservedname = targetspecifier.Substring(0, sindex);
                        subpath = targetspecifier.Substring(sindex + 1);
                    }
                    else
                    {
                        reservedname = targetspecifier;
                        subpath = "";
                    }
                }

                String reservedpath = null;

                if (reservedpaths != null)
                {
                    try
                    {
                        // The indexer throws KeyNotFoundException for an unknown token, and the
                        // empty catch turns that into a null reservedpath, which selects the
                        // targetroot branch below.
                        reservedpath = reservedpaths[reservedname];
                    }
                    catch
                    {
                    }
                }

                if (!String.IsNullOrEmpty(reservedpath))
                {
                    fulltargetpath = reservedpath;
                    // Only these eight tokens get the subpath and file name appended. Example:
                    // with %wwwroot% mapped to C:\inetpub\wwwroot, source "web\a.htm" and
                    // specifier "%wwwroot%\img", the result is C:\inetpub\wwwroot\img\a.htm. Any
                    // other token found in the dictionary resolves to its mapped path alone.
                    if (reservedname.Equals("%cgi-bin%", StringComparison.OrdinalIgnoreCase) ||
                        reservedname.Equals("%scripts%", StringComparison.OrdinalIgnoreCase) ||
                        reservedname.Equals("%htdocs%", StringComparison.OrdinalIgnoreCase) ||
                        reservedname.Equals("%wwwroot%", StringComparison.OrdinalIgnoreCase) ||
                        reservedname.Equals("%DBCAPBACKGROUNDDIR%", StringComparison.OrdinalIgnoreCase) ||
                        reservedname.Equals("%DBCAPCOMMSDIR%", StringComparison.OrdinalIgnoreCase) ||
                        reservedname.Equals("%DBCAPOCRSERVERDIR%", StringComparison.OrdinalIgnoreCase) ||
                        reservedname.Equals("%SERVICEDIR%", StringComparison.OrdinalIgnoreCase)
                        )
                    {
                        fulltargetpath = Path.Combine(fulltargetpath, subpath);
                        fulltargetpath = Path.Combine(fulltargetpath, sourcefilename);
                    }
                }
                else
                {
                    // For a token not in the dictionary, only the first segment is used and the
                    // subpath is dropped. Example: root C:\App, specifier "bin\sub" and source
                    // "f.dll" give C:\App\bin\f.dll. An empty specifier gives the root itself.
                    fulltargetpath = Path.Combine(targetroot, reservedname);
                    if (!String.IsNullOrEmpty(sourcefilename))
                        fulltargetpath = Path.Combine(fulltargetpath, sourcefilename);
                }

                return fulltargetpath;
            }

            /// <summary>
            /// For a file copy with To set, the From file name is appended by DeriveTarget. A
            /// directory copy resolves To without a file name. Example: with an empty To, Type
            /// "File", From "bin\a.dll" and root C:\App, the result is C:\App\a.dll.
            /// </summary>
            private string DeriveCopyTo(UpgradeCopy copy, Dictionary<string, string> reservedpaths, string targetroot)
            {
                string strToPath = "";

                if (!String.IsNullOrEmpty(copy.To))
                {
                    if (copy.Type.Equals("File", StringComparison.OrdinalIgnoreCase))
                        strToPath = DeriveTarget(copy.From, copy.To, reservedpaths, targetroot);
                    else
                        strToPath = DeriveTarget("", copy.To, reservedpaths, targetroot);
                }
                else
                {
                    strToPath = targetroot;

                    if (copy.Type.Equals("File", StringComparison.OrdinalIgnoreCase))
                        strToPath = Path.Combine(targetroot, Path.GetFileName(copy.From));
                }

                return strToPath;
            }

            /// <summary>
            /// Process a single component in the update file
            /// </summary>
            /// <param name="component">The component to process</param>
            /// <param name="target">The target root where the delete and copy paths are relative to</param>
            public bool Process(String component, string target, Dictionary<string, string> reservedpaths)
            {
                string to = "";

                if (String.IsNullOrEmpty(component))
                {
                    LogMessageGenerated("Component name not present or invalid."); 
                    return false;
                }

                if (String.IsNullOrEmpty(target))
                {
                    LogMessageGenerated("Target name not present or invalid.");
                    return false;
                }

                // Takes the first component whose Name matches exactly. Any duplicates later in
                // the list are ignored.
                UpgradeComponent upgradeComponent =
                    _manifest.Components.FirstOrDefault(n => n.Name == component);

                try
                {
                    if (upgradeComponent != null)
                    {
                        LogMessageGenerated("About to perform update on component " + component);
                        // Only the first command is applied. An empty Commands list throws
                        // ArgumentOutOfRangeException here, which the catch below logs and
                        // rethrows.
                        UpgradeCommand comm = upgradeComponent.Commands[0];
                        if (comm != null)
                        {

                            // Deletes run before copies, so a directory that is both deleted and
                            // copied ends up holding only the new contents.
                            foreach (UpgradeDelete delete in comm.Deletes)
                            {
                                to = DeriveTarget("", delete.Location, reservedpaths, target);
                                // When the derived path is rooted, Path.Combine returns it
                                // unchanged, so this usually equals the path from DeriveTarget.
                                doDelete(delete, System.IO.Path.Combine(target, to));
                            }
                            foreach (UpgradeCopy copy in comm.Copies)
                            {
                                to = DeriveCopyTo(copy, reservedpaths, target);
                                doCopy(copy, to);
                            }
                            foreach (UpgradeProcess process in comm.Processes)
                            {
                                // The resolved TargetDir becomes the MSI TARGETDIR property in
                                // doProcess.
                                to = DeriveTarget("", process.TargetDir, reservedpaths, target);
                                doProcess(process, to);
                            }
                            foreach (UpgradeSetting setting in comm.Settings)
                            {
                                // The File specifier resolves to the ini or XML file that
                                // doSetting edits.
                                to = DeriveTarget("", setting.File, reservedpaths, target);
                                doSetting(setting, to);
                            }


                            LogMessageGenerated("Finished update on component " + component);
                            return true;
                        }
                        else
                        {
                            throw new ApplicationException("Invalid update manifest, missing command from component " + component);
                        }
                    }
                    else
                    {
                        LogMessageGenerated("Component " + component + " does not exist in the update manifest.");
                        return false;
                    }
                }
                catch (Exception e)
                {
                    // Work already done for this component is not undone when a later step throws.
                    LogMessageGenerated("Error in processing component " + component);
                    throw e;
                }
            }

            /// <summary>
            /// Only MSI entries run. Other process types return without action. The MSI path is the
            /// install base combined with CmdLocation.
            /// </summary>
            private void doProcess(UpgradeProcess process, string target)
            {
                string source = Path.Combine(_installBasePath, process.CmdLocation);

                if (process == null)
                    throw new ApplicationException("No MSI to process.");

                if (string.IsNullOrEmpty(source))
                    throw new ApplicationException("MSI file was not specified.");

                if (string.IsNullOrEmpty(target))
                    throw new ApplicationException("MSI target path was not specified.");

                if (process.ProcessType == PROCESS_TYPES_MSI)
                {
                    if (File.Exists(source))
                    {

                        string errmsg = "";

                        LogMessageGenerated(string.Format("About to execute {0}", source));

                        // /i installs the package, TARGETDIR sets the install folder, /qn
                        // suppresses all UI and /norestart stops msiexec from rebooting. Example:
                        // "/i \"C:\Kit\a.msi\" TARGETDIR=\"C:\App\" /qn /norestart".
                        string strCommand = string.Format("/i \"{0}\" TARGETDIR=\"{1}\" /qn /norestart", source, target);

                        // ExecuteMsi treats exit codes 0 and 3010 as success. Any other result
                        // surfaces here only as a generic "Cannot run MSI".
                        if (!ExecuteMsi(strCommand, ref errmsg))
                            throw new ApplicationException("Cannot run MSI");

                        LogMessageGenerated(string.Format("Finished executing {0}", source));
                    }
                    else
                    {
                        throw new ApplicationException("The following MSI file was not found " + source);
                    }
                }
            }
            /// <summary>
            /// Edits one configuration entry and writes the file back. The v1iniformat type uses
            /// Section and Name through V1IniFile, and every other ConfigType is loaded as an XML
            /// document and addressed by Name alone. A Remove rule ignores Value.
            /// </summary>
            private void doSetting(UpgradeSetting setting, string target)
            {
                try
                {
                    if (setting.ConfigType == ConfigTypes.v1iniformat)
                    {
                        //This is an IniFile
                        V1Common.V1IniFile iniFile = new V1Common.V1IniFile();
                        string strerrormsg = String.Empty;

                        LogMessageGenerated(string.Format("About to update {0}", target));

                        // The file is opened, changed and saved in one pass. A failure at either
                        // the open or the save step throws with the error text from V1IniFile.
                        if (!iniFile.OpenIni(target, true, ref strerrormsg))
                            throw new ApplicationException(strerrormsg);

                        // AlwaysAdd and UpdateOnly take the same path and both write the
                        // value. Any other rule throws.
                        switch (setting.Rule)
                        {
                            case SettingsRules.AlwaysAdd:
                            case SettingsRules.UpdateOnly:
                                iniFile.SaveSetting(setting.Section, setting.Name, setting.Value);
                                break;

                            case SettingsRules.Remove:
                                iniFile.DeleteSetting(setting.Section, setting.Name);
                                break;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        if (!iniFile.SaveIni(target, ref strerrormsg))
                            throw new ApplicationException(strerrormsg);

                        LogMessageGenerated(string.Format("Finished updating {0}", target));
                    }
                    else
                    {
                        XmlDocument doc = new XmlDocument();
                        // A null resolver means Load does not fetch DTDs or external entities
                        // referenced by the file.
                        doc.XmlResolver = null;
                        try
                        {
                            // A missing or malformed file is rethrown as "Failed to open" without
                            // the original exception.
                            doc.Load(target);
                        }
                        catch 
                        {
                            throw new ApplicationException("Failed to open " + target);
                        }

                        switch (setting.Rule)
                        {
                            case SettingsRules.AlwaysAdd:
                            case SettingsRules.UpdateOnly:
                                XMLExeConfig.XMLSaveConfigProperty(doc, setting.Name, setting.Value);
                                break;

                            case SettingsRules.Remove:
                                XMLExeConfig.XMLDeleteConfigProperty(doc, setting.Name);
                                break;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        try
                        {
                            // The document is written back only after the switch succeeds, so a
                            // rule outside the three handled values leaves the file unchanged.
                            doc.Save(target);
                        }
                        catch 
                        {
                            throw new ApplicationException("Failed to save " + target);
                        }

                    }

                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// A "File" type deletes one file, and File.Delete does not treat a missing file as an
            /// error. Any other type removes a directory.
            /// </summary>
            private void doDelete (UpgradeDelete delete, string target)
            {
                try
                {

                    if (delete.Type.Equals("File", StringComparison.OrdinalIgnoreCase))
                    {
                        LogMessageGenerated(string.Format("About to delete file {0}", target));
                        File.Delete(target);
                    }
                    else
                    {
                        LogMessageGenerated(string.Format("About to delete directory {0}", target));
                        // An exception is thrown only when DeleteFolder fails and the directory
                        // still exists, so a directory that was already absent counts as deleted.
                        if (!DeleteFolder(target) && Directory.Exists(target))
                            throw new ApplicationException("Failed to delete directory " + target);
                    }

                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            /// <summary>
            /// hasFailed is set when any file or subfolder fails to copy, and the method returns
            /// its negation, so true means everything copied. Existing files in the target are
            /// overwritten. A failure does not stop the walk, and the remaining files are still
            /// attempted.
            /// </summary>
            public static bool CopyAll(DirectoryInfo diSource, DirectoryInfo diTarget)
            {
                bool hasFailed = false;
                if (!Directory.Exists(diTarget.FullName))
                {
                    try
                    {
                        // A creation failure is only printed. The file copies that follow then
                        // fail and set hasFailed.
                        Directory.CreateDirectory(diTarget.FullName);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }

                foreach (FileInfo fi in diSource.GetFiles())
                {
                    try
                    {
                        fi.CopyTo(Path.Combine(diTarget.ToString(), fi.Name), true);
                    }
                    catch
                    {
                        hasFailed = true;
                    }
                }

                foreach (DirectoryInfo diSourceSubDir in diSource.GetDirectories())
                {
                    try
                    {
                        // CreateSubdirectory returns the existing folder when it is already
                        // present, so repeated runs merge into the same tree.
                        DirectoryInfo nextTargetSubDir = diTarget.CreateSubdirectory(diSourceSubDir.Name);
                        if (!CopyAll(diSourceSubDir, nextTargetSubDir))
                            hasFailed = true;
                    }
                    catch
                    {
                        hasFailed = true;
                    }
                }
                return (!hasFailed);
            }
            /// <summary>
            /// Deletes each subdirectory recursively, then each file at the top level, then the
            /// now-empty folder itself. Errors while listing are swallowed and leave that step
            /// skipped. Any delete failure returns false, possibly after part of the tree is gone.
            /// A missing folder makes the final Directory.Delete throw, so false is returned.
            /// </summary>
            public bool DeleteFolder(string folder)
            {
                string[] subdirs = null;
                string[] files = null;

                try
                {
                    try
                    {
                        subdirs = Directory.GetDirectories(folder);
                    }
                    catch
                    { }

                    if (subdirs != null)
                    {
                        foreach (string subdir in subdirs)
                        {
                            Directory.Delete(subdir, true);
                        }
                    }

                    try
                    {
                        files = Directory.GetFiles(folder);
                    }
                    catch
                    { }

                    if (files != null)
                    {
                        foreach (string file in files)
                        {
                            File.Delete(file);
                        }
                    }

                    Directory.Delete(folder);

                    return true;

                }
                catch (Exception)
                {
                    return false;
                }

            }
            /// <summary>
            /// The source path is joined with a plain backslash, so From is always read relative to
            /// the install base. Only CopyAlways and CopyIfNotExists copy anything. Other rule
            /// values fall through the switch without action.
            /// </summary>
            private void doCopy(UpgradeCopy copy, string target)
            {
                string source = _installBasePath + @"\" + copy.From;

                try
                {
                    switch (copy.Rule)
                    {
                        case CopyTypes.CopyAlways:
                            if (copy.Type.Equals("File", StringComparison.OrdinalIgnoreCase))
                            {//Copy a file
                                LogMessageGenerated(string.Format("About to copy file to {0}", target));
                                // Overwrites an existing target file.
                                System.IO.File.Copy(source, target, true);
                            }
                            else
                            {
                                LogMessageGenerated(string.Format("About to copy directory to {0}", target));
                                if (!UpgradeManifestProcessor.CopyAll(new DirectoryInfo(source),
                                                                      new DirectoryInfo(target)))
                                    throw new ApplicationException("Failed to copy directory to " + target);
                            }
                            break;
                        case CopyTypes.CopyIfNew:
                            break;
                        case CopyTypes.CopyIfNotExists:
                            if (copy.Type.Equals("File", StringComparison.OrdinalIgnoreCase))
                            {
                                if (!System.IO.File.Exists(target))
                                {
                                        
                                    LogMessageGenerated(string.Format("About to copy file to {0}", target));
                                    // Copies without overwrite, and only when the target file is
                                    // absent.
                                    System.IO.File.Copy(source, target);
                                }
                            }
                            else
                            {
                                // The whole directory copy is skipped when the target directory
                                // exists, even if it lacks some of the source files.
                                if (!System.IO.Directory.Exists(target))
                                    {
                                        
                                        LogMessageGenerated(string.Format("About to copy directory to {0}", target));
                                        if (!UpgradeManifestProcessor.CopyAll(new DirectoryInfo(source),
                                                                              new DirectoryInfo(target)))
                                            throw new ApplicationException("Failed to copy directory to " + target);
                                    }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Returns the names in manifest order, including any duplicates or null names as
            /// stored.
            /// </summary>
            public List<String> GetUpgradeComponentNames()
            {

                List<String> componentList = new List<String>();

                foreach (UpgradeComponent comp in _manifest.Components)
                {
                    componentList.Add(comp.Name);
                }

                return componentList;
            }

            public List<UpgradeComponent> GetUpgradeComponents()
            {
                // Returns the manifest's own list, so changes made by a caller affect later
                // Process calls.
                return _manifest.Components;
            }

        }
        public class UpgradeManifestReaderException : Exception
        {
            public UpgradeManifestReaderException(String msg) : base(msg) { }
        }
        public class UpgradeManifestReader
        {
            /// <summary>
            /// Any failure, such as a missing file or malformed XML, is replaced by
            /// UpgradeManifestReaderException with the path in the message.
            /// </summary>
            public static UpgradeManifest ConstructFromFile(string path)
            {
                try
                {
                    var deserializer = new XmlSerializer(typeof (UpgradeManifest));
                    using (TextReader textReader = new StreamReader(path))
                    {
                        var manifest = deserializer.Deserialize(textReader) as UpgradeManifest;

                        return manifest;
                    }
                }
                catch (Exception)
                {
                    throw new UpgradeManifestReaderException(
                        string.Format("Unable to read the upgrade manifest file at the path {0}", path));
                }
            }
            /// <summary>
            /// StreamWriter replaces an existing file. Exceptions propagate, so true is returned
            /// only after the write completes.
            /// </summary>
            public static bool PersistToFile(string path, UpgradeManifest manifest)
            {
                var serializer = new XmlSerializer(typeof(UpgradeManifest));
                using (TextWriter textWriter = new StreamWriter(path))
                {
                    serializer.Serialize(textWriter, manifest);
                }

                return true;
            }
        }
        /// <summary>
        /// ProcessType is compared with the PROCESS_TYPES constants exactly, so "msi" would not
        /// match "MSI". CmdLocation is relative to the install base, and TargetDir is a target
        /// specifier.
        /// </summary>
        public class UpgradeProcess
        {

            public string ProcessType { get; set; }
            public string CmdLocation { get; set; }
            public string TargetDir { get; set; }
        }
        public class UpgradeSetting
        {
            /// <summary>
            /// IniFile is our ancient format. XmlExeConfig is what .Net uses.
            /// </summary>
            public ConfigTypes ConfigType { get; set; }
            /// <summary>
            /// A target specifier resolved by DeriveTarget to the file being edited.
            /// </summary>
            public string File { get; set; }
            /// <summary>
            /// Used only by the ini branch of doSetting.
            /// </summary>
            public string Section { get; set; }
            public string Name { get; set; }
            public string Value { get; set; }
            public SettingsRules Rule { get; set; }
        }

    }
    #endregion
}

/// <summary>
/// Value type holding a source document string and integer field, a destination document string and
/// integer field, and a description string.
/// </summary>
public struct DBALink
{
    public string srcDoc;
    public int srcField;
    public string destDoc;
    public int destField;
    public string desc;
}

/// <summary>
/// Values are separate powers of two, so they combine bitwise. For example, HIDDEN | AUDIT_ADD is
/// 17. The enum has no Flags attribute, so ToString prints a combination as its number.
/// </summary>
enum DBA_DF
{
    HIDDEN = 1, // Do not show on chooser list but allow in queries
    SYSTEM = 2, // This is hidden and can be be updated in queries
    VERIFY = 4, // Verification of this field by field is on
    NO_DBFORM_ON_ADD = 8,// if document does not have a DBForm if will not be shown on the add dialog and will not be default
    AUDIT_ADD = 16,	//Auditing on Add	
    AUDIT_DELETE = 32,	//Auditing on Delete	
    AUDIT_UPDATE = 64,	 //Auditing on Update
};

/// <summary>
/// Members are numbered from 0 in declaration order, and FT_UNKNOWN is the default value. Inserting
/// a member renumbers every member after it, which changes any stored numeric values.
/// </summary>
enum DBA_FT
{
    FT_UNKNOWN,
    FT_INTEGER,
    FT_INT32,
    FT_INT16,
    FT_INT8,
    FT_BYTE,
    FT_WORD,
    FT_DWORD,
    FT_FLOATING_POINT,
    FT_STRING,
    FT_DATE,
    FT_TIME,
    FT_BLOB,
    FT_CURRENCY,
    FT_ASCII,
    FT_UTF8,
};

/// <summary>
/// Each flag is a single bit. The four rating flags fill bits 4 to 7, and FF_REQUIRED | FF_RATING_2
/// gives 36.
/// </summary>
enum DBA_FieldFlags
{
    FF_SYSTEM = 1,
    FF_HIDDEN = 2,
    FF_REQUIRED = 4,
    FF_USE_MINMAX = 8,			// Use the max and min fields in the structure
    FF_RATING_1 = 16,			// Use in rating one
    FF_RATING_2 = 32,			// Use in rating two
    FF_RATING_3 = 64,			// Use in rating three
    FF_RATING_4 = 128
       // Use in rating four
};
