/*
 * Starts the program: wraps the command line in launch options, opens a file logger named
 * "Migration", then creates the main migration form, stores it in AppContext and runs its message
 * loop until it closes.
 */
using System.Collections.Generic;
using ZALib;
using System.DirectoryServices.AccountManagement;
using System.Windows.Forms;

internal sealed class SharedState
{
    private static LaunchOptions commandOptions;
    static ZALib.FileLogger FLog;

    static string TmpGacLogName = string.Empty;
    static string TmpBaseName = string.Empty;
    static string TmpWND = string.Empty;
    static string TmpWUID = string.Empty;
    static string TmpWPW = string.Empty;
    static string TmpWGlobalGac = string.Empty;
    static List<string> AFOut;

    /// <summary>
    /// Reads the launch options, opens the file logger and runs the main window.
    /// </summary>
    [System.STAThread]
    static void Main(string[] args)
    {
        commandOptions = new LaunchOptions(args);
        FLog = new ZALib.FileLogger("Migration");
        // Must run before the form creates any controls, or those controls render without visual
        // styles.
        Application.EnableVisualStyles();
        AppContext.mainForm = new MigrationForm();
        Application.Run(AppContext.mainForm);
    }
}
