namespace EyeguardUninstallFlow.Models
{
    /// <summary>
    /// Why the uninstall window was opened.
    /// </summary>
    public enum UninstallReason
    {
        UserRequested
    }
}
