using System;
using System.Diagnostics;
using System.Windows.Forms;

/// <summary>
/// What the tabs share of the view: the tray icon, the session holder's name and a few helpers.
/// </summary>
internal static class ViewHelper
{
    private const int BALLOON_TIMEOUT = 5000;

    /// <summary>
    /// The program's tray icon, set by the start.
    /// </summary>
    public static NotifyIcon TrayIcon;

    /// <summary>
    /// Name of the application that holds the device session; empty while none is known.
    /// </summary>
    public static string SessionUsingAppName = string.Empty;

    public static void ShowBalloonTip(NotifyIcon icon, string title, string text, ToolTipIcon tipIcon)
    {
        icon.BalloonTipTitle = title;
        icon.BalloonTipText = text;
        icon.BalloonTipIcon = tipIcon;
        icon.ShowBalloonTip(BALLOON_TIMEOUT);
    }

    /// <summary>
    /// Hides every control in the collection; the caller then shows what applies. Enabled is left
    /// as it is.
    /// </summary>
    public static void HideItems(Control.ControlCollection controls)
    {
        foreach (Control control in controls)
        {
            control.Hide();
        }
    }

    /// <summary>
    /// Opens a file or folder with the desktop's opener. Mono's shell execute does not reach the
    /// opener (xdg-open) for a data file or a folder, so on Unix it is started by name.
    /// </summary>
    public static void OpenPath(string path)
    {
        if (Environment.OSVersion.Platform == PlatformID.Unix)
        {
            Process.Start("xdg-open", "\"" + path.Replace('\\', '/') + "\"");
            return;
        }
        Process.Start(path);
    }
}
