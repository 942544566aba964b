/// <summary>Describes the command line options of this program.</summary>
internal sealed class LaunchOptions
{
    /// <summary>
    /// Keeps the caller's array itself, not a copy.
    /// </summary>
    private string[] arguments;

    /// <summary>
    /// Initializes a new instance of the <see cref="LaunchOptions" /> class.
    /// </summary>
    /// <param name="args">
    /// The command line arguments.
    /// </param>
    public LaunchOptions(string[] args)
    {
        arguments = args;
    }

    public bool Verbose;

    public bool Force;

    public bool Recursive;

    public bool DryRun;

    public bool Overwrite;

    /// <summary>
    /// Text options start empty rather than null, so callers can test them without a null check;
    /// the switches start false.
    /// </summary>
    public string Source = string.Empty;

    public string Target = string.Empty;

    public string Pattern = string.Empty;

    public string Label = string.Empty;
}
