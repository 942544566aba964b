/*
 * Information dialog with three labels and one button, all created by InitializeComponent when the
 * form is constructed.
 */
using System.Windows.Forms;

public sealed partial class InfoDialogForm : Form
{
    private System.ComponentModel.IContainer components = null;
    private Label label1;
    private Label label2;
    private Label label3;
    private Button button1;

    public InfoDialogForm()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Releases the component container only on explicit disposal, then lets the base form free the
    /// rest.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null)) this.components.Dispose();
        base.Dispose(disposing);
    }
}
