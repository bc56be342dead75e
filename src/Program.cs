/*
 * Entry point that allows a single running instance by means of a named mutex. The first instance
 * turns on visual styles and runs the Preconfig splash form as the main form of the message loop.
 * A later instance instead tries to load the shared forms style through a VisualStyler licensed
 * from an embedded resource. It then warns the user and exits.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using SkinSoft.VisualStyler;
using SkinSoft.VisualStyler.Licensing;
using SkinSoft.VisualStyler.Windows;
using System.ComponentModel;
namespace PatchProgram
{
    static class Program
    {
        /// <summary>
        /// Held in a static field so the mutex stays referenced for the whole run; if it were
        /// collected, the name would be released.
        /// </summary>
        private static Mutex mutex;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {

            bool createdNew = true;
            // With initiallyOwned set to true, the first process both creates and owns
            // "PatchProgram"; createdNew comes back false when another process created it first.
            mutex = new Mutex(true, "PatchProgram", out createdNew);
            if (!createdNew)
            {
                string commonfilespath = "";
                // This Main form is constructed only to call its GetOSArchitecture method and is
                // not shown here.
                Main mainform = new PatchProgram.Main();
                // A result such as "64-bit" picks ProgramFiles(x86)\Common Files; any other result
                // uses the process's CommonProgramFiles folder.
                if (mainform.GetOSArchitecture().Contains("64"))
                {
                    commonfilespath = Environment.GetEnvironmentVariable("ProgramFiles(x86)") + "\\Common Files";
                }
                else
                {
                    commonfilespath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                }

                string formsstyle = commonfilespath + "\\ElviRa Shared\\Styles\\Current\\Forms.vssf";
                try
                {
                    // Skinning is tried only when the style file exists; otherwise the code goes
                    // straight to the warning.
                    if (System.IO.File.Exists(formsstyle))
                    {

                        VisualStyler visualStyler1 = new VisualStyler();

                        // Load the skin resources.
                        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager();
                        System.Resources.ResourceManager skin = new System.Resources.ResourceManager("PatchProgram.skin", System.Reflection.Assembly.GetExecutingAssembly());
                        SkinSoft.VisualStyler.Licensing.VisualStylerLicense license = null;
                        if (skin != null)
                        {
                            // The license comes from the embedded PatchProgram.skin resources; a
                            // missing entry gives null and a missing resource set throws, and in
                            // both cases the style is not loaded.
                            license = ((SkinSoft.VisualStyler.Licensing.VisualStylerLicense)(skin.GetObject("visualStyler1.License")));
                        }
                        if (license != null)
                        {
                            // Initialize the VisualStyler component.
                            visualStyler1.License = license;

                            visualStyler1.CustomBackgroundPaint = true;
                            visualStyler1.SkinSystemControls = true;
                            visualStyler1.SkinToggleButtons = true;
                            visualStyler1.SkinCommonDialogs = true;
                            visualStyler1.UseSystemFonts = false;
                            visualStyler1.GlobalExcludeTag = "XC";
                            visualStyler1.GlobalIncludeTag = "IC";
                            visualStyler1.ToolStripStyle = ToolStripRenderStyle.Office2007;
                            visualStyler1.HookSystemDrawing = true;
                            visualStyler1.HookVisualStyles = true;
                            visualStyler1.HookSystemColors = true;
                            visualStyler1.TargetControls = SkinSoft.VisualStyler.TargetControls.Forms | SkinSoft.VisualStyler.TargetControls.ContainedControls;
                            visualStyler1.SkinMode = SkinMode.DirectX;
                            visualStyler1.ShadowStyle = ShadowStyle.DropShadow;
                            // The style is loaded only after the license and all options are set.
                            visualStyler1.LoadVisualStyle(formsstyle);
                        }
                        else
                        {
                            Extension.ToLog("Error : Cannot load SkinSoft license");
                            MessageBox.Show("Cannot load SkinSoft license");
                        }
                    }
                }
                catch (Exception ex) { Extension.ToLog("Error: Main()" + ex.Message); }


                // Shown in every second-instance case after any skin attempt; the return then
                // exits without starting a message loop.
                MessageBox.Show("Instance already running! Please close other instance and run this setup again.",
                                    "Instance already running!",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning,
                                     MessageBoxDefaultButton.Button1);

                return;

            }
            // Both calls must come before any form is created; SetCompatibleTextRenderingDefault
            // throws if a window already exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Preconfig is the main form, so the message loop ends when Preconfig closes.
            Application.Run(new Preconfig());

        }
    }
}
