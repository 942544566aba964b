/*
 * Holds the state of a Windows Forms window that runs a migration task: log writers, counters,
 * result lists, task flags and the many controls it hosts. Field initializers set text, paging and
 * file-number defaults before the constructor calls InitializeComponent, which builds the
 * controls. Many lists, flags and controls are public, so other classes can read options such as
 * the checkboxes and combo boxes, or fill the lists, directly. Dispose releases the components
 * container and then hands off to the base form. The private delegate types at the end give
 * signatures for passing text, progress, control and completion updates to the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using iemtlib;
using ZALib;

public sealed partial class MigrationForm : Form
{
    /// <summary>
    /// The FileLogger fields here and below have no initializer, so each is null until assigned,
    /// and a write through one before that throws NullReferenceException.
    /// </summary>
    private FileLogger errLog;
    /// <summary>
    /// Null until assigned, unlike pendingMessages further down, so appending to it before it is
    /// created throws.
    /// </summary>
    private System.Text.StringBuilder ErrSummary;
    private FileLogger exportLogger;
    private FileLogger exportLogger_stafflist;
    private SiteMigrator siteMigrator;
    /// <summary>
    /// Public and without an initializer, so it is null until some code assigns a list;
    /// pendingMessages is the list that is created at once.
    /// </summary>
    public List<string> messages;
    /// <summary>
    /// Null until assigned, so code that reads it must not assume an empty list.
    /// </summary>
    private List<StateResultObject> expiredUserList;
    /// <summary>
    /// These counters start at zero, the default for fields; as long values they hold counts up to
    /// 9,223,372,036,854,775,807, far past the int limit of 2,147,483,647.
    /// </summary>
    private long files;
    private long folders;
    private long genFilesNow;
    private long iis_auth;
    private long iis_site;
    private long iis_vd;
    private long iis_vdApp;
    /// <summary>
    /// A second StringBuilder that is null until assigned, kept apart from ErrSummary.
    /// </summary>
    private System.Text.StringBuilder iis7p_errors;
    /// <summary>
    /// These public lists are null until assigned; since other classes can reach them directly, any
    /// of them may replace or fill them.
    /// </summary>
    public List<CertItemFile> certItems;
    public List<GaPrincipalInfo> principalsAdded;
    public List<GaPrincipalInfo> principalsRemoved;
    public List<UsersInGroup> groupMembers;
    public IIsGaDataParse gaDataParser;
    /// <summary>
    /// Four separate comparer fields, each null until assigned.
    /// </summary>
    private ListViewItemComparer sorter1;
    private ListViewItemComparer sorter2;
    private ListViewItemComparer sorter3;
    private ListViewItemComparer sorter4;
    /// <summary>
    /// Both flags start false; being plain public fields, any class holding the form can set or
    /// read them.
    /// </summary>
    public bool isRunning;
    public bool isCancelled;
    /// <summary>
    /// Null until assigned, like the other public lists.
    /// </summary>
    public List<MigrateUserItem> migrateItems;
    public ConnectToUserInfo connectInfo;
    public bool isConnected;
    /// <summary>
    /// The three CounterResource fields are null until assigned.
    /// </summary>
    public CounterResource sourceCounter;
    public CounterResource targetCounter;
    public CounterResource totalCounter;
    /// <summary>
    /// These ints start at zero, the default for fields.
    /// </summary>
    private int serverType;
    private int taskMode;
    private int taskStep;
    private FileLogger migradeLogger;
    private LicenseClient licenseClient;
    private RsaCounterClient counterClient;
    /// <summary>
    /// The container that Dispose releases; it can stay null, which is why Dispose checks it before
    /// use.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// From here through bottomBox3 the fields hold the form's menus, tabs, lists, grids and input
    /// controls; those marked public can be read or changed by other classes.
    /// </summary>
    private MenuStrip menuStrip1;
    private ToolStripMenuItem toolStripMenuItem1;
    private ToolStripMenuItem toolStripMenuItem2;
    private ToolStripMenuItem toolStripMenuItem3;
    private ToolStripMenuItem toolStripMenuItem4;
    private StatusStrip statusStrip1;
    private Panel panel1;
    private Button button1;
    private SplitContainer splitContainer1;
    private TextBox textBox1;
    private TabControl tabControl1;
    private TabPage tabPage1;
    private TabPage tabPage2;
    private GroupBox groupBox1;
    private RadioButton radioButton1;
    private RadioButton radioButton2;
    private Label label1;
    private Button button2;
    private Button button3;
    private TextBox textBox2;
    private Label label2;
    private TextBox textBox3;
    private OpenFileDialog openFileDialog1;
    /// <summary>
    /// Public so that other classes can write status text; a cross-thread change to a WinForms
    /// control has to go through Invoke on the UI thread.
    /// </summary>
    public ToolStripStatusLabel statusLabelLeft;
    public ToolStripStatusLabel statusLabelRight;
    private Label label3;
    private TabControl tabControl2;
    private TabPage tabPage3;
    private GroupBox groupBox2;
    private TabPage tabPage4;
    private GroupBox groupBox3;
    public TextBox domainBox;
    private Label label4;
    public RadioButton includeAllRadio;
    public RadioButton includeSelectedRadio;
    public TextBox filterBox;
    private Label label5;
    public CheckBox overwriteCheck;
    public CheckBox verifyCheck;
    public CheckBox logCheck;
    private LinkLabel linkLabel1;
    private Label label6;
    private Label label7;
    public CheckBox dryRunCheck;
    private TabPage tabPage5;
    private RadioButton radioButton3;
    private TabPage tabPage6;
    public CheckBox auditCheck;
    private GroupBox groupBox4;
    public TextBox auditBox;
    private Label label8;
    public RadioButton readOnlyRadio;
    public RadioButton readWriteRadio;
    public CheckBox notifyCheck;
    public CheckBox compressCheck;
    private TabPage tabPage7;
    private GroupBox groupBox5;
    private Button button4;
    private TextBox textBox4;
    private Label label9;
    private GroupBox groupBox6;
    /// <summary>
    /// Public combo boxes, so other classes can read the chosen source and target entries directly.
    /// </summary>
    public ComboBox targetCombo;
    private Label label10;
    public ComboBox sourceCombo;
    private Label label11;
    private TabPage tabPage8;
    private Button button5;
    private ColumnHeader columnHeader1;
    private ColumnHeader columnHeader2;
    private ColumnHeader columnHeader3;
    private ColumnHeader columnHeader4;
    private ColumnHeader columnHeader5;
    private ColumnHeader columnHeader6;
    private ComboBox comboBox1;
    private Label label12;
    private Button button6;
    private Button button7;
    private Button button8;
    private TextBox textBox5;
    private Label label13;
    private Label label14;
    private ColumnHeader columnHeader7;
    private ColumnHeader columnHeader8;
    private ColumnHeader columnHeader9;
    private ColumnHeader columnHeader10;
    private ColumnHeader columnHeader11;
    private ColumnHeader columnHeader12;
    private Label label15;
    private TabPage tabPage9;
    private Button button9;
    private ColumnHeader columnHeader13;
    private ColumnHeader columnHeader14;
    private ColumnHeader columnHeader15;
    private ComboBox comboBox2;
    private Label label16;
    private Button button10;
    private Button button11;
    private Button button12;
    private TextBox textBox6;
    private Label label17;
    private ListView listView1;
    private ColumnHeader columnHeader16;
    private ColumnHeader columnHeader17;
    private ColumnHeader columnHeader18;
    private Label label18;
    private TabPage tabPage10;
    private Panel panel2;
    private Label label19;
    private Label label20;
    private Button button13;
    private ColumnHeader columnHeader19;
    private ColumnHeader columnHeader20;
    private ColumnHeader columnHeader21;
    private ComboBox comboBox3;
    private Label label21;
    private Button button14;
    private Button button15;
    private Button button16;
    private TextBox textBox7;
    private Label label22;
    private ListView listView2;
    private ColumnHeader columnHeader22;
    private ColumnHeader columnHeader23;
    private ColumnHeader columnHeader24;
    private Label label23;
    private TabPage tabPage11;
    private Button button17;
    private ColumnHeader columnHeader25;
    private ColumnHeader columnHeader26;
    private ColumnHeader columnHeader27;
    private ColumnHeader columnHeader28;
    private Label label24;
    private Button button18;
    private Button button19;
    private Button button20;
    private Label label25;
    private ListView listView3;
    private ColumnHeader columnHeader29;
    private ColumnHeader columnHeader30;
    private ColumnHeader columnHeader31;
    private ColumnHeader columnHeader32;
    private Label label26;
    private TabPage tabPage12;
    private ListBox listBox1;
    private TextBox textBox8;
    private Label label27;
    private Button button21;
    private Button button22;
    private Button button23;
    private Button button24;
    private Label label28;
    private CheckedListBox checkedListBox1;
    private Label label29;
    private Label label30;
    private Label label31;
    private TabPage tabPage13;
    private Label label32;
    /// <summary>
    /// Public progress controls; a ProgressBar throws ArgumentOutOfRangeException for a Value
    /// outside its Minimum to Maximum range, so any caller that sets one must keep within that
    /// range.
    /// </summary>
    public Label progressText;
    public ProgressBar mainProgress;
    public Button cancelButton;
    public ProgressBar subProgress;
    public DataGridView resultGrid;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
    private Label label33;
    private GroupBox groupBox7;
    public CheckBox optionCheck1;
    public CheckBox optionCheck2;
    public CheckBox optionCheck3;
    public CheckBox optionCheck4;
    private GroupBox groupBox8;
    private Button button25;
    public TextBox extraBox;
    private Panel panel3;
    private Panel panel4;
    public CheckBox extraCheck;
    private Panel panel5;
    public CheckBox extraCheck2;
    public CheckBox extraCheck3;
    private Panel panel6;
    private Panel panel7;
    private Panel panel8;
    private Panel panel9;
    public CheckBox extraCheck4;
    private ColumnHeader columnHeader33;
    private Label label34;
    private RadioButton radioButton4;
    private Label label35;
    public ComboBox detailCombo;
    private TextBox textBox9;
    private Label label36;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
    private TreeView treeView1;
    private ColumnHeader columnHeader34;
    private ColumnHeader columnHeader35;
    private Label label37;
    private ColumnHeader columnHeader36;
    private ColumnHeader columnHeader37;
    private ColumnHeader columnHeader38;
    private Label label38;
    private Label label39;
    private Label label40;
    private Label label41;
    private Label label42;
    private Label label43;
    private Label label44;
    private Label label45;
    private Label label46;
    private Label label47;
    private Label label48;
    private Label label49;
    public DataGridView dataGrid;
    public CheckBox dataCheck1;
    public CheckBox dataCheck2;
    public CheckBox dataCheck3;
    public CheckBox dataCheck4;
    public CheckBox dataCheck5;
    public CheckBox dataCheck6;
    public RadioButton dataRadio;
    public CheckBox dataCheck7;
    public CheckBox dataCheck8;
    public CheckBox dataCheck9;
    public TextBox dataBox;
    public DataGridView dataGrid2;
    public RadioButton dataRadio2;
    public ListView listA;
    public ListView listB;
    public ListView listC;
    public ListView listD;
    public TreeView treeView2;
    public Button actionButton1;
    public Button actionButton2;
    public CheckBox actionCheck1;
    public CheckBox actionCheck2;
    public CheckBox actionCheck3;
    private ToolStripStatusLabel toolStripStatusLabel1;
    public ListView listE;
    private ToolStripStatusLabel toolStripStatusLabel2;
    private TabPage tabPage14;
    public CheckBox miscCheck1;
    public CheckBox miscCheck2;
    private TabPage tabPage15;
    private Label label50;
    private Button button26;
    private Button button27;
    /// <summary>
    /// Public, so rows can be added from outside the form, again through the UI thread.
    /// </summary>
    public DataGridView historyGrid;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn11;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn12;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn13;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn14;
    private Label label51;
    private Label label52;
    private GroupBox groupBox9;
    private GroupBox groupBox10;
    private DataGridView dataGridView1;
    private Label label53;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn15;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn16;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn17;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn18;
    private ToolStripMenuItem toolStripMenuItem5;
    private ToolStripSeparator toolStripSeparator1;
    private ImageList imageList1;
    private ToolStripMenuItem toolStripMenuItem6;
    private ToolStripSeparator toolStripSeparator2;
    public CheckBox menuCheck;
    private ToolStripMenuItem toolStripMenuItem7;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripMenuItem toolStripMenuItem8;
    private Panel panel10;
    private Label label54;
    private Label label55;
    private Button button28;
    private TextBox textBox10;
    private Label label56;
    public CheckBox bottomCheck;
    public TextBox bottomBox2;
    public TextBox bottomBox3;
    /// <summary>
    /// These initializers run before the constructor body, so every field below is set before
    /// InitializeComponent runs.
    /// </summary>
    private string migTaskErrorLog = string.Empty;
    /// <summary>
    /// Resolved through ResourceStrings when the form is built, so the string table is first read
    /// while the form is created.
    /// </summary>
    private string migTaskDetailsToDiagLog = ResourceStrings.ResolveString(-1686464934);
    /// <summary>
    /// A shared lock object for work that touches the form's state from more than one thread.
    /// </summary>
    private object syncLock = new object();
    /// <summary>
    /// Starts as an empty string rather than null, so string operations on it need no null check.
    /// </summary>
    private string strNdrToUserLogMsg = string.Empty;
    /// <summary>
    /// Created up front so that adding to it never meets a null list.
    /// </summary>
    public List<string> pendingMessages = new List<string>();
    /// <summary>
    /// Empty until assigned, like the other string fields set to string.Empty.
    /// </summary>
    private string UserStoreGuid = string.Empty;
    /// <summary>
    /// Starts at 2391; being private, only this class can change it.
    /// </summary>
    private int importFileNumber = 2391;
    /// <summary>
    /// Empty until assigned, so code that uses it as a path has to check for the empty case first.
    /// </summary>
    private string exportSaveLocation = string.Empty;
    /// <summary>
    /// The default is 550 until changed, and it is public so other code may alter it.
    /// </summary>
    public int pageSize = 550;
    /// <summary>
    /// Starts with no admin flags set.
    /// </summary>
    public int adminFlags = UserExclude.FLAG_ADMIN_NONE;
    /// <summary>
    /// Public and empty by default, so other classes can set it directly.
    /// </summary>
    public string adminPassword = string.Empty;
    /// <summary>
    /// Starts at 4578, a different starting value from importFileNumber.
    /// </summary>
    private int exportFileNumber = 4578;
    /// <summary>
    /// These two strings start empty, while originDefaultAD below gets its value from
    /// ResourceStrings.
    /// </summary>
    private string originActiveDS = string.Empty;
    private string originRootDSE = string.Empty;
    /// <summary>
    /// Resolved once for each form instance, and later calls are served from the ResourceStrings
    /// cache.
    /// </summary>
    private string originDefaultAD = ResourceStrings.ResolveString(-1686463388);
    /// <summary>
    /// A private int set to 2 at creation.
    /// </summary>
    private int SiteMigrate = 2;

    /// <summary>
    /// If either ResourceStrings lookup in a field initializer throws, the exception leaves this
    /// constructor and no form is created.
    /// </summary>
    public MigrationForm()
    {
        // Controls must exist before any handler or public control field is used.
        this.InitializeComponent();
    }

    /// <summary>
    /// disposing is true when called through Dispose() and false when called from a finalizer;
    /// managed objects such as the components container are released only in the true case, since
    /// during finalization they may already be gone, while base.Dispose runs in both cases so the
    /// form can release its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Both conditions are needed: a finalizer call must not touch components, and a container
        // that was never created cannot be disposed.
        if (disposing && (this.components != null)) //if component(s) contain objects, we release all declared objects
            this.components.Dispose();
        
        //GC will clear the rest
        base.Dispose(disposing);
    }

    #region delegate helpers

    /// <summary>
    /// These delegate types let worker threads hand status, progress and completion updates to the
    /// UI thread through Invoke.
    /// </summary>
    private delegate void StatusUpdateHandler(string value);
    /// <summary>
    /// Takes the control to change and an object array of values, so one delegate type can carry
    /// updates for different kinds of controls.
    /// </summary>
    private delegate void ControlUpdateHandler(Control c, object[] returnvalue);
    /// <summary>
    /// Carries a single int; if a handler sets mainProgress or subProgress with it, the value must
    /// stay inside the bar's range or the setter throws.
    /// </summary>
    private delegate void ProgressHandler(int value);
    /// <summary>
    /// The handler gets the current item, the total and a text for an item-level progress display.
    /// </summary>
    private delegate void ItemProgressHandler(int current, int total, string str);
    /// <summary>
    /// Takes no arguments, so any result that a completion step needs has to be read from the
    /// form's fields, such as the lists or flags above.
    /// </summary>
    private delegate void CompletionHandler();
    #endregion
}
