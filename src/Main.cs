using System;
using System.Windows.Forms;

namespace PatchProgram
{
    /// <summary>
    /// The main window, opened by Preconfig once the styles are in place. Every progress message
    /// and progress step of the components shows in its list and bar.
    /// </summary>
    public partial class Main : Form
    {
        /// <summary>
        /// Only builds the controls: Program makes a Main just to ask GetOSArchitecture.
        /// </summary>
        public Main()
        {
            InitializeComponent();
        }

        #region GetOSArchitecture

        public string GetOSArchitecture()
        {
            return Preconfig.GetOSArchitecture();
        }

        #endregion

        private void Main_Load(object sender, EventArgs e)
        {
            CoreComponent.ProgressMessage += ShowMessage;
            CoreComponent.ProgressChanged += ShowProgress;
        }

        #region Progress

        private void ShowMessage(string message)
        {
            lstMessages.Items.Add(message);
            lstMessages.TopIndex = lstMessages.Items.Count - 1;
            Application.DoEvents();
        }

        private void ShowProgress(string title, int progress)
        {
            lblProgress.Text = title;
            ProgressBar1.Value = Math.Max(ProgressBar1.Minimum, Math.Min(ProgressBar1.Maximum, progress));
            Application.DoEvents();
        }

        #endregion

        private void chkForceClientInstall_CheckedChanged(object sender, EventArgs e)
        {
            CoreComponents.forceclientinstall = chkForceClientInstall.Checked;
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Preconfig is only hidden and owns the message loop, so closing this window ends the
        /// program.
        /// </summary>
        private void Main_FormClosed(object sender, FormClosedEventArgs e)
        {
            CoreComponent.ProgressMessage -= ShowMessage;
            CoreComponent.ProgressChanged -= ShowProgress;
            Application.Exit();
        }

        #region IDisposable Members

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
