namespace DosiBase.Forms
{
    partial class LoginKey
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lMessage = new System.Windows.Forms.Label();
            this.lKey = new System.Windows.Forms.Label();
            this.tbKey = new System.Windows.Forms.TextBox();
            this.bOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lMessage
            // 
            this.lMessage.Location = new System.Drawing.Point(12, 9);
            this.lMessage.Name = "lMessage";
            this.lMessage.Size = new System.Drawing.Size(360, 40);
            this.lMessage.TabIndex = 0;
            // 
            // lKey
            // 
            this.lKey.AutoSize = true;
            this.lKey.Location = new System.Drawing.Point(12, 58);
            this.lKey.Name = "lKey";
            this.lKey.TabIndex = 1;
            this.lKey.Text = "License key";
            // 
            // tbKey
            // 
            this.tbKey.Location = new System.Drawing.Point(100, 55);
            this.tbKey.Name = "tbKey";
            this.tbKey.Size = new System.Drawing.Size(272, 20);
            this.tbKey.TabIndex = 2;
            // 
            // bOK
            // 
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.Location = new System.Drawing.Point(216, 90);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(75, 25);
            this.bOK.TabIndex = 3;
            this.bOK.Text = "OK";
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(297, 90);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 25);
            this.bCancel.TabIndex = 4;
            this.bCancel.Text = "Cancel";
            // 
            // LoginKey
            // 
            this.AcceptButton = this.bOK;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(384, 127);
            this.Controls.Add(this.lMessage);
            this.Controls.Add(this.lKey);
            this.Controls.Add(this.tbKey);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.bCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LoginKey";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DosiBase Terminal";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lMessage;
        private System.Windows.Forms.Label lKey;
        private System.Windows.Forms.TextBox tbKey;
        private System.Windows.Forms.Button bOK;
        private System.Windows.Forms.Button bCancel;
    }
}
