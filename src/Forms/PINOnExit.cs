using System;
using System.Windows.Forms;

namespace DosiBase.Forms
{
    /// <summary>
    /// Asks for the PIN before the terminal signs out. OK gives DialogResult.OK only for the PIN
    /// of tConfiguration.
    /// </summary>
    public partial class PINOnExit : Form
    {
        public PINOnExit()
        {
            InitializeComponent();
            lPIN.Text = Program.Translate(lPIN.Text);
            bOK.Text = Program.Translate(bOK.Text);
            bCancel.Text = Program.Translate(bCancel.Text);
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            DialogResult = tbPIN.Text == Program.PIN ? DialogResult.OK : DialogResult.Cancel;
        }
    }
}
