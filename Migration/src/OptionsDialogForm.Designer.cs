using System.Windows.Forms;

public sealed partial class OptionsDialogForm
{
    /// <summary>
    /// Five labels, one under the other, and OK/Cancel buttons that close the dialog with their
    /// DialogResult.
    /// </summary>
    private void InitializeComponent()
    {
        this.label1 = new Label();
        this.label2 = new Label();
        this.label3 = new Label();
        this.label4 = new Label();
        this.label5 = new Label();
        this.button1 = new Button();
        this.button2 = new Button();
        this.SuspendLayout();
        //
        // label1 .. label5
        //
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(12, 12);
        this.label1.Name = "label1";
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(12, 36);
        this.label2.Name = "label2";
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(12, 60);
        this.label3.Name = "label3";
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(12, 84);
        this.label4.Name = "label4";
        this.label5.AutoSize = true;
        this.label5.Location = new System.Drawing.Point(12, 108);
        this.label5.Name = "label5";
        //
        // button1 (OK) / button2 (Cancel)
        //
        this.button1.DialogResult = DialogResult.OK;
        this.button1.Location = new System.Drawing.Point(136, 138);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(75, 23);
        this.button1.TabIndex = 0;
        this.button1.Text = "OK";
        this.button2.DialogResult = DialogResult.Cancel;
        this.button2.Location = new System.Drawing.Point(217, 138);
        this.button2.Name = "button2";
        this.button2.Size = new System.Drawing.Size(75, 23);
        this.button2.TabIndex = 1;
        this.button2.Text = "Cancel";
        //
        // OptionsDialogForm
        //
        this.AcceptButton = this.button1;
        this.CancelButton = this.button2;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(304, 173);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.button2);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "OptionsDialogForm";
        this.StartPosition = FormStartPosition.CenterParent;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
