/*
 * Dialog exposing a public string list to fill and a selectedValue field for callers to read back
 * after it closes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ZALib;

public sealed partial class StringListForm : Form
{
    public List<string> items;
    public string selectedValue;
    private System.ComponentModel.IContainer components = null;
    private Label label1;
    private Label label2;
    private Label label3;
    private Label label4;
    private Button button1;

    public StringListForm()
    {
        // The list is created before the controls are built, so it is never null once construction
        // finishes.
        this.items = new List<string>();
        this.InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null)) this.components.Dispose();
        base.Dispose(disposing);
    }
}
