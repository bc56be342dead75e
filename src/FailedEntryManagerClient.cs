/*
 * Installs the failed-deposit manager client from its MSI unless an application with that display
 * name is already present, and judges success by reading the installed-applications list again
 * afterwards.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace PatchProgram
{
    public class FailedEntryManagerClient : CoreComponent
    {
        public string internalname = "FailedEntryManager";
        public string homeDIR = string.Empty;

        public XmlNode GenerateServerXML(XmlNode node)
        {
            return node;
        }


        public bool InstallMe()
        {

            Application.DoEvents();

            //only proceed if this item has been selected and it is available
            if (!selected)
            {
                return true;
            }
            if (!available)
            {
                return true;
            }

            string theProgram=string.Empty;
            //Look to see if it's already installed - if so then no need to do anything
            installedapps = DisplayInstalledApplications();
            // The check uses the display name "Failed Deposit Manager", not internalname;
            // forceclientinstall skips it so the package is always reinstalled.
            if (!CoreComponents.forceclientinstall && installedapps.Contains("Failed Deposit Manager"))
            {
                AddProgressMessage("Failed Deposit Manager already installed on this machine");
                Application.DoEvents();
                installed = true;
                return true;
            }

            // The file is not checked for existence; if it is missing, the failure shows only as
            // the name absent from the re-read list.
            theProgram = installation + @"\Clients\FailedDepositManager\FailedDepositManager.msi";

            homeDIR = clienthomeDIR + @"\FailedDepositManager\";
            // InstallClient receives internalname, not the display name, as the product name.
            InstallClient(theProgram, homeDIR, internalname);

            installedapps = DisplayInstalledApplications();
            if (installedapps.Contains("Failed Deposit Manager"))
            {
                AddProgressMessage("Failed Deposit Manager installed successfully to " + homeDIR + " by " + Environment.UserDomainName + "\\" + Environment.UserName);
                Application.DoEvents();
                installed = true;
                return true;
            }else{
                AddProgressMessage("Failed Deposit Manager failed to install successfully to " + homeDIR);
                Application.DoEvents();
                installed = false;
                return false;

            }

        }

        /// <summary>
        /// Delegates to the base loader with whatever node the caller passes; no element name is
        /// chosen here.
        /// </summary>
        public void LoadFromXML(XmlNode archnode)
        {
            base.LoadFromXML(archnode);
        }
    }
}
