/*
 * Shows a borderless splash form that, once visible, prepares a shared style file and per-user
 * registry settings and then hands over to the Main form. On Shown it reads the OS architecture
 * through WMI and picks either the Program Files or the Program Files (x86) Common Files tree. It
 * copies the style file there if it is missing and writes the style name and path under HKCU. A
 * progress bar is stepped from 10 to 100 with pauses and forced repaints. A failure in the copy or
 * registry step is only logged, so the hand-over to Main still happens. The class also carries
 * helpers that run PowerShell text in a fresh runspace and read a script file into one string.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using SkinSoft.VisualStyler;

namespace PatchProgram
{
    public partial class Preconfig : Form
    {
        /// <summary>
        /// The designer controls are built before logging, so the log header marks each new splash
        /// form.
        /// </summary>
        public Preconfig()
        {
            InitializeComponent();
            Extension.ToLog("*******************************PreConfig***************************************");
        }
        #region Preconfig_Load

        /// <summary>
        /// Runs before the form first appears and only changes the label; the real work waits for
        /// Shown, so the form is already visible while that work runs.
        /// </summary>
        private void Preconfig_Load(object sender, EventArgs e)
        {
            Extension.ToLog("Preparing to execute installer");
            preptext.Text = "Preparing to execute Patch Program ...";
        }

        #endregion

        #region RunScript

        /// <summary>
        /// Runs the given PowerShell text in a new runspace and returns its output as text.
        /// Out-String turns the pipeline's objects into formatted text, and each resulting object
        /// is appended with a line break. No exception is caught here, so a failing script reaches
        /// the caller.
        /// </summary>
        private string RunScript(string scriptText)
        {
            Extension.ToLog("create Powershell runspace");
            // create Powershell runspace
            Runspace runspace = RunspaceFactory.CreateRunspace();
            Extension.ToLog("open it");
            // open it
            runspace.Open();
            Extension.ToLog("create a pipeline and feed it the script text");
            // create a pipeline and feed it the script text
            Pipeline pipeline = runspace.CreatePipeline();
            pipeline.Commands.AddScript(scriptText);

            // add an extra command to transform the script output objects into nicely formatted strings
            pipeline.Commands.Add("Out-String");
            Extension.ToLog("execute the script");
            // execute the script
            Collection<PSObject> results = pipeline.Invoke();
            Extension.ToLog("close the runspace ");
            // close the runspace
            runspace.Close();
            Extension.ToLog("convert the script result into a single string");
            // convert the script result into a single string

            StringBuilder stringBuilder = new StringBuilder();
            // With Out-String as the last command, each result object is already text; a single
            // result "a" comes back as "a" followed by a newline.
            foreach (PSObject obj in results)
            {
                stringBuilder.AppendLine(obj.ToString());
            }

            // return the results of the script that has
            // now been converted to text
            Extension.ToLog("return the results of the script that has now been converted to text");
            return stringBuilder.ToString();
        }
        #endregion
        #region loadScript
        /// <summary>
        /// Reads a script file into one string with CRLF after each line. Any failure returns a
        /// message starting "The file could not be read:" instead of throwing, so callers receive a
        /// string in both cases.
        /// </summary>
        private string LoadScript(string filename)
        {
            try
            {
                Extension.ToLog("LoadScript(" + filename + ") Execution started");
                // Load the script from the file specified.
                StreamReader objStreamReader = new StreamReader(filename);

                // the script is expected to be multiline
                StringBuilder stringBuilder = new StringBuilder();
                string line = "";

                // read the the file and add it to the script variable
                while (line != null)
                {
                    // The loop appends once more after ReadLine returns null, because null
                    // concatenates as empty; a file with the lines "a" and "b" yields
                    // "a\r\nb\r\n\r\n".
                    line = objStreamReader.ReadLine();
                    stringBuilder.Append(line + "\r\n");
                }

                // close the file and return
                objStreamReader.Close();
                Extension.ToLog("LoadScript(" + filename + ") Execution Ended");
                return stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                string errortext = "The file could not be read:";
                errortext += ex.Message + "\\n";
                Extension.ToLog("ERROR : " + errortext);
                return errortext;
            }
        }
        #endregion
        #region GetOSArchitecture
        /// <summary>
        /// Reads OSArchitecture from the Win32_OperatingSystem instances through WMI. It returns
        /// "32-bit" when no instance carries that property and the WMI text, such as "64-bit", when
        /// one does. It returns an empty string when the query throws.
        /// </summary>
        public static string GetOSArchitecture()
        {
            Extension.ToLog("GetOSArchitecture() Execution started");
            System.Management.ManagementClass mc = null;
            string OSArch = "32-bit";
            try
            {
                mc = new System.Management.ManagementClass("Win32_OperatingSystem");
                foreach (System.Management.ManagementObject mo in mc.GetInstances())
                {
                    foreach (System.Management.PropertyData pd in mo.Properties)
                    {
                        if (pd.Name == "OSArchitecture")
                        {
                            OSArch = pd.Value.ToString();
                            // This break leaves only the property loop, so if several instances
                            // were returned, the last one's value would stand.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An empty string never equals "32-bit", so after a WMI failure Preconfig_Shown
                // takes the Program Files (x86) branch.
                OSArch = string.Empty;
                Extension.ToLog("ERROR : GetOSArchitecture() " + ex.Message);
            }
            finally
            {
                // The class is created inside the try, so it is null here only if its constructor
                // threw.
                if (mc != null)
                {
                    Extension.ToLog("GetOSArchitecture() Final block Executed");
                    mc.Dispose();
                }
            }
            return OSArch;
        }
        #endregion
        /// <summary>
        /// Does all the preparation on the UI thread after the form is visible. Because Sleep
        /// blocks the message loop, Update and Refresh are called after each progress change to
        /// force a repaint. Both branches run the same steps against different Common Files roots;
        /// then Main is created and shown and this form hides.
        /// </summary>
        private void Preconfig_Shown(object sender, EventArgs e)
        {
            Extension.ToLog("PreConfig_Shown Execution started");
            ProgressBar1.Value = 10;
            this.Update();
            //Checking machine type
            string os_type = GetOSArchitecture();            
            Main formsmain;
            // This is an exact match: "32-bit" uses C:\Program Files, and any other value,
            // including "64-bit" and the empty failure result, uses C:\Program Files (x86).
            if (os_type == "32-bit")
            {
                try
                {

                    Extension.ToLog("PreConfig_Shown checking for file exist");
                    bool styleexists;

                    // The copy runs only when the target is missing, so an existing style file is
                    // kept even though the copy itself allows overwriting.
                    styleexists = System.IO.File.Exists(@"C:\Program Files\Common Files\ElviRa Shared\Styles\Current\forms.vssf");
                    if (styleexists != true)
                    {
                        Extension.ToLog("PreConfig_Shown Copying File ");
                        string currdir;

                        // CurrentDirectory is the process working directory, not necessarily the
                        // executable's folder, so the source path depends on how the program was
                        // launched.
                        currdir = System.Environment.CurrentDirectory;
                        System.IO.File.Copy(currdir + "\\Styles\\Sage", @"C:\Program Files\Common Files\ElviRa Shared\Styles\Current\forms.vssf", true);
                    }

                    ProgressBar1.Value = 30;
                    this.Update();
                    this.Refresh();

                    // This branch pauses ten seconds at this point; the other branch pauses one
                    // second.
                    System.Threading.Thread.Sleep(10000);

                    RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser;
                    // CreateSubKey opens the key if it exists and creates it otherwise, so later
                    // runs just overwrite the two values.
                    RegistryKey key = hkcu.CreateSubKey(@"Software\ElviRa\Style");
                    key.SetValue("Style", @"Current");
                    key.Close();
                    hkcu = Microsoft.Win32.Registry.CurrentUser;
                    key = hkcu.CreateSubKey(@"Software\ElviRa\Style");
                    key.SetValue("StylePath", @"C:\Program Files\Common Files\ElviRa Shared\Styles");
                    key.Close();

                    ProgressBar1.Value = 60;
                    this.Update();
                    this.Refresh();
                    System.Threading.Thread.Sleep(1000);

                }
                catch (Exception ex) { Extension.ToLog("Error :PreConfig_Shown  Failed" + ex.Message); }


                // Reached whether or not the try block succeeded; after a failure the bar moves
                // from its last value to 65 and carries on to 100.
                ProgressBar1.Value = 65;
                this.Update();
                System.Threading.Thread.Sleep(1000);


                ProgressBar1.Value = 75;
                this.Update();

                System.Threading.Thread.Sleep(1000);


                ProgressBar1.Value = 80;
                this.Update();

                System.Threading.Thread.Sleep(1000);

                ProgressBar1.Value = 100;
                this.Update();
                this.Update();

            }
            else
            {
                try
                {
                    Extension.ToLog("PreConfig_Shown else section execution");


                    bool styleexists;

                    // Same check and copy as the 32-bit branch, against the (x86) tree.
                    styleexists = System.IO.File.Exists(@"C:\Program Files (x86)\Common Files\ElviRa Shared\Styles\Current\forms.vssf");
                    if (styleexists != true)
                    {
                        string currdir;
                        currdir = System.Environment.CurrentDirectory;
                        System.IO.File.Copy(currdir + "\\Styles\\Sage", @"C:\Program Files (x86)\Common Files\ElviRa Shared\Styles\Current\forms.vssf", true);
                    }

                    ProgressBar1.Value = 30;
                    ProgressBar1.Update();
                    this.Update();
                    this.Refresh();
                    System.Threading.Thread.Sleep(1000);

                    RegistryKey hkcu = Microsoft.Win32.Registry.CurrentUser;
                    RegistryKey key = hkcu.CreateSubKey(@"Software\ElviRa\Style");
                    key.SetValue("Style", @"Current");
                    key.Close();
                    hkcu = Microsoft.Win32.Registry.CurrentUser;
                    key = hkcu.CreateSubKey(@"Software\ElviRa\Style");
                    // StylePath names the Styles folder, and the Style value names its Current
                    // subfolder, where forms.vssf was copied.
                    key.SetValue("StylePath", @"C:\Program Files (x86)\Common Files\ElviRa Shared\Styles");
                    key.Close();

                    ProgressBar1.Value = 60;
                    this.Update();
                    this.Refresh();
                    System.Threading.Thread.Sleep(1000);

                }
                catch (Exception ex) { Extension.ToLog("Error: PreConfig_Shown failed" + ex.Message); }

                ProgressBar1.Value = 65;
                this.Update();
                System.Threading.Thread.Sleep(1000);


                ProgressBar1.Value = 75;
                this.Update();

                System.Threading.Thread.Sleep(1000);


                ProgressBar1.Value = 80;
                this.Update();

                System.Threading.Thread.Sleep(1000);

                ProgressBar1.Value = 100;
                this.Update();
                this.Update();

            }
            // Created only after the style file and registry steps have run or failed.
            formsmain = new Main();
            // Hide rather than Close keeps this form alive; since it is the form passed to
            // Application.Run, the message loop keeps running while Main is open.
            this.Hide();
            formsmain.Show();
        }


        #region IDisposable Members

        /// <summary>
        /// Designer components are freed only on explicit disposal; the base call releases the
        /// window and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }


}
