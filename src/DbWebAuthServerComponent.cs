/*
 * Installs the web authorisation client pages into a web document root and records their settings
 * in the shared update XML. InstallMe copies four client files from the installation folder into
 * documentroot, then rewrites the copied HTML page in place, filling each empty value attribute
 * from the public fields below. GenerateServerXML and LoadFromXML both work with an element named
 * WebAuth, which GenerateServerXML places under iManager/ServerComponent/DbAuthorise in updatedoc.
 * Fields must be set before InstallMe runs, since they are read only while the page is written.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PatchProgram
{
    public class DbWebAuthServerComponent : CoreComponent
    {
        /// <summary>
        /// Each flag becomes the literal TRUE or FALSE in the page: straightuseredit feeds
        /// AutoEdit, disablefsec feeds DisableFSEC and disableconfig feeds DisableConfig.
        /// </summary>
        public bool straightuseredit = false;
        public bool disablefsec = false;
        public bool disableconfig = false;

        public int archiveport = 31417;
        public int authport = 31420;

        public string webautharchiveserver = "authserver.example";

        public string authserver = "authserver.example";
        public string documentroot = @"C:\JALVERIA\WebAuthRoot";
        public string homedir = @"C:\V1Home";

        #region Adding support elements

        /// <summary>
        /// Returns false when iManager, ServerComponent or DbAuthorise is absent from updatedoc,
        /// because the chained Element calls then yield null and Add throws; the exception is shown
        /// in a message box instead of reaching the caller.
        /// </summary>
        public bool GenerateServerXML()
        {
            try
            {
                //read the old document and insert the new blank element to which all the new nodes will be added
                updatedoc.Element("iManager").Element("ServerComponent").Element("DbAuthorise").Add(new XElement("WebAuth"));
                GenerateXml("DbAuthorise", "WebAuth");
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Unable to create <DbWebAuth> Node");
                return false;
            }

            return true;
        }

        #endregion


        /// <summary>
        /// Returns true when the component is skipped or is meant for another machine, and false
        /// when its files cannot be copied; the outcome is also reported through progress messages.
        /// </summary>
        public bool InstallMe()
        {
            if (selected)
            {
                if (!available) { return true; }
                if (installed) { return true; }

                // The comparison ignores case, so a servername of "authsrv" matches a machine
                // named AUTHSRV.
                if (servername.ToUpper() != Environment.MachineName.ToUpper())
                {
                    AddProgressMessage("DbWebAuth is configured to be installed on another machine");
                    failMSG = "DbWebAuth is configured to be installed on another machine";
                    return true;
                }

                try
                {
                    // CreateSubKey opens the settings key or creates it if absent; closing it at
                    // once means this step only makes sure the key exists.
                    RegistryKey archsettings = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\ExampleSoft\iManager\Settings");
                    archsettings.Close();
                    // Each copy overwrites an existing file; a failure on any of the four returns
                    // false and leaves files already copied in place.
                    File.Copy(installation + @"\Clients\DbAuthorise WebClient\DbAuthorise_img.png", documentroot + @"\DbAuthorise_img.png", true);
                    File.Copy(installation + @"\Clients\DbAuthorise WebClient\DbWebAuth.cab", documentroot + @"\DbWebAuth.cab", true);
                    File.Copy(installation + @"\Clients\DbAuthorise WebClient\DbWebAuth.html", documentroot + @"\DbWebAuth.html", true);
                    File.Copy(installation + @"\Clients\DbAuthorise WebClient\repeat.png", documentroot + @"\repeat.png", true);
                }
                catch
                {
                    AddProgressMessage("ERROR: cannot locate required files for DbWebAuth installation");
                    return false;
                }

                // Clears attributes such as read-only carried over from the source so the page can
                // be rewritten; this and the writes below sit outside the try, so their exceptions
                // reach the caller.
                File.SetAttributes(documentroot + @"\DbWebAuth.html", FileAttributes.Normal);

                AddProgressMessage("Apply WebAuth settings...");

                string page = documentroot + @"\DbWebAuth.html";
                // Each step reads the whole page, swaps one empty placeholder such as "AuthServer"
                // value="" for the quoted setting and writes it back; the page was just
                // overwritten from the source, so the placeholders are empty on every install.
                File.WriteAllText(page, File.ReadAllText(page).Replace("\"AuthServer\" value=\"\"", "\"AuthServer\" value=" + CommonFunctions.Quote(authserver)));
                File.WriteAllText(page, File.ReadAllText(page).Replace("\"AuthPort\" value=\"\"", "\"AuthPort\" value=" + CommonFunctions.Quote(authport.ToString())));
                // ArchiveServer is filled from webautharchiveserver, AuthServer from authserver.
                File.WriteAllText(page, File.ReadAllText(page).Replace("\"ArchiveServer\" value=\"\"", "\"ArchiveServer\" value=" + CommonFunctions.Quote(webautharchiveserver)));
                File.WriteAllText(page, File.ReadAllText(page).Replace("\"ArchivePort\" value=\"\"", "\"ArchivePort\" value=" + CommonFunctions.Quote(archiveport.ToString())));
                if (straightuseredit)
                {
                    File.WriteAllText(page, File.ReadAllText(page).Replace("\"AutoEdit\" value=\"\"", "\"AutoEdit\" value=\"TRUE\""));
                }
                else
                {
                    File.WriteAllText(page, File.ReadAllText(page).Replace("\"AutoEdit\" value=\"\"", "\"AutoEdit\" value=\"FALSE\""));
                }
                if (disablefsec)
                {
                    File.WriteAllText(page, File.ReadAllText(page).Replace("\"DisableFSEC\" value=\"\"", "\"DisableFSEC\" value=\"TRUE\""));
                }
                else
                {
                    File.WriteAllText(page, File.ReadAllText(page).Replace("\"DisableFSEC\" value=\"\"", "\"DisableFSEC\" value=\"FALSE\""));
                }
                if (disableconfig)
                {
                    File.WriteAllText(page, File.ReadAllText(page).Replace("\"DisableConfig\" value=\"\"", "\"DisableConfig\" value=\"TRUE\""));
                }
                else
                {
                    File.WriteAllText(page, File.ReadAllText(page).Replace("\"DisableConfig\" value=\"\"", "\"DisableConfig\" value=\"FALSE\""));
                }

                AddProgressMessage("DbWebAuth installed successfully");
            }
            return true;
        }

        /// <summary>
        /// Reads this component's settings through the base overload, using the same WebAuth name
        /// GenerateServerXML creates.
        /// </summary>
        public void LoadFromXML()
        {
            LoadFromXML("WebAuth");
        }
    }
}
