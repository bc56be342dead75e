/*
 * Runs Main.LoadSettings and RunUpdate on distribution folders made in scratch space. Settings
 * builds CurrentSettings.xml and Scratch.Manifest builds UpgradeManifest.xml; patch files sit
 * under Patch. The tests check deletes, copies, backups, the restore after an abort, the saved
 * settings and the DbWebQ.ini host line for Apache and IIS. The last test calls
 * UpgradeManifestProcessor directly to check how To paths are resolved. The assembly attribute
 * runs the tests one at a time because they set statics such as CoreComponent.installation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PatchProgram.Upgrade;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PatchProgram.Tests
{
    /// <summary>
    /// Main's Load and Update, run on a distribution folder made by hand.
    /// </summary>
    public class MainUpdateTests
    {
        /// <summary>
        /// Main with the user's answer to the error prompt given in advance.
        /// </summary>
        private class AnsweredMain : Main
        {
            /// <summary>
            /// Abort is the answer when a test sets none.
            /// </summary>
            public frmUpdateErrorPrompt.UserActions Answer = frmUpdateErrorPrompt.UserActions.Abort;
            /// <summary>
            /// Records each prompt header in order. An empty list shows that no error was raised.
            /// </summary>
            public List<string> Headers = new List<string>();

            /// <summary>
            /// Replaces the error dialog, so RunUpdate runs without a user interface.
            /// </summary>
            protected override frmUpdateErrorPrompt.UserActions Prompt(string header)
            {
                Headers.Add(header);
                return Answer;
            }
        }

        /// <summary>
        /// home becomes both the DbArchive and the global HomeDirectory. extra is placed inside
        /// ServerComponent after DbArchive. BackupName is Backup, so backups go under
        /// dist\Backup\component. Tests remove or rewrite the "elsewhere" WebServerLocation as each
        /// one needs.
        /// </summary>
        private static string Settings(string home, string extra)
        {
            return "<iManager><ServerComponent><DbArchive><HomeDirectory>" + home + "</HomeDirectory></DbArchive>" + extra
                + "</ServerComponent><ClientComponent /><Global><HomeDirectory>" + home + "</HomeDirectory><BackupName>Backup</BackupName>"
                + "<WebServerLocation overriden=\"false\">elsewhere</WebServerLocation></Global></iManager>";
        }

        [Fact]
        public void UpdateDeletesAndCopiesThroughTheServiceFolder()
        {
            string dist = Scratch.NewFolder();
            string home = Directory.CreateDirectory(Path.Combine(dist, "home")).FullName;
            File.WriteAllText(Path.Combine(home, "obsolete.txt"), "old");
            File.WriteAllText(Path.Combine(home, "app.txt"), "v1");
            Directory.CreateDirectory(Path.Combine(dist, "Patch", "lib"));
            File.WriteAllText(Path.Combine(dist, "Patch", "app.txt"), "v2");
            File.WriteAllText(Path.Combine(dist, "Patch", "lib", "a.dll"), "lib");
            // No WebServerLocation: the global settings keep that default.
            File.WriteAllText(Path.Combine(dist, "CurrentSettings.xml"), Settings(home, "").Replace("<WebServerLocation overriden=\"false\">elsewhere</WebServerLocation>", ""));
            // The delete and the first copy use %SERVICEDIR%, which resolves to DbArchive's home.
            // The lib folder is copied only where it is not yet present.
            File.WriteAllText(Path.Combine(dist, "UpgradeManifest.xml"), Scratch.Manifest("DbArchive",
                "<UpgradeDelete><Location>%SERVICEDIR%\\obsolete.txt</Location><Type>File</Type></UpgradeDelete>",
                "<UpgradeCopy><From>Patch\\app.txt</From><To>%SERVICEDIR%</To><Type>File</Type><Rule>CopyAlways</Rule></UpgradeCopy>",
                "<UpgradeCopy><From>Patch\\lib</From><To>%SERVICEDIR%\\lib</To><Type>Directory</Type><Rule>CopyIfNotExists</Rule></UpgradeCopy>"));

            using (AnsweredMain main = new AnsweredMain())
            {
                main.LoadSettings(dist);
                Assert.True(main.RunUpdate());
                // A clean update raises no prompt.
                Assert.Empty(main.Headers);
            }

            Assert.False(File.Exists(Path.Combine(home, "obsolete.txt")));
            Assert.Equal("v2", File.ReadAllText(Path.Combine(home, "app.txt")));
            Assert.Equal("lib", File.ReadAllText(Path.Combine(home, "lib", "a.dll")));
            // The v1 file was saved under Backup\DbArchive before v2 replaced it.
            Assert.Equal("v1", File.ReadAllText(Path.Combine(dist, "Backup", "DbArchive", "app.txt")));
        }

        [Fact]
        public void AbortAfterAFailedUpdateRestoresTheBackup()
        {
            string dist = Scratch.NewFolder();
            string home = Directory.CreateDirectory(Path.Combine(dist, "home")).FullName;
            File.WriteAllText(Path.Combine(home, "keep.txt"), "kept");
            File.WriteAllText(Path.Combine(home, "app.txt"), "v1");
            // home\lib\sub is a file, while the patch has a folder lib\sub, so CacheClean's folder
            // copy cannot finish.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(home, "lib")).FullName, "sub"), "a file");
            Directory.CreateDirectory(Path.Combine(dist, "Patch", "lib", "sub"));
            File.WriteAllText(Path.Combine(dist, "Patch", "app.txt"), "v2");
            File.WriteAllText(Path.Combine(dist, "Patch", "lib", "sub", "a.dll"), "lib");
            File.WriteAllText(Path.Combine(dist, "CurrentSettings.xml"), Settings(home, ""));
            // Both components go to the same folder; the second fails after the first has changed it,
            // as a file in the way of the folder sub leaves its folder copy incomplete.
            XDocument manifest = XDocument.Parse(Scratch.Manifest("DbArchive",
                "<UpgradeDelete><Location>keep.txt</Location><Type>File</Type></UpgradeDelete>",
                "<UpgradeCopy><From>Patch\\app.txt</From><To>%SERVICEDIR%</To><Type>File</Type><Rule>CopyAlways</Rule></UpgradeCopy>"));
            // Moves CacheClean's UpgradeComponent elements into the DbArchive manifest, so one
            // manifest lists DbArchive first and CacheClean second.
            manifest.Root.Element("Components").Add(XDocument.Parse(Scratch.Manifest("CacheClean",
                "<UpgradeCopy><From>Patch\\lib</From><To>lib</To><Type>Directory</Type><Rule>CopyAlways</Rule></UpgradeCopy>")).Descendants("UpgradeComponent"));
            manifest.Save(Path.Combine(dist, "UpgradeManifest.xml"));

            using (AnsweredMain main = new AnsweredMain())
            {
                main.LoadSettings(dist);
                Assert.False(main.RunUpdate());
                // There is exactly one prompt, for CacheClean, and its default Abort answer
                // triggers the restore.
                Assert.Equal(new[] { "Problems were encountered on attempting to update CacheClean" }, main.Headers);
            }

            // DbArchive's earlier delete and copy are undone too, so the restore covers every
            // component, not only the one that failed.
            Assert.Equal("kept", File.ReadAllText(Path.Combine(home, "keep.txt")));
            Assert.Equal("v1", File.ReadAllText(Path.Combine(home, "app.txt")));
        }

        [Fact]
        public void UpdateKeepsTheLoadedSettingsAndRecordsAnInstall()
        {
            string dist = Scratch.NewFolder();
            string home = Directory.CreateDirectory(Path.Combine(dist, "home")).FullName;
            string apache = Path.Combine(dist, "apache");
            string htdocs = Directory.CreateDirectory(Path.Combine(dist, "htdocs")).FullName;
            // The web query media that the install copies from: cgi-bin, htdocs\elvira_dbwebq and
            // four htdocs files.
            string media = Path.Combine(dist, "DbArchive", "webquery");
            Directory.CreateDirectory(Path.Combine(media, "cgi-bin"));
            Directory.CreateDirectory(Path.Combine(media, "htdocs", "elvira_dbwebq"));
            foreach (string file in new[] { "dbclient.dbini", "DbTextVw.CAB", "DbWebQViewer.CAB", "DbWebQPDFViewer.CAB" })
                File.WriteAllText(Path.Combine(media, "htdocs", file), file);
            File.WriteAllText(Path.Combine(dist, "CurrentSettings.xml"), Settings(home,
                "<DbLogin><Installed>true</Installed></DbLogin>"
                + "<DbAuthorise><WebAuth><Server>authhost</Server></WebAuth></DbAuthorise>").Replace(
                "</DbArchive>", "<CacheClean><ArchivePollTime>7</ArchivePollTime><Server>archivehost</Server></CacheClean>"
                + "<DbaDepServer><PollTime>30</PollTime></DbaDepServer>"
                + "<WebQueryConfiguration><ServerType>Apache</ServerType><ApacheLocation overriden=\"false\">" + apache + "</ApacheLocation>"
                + "<ApacheWebServerLocation overriden=\"false\">http://web:80</ApacheWebServerLocation><HtdocsLocation overriden=\"false\">" + htdocs
                + "</HtdocsLocation><WebQLoginPort>31400</WebQLoginPort><Selected>true</Selected><Available>true</Available><Installed>false</Installed>"
                + "</WebQueryConfiguration></DbArchive>").Replace(
                ">elsewhere<", ">" + Environment.MachineName + "<").Replace(
                "<ClientComponent />", "<ClientComponent><FailedEntryManager><Selected>true</Selected></FailedEntryManager>"
                + "<IndexManager><Selected>true</Selected><Available>false</Available></IndexManager></ClientComponent>"));
            // DbArchive has no upgrade actions, so only the settings and the web query install are
            // exercised.
            File.WriteAllText(Path.Combine(dist, "UpgradeManifest.xml"), Scratch.Manifest("DbArchive"));

            using (AnsweredMain main = new AnsweredMain())
            {
                main.LoadSettings(dist);
                Assert.True(main.RunUpdate());
            }

            XDocument saved = XDocument.Load(Path.Combine(dist, "CurrentSettings.xml"));
            // Each value read back from the saved file equals the loaded one, so saving after the
            // update loses none of them.
            Assert.Equal("Backup", (string)saved.Descendants("Global").Single().Element("BackupName"));
            Assert.Equal(home, (string)saved.Descendants("DbArchive").Single().Element("HomeDirectory"));
            Assert.Equal("true", (string)saved.Descendants("DbLogin").Single().Element("Installed"));
            Assert.Equal("7", (string)saved.Descendants("CacheClean").Single().Element("ArchivePollTime"));
            Assert.Equal("archivehost", (string)saved.Descendants("CacheClean").Single().Element("Server"));
            Assert.Equal("30", (string)saved.Descendants("DbaDepServer").Single().Element("PollTime"));
            Assert.Equal("authhost", (string)saved.Descendants("WebAuth").Single().Element("Server"));
            Assert.Equal("true", (string)saved.Descendants("FailedEntryManager").Single().Element("Selected"));
            Assert.Equal("false", (string)saved.Descendants("IndexManager").Single().Element("Available"));
            XElement webquery = saved.Descendants("WebQueryConfiguration").Single();
            Assert.Equal("31400", (string)webquery.Element("WebQLoginPort"));
            // Installed was false when loaded; the update records the install as true.
            Assert.Equal("true", (string)webquery.Element("Installed"));
            Assert.Contains("DbWebQWebHost=http://web", File.ReadAllLines(Path.Combine(apache, "DbWebQ.ini")));
        }

        [Fact]
        public void AnIISInstallGivesTheSitesPortInItsHostURL()
        {
            string dist = Scratch.NewFolder();
            string home = Directory.CreateDirectory(Path.Combine(dist, "home")).FullName;
            string inetpub = Path.Combine(dist, "inetpub");
            Directory.CreateDirectory(Path.Combine(dist, "DbArchive", "webquery", "cgi-bin"));
            Directory.CreateDirectory(Path.Combine(dist, "DbArchive", "webquery", "htdocs"));
            // An IIS configuration, with none of the Apache elements.
            File.WriteAllText(Path.Combine(dist, "CurrentSettings.xml"), Settings(home, "").Replace(
                "</DbArchive>", "<WebQueryConfiguration><ServerType>ISS</ServerType><InetPubLocation>" + inetpub + "</InetPubLocation>"
                + "<IssWebName>dbwebq</IssWebName><IssPortNum>8085</IssPortNum><Server>webhost</Server>"
                + "<Selected>true</Selected><Available>true</Available><Installed>false</Installed></WebQueryConfiguration></DbArchive>").Replace(
                ">elsewhere<", ">" + Environment.MachineName + "<"));
            File.WriteAllText(Path.Combine(dist, "UpgradeManifest.xml"), Scratch.Manifest("DbArchive"));

            using (AnsweredMain main = new AnsweredMain())
            {
                main.LoadSettings(dist);
                Assert.True(main.RunUpdate());
            }

            Assert.Contains("DbWebQWebHost=http://webhost:8085", File.ReadAllLines(Path.Combine(inetpub, "wwwroot", "dbwebq", "DbWebQ.ini")));
        }

        [Fact]
        public void AnUnknownReservedNameIsAFolderUnderTheTargetAndAnEmptyToIsTheTargetItself()
        {
            string dist = Scratch.NewFolder();
            string target = Directory.CreateDirectory(Path.Combine(dist, "target")).FullName;
            // A real folder literally named %CONFIG% sits under the target.
            Directory.CreateDirectory(Path.Combine(target, "%CONFIG%"));
            Directory.CreateDirectory(Path.Combine(dist, "Patch"));
            File.WriteAllText(Path.Combine(dist, "Patch", "a.dll"), "a");
            File.WriteAllText(Path.Combine(dist, "UpgradeManifest.xml"), Scratch.Manifest("Server",
                "<UpgradeCopy><From>Patch\\a.dll</From><To>%CONFIG%</To><Type>File</Type><Rule>CopyAlways</Rule></UpgradeCopy>",
                "<UpgradeCopy><From>Patch\\a.dll</From><To></To><Type>File</Type><Rule>CopyIfNotExists</Rule></UpgradeCopy>"));

            UpgradeManifestProcessor processor = new UpgradeManifestProcessor(dist, Path.Combine(dist, "UpgradeManifest.xml"));
            // A no-op handler drops the log messages.
            processor.LogMessageGenerated += message => { };

            // Only %SERVICEDIR% is mapped, so %CONFIG% stays literal text and resolves to the
            // folder under target.
            Assert.True(processor.Process("Server", target, new Dictionary<string, string> { { "%SERVICEDIR%", dist } }));
            Assert.True(File.Exists(Path.Combine(target, "%CONFIG%", "a.dll")));
            // The empty To resolves to the target itself. a.dll was not there yet, so
            // CopyIfNotExists copied it.
            Assert.True(File.Exists(Path.Combine(target, "a.dll")));
        }
    }
}
