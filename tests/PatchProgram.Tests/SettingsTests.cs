/*
 * Tests that UpgradeManifestProcessor applies a manifest's setting entries to INI and appSettings
 * files. Each test writes target files and a manifest into a new scratch folder, using
 * Scratch.Manifest and the local Setting helper. It then runs Process for the named component
 * against a target folder and reads the files back to check them.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using PatchProgram.Upgrade;
using Xunit;

namespace PatchProgram.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ManifestSettingsSetOneValueAndRemoveAnotherInIniAndAppSettingsFiles()
        {
            string root = Scratch.NewFolder();
            string target = Directory.CreateDirectory(Path.Combine(root, "service")).FullName;
            // The comment line and the [OTHER] section are there so the full-file comparison below
            // shows that lines outside the changed keys survive in place.
            File.WriteAllLines(Path.Combine(target, "server.ini"), new[] { "; server settings", "[SETTINGS]", "PORT=1", "OLDKEY=gone", "[OTHER]", "KEEP=yes" });
            File.WriteAllText(Path.Combine(target, "server.exe.config"),
                "<configuration><appSettings><add key=\"Port\" value=\"1\" /><add key=\"OldKey\" value=\"gone\" /></appSettings></configuration>");
            // The first entry names the section and key in lower case while the file has
            // "SETTINGS" and "PORT". The expected "PORT=2" shows that matching ignores case and
            // keeps the file's spelling instead of adding a new line.
            File.WriteAllText(Path.Combine(root, "UpgradeManifest.xml"), Scratch.Manifest("Server",
                Setting("v1iniformat", "server.ini", "settings", "port", "2", "AlwaysAdd"),
                Setting("v1iniformat", "server.ini", "SETTINGS", "OLDKEY", "", "Remove"),
                Setting("appsettings", "server.exe.config", "", "Port", "2", "UpdateOnly"),
                Setting("appsettings", "server.exe.config", "", "OldKey", "", "Remove")));

            UpgradeManifestProcessor processor = new UpgradeManifestProcessor(root, Path.Combine(root, "UpgradeManifest.xml"));
            processor.LogMessageGenerated += message => { };

            Assert.True(processor.Process("Server", target, new Dictionary<string, string>()));

            // PORT is rewritten on its own line and the OLDKEY line is dropped, while every other
            // line keeps its order.
            Assert.Equal(new[] { "; server settings", "[SETTINGS]", "PORT=2", "[OTHER]", "KEEP=yes" }, File.ReadAllLines(Path.Combine(target, "server.ini")));
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(target, "server.exe.config"));
            XmlNodeList settings = config.SelectNodes("/configuration/appSettings/add");
            // One add element remains because OldKey is removed and UpdateOnly changes the Port
            // entry that already exists.
            Assert.Equal(1, settings.Count);
            Assert.Equal("Port", settings[0].Attributes["key"].Value);
            Assert.Equal("2", settings[0].Attributes["value"].Value);
        }

        [Fact]
        public void ASettingMissingFromAnAppSettingsFileIsAdded()
        {
            string root = Scratch.NewFolder();
            // The config has no appSettings element, so the AlwaysAdd rule has to create that
            // element as well as the add entry.
            File.WriteAllText(Path.Combine(root, "client.exe.config"), "<configuration><startup /></configuration>");
            File.WriteAllText(Path.Combine(root, "UpgradeManifest.xml"), Scratch.Manifest("Client",
                Setting("appsettings", "client.exe.config", "", "Server", "archive", "AlwaysAdd")));

            UpgradeManifestProcessor processor = new UpgradeManifestProcessor(root, Path.Combine(root, "UpgradeManifest.xml"));
            processor.LogMessageGenerated += message => { };

            Assert.True(processor.Process("Client", root, new Dictionary<string, string>()));
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(root, "client.exe.config"));
            Assert.Equal("archive", config.SelectSingleNode("/configuration/appSettings/add[@key='Server']/@value").Value);
        }

        /// <summary>
        /// The XML does not start with &lt;UpgradeCopy&gt; or &lt;UpgradeDelete&gt;, so
        /// Scratch.Manifest places it under Settings.
        /// </summary>
        private static string Setting(string type, string file, string section, string name, string value, string rule)
        {
            return "<UpgradeSetting><ConfigType>" + type + "</ConfigType><File>" + file + "</File><Section>" + section + "</Section><Name>" + name
                + "</Name><Value>" + value + "</Value><Rule>" + rule + "</Rule></UpgradeSetting>";
        }
    }
}
