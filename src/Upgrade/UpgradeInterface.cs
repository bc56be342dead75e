namespace PatchProgram.Upgrade
{
    /// <summary>
    /// Used to notify the main window that a log message needs to be shown
    /// </summary>
    public delegate void LogMessageGenerated(string message);

    /// <summary>
    /// Used to inform the UI that a progress bar requires updating
    /// </summary>
    public delegate void ProgressUpdated(string title, int progress);
}
