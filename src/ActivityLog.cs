using System;
using System.IO;

/// <summary>
/// The program's one log: timestamped lines appended to a file in the configured log folder.
/// Called from the UI thread, socket callbacks and the worker thread alike.
/// </summary>
internal sealed class ActivityLog
{
    private const string LOG_FILE_NAME = "TseMonitor.log";
    private static readonly string[] LEVEL_NAMES = { "", "ERROR", "WARNING", "DEBUG" };
    private static readonly ActivityLog s_Log = new ActivityLog();

    private readonly object m_Lock = new object();

    public static ActivityLog GetLog()
    {
        return s_Log;
    }

    /// <summary>
    /// level: 1 error, 2 warning, 3 debug.
    /// </summary>
    public void WriteLog(int level, string text)
    {
        string profile = Environment.GetEnvironmentVariable(EnvNameFixed.USERPROFILE);
        string folder = AppConfig.GetConfig().LogIni.LogDirectoryPath.Replace(LogFixed.LOG_INI_ENV_USERPROFILE, profile);
        string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + LEVEL_NAMES[level] + "] " + text + Environment.NewLine;
        lock (m_Lock)
        {
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, LOG_FILE_NAME), line);
        }
    }
}
