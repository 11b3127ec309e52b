/*
 * A fixed dialog that shows a given message and returns the typed key; its own captions go through
 * Program.Translate.
 */
using System.Windows.Forms;

namespace DosiBase.Forms
{
    /// <summary>
    /// Asks for the licence key.
    /// </summary>
    public partial class LoginKey : Form
    {
        public LoginKey(string message)
        {
            InitializeComponent();
            Text = Program.Translate(Text);
            lMessage.Text = message;
            lKey.Text = Program.Translate(lKey.Text);
            bOK.Text = Program.Translate(bOK.Text);
            bCancel.Text = Program.Translate(bCancel.Text);
        }

        public string UserKey
        {
            get
            {
                // Trimmed, so " AB12 " gives "AB12", and an empty box gives an empty string.
                return tbKey.Text.Trim();
            }
        }
    }
}
