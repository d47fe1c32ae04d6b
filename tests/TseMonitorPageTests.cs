using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalriZo;

public class TseMonitorPageTests
{
    /// <summary>
    /// Single throws when no button carries the refresh text, or when more than one does; hidden
    /// buttons count too, since Controls walks every control.
    /// </summary>
    private static Button RefreshButton(RunningMonitor monitor)
    {
        return monitor.Controls<Button>().Single(button => button.Text == TextResources.NG_Refresh());
    }

    /// <summary>
    /// PerformClick does nothing on a hidden or disabled button, so a test that clicks too early
    /// starts no query and then times out in WaitFor.
    /// </summary>
    private static void Refresh(RunningMonitor monitor)
    {
        RefreshButton(monitor).PerformClick();
    }

    [Fact]
    public void FirstQueryAndRefresh_ShowTheReplysMessagesInTheirColours()
    {
        // No click is needed for the first query: showing the window enables the status tab's
        // timer and the poll.
        using (RunningMonitor monitor = new RunningMonitor("healthy.json"))
        {
            monitor.WaitFor(() => monitor.Shows(TextResources.MSG_CERTIFICATE_OK()));
            Assert.Equal(Color.Green, monitor.Label(TextResources.MSG_CERTIFICATE_OK()).ForeColor);
            Assert.True(monitor.Shows(TextResources.NG_OUTPUT()));
            DateTime received;
            Assert.Contains(monitor.Controls<Label>(), label => label.Visible
                && DateTime.TryParse(label.Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out received)
                && DateTime.Now - received < TimeSpan.FromMinutes(1));

            monitor.SetReply("few-signatures.json");
            Refresh(monitor);
            // This is asserted without pumping messages, so the click itself must make the text
            // visible.
            Assert.True(monitor.Shows(TextResources.MSG_ACQUIREING()));
            // few-signatures.json is expected to give the message "Few signatures left on the TSE:
            // 42000".
            string fewLeft = TextResources.MSG_FEW_SIGNATURES_LEFT() + 42000;
            monitor.WaitFor(() => monitor.Shows(fewLeft));
            Assert.Equal(Color.Orange, monitor.Label(fewLeft).ForeColor);
            Assert.Equal(Color.Orange, monitor.Label(TextResources.MSG_HEALTH_WARNING()).ForeColor);
        }
    }

    [Fact]
    public void SmartInfoCheckbox_ShowsAndHidesEveryDetail()
    {
        using (RunningMonitor monitor = new RunningMonitor("healthy.json"))
        {
            monitor.WaitFor(() => monitor.Shows(TextResources.NG_OUTPUT()));
            Panel details = (Panel)monitor.Label(TextResources.NG_Details()).Parent;
            Assert.False(details.Visible);

            monitor.SmartInfo.Checked = true;
            Assert.True(details.Visible);
            // healthy.json must give exactly three visible PASS fields in the panel.
            Assert.Equal(3, details.Controls.Cast<Control>().Count(control => control.Text == "PASS" && control.Visible));
            // Every public property of TseInformation, both its name and its value's ToString,
            // must be visible somewhere in the window, so a new property in the reply class fails
            // this test until the view shows it.
            TSEInfo.TseInformation reply = JsonConvert.DeserializeObject<TSEInfo>(File.ReadAllText(monitor.ReplyFile)).output.tseInformation;
            foreach (PropertyInfo field in typeof(TSEInfo.TseInformation).GetProperties())
            {
                Assert.True(monitor.Shows(field.Name), field.Name);
                Assert.True(monitor.Shows(field.GetValue(reply).ToString()), field.Name);
            }

            monitor.SmartInfo.Checked = false;
            Assert.False(details.Visible);
        }
    }

    [Fact]
    public void Output_WritesTheLastReplyToTheTempFolder()
    {
        string output = Path.Combine(Path.GetTempPath(), "LastJsonInfo.json");
        // Deleting the file first stops one left by an earlier run from passing the comparison.
        File.Delete(output);
        using (RunningMonitor monitor = new RunningMonitor("healthy.json"))
        {
            monitor.WaitFor(() => monitor.Shows(TextResources.NG_OUTPUT()));
            monitor.Controls<Button>().Single(button => button.Text == TextResources.NG_OUTPUT()).PerformClick();
            // DeepEquals compares parsed JSON, so the written file may differ from the reply in
            // whitespace and formatting.
            Assert.True(JToken.DeepEquals(JToken.Parse(File.ReadAllText(monitor.ReplyFile)), JToken.Parse(File.ReadAllText(output))));
        }
    }

