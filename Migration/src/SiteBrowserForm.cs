/*
 * Site browser window whose title, count, tree, search and list controls are public so that other
 * code can fill and read them. InitializeComponent builds every control in the constructor.
 */
using System.Windows.Forms;

public sealed partial class SiteBrowserForm : Form
{
    private System.ComponentModel.IContainer components = null;
    private Button button1;
    private Label label1;
    private Label label2;
    private ColumnHeader columnHeader1;
    private ColumnHeader columnHeader2;
    private ColumnHeader columnHeader3;
    private Label label3;
    private Label label4;
    private Label label5;
    private Label label6;
    public Label titleLabel;
    public Label sitesLabel;
    public Label treeLabel;
    /// <summary>
    /// Declared public, along with siteTree and searchBox, so that callers outside the form can add
    /// and read sites directly.
    /// </summary>
    public ListView siteList;
    public TreeView siteTree;
    public Label searchLabel;
    public TextBox searchBox;

    public SiteBrowserForm()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Disposes the designer component container only on explicit disposal, then defers to the base
    /// form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null)) this.components.Dispose();
        base.Dispose(disposing);
    }
}
