/*
 * Logon dialog whose user, password, domain and server boxes and remember checkbox are public so a
 * MigrationForm can read them. It also declares the Windows LogonUser and CloseHandle imports.
 * AppContext keeps one static reference to the main MigrationForm.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZALib;

public sealed partial class LogonForm : Form
{
    private FileLogger logger;
    public MigrationForm parentForm;
    private System.ComponentModel.IContainer components = null;
    private Label label1;
    private Label label2;
    private Label label3;
    private Button button1;
    private Button button2;
    private Label label4;
    public TextBox userBox;
    public TextBox passwordBox;
    public TextBox domainBox;
    public TextBox serverBox;
    public CheckBox rememberCheck;

    public LogonForm(FileLogger flog)
    {
        this.InitializeComponent();
        // The logger is stored only after the controls are built.
        this.logger = flog;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null)) this.components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Returns false on failure, and because SetLastError is set, the Win32 error can be read with
    /// Marshal.GetLastWin32Error; a token written to phToken is a handle to pass to CloseHandle.
    /// </summary>
    [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    public static extern bool LogonUser(
        string lpszUsername,
        string lpszDomain,
        string lpszPassword,
        int dwLogonType,
        int dwLogonProvider,
        ref IntPtr phToken
        );

    [DllImport("kernel32.dll", CharSet=CharSet.Auto)]
    public static extern bool CloseHandle(IntPtr handle);
}

internal static class AppContext
{
    /// <summary>
    /// Null until some code assigns it, so readers must not assume it is set.
    /// </summary>
    public static MigrationForm mainForm;

    static AppContext()
    {
    }
}
