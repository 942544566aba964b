using System.Collections.Generic;
using System.Windows.Forms;

public sealed partial class MigrationForm
{
    /// <summary>
    /// Creates the controls that the code uses: the result grid (its five columns in the order
    /// SiteMigrator.AddResultRow fills them: time, section, action, status, message), the two
    /// progress bars and miscCheck1. The other declared controls stay null.
    /// </summary>
    private void InitializeComponent()
    {
        this.resultGrid = new DataGridView();
        this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn4 = new DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn5 = new DataGridViewTextBoxColumn();
        this.mainProgress = new ProgressBar();
        this.subProgress = new ProgressBar();
        this.miscCheck1 = new CheckBox();
        ((System.ComponentModel.ISupportInitialize)(this.resultGrid)).BeginInit();
        this.SuspendLayout();
        //
        // resultGrid
        //
        this.resultGrid.AllowUserToAddRows = false;
        this.resultGrid.AllowUserToDeleteRows = false;
        this.resultGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.resultGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.resultGrid.Columns.AddRange(new DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.dataGridViewTextBoxColumn4,
            this.dataGridViewTextBoxColumn5});
        this.resultGrid.Location = new System.Drawing.Point(12, 12);
        this.resultGrid.Name = "resultGrid";
        this.resultGrid.ReadOnly = true;
        this.resultGrid.Size = new System.Drawing.Size(760, 440);
        this.resultGrid.TabIndex = 0;
        //
        // dataGridViewTextBoxColumn1 .. 5: time, section, action, status, message
        //
        this.dataGridViewTextBoxColumn1.HeaderText = "Time";
        this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
        this.dataGridViewTextBoxColumn1.ReadOnly = true;
        this.dataGridViewTextBoxColumn2.HeaderText = "Section";
        this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
        this.dataGridViewTextBoxColumn2.ReadOnly = true;
        this.dataGridViewTextBoxColumn3.HeaderText = "Action";
        this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
        this.dataGridViewTextBoxColumn3.ReadOnly = true;
        this.dataGridViewTextBoxColumn4.HeaderText = "Status";
        this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
        this.dataGridViewTextBoxColumn4.ReadOnly = true;
        this.dataGridViewTextBoxColumn5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        this.dataGridViewTextBoxColumn5.HeaderText = "Message";
        this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
        this.dataGridViewTextBoxColumn5.ReadOnly = true;
        //
        // mainProgress
        //
        this.mainProgress.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.mainProgress.Location = new System.Drawing.Point(12, 462);
        this.mainProgress.Name = "mainProgress";
        this.mainProgress.Size = new System.Drawing.Size(760, 20);
        this.mainProgress.TabIndex = 1;
        //
        // subProgress
        //
        this.subProgress.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.subProgress.Location = new System.Drawing.Point(12, 488);
        this.subProgress.Name = "subProgress";
        this.subProgress.Size = new System.Drawing.Size(760, 20);
        this.subProgress.TabIndex = 2;
        //
        // miscCheck1
        //
        this.miscCheck1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        this.miscCheck1.AutoSize = true;
        this.miscCheck1.Location = new System.Drawing.Point(12, 516);
        this.miscCheck1.Name = "miscCheck1";
        this.miscCheck1.TabIndex = 3;
        //
        // MigrationForm
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(784, 545);
        this.Controls.Add(this.resultGrid);
        this.Controls.Add(this.mainProgress);
        this.Controls.Add(this.subProgress);
        this.Controls.Add(this.miscCheck1);
        this.Name = "MigrationForm";
        ((System.ComponentModel.ISupportInitialize)(this.resultGrid)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Keeps one diagnostic line of SiteMigrator in the form's messages. Called from the worker
    /// thread, hence the lock.
    /// </summary>
    public void AddMessage(string line)
    {
        lock (this.syncLock)
        {
            if (this.messages == null)
                this.messages = new List<string>();
            this.messages.Add(line);
        }
    }

    /// <summary>
    /// Called by SiteMigrator on the worker thread when the run has finished: moves to the UI
    /// thread and marks the run as no longer running.
    /// </summary>
    public void MigrationFinished()
    {
        if (this.InvokeRequired)
        {
            this.Invoke(new CompletionHandler(this.MigrationFinished));
            return;
        }
        this.isRunning = false;
    }
}
