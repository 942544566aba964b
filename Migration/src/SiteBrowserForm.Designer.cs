using System.Windows.Forms;

public sealed partial class SiteBrowserForm
{
    /// <summary>
    /// Title and search box on top, the site list (three columns) on the left, the site tree on
    /// the right, the six plain labels below and an OK button that closes the dialog.
    /// </summary>
    private void InitializeComponent()
    {
        this.titleLabel = new Label();
        this.searchLabel = new Label();
        this.searchBox = new TextBox();
        this.sitesLabel = new Label();
        this.siteList = new ListView();
        this.columnHeader1 = new ColumnHeader();
        this.columnHeader2 = new ColumnHeader();
        this.columnHeader3 = new ColumnHeader();
        this.treeLabel = new Label();
        this.siteTree = new TreeView();
        this.label1 = new Label();
        this.label2 = new Label();
        this.label3 = new Label();
        this.label4 = new Label();
        this.label5 = new Label();
        this.label6 = new Label();
        this.button1 = new Button();
        this.SuspendLayout();
        //
        // titleLabel
        //
        this.titleLabel.AutoSize = true;
        this.titleLabel.Location = new System.Drawing.Point(12, 12);
        this.titleLabel.Name = "titleLabel";
        //
        // searchLabel / searchBox
        //
        this.searchLabel.AutoSize = true;
        this.searchLabel.Location = new System.Drawing.Point(12, 39);
        this.searchLabel.Name = "searchLabel";
        this.searchLabel.Text = "Search";
        this.searchBox.Location = new System.Drawing.Point(70, 36);
        this.searchBox.Name = "searchBox";
        this.searchBox.Size = new System.Drawing.Size(250, 20);
        this.searchBox.TabIndex = 0;
        //
        // sitesLabel / siteList
        //
        this.sitesLabel.AutoSize = true;
        this.sitesLabel.Location = new System.Drawing.Point(12, 66);
        this.sitesLabel.Name = "sitesLabel";
        this.sitesLabel.Text = "Sites";
        this.siteList.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
        this.siteList.FullRowSelect = true;
        this.siteList.HideSelection = false;
        this.siteList.Location = new System.Drawing.Point(12, 84);
        this.siteList.Name = "siteList";
        this.siteList.Size = new System.Drawing.Size(330, 260);
        this.siteList.TabIndex = 1;
        this.siteList.View = View.Details;
        this.columnHeader1.Width = 110;
        this.columnHeader2.Width = 110;
        this.columnHeader3.Width = 100;
        //
        // treeLabel / siteTree
        //
        this.treeLabel.AutoSize = true;
        this.treeLabel.Location = new System.Drawing.Point(354, 66);
        this.treeLabel.Name = "treeLabel";
        this.siteTree.HideSelection = false;
        this.siteTree.Location = new System.Drawing.Point(354, 84);
        this.siteTree.Name = "siteTree";
        this.siteTree.Size = new System.Drawing.Size(260, 260);
        this.siteTree.TabIndex = 2;
        //
        // label1 .. label6
        //
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(12, 354);
        this.label1.Name = "label1";
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(12, 374);
        this.label2.Name = "label2";
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(12, 394);
        this.label3.Name = "label3";
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(354, 354);
        this.label4.Name = "label4";
        this.label5.AutoSize = true;
        this.label5.Location = new System.Drawing.Point(354, 374);
        this.label5.Name = "label5";
        this.label6.AutoSize = true;
        this.label6.Location = new System.Drawing.Point(354, 394);
        this.label6.Name = "label6";
        //
        // button1 (OK)
        //
        this.button1.DialogResult = DialogResult.OK;
        this.button1.Location = new System.Drawing.Point(539, 420);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(75, 23);
        this.button1.TabIndex = 3;
        this.button1.Text = "OK";
        //
        // SiteBrowserForm
        //
        this.AcceptButton = this.button1;
        this.CancelButton = this.button1;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(626, 455);
        this.Controls.Add(this.titleLabel);
        this.Controls.Add(this.searchLabel);
        this.Controls.Add(this.searchBox);
        this.Controls.Add(this.sitesLabel);
        this.Controls.Add(this.siteList);
        this.Controls.Add(this.treeLabel);
        this.Controls.Add(this.siteTree);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.label6);
        this.Controls.Add(this.button1);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SiteBrowserForm";
        this.StartPosition = FormStartPosition.CenterParent;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
