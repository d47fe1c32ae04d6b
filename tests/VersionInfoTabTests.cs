/*
 * Tests drive a RunningMonitor through its version tab, checking the version table, the status
 * label colour, the log-folder button and the power pictures. Several tests write an uninstall
 * registry entry under LocalMachine carrying the printer display name and a version, and remove it
 * in finally blocks. SelectVersionTab has to run before tab controls are inspected, because it
 * waits for the status tab to become disabled. Changes made on worker threads are checked
 * afterwards through the monitor's Shows and Label helpers.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

public class VersionInfoTabTests
{
    private const string CONSOLE_ENTRY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\TseMonitorTestConsole";

    private static void InstallConsole(string version)
    {
        using (RegistryKey entry = Registry.LocalMachine.CreateSubKey(CONSOLE_ENTRY))
        {
            entry.SetValue("DisplayName", ProductLookup.MIVOLIX_PRINTER_NAME);
            entry.SetValue("DisplayVersion", version);
        }
    }

    private static void UninstallConsole()
    {
        // Passing false means no exception if the key is already gone, so cleanup still succeeds
        // when InstallConsole never ran or failed.
        Registry.LocalMachine.DeleteSubKeyTree(CONSOLE_ENTRY, false);
    }

    private static void SelectVersionTab(RunningMonitor monitor)
    {
        // Once the first poll has been made, the layout is built and the status tab is done.
        monitor.WaitFor(() => !monitor.StatusTab.IsEnabled());
        ((TabControl)monitor.VersionTab.Parent).SelectedTab = monitor.VersionTab;
    }

    [Fact]
    public void VersionTable_ShowsTheConsoleEntryTheProgramAndEachLibrary()
    {
        string library = Path.Combine(RunningMonitor.TestDir, LibFileName.FFI_DLL_FILE);
        File.Copy(Path.Combine(RunningMonitor.TestDir, "Newtonsoft.Json.dll"), library, true);
        InstallConsole("2.4.1");
        try
        {
            using (RunningMonitor monitor = new RunningMonitor("healthy.json", false))
            {
                SelectVersionTab(monitor);
                DataGridView table = monitor.Controls<DataGridView>().Single();
                // Rows are expected in the order console entry, program, library, and a fourth row
                // that is still initializing.
                Assert.Equal("2.4.1", table[1, 0].Value);
                Assert.Equal(Application.ProductVersion, table[1, 1].Value);
                Assert.Equal(FileVersionInfo.GetVersionInfo(library).ProductVersion, table[1, 2].Value);
                Assert.Equal(TextResources.initializing(), table[1, 3].Value);
            }
        }
        finally
        {
            File.Delete(library);
            UninstallConsole();
        }
    }

    [Fact]
    public void SetStatus_FromAnotherThread_ShowsTheMessageInTheConsoleColour()
    {
        InstallConsole("2.4.1");
        try
        {
            using (RunningMonitor monitor = new RunningMonitor("healthy.json", false))
            {
                SelectVersionTab(monitor);
                // The status is set from a worker thread. With the console entry installed, the
                // label is expected in green.
                monitor.OnWorkerThread(() => monitor.VersionTab.SetStatus("Console running"));
                Assert.True(monitor.Shows("Console running"));
                Assert.Equal(Color.Green, monitor.Label("Console running").ForeColor);
            }
        }
        finally
        {
            UninstallConsole();
        }
    }

    [Fact]
    public void WithoutTheConsole_VersionIsInitializingAndAnEarlyStatusShowsInRed()
    {
        using (RunningMonitor monitor = new RunningMonitor("healthy.json", false, false))
        {
            // SetStatus runs before the window is shown, so a status set that early must still
            // appear, in red because no console entry exists.
            monitor.VersionTab.SetStatus("Console missing");
            monitor.Window.Show();
            SelectVersionTab(monitor);
            Assert.Equal(TextResources.initializing(), monitor.Controls<DataGridView>().Single()[1, 0].Value);
            Assert.True(monitor.Shows("Console missing"));
            Assert.Equal(Color.Red, monitor.Label("Console missing").ForeColor);
        }
    }

    [Fact]
    public void LogFolderButton_LogsAndOpensTheResolvedFolder()
    {
        // A random temp folder stands in for USERPROFILE so that log files land somewhere
        // isolated. The old value is restored and the folder deleted recursively in finally.
        string profile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string oldProfile = Environment.GetEnvironmentVariable(EnvNameFixed.USERPROFILE);
        Environment.SetEnvironmentVariable(EnvNameFixed.USERPROFILE, profile);
        try
        {
            using (RunningMonitor monitor = new RunningMonitor("healthy.json", false))
            {
                SelectVersionTab(monitor);
                monitor.Controls<Button>().Single(button => button.Text == TextResources.openLogFolderButtonLabel()).PerformClick();
            }
            // This runs after the monitor is disposed. The configured path still holds the profile
            // placeholder, so it is resolved by hand, and exactly one log file is expected.
            string configured = AppConfig.GetConfig().LogIni.LogDirectoryPath;
            string log = Directory.GetFiles(configured.Replace(LogFixed.LOG_INI_ENV_USERPROFILE, profile)).Single();
            // The log line holds the unresolved configured path, not the expanded one.
            Assert.Contains(TextResources.openLogFolder() + configured, File.ReadAllText(log));
        }
        finally
        {
            Environment.SetEnvironmentVariable(EnvNameFixed.USERPROFILE, oldProfile);
            Directory.Delete(profile, true);
        }
    }

    [Fact]
    public void PowerPicture_FollowsConnectionEventsFromAnyThread()
    {
        using (RunningMonitor monitor = new RunningMonitor("healthy.json", false))
        {
            SelectVersionTab(monitor);
            PictureBox[] pictures = monitor.VersionTab.Controls.OfType<PictureBox>().ToArray();
            // None comes last, so both pictures are checked hidden at the end. For each mode,
            // pictures[0] must be visible only for USB and pictures[1] only for USD.
            foreach (ConnectionMonitor.IndicatorMode mode in new[] { ConnectionMonitor.IndicatorMode.USB, ConnectionMonitor.IndicatorMode.USD, ConnectionMonitor.IndicatorMode.None })
            {
                monitor.OnWorkerThread(() => ConnectionMonitor.GetInstance().SetIsTSEPresent(mode));
                Assert.Equal(mode == ConnectionMonitor.IndicatorMode.USB, pictures[0].Visible);
                Assert.Equal(mode == ConnectionMonitor.IndicatorMode.USD, pictures[1].Visible);
            }
        }
    }
}
