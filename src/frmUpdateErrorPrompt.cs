using System;
using System.Windows.Forms;

namespace PatchProgram
{
    /// <summary>
    /// This form is used when user needs to be prompted for a decision when there is a run-time error.
    /// Therefore allowing the calling method to presume some sort of control.
    /// </summary>
    public partial class frmUpdateErrorPrompt : Form
    {

        /// <summary>
        /// To hold the user's selected action to be returned back to the calling method.
        /// </summary>
        private UserActions m_useraction;

        /// <summary>
        /// To hold the header text associated with this Prompt.
        /// </summary>
        private string m_header = "Problems were encountered on attempting to back up server components.";

        /// <summary>
        /// Constructor
        /// </summary>
        public frmUpdateErrorPrompt()
        {
            InitializeComponent();
        }

        /// <summary>
        /// exposes the private header variable to the outside world.
        /// </summary>
        public string Header
        {
            get { return m_header; }
            set { m_header = value; }
        }

        /// <summary>
        /// exposes the useraction variable to the outside world.
        /// </summary>
        public UserActions UserAction
        {
            // Closing the form through the title bar runs none of the button handlers, so
            // UserAction keeps its default value, Abort (the first enum member).
            get { return m_useraction; }
            set { m_useraction = value; }
        }

        /// <summary>
        /// generic form load event handler, used to set up the initial
        /// form values.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmUpdateErrorPrompt_Load(object sender, EventArgs e)
        {
            // Header must be set before the form loads, because later changes do not reach the
            // label.
            lblPrompt.Text = string.Format("{0}.\n\nPlease follow one of the following procedures:-\n\n - Address the problem if possible, then click on the retry button.\n - Abort the update operation and restore the system back to its original state.\n - Close iManager and reattempt the operation at a later point.", m_header);
        }

        /// <summary>
        /// Handle the user's action when the abort button is clicked.  This will hide
        /// the form and pass back to the calling method the abort flag.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAbort_Click(object sender, EventArgs e)
        {
            // Abort asks for confirmation first. Answering No leaves the form open and UserAction
            // unchanged.
            DialogResult ret = MessageBox.Show("Are you sure you want to abort and enter restore mode?", "Update", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
            if (ret == DialogResult.Yes)
            {
                m_useraction = UserActions.Abort;
                // Hiding ends a modal ShowDialog but keeps the instance alive, so the caller can
                // still read UserAction afterwards.
                this.Hide();
            }

        }

        /// <summary>
        /// Handle the user's action when the retry button is clicked.  This will hide
        /// the form and pass back to the calling method the retry flag.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRetry_Click(object sender, EventArgs e)
        {
            // Retry takes effect at once, with no confirmation.
            m_useraction = UserActions.Retry;
            this.Hide();
        }

        /// <summary>
        /// Handle the user's action when the close button is clicked.  This will hide
        /// the form and pass back to the calling method the close flag.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            m_useraction = UserActions.Close;
            this.Hide();
        }

        /// <summary>
        /// Various types of actions the user can take in response to prompted
        /// error condition
        /// </summary>
        public enum UserActions { Abort, Retry, Close };
    }
}
