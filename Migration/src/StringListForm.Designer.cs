using System.Windows.Forms;

public sealed partial class StringListForm
{
    /// <summary>
    /// Four labels, one under the other, and an OK button that closes the dialog.
    /// </summary>
    private void InitializeComponent()
    {
        this.label1 = new Label();
        this.label2 = new Label();
        this.label3 = new Label();
        this.label4 = new Label();
        this.button1 = new Button();
        this.SuspendLayout();
        //
        // label1 .. label4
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
        //
        // button1 (OK)
        //
        this.button1.DialogResult = DialogResult.OK;
        this.button1.Location = new System.Drawing.Point(217, 114);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(75, 23);
        this.button1.TabIndex = 0;
        this.button1.Text = "OK";
        //
        // StringListForm
        //
        this.AcceptButton = this.button1;
        this.CancelButton = this.button1;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(304, 149);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.button1);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "StringListForm";
        this.StartPosition = FormStartPosition.CenterParent;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
