namespace FixPwd
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("eeee");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("dd");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("aaa");
            this.txtPwdFile = new System.Windows.Forms.TextBox();
            this.btnPwdFile = new System.Windows.Forms.Button();
            this.lblIIS = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.chkTypeUsers = new System.Windows.Forms.CheckedListBox();
            this.btnDeselectAll = new System.Windows.Forms.Button();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnClearFixList = new System.Windows.Forms.Button();
            this.btnFilter = new System.Windows.Forms.Button();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.tvFixList = new System.Windows.Forms.TreeView();
            this.btnAddFixList = new System.Windows.Forms.Button();
            this.lstUsers = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.chkAdUsers = new System.Windows.Forms.CheckBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // txtPwdFile
            // 
            this.txtPwdFile.Location = new System.Drawing.Point(99, 34);
            this.txtPwdFile.Name = "txtPwdFile";
            this.txtPwdFile.ReadOnly = true;
            this.txtPwdFile.Size = new System.Drawing.Size(502, 20);
            this.txtPwdFile.TabIndex = 8;
            this.txtPwdFile.Text = "C:\\pwd.txt";
            // 
            // btnPwdFile
            // 
            this.btnPwdFile.Location = new System.Drawing.Point(8, 32);
            this.btnPwdFile.Name = "btnPwdFile";
            this.btnPwdFile.Size = new System.Drawing.Size(75, 23);
            this.btnPwdFile.TabIndex = 7;
            this.btnPwdFile.Text = "&Pwd. file ...";
            this.btnPwdFile.UseVisualStyleBackColor = true;
            this.btnPwdFile.Click += new System.EventHandler(this.btnPwdFile_Click);
            // 
            // lblIIS
            // 
            this.lblIIS.AutoSize = true;
            this.lblIIS.Location = new System.Drawing.Point(40, 9);
            this.lblIIS.Name = "lblIIS";
            this.lblIIS.Size = new System.Drawing.Size(78, 13);
            this.lblIIS.TabIndex = 6;
            this.lblIIS.Text = "Not connected";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.081633F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(7, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(27, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "IIS:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Type users";
            // 
            // chkTypeUsers
            // 
            this.chkTypeUsers.FormattingEnabled = true;
            this.chkTypeUsers.Location = new System.Drawing.Point(8, 84);
            this.chkTypeUsers.Name = "chkTypeUsers";
            this.chkTypeUsers.Size = new System.Drawing.Size(593, 79);
            this.chkTypeUsers.Sorted = true;
            this.chkTypeUsers.TabIndex = 10;
            this.chkTypeUsers.SelectedIndexChanged += new System.EventHandler(this.chkTypeUsers_SelectedIndexChanged);
            this.chkTypeUsers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.chkTypeUsers_MouseUp);
            // 
            // btnDeselectAll
            // 
            this.btnDeselectAll.Location = new System.Drawing.Point(86, 376);
            this.btnDeselectAll.Name = "btnDeselectAll";
            this.btnDeselectAll.Size = new System.Drawing.Size(75, 23);
            this.btnDeselectAll.TabIndex = 28;
            this.btnDeselectAll.Tag = "2";
            this.btnDeselectAll.Text = "&Deselect all";
            this.btnDeselectAll.UseVisualStyleBackColor = true;
            this.btnDeselectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Location = new System.Drawing.Point(6, 376);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(75, 23);
            this.btnSelectAll.TabIndex = 27;
            this.btnSelectAll.Tag = "1";
            this.btnSelectAll.Text = "&Select all";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // btnClearFixList
            // 
            this.btnClearFixList.Location = new System.Drawing.Point(524, 377);
            this.btnClearFixList.Name = "btnClearFixList";
            this.btnClearFixList.Size = new System.Drawing.Size(75, 23);
            this.btnClearFixList.TabIndex = 25;
            this.btnClearFixList.Text = "&Clear fix.list";
            this.btnClearFixList.UseVisualStyleBackColor = true;
            this.btnClearFixList.Click += new System.EventHandler(this.btnClearFixList_Click);
            // 
            // btnFilter
            // 
            this.btnFilter.Location = new System.Drawing.Point(524, 169);
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new System.Drawing.Size(75, 23);
            this.btnFilter.TabIndex = 24;
            this.btnFilter.Text = "&Filter";
            this.btnFilter.UseVisualStyleBackColor = true;
            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
            // 
            // txtFilter
            // 
            this.txtFilter.Location = new System.Drawing.Point(8, 169);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(510, 20);
            this.txtFilter.TabIndex = 23;
            // 
            // tvFixList
            // 
            this.tvFixList.Location = new System.Drawing.Point(6, 406);
            this.tvFixList.Name = "tvFixList";
            this.tvFixList.Size = new System.Drawing.Size(593, 142);
            this.tvFixList.TabIndex = 22;
            // 
            // btnAddFixList
            // 
            this.btnAddFixList.Location = new System.Drawing.Point(443, 377);
            this.btnAddFixList.Name = "btnAddFixList";
            this.btnAddFixList.Size = new System.Drawing.Size(75, 23);
            this.btnAddFixList.TabIndex = 21;
            this.btnAddFixList.Text = "&Add to fix.list";
            this.btnAddFixList.UseVisualStyleBackColor = true;
            this.btnAddFixList.Click += new System.EventHandler(this.btnAddFixList_Click);
            // 
            // lstUsers
            // 
            this.lstUsers.CheckBoxes = true;
            this.lstUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lstUsers.GridLines = true;
            listViewItem1.StateImageIndex = 0;
            listViewItem1.ToolTipText = "e";
            listViewItem2.StateImageIndex = 0;
            listViewItem3.StateImageIndex = 0;
            this.lstUsers.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3});
            this.lstUsers.Location = new System.Drawing.Point(8, 196);
            this.lstUsers.Name = "lstUsers";
            this.lstUsers.Size = new System.Drawing.Size(591, 175);
            this.lstUsers.TabIndex = 29;
            this.lstUsers.UseCompatibleStateImageBehavior = false;
            this.lstUsers.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "User";
            this.columnHeader1.Width = 360;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Type";
            this.columnHeader2.Width = 200;
            // 
            // chkAdUsers
            // 
            this.chkAdUsers.AutoSize = true;
            this.chkAdUsers.Checked = true;
            this.chkAdUsers.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAdUsers.Location = new System.Drawing.Point(8, 560);
            this.chkAdUsers.Name = "chkAdUsers";
            this.chkAdUsers.Size = new System.Drawing.Size(126, 17);
            this.chkAdUsers.TabIndex = 32;
            this.chkAdUsers.Text = "AcitveDirectory users";
            this.chkAdUsers.UseVisualStyleBackColor = true;
            this.chkAdUsers.CheckedChanged += new System.EventHandler(this.chkAdUsers_CheckedChanged);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(524, 589);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 31;
            this.btnExit.Text = "&Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnStart
            // 
            this.btnStart.Enabled = false;
            this.btnStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.081633F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnStart.ForeColor = System.Drawing.Color.Black;
            this.btnStart.Location = new System.Drawing.Point(6, 589);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 30;
            this.btnStart.Text = "ST&ART";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(608, 615);
            this.Controls.Add(this.chkAdUsers);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.lstUsers);
            this.Controls.Add(this.btnDeselectAll);
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.btnClearFixList);
            this.Controls.Add(this.btnFilter);
            this.Controls.Add(this.txtFilter);
            this.Controls.Add(this.tvFixList);
            this.Controls.Add(this.btnAddFixList);
            this.Controls.Add(this.chkTypeUsers);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtPwdFile);
            this.Controls.Add(this.btnPwdFile);
            this.Controls.Add(this.lblIIS);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "IEMT 7: FixPasswords";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtPwdFile;
        private System.Windows.Forms.Button btnPwdFile;
        private System.Windows.Forms.Label lblIIS;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckedListBox chkTypeUsers;
        private System.Windows.Forms.Button btnDeselectAll;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.Button btnClearFixList;
        private System.Windows.Forms.Button btnFilter;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.TreeView tvFixList;
        private System.Windows.Forms.Button btnAddFixList;
        private System.Windows.Forms.ListView lstUsers;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        public System.Windows.Forms.CheckBox chkAdUsers;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}
