/*
 * Installs the capture utility package, skipping it when already present unless
 * CoreComponents.forceclientinstall is set. It is marked installed only if the refreshed
 * installed-applications list contains its display name. Only the selected flag is checked, not
 * available. The package path and the default home folder are fixed in this class's own fields
 * rather than built from client home paths.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;

using System.ServiceProcess;

namespace PatchProgram
{
    public class CaptureUtilClient : CoreComponent
    {

        public bool GenerateClientXML()
        {
            updatedoc.Element("iManager").Element("ClientComponent").Add(new XElement(internalname, new XElement("Selected", selected), new XElement("Available", available), new XElement("Installed", installed)));
            return true;
        }

        public XmlNode GenerateServerXML(XmlNode node)
        {
            #region General Mapping

            return node;

            #endregion

        }

        public bool InstallMe()
        {

            if (!selected) return true;


            installedapps = DisplayInstalledApplications();

            if (!CoreComponents.forceclientinstall && installedapps.Contains("DbCapUtil"))
            {
                AddProgressMessage("DbCapUtil already installed on this machine");

                installed = true;

                return true;
   
            }

            // installation here is this class's own field, which holds the full path of the
            // package file rather than a folder.
            InstallClient(installation, homeDIR, internalname);

            string programfiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

           // Recomputed from the Program Files special folder, which can differ per machine and
           // per process bitness; this value appears in the progress messages below.
           homeDIR = programfiles + @"\JALVERIA\DbCapture Util\";

           installedapps = DisplayInstalledApplications();

           if (installedapps.Contains("DbCapUtil"))
           {
               AddProgressMessage("DbCapUtil installed successfully to " + homeDIR + " by " + Environment.UserDomainName + @"\" + Environment.UserName);

               installed = true;

               return true;
           }
           else
           {
               AddProgressMessage("DbCapUtil failed to install successfully to " + homeDIR);

               installed = false;

               return false;
           }
 
        }


        public void LoadFromXML()
        {
            LoadFromXML("CaptureUtilClient");
        }


        public string homeDIR = @"C:\Program Files\JALVERIA\DbCapture Util\";

        /// <summary>
        /// Declared in this class, so references to installation here use this value rather than
        /// any inherited member of the same name.
        /// </summary>
        string installation = @"c:\JALVERIA\Distrib-R2-CD\Clients\DbCapture Util\DbCapUtil.msi";

        public string internalname = "CaptureUtilClient";

    }
}
