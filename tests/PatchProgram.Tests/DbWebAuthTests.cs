/*
 * Builds a scratch distribution with the DbAuthorise web client files and checks
 * DbWebAuthServerComponent.InstallMe. With the files present, it must write DbWebAuth.html into
 * documentroot with the AuthServer and ArchiveServer parameters filled in. With the page removed
 * and documentroot missing, it must return false.
 */
using System;
using System.IO;
using Xunit;

namespace PatchProgram.Tests
{
    public class DbWebAuthTests
    {
        [Fact]
        public void InstallFillsThePageWithEachServerAndFailsWithoutItsFiles()
        {
            string dist = Scratch.NewFolder();
            string client = Directory.CreateDirectory(Path.Combine(dist, "Clients", "DbAuthorise WebClient")).FullName;
            foreach (string file in new[] { "DbAuthorise_img.png", "DbWebAuth.cab", "repeat.png" })
                File.WriteAllText(Path.Combine(client, file), file);
            // Both param values start empty; after the install they are expected to hold
            // authserver and archiveserver.
            File.WriteAllText(Path.Combine(client, "DbWebAuth.html"), "<param name=\"AuthServer\" value=\"\"><param name=\"ArchiveServer\" value=\"\">");
            // installation is static, so this setting is seen by every component until it is set
            // again.
            CoreComponent.installation = dist;
            DbWebAuthServerComponent webauth = new DbWebAuthServerComponent
            {
                selected = true,
                available = true,
                servername = Environment.MachineName,
                authserver = "auth",
                webautharchiveserver = "archive",
                documentroot = Directory.CreateDirectory(Path.Combine(dist, "root")).FullName
            };

            Assert.True(webauth.InstallMe());
            Assert.Equal("<param name=\"AuthServer\" value=\"auth\"><param name=\"ArchiveServer\" value=\"archive\">",
                File.ReadAllText(Path.Combine(webauth.documentroot, "DbWebAuth.html")));

            // The page is removed and documentroot is pointed at a folder never created; the test
            // expects false with both changes in place.
            File.Delete(Path.Combine(client, "DbWebAuth.html"));
            webauth.documentroot = Path.Combine(dist, "missing");
            Assert.False(webauth.InstallMe());
        }
    }
}
