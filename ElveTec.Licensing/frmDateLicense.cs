using System;
using System.Windows.Forms;

namespace ElveTec.Licensing
{
    /// <summary>
    /// A dialog that asks the user for the registration key of a date limited license. OK saves the key and the run date for the application, Cancel closes.
    /// </summary>
    public partial class frmDateLicense : Form
    {
        /// <summary>
        /// Creates a new date license dialog.
        /// </summary>
        public frmDateLicense()
        {
            this.InitializeComponent();
        }

        void cmdOK_Click(object sender, EventArgs e)
        {
            DateLicense.WriteLicenseDate(Application.ProductName, this.txtKey.Text);
            DateLicense.WriteRunDate(Application.ProductName);
            this.Close();
        }

        void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
