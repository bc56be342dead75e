/*
 * Checks three helpers. GetFileInformation must pick the program out of a service command line,
 * quoted or not. SaveRegSetting must write under HKEY_CURRENT_USER whether or not the key path
 * names its hive. V1IniFile must open, save and fail as its create flag and paths require.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace PatchProgram.Tests
{
    public class CommonFunctionsTests
    {
        [Fact]
        public void GetFileInformationFindsTheProgramInAServicePathName()
        {
            // The folder and program names contain spaces, so an unquoted command line cannot
            // simply be split at the first space.
            string folder = Directory.CreateDirectory(Path.Combine(Scratch.NewFolder(), "Program Files")).FullName;
            string program = Path.Combine(folder, "dba server.exe");
            File.WriteAllText(program, "");

            Assert.Equal(program, CommonFunctions.GetFileInformation("\"" + program + "\" \"" + folder + "/depserver.ini\"").FileName);
            // Unquoted, the expected result is still the whole program path, not the text before
            // its first space.
            Assert.Equal(program, CommonFunctions.GetFileInformation(program + " " + folder + "/depserver.ini").FileName);
            // A program that does not exist gives null rather than a partial result.
            Assert.Null(CommonFunctions.GetFileInformation(Path.Combine(folder, "missing.exe") + " -ini"));
            Assert.Null(CommonFunctions.GetFileInformation(null));
        }

        [Fact]
        public void SaveRegSettingTakesTheKeyWithOrWithoutItsHive()
        {
            // The first key has a leading backslash and the hive name; the second has neither.
            // Both must land in the same key.
            CommonFunctions.SaveRegSetting(@"\HKEY_CURRENT_USER\SOFTWARE\PatchProgramTests\Settings", "WithHive", "1");
            CommonFunctions.SaveRegSetting(@"SOFTWARE\PatchProgramTests\Settings", "WithoutHive", "2");

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\PatchProgramTests\Settings"))
            {
                Assert.Equal("1", key.GetValue("WithHive"));
                Assert.Equal("2", key.GetValue("WithoutHive"));
            }
            // Removes the whole test key so later runs start empty.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\PatchProgramTests");
        }

        [Fact]
        public void IniFileOpensAMissingFileOnlyWhenAskedToCreateIt()
        {
            string file = Path.Combine(Scratch.NewFolder(), "new.ini");
            V1Common.V1IniFile ini = new V1Common.V1IniFile();
            string error = "";

            Assert.False(ini.OpenIni(file, false, ref error));
            // The error message names the missing file.
            Assert.Contains(file, error);

            Assert.True(ini.OpenIni(file, true, ref error));
            ini.SaveSetting("DEFAULTS", "PORT", "5001");
            // Asks for a section that is absent, so no section is created; the two-line file below
            // confirms no [MISSING] header is written.
            ini.DeleteSetting("MISSING", "PORT");
            Assert.True(ini.SaveIni(file, ref error));
            // No create-and-empty path adds the unnamed leading section, so the file starts with
            // the header.
            Assert.Equal(new[] { "[DEFAULTS]", "PORT=5001" }, File.ReadAllLines(file));

            // The path runs through an existing file, so the write throws; SaveIni returns false
            // instead of throwing.
            Assert.False(ini.SaveIni(Path.Combine(file, "not a folder", "x.ini"), ref error));
        }
    }
}
