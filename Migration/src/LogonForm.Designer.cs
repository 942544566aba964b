using System.Windows.Forms;

public sealed partial class LogonForm
{
    /// <summary>
    /// Four labelled text boxes (user, password, domain, server), the remember check box and
    /// OK/Cancel buttons that close the dialog with their DialogResult.
    /// </summary>
    private void InitializeComponent()
    {
        this.label1 = new Label();
        this.label2 = new Label();
        this.label3 = new Label();
        this.label4 = new Label();
        this.userBox = new TextBox();
        this.passwordBox = new TextBox();
        this.domainBox = new TextBox();
        this.serverBox = new TextBox();
        this.rememberCheck = new CheckBox();
        this.button1 = new Button();
        this.button2 = new Button();
        this.SuspendLayout();
        //
        // label1 / userBox
        //
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(12, 15);
        this.label1.Name = "label1";
        this.label1.Text = "User";
        this.userBox.Location = new System.Drawing.Point(90, 12);
        this.userBox.Name = "userBox";
        this.userBox.Size = new System.Drawing.Size(200, 20);
        this.userBox.TabIndex = 0;
        //
        // label2 / passwordBox
        //
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(12, 41);
        this.label2.Name = "label2";
        this.label2.Text = "Password";
        this.passwordBox.Location = new System.Drawing.Point(90, 38);
        this.passwordBox.Name = "passwordBox";
        this.passwordBox.Size = new System.Drawing.Size(200, 20);
        this.passwordBox.TabIndex = 1;
        this.passwordBox.UseSystemPasswordChar = true;
        //
        // label3 / domainBox
        //
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(12, 67);
        this.label3.Name = "label3";
        this.label3.Text = "Domain";
        this.domainBox.Location = new System.Drawing.Point(90, 64);
        this.domainBox.Name = "domainBox";
        this.domainBox.Size = new System.Drawing.Size(200, 20);
        this.domainBox.TabIndex = 2;
        //
        // label4 / serverBox
        //
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(12, 93);
        this.label4.Name = "label4";
        this.label4.Text = "Server";
        this.serverBox.Location = new System.Drawing.Point(90, 90);
        this.serverBox.Name = "serverBox";
        this.serverBox.Size = new System.Drawing.Size(200, 20);
        this.serverBox.TabIndex = 3;
        //
        // rememberCheck
        //
        this.rememberCheck.AutoSize = true;
        this.rememberCheck.Location = new System.Drawing.Point(90, 118);
        this.rememberCheck.Name = "rememberCheck";
        this.rememberCheck.TabIndex = 4;
        this.rememberCheck.Text = "Remember";
        //
        // button1 (OK) / button2 (Cancel)
        //
        this.button1.DialogResult = DialogResult.OK;
        this.button1.Location = new System.Drawing.Point(134, 148);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(75, 23);
        this.button1.TabIndex = 5;
        this.button1.Text = "OK";
        this.button2.DialogResult = DialogResult.Cancel;
        this.button2.Location = new System.Drawing.Point(215, 148);
        this.button2.Name = "button2";
        this.button2.Size = new System.Drawing.Size(75, 23);
        this.button2.TabIndex = 6;
        this.button2.Text = "Cancel";
        //
        // LogonForm
        //
        this.AcceptButton = this.button1;
        this.CancelButton = this.button2;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(304, 183);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.userBox);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.passwordBox);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.domainBox);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.serverBox);
        this.Controls.Add(this.rememberCheck);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.button2);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "LogonForm";
        this.StartPosition = FormStartPosition.CenterParent;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
