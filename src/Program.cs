using System;
using System.Drawing;
using System.Windows.Forms;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.Run(new MonitorWindow());
    }
}

/// <summary>
/// The main window: the status tab and the version tab, the tray icon, and the poll that turns
/// the status tab's "query due" flag into a new query.
/// </summary>
internal sealed class MonitorWindow : Form
{
    private const int POLL_INTERVAL = 1000;

    private TseMonitorPage m_tseTab = new TseMonitorPage();
    private VersionInfoTab m_versionTab = new VersionInfoTab();
    private Timer m_pollTimer = new Timer();

    public MonitorWindow()
    {
        Text = "TSE Monitor";
        ClientSize = new Size(760, 640);

        TabControl tabs = new TabControl();
        tabs.Dock = DockStyle.Fill;
        m_tseTab.Text = "TSE Status";
        // The detail panel is taller than the window.
        m_tseTab.AutoScroll = true;
        m_versionTab.Text = "Version";
        tabs.TabPages.Add(m_tseTab);
        tabs.TabPages.Add(m_versionTab);
        Controls.Add(tabs);

        ViewHelper.TrayIcon = new NotifyIcon();
        ViewHelper.TrayIcon.Icon = SystemIcons.Application;
        ViewHelper.TrayIcon.Text = Text;
        ViewHelper.TrayIcon.Visible = true;

        m_pollTimer.Interval = POLL_INTERVAL;
        m_pollTimer.Tick += PollTick;
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        // The tab has its final size only now, and BuildLayout reads it.
        m_versionTab.BuildLayout();
        m_tseTab.SetTimerEnabled(true);
        m_pollTimer.Start();
    }

    // The hourly tick and failed replies set the flag; a new query starts here.
    private void PollTick(object sender, EventArgs e)
    {
        if (m_tseTab.IsEnabled())
        {
            m_tseTab.IsEnabled(false);
            m_tseTab.UpdateView(true);
        }
    }
}
