/*
 * Options dialog with five labels and two buttons, all created by InitializeComponent when the
 * form is constructed.
 */
using System.Windows.Forms;

public sealed partial class OptionsDialogForm : Form
{
    private System.ComponentModel.IContainer components = null;
    private Label label1;
    private Label label2;
    private Label label3;
    private Label label4;
    private Label label5;
    private Button button1;
    private Button button2;

    public OptionsDialogForm()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Disposes the designer component container only when disposing explicitly, then lets the base
    /// form release its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null)) this.components.Dispose();
        base.Dispose(disposing);
    }
}
