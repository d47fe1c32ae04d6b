using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program as its start joins it: the SDK service stand-in on a free loopback port serving a
/// reply file, the settings pointed at that port, and the main window shown, its messages pumped
/// by WaitFor.
/// </summary>
internal sealed class RunningMonitor : IDisposable
{
    public static readonly string TestDir = Path.GetDirectoryName(typeof(RunningMonitor).Assembly.Location);

    public readonly string ReplyFile = Path.GetTempFileName();
    public readonly MonitorWindow Window;
    private readonly TseService m_Service;

    public RunningMonitor(string reply, bool serviceRunning = true, bool show = true)
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        AppConfig.GetConfig().m_Item.EPOSDeviceXMLPort = port.ToString();
        SetReply(reply);
        if (serviceRunning)
        {
            m_Service = new TseService(port, ReplyFile);
            m_Service.Start();
        }
        ConnectionMonitor.GetInstance().SetIsTSEPresent(ConnectionMonitor.IndicatorMode.None);
        Window = new MonitorWindow();
        if (show)
        {
            Window.Show();
        }
    }

    public TseMonitorPage StatusTab { get { return Controls<TseMonitorPage>().Single(); } }
    public VersionInfoTab VersionTab { get { return Controls<VersionInfoTab>().Single(); } }
    public CheckBox SmartInfo { get { return Controls<CheckBox>().Single(); } }

    /// <summary>
    /// Serves a reply file from stubs/replies, with one text replaced when given.
    /// </summary>
    public void SetReply(string name, string oldText = "", string newText = "")
    {
        string reply = File.ReadAllText(Path.Combine(TestDir, "replies", name));
        File.WriteAllText(ReplyFile, oldText == "" ? reply : reply.Replace(oldText, newText));
    }

    public IEnumerable<T> Controls<T>()
    {
        List<Control> all = new List<Control> { Window };
        for (int i = 0; i < all.Count; i++)
        {
            all.AddRange(all[i].Controls.Cast<Control>());
        }
        return all.OfType<T>();
    }

    public Label Label(string text)
    {
        return Controls<Label>().First(label => label.Text == text);
    }

    public bool Shows(string text)
    {
        return Controls<Control>().Any(control => control.Text == text && control.Visible);
    }

    public void WaitFor(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < 15000, "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Runs action on another thread while this one pumps the window's messages.
    /// </summary>
    public void OnWorkerThread(Action action)
    {
        Thread worker = new Thread(() => action());
        worker.Start();
        WaitFor(() => !worker.IsAlive);
    }

    public void Dispose()
    {
        // A query still running would call back into the disposed window.
        WaitFor(() => SmartInfo.Enabled);
        Window.Dispose();
        ViewHelper.TrayIcon.Dispose();
        if (m_Service != null)
        {
            m_Service.Stop();
        }
        File.Delete(ReplyFile);
    }
}
