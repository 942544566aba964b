using System.Collections.Generic;
using ZALib;
using System.DirectoryServices.AccountManagement;

internal sealed class SharedState
{
    private static LaunchOptions commandOptions;
    static ZALib.FileLogger FLog;

    /// <summary>
    /// Temporary names start empty rather than null.
    /// </summary>
    static string TmpGacLogName = string.Empty;
    static string TmpBaseName = string.Empty;
    static string TmpWND = string.Empty;
    static string TmpWUID = string.Empty;
    static string TmpWPW = string.Empty;
    static string TmpWGlobalGac = string.Empty;
    /// <summary>
    /// Starts null; it must be assigned before use.
    /// </summary>
    static List<string> AFOut;
}