    [Fact]
    public void WithoutTheService_ShowsNotFoundAndClearsTheIndicator()
    {
        using (RunningMonitor monitor = new RunningMonitor("healthy.json", false))
        {
            // The mode is set to USB first because SetIsTSEPresent raises nothing for an unchanged
            // mode; the later None check then proves the tab cleared it.
            ConnectionMonitor.GetInstance().SetIsTSEPresent(ConnectionMonitor.IndicatorMode.USB);
            monitor.WaitFor(() => monitor.Shows(TextResources.MSG_NOT_FINDTSE()));
            Assert.Equal(ConnectionMonitor.IndicatorMode.None, ConnectionMonitor.GetInstance().getConnectionStatus());
            Assert.False(monitor.Shows(TextResources.NG_OUTPUT()));
        }
    }

    [Fact]
    public void FailedReply_MarksAQueryDueThatThePollMakes()
    {
        using (RunningMonitor monitor = new RunningMonitor("healthy.json"))
        {
            // The file now answers with failure, and the test expects the refresh button to come
            // back enabled and the query-due flag raised.
            monitor.SetReply("healthy.json", "\"result\": \"success\"", "\"result\": \"failure\"");
            Button refresh = RefreshButton(monitor);
            monitor.WaitFor(() => refresh.Visible && refresh.Enabled);
            Assert.True(monitor.StatusTab.IsEnabled());
            Assert.False(monitor.Shows(TextResources.NG_OUTPUT()));

            // No click follows, so the success can only come from the poll turning the raised flag
            // into a new query.
            monitor.SetReply("healthy.json");
            monitor.WaitFor(() => monitor.Shows(TextResources.MSG_CERTIFICATE_OK()));
        }
    }

    [Fact]
    public void MissingReply_DropsTheLastOneAndEnablesRefresh()
    {
        using (RunningMonitor monitor = new RunningMonitor("healthy.json"))
        {
            monitor.WaitFor(() => monitor.Shows(TextResources.NG_OUTPUT()));
            // Without its braces the reply is no JSON, so the exchange gives none.
            monitor.SetReply("healthy.json", "{", "");
            Refresh(monitor);
            Button refresh = RefreshButton(monitor);
            monitor.WaitFor(() => refresh.Visible && refresh.Enabled);
            Assert.False(monitor.Shows(TextResources.NG_OUTPUT()));
        }
    }

    /// <summary>
    /// Each row holds text in healthy.json, its replacement, the expected message and the expected
    /// balloon icon.
    /// </summary>
    public static IEnumerable<object[]> Balloons()
    {
        yield return new object[] { "\"remainingSignatures\": 19987655", "\"remainingSignatures\": 42000", TextResources.MSG_FEW_SIGNATURES_LEFT() + 42000, ToolTipIcon.Warning };
        yield return new object[] { "2031-06-30T00:00:00", "2020-01-01T00:00:00", TextResources.MSG_CERTIFICATE_EXPIRED(), ToolTipIcon.Error };
    }

    [Theory]
    [MemberData(nameof(Balloons))]
    public void AlertOrFatalStatus_RaisesATrayBalloon(string oldText, string newText, string message, ToolTipIcon icon)
    {
        using (RunningMonitor monitor = new RunningMonitor("healthy.json"))
        {
            monitor.SetReply("healthy.json", oldText, newText);
            monitor.WaitFor(() => monitor.Shows(message));
            Assert.Equal(message, ViewHelper.TrayIcon.BalloonTipText);
            Assert.Equal(icon, ViewHelper.TrayIcon.BalloonTipIcon);
        }
    }

    [Fact]
    public void HourlyTimer_LeadsToANewQuery()
    {
        using (RunningMonitor monitor = new RunningMonitor("healthy.json"))
        {
            monitor.WaitFor(() => monitor.Shows(TextResources.MSG_CERTIFICATE_OK()));
            // The private field is read by name; if it is renamed, GetField returns null and the
            // test fails with a null reference.
            System.Timers.Timer hourly = (System.Timers.Timer)typeof(TseMonitorPage)
                .GetField("m_jsonReceiveTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(monitor.StatusTab);
            Assert.True(hourly.Enabled);
            Assert.Equal(60 * 60 * 1000, hourly.Interval);

            monitor.SetReply("few-signatures.json");
            // With AutoReset false and an interval of 1 ms, the hourly timer fires once almost at
            // once instead of after an hour.
            hourly.AutoReset = false;
            hourly.Interval = 1;
            monitor.WaitFor(() => monitor.Shows(TextResources.MSG_FEW_SIGNATURES_LEFT() + 42000));
        }
    }

    [Fact]
    public void ModelName_SetsTheConnectionIndicator()
    {
        using (RunningMonitor monitor = new RunningMonitor("few-signatures.json"))
        {
            // few-signatures.json is expected to set USD and healthy.json USB, so the second wait
            // shows the indicator changing on refresh.
            monitor.WaitFor(() => ConnectionMonitor.GetInstance().getConnectionStatus() == ConnectionMonitor.IndicatorMode.USD);

            monitor.SetReply("healthy.json");
            Refresh(monitor);
            monitor.WaitFor(() => ConnectionMonitor.GetInstance().getConnectionStatus() == ConnectionMonitor.IndicatorMode.USB);
        }
    }
}
