/*
 * Shows a tab that reports the state of a TSE device: a message when the device monitor reports a
 * problem, otherwise the time of the last reply, health and expiry verdicts and, on request, every
 * field of the reply. A Refresh click calls UpdateView(true), which starts a background thread
 * when the device monitor reports TSER_SESSION_SMARTREF. That thread queries the device through
 * TseSocketClient, then runs SetControlStatus, which parses the reply in SetSmartInformation and
 * marshals UpdateView(false) back to the UI thread to draw it. The field m_iRoutineStatus is
 * shared by both threads: it moves from RESTORE to EXECUTE when the thread starts, to END when the
 * reply is stored, and back to RESTORE on the next redraw, so no second query starts while one is
 * running. An hourly timer and a failed reply set the flag read through IsEnabled().
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using ZalriZo;
using Newtonsoft.Json;

/// <summary>
/// All controls are created once during construction and kept in fields; later code only shows,
/// hides and refills them and adds no new ones.
/// </summary>
internal sealed class TseMonitorPage : TabPage
{
    private const int LOG_ERR = 1;
    private const int LOG_DEBUG = 3;

    private ActivityLog m_Util = null;
    private DeviceMonitor m_TseManager = null;
    private ConnectionMonitor m_ConnectionMonitor = null;
    /// <summary>
    /// Mirrors the detail checkbox. UpdateView reads it to decide whether the status panel and the
    /// per-field labels are shown, and writes it back into the checkbox after hiding everything.
    /// </summary>
    private bool m_bDispDetailInfo = false;
    /// <summary>
    /// One row per public property of TSEInfo.TseInformation: [i][0] holds the property name and
    /// [i][1] its value from the latest reply. Rows are built in GetProperties order and UpdateView
    /// walks the same order, so index i refers to the same property in both places.
    /// </summary>
    private Label[][] m_labelInfoText;
    /// <summary>
    /// Starts as RESTORE, the enum's zero value. It is written by the worker thread in
    /// SetControlStatus and by UpdateView on the UI thread.
    /// </summary>
    private WorkState m_iRoutineStatus;
    private System.Timers.Timer m_jsonReceiveTimer;
    /// <summary>
    /// Raw reply text from the last query, or null after an exchange that returned none; the Output
    /// button writes it to a file.
    /// </summary>
    private string jsonDetails;
    /// <summary>
    /// Parsed form of the last reply. It is set to null when a query returns nothing, or when the
    /// device monitor reports a missing or unreachable device, so old values are not drawn.
    /// </summary>
    private TSEInfo jsonInfo;
    /// <summary>
    /// Set only when a reply with result "success" is parsed. It stays at default(DateTime) until
    /// then, which UpdateView checks.
    /// </summary>
    private DateTime m_dtLastJsonReceiveTime;
    /// <summary>
    /// Compared with ViewHelper.SessionUsingAppName so that a session held by this same process
    /// does not produce the "used by" message.
    /// </summary>
    private string m_sProcessName = Process.GetCurrentProcess().ProcessName;
    private Button m_btRefresh = new Button();
    private Button m_btOutput = new Button();
    private PictureBox m_pboxCertificateLifetime = new PictureBox();
    private PictureBox m_pboxTSE = new PictureBox();
    private Panel m_panelInfo = new Panel();
    private Panel m_panelStatus = new Panel();
    private Label m_labelFooter = new Label();
    private Label m_labelException = new Label();
    private Label m_labelDisplayErrorText = new Label();
    private CheckBox m_ckSmartInfo = new CheckBox();
    private Label m_labelStateMessage = new Label();
    private Label m_labelLastReceived = new Label();
    private Label m_labelJsonReceiveTime = new Label();
    private Label m_labelDetails = new Label();
    private Label m_labelTSEStatusText = new Label();
    private Label m_labelTSEStatusValue = new Label();
    private Label m_labelEraseLifetimeStatusText = new Label();
    private Label m_labelEraseLifetimeStatusValue = new Label();
    private Label m_labelSpareBlockStatusText = new Label();
    private Label m_labelSpareBlockStatusValue = new Label();
    private Label m_labelEachFields = new Label();
    /// <summary>
    /// CheckDevice fills its ResponseJson on the worker thread, and SetSmartInformation reads it
    /// afterwards on that same thread.
    /// </summary>
    private TseSocketClient m_TseClient = new TseSocketClient();
    /// <summary>
    /// Within this class it is only ever set to true: by the hourly timer and when a reply's result
    /// is not "success". It is read and can be changed through the two IsEnabled overloads.
    /// </summary>
    private bool m_bIsGetJson = true;

    /// <summary>
    /// RESTORE means idle, so a query may start; EXECUTE means the worker thread is running; END
    /// means the reply is stored and waits for the next UpdateView to return the state to RESTORE.
    /// </summary>
    private enum WorkState
    {
        RESTORE = 0,
        EXECUTE = 1,
        END = 2
    }

    /// <summary>
    /// Gets the shared log, device monitor and connection monitor objects, then builds the
    /// controls; nothing is queried until UpdateView runs.
    /// </summary>
    public TseMonitorPage()
        : base()
    {
        m_Util = ActivityLog.GetLog();
        m_TseManager = DeviceMonitor.GetInstance();
        m_ConnectionMonitor = ConnectionMonitor.GetInstance();

        InitializeTabSmartComponent();
    }

    /// <summary>
    /// Getter of m_bIsGetJson; the setter overload below is also called from the timer's thread
    /// pool thread.
    /// </summary>
    public bool IsEnabled()
    {
        return m_bIsGetJson;
    }

    public void IsEnabled(bool input)
    {
        m_bIsGetJson = input;
    }

    /// <summary>
    /// Lays the page out at fixed pixel positions, with row y values growing by 23 and names and
    /// values placed in separate columns. Data-dependent controls start hidden. Example: the
    /// receive-time label spans x 170–400, so Refresh sits at 400–505 and Output at 505–610 (each
    /// 420/4 = 105 wide), and both panels are 610 − 5 = 605 wide.
    /// </summary>
    private void InitializeTabSmartComponent()
    {
        int ypos = 0;
        const int LABEL_MARGIN = 5;
        const int COLUMN2_MARGIN = 10;
        const int COLUMN1_WIDTH = 170;
        const int COLUMN2_WIDTH = 160;
        const int COLUMN3_WIDTH = 420;
        const int ROW_HEIGHT = 14;
        BorderStyle BORDERSTYLE_NONE = BorderStyle.None;

        //label last data received
        m_labelLastReceived.Location = new Point(LABEL_MARGIN, ypos += 23);
        // The first row sits at y 23; its two labels and buttons are 28 pixels high (two rows of
        // 14).
        m_labelLastReceived.Text = TextResources.NG_LastReceived();
        m_labelLastReceived.Width = COLUMN2_WIDTH;
        m_labelLastReceived.Height = ROW_HEIGHT * 2;
        m_labelLastReceived.AutoSize = false;
        m_labelLastReceived.TextAlign = ContentAlignment.MiddleLeft;
        m_labelLastReceived.Font = new Font(m_labelLastReceived.Font, FontStyle.Bold);
        m_labelLastReceived.BorderStyle = BORDERSTYLE_NONE;
        m_labelLastReceived.Hide();
        this.Controls.Add(m_labelLastReceived);

        //label last data received value
        m_labelJsonReceiveTime.Location = new Point(COLUMN1_WIDTH, ypos);
        m_labelJsonReceiveTime.Width = 230;
        m_labelJsonReceiveTime.Height = ROW_HEIGHT * 2;
        m_labelJsonReceiveTime.TextAlign = ContentAlignment.MiddleLeft;
        m_labelJsonReceiveTime.BorderStyle = BORDERSTYLE_NONE;
        m_labelJsonReceiveTime.Hide();
        this.Controls.Add(m_labelJsonReceiveTime);

        //button refresh
        m_btRefresh.Location = new Point(m_labelJsonReceiveTime.Right, ypos);
        m_btRefresh.Width = COLUMN3_WIDTH / 4;
        m_btRefresh.Height = ROW_HEIGHT * 2;
        m_btRefresh.TextAlign = ContentAlignment.MiddleCenter;
        m_btRefresh.Text = TextResources.NG_Refresh();
        m_btRefresh.Click += new EventHandler(this.BtRefresh_Click);
        // During construction m_iRoutineStatus is still RESTORE, so the else branch runs and the
        // button starts enabled; UpdateView sets this again on every redraw.
        if (m_iRoutineStatus == WorkState.EXECUTE)
        {
            m_btRefresh.Enabled = false;
        }
        else
        {
            m_btRefresh.Enabled = true;
        }
        m_btRefresh.Hide();
        this.Controls.Add(m_btRefresh);

        //label state message
        m_labelStateMessage.AutoSize = false;
        // Docked to fill the page. UpdateView puts a device problem or the acquiring notice into
        // it.
        m_labelStateMessage.Dock = DockStyle.Fill;
        m_labelStateMessage.TextAlign = ContentAlignment.MiddleCenter;
        m_labelStateMessage.Hide();
        this.Controls.Add(m_labelStateMessage);

        //button output
        m_btOutput.Location = new Point(m_btRefresh.Location.X + m_btRefresh.Width, ypos);
        m_btOutput.Width = COLUMN3_WIDTH / 4;
        m_btOutput.Height = ROW_HEIGHT * 2;
        m_btOutput.TextAlign = ContentAlignment.MiddleCenter;
        m_btOutput.Text = TextResources.NG_OUTPUT();
        m_btOutput.Click += new EventHandler(this.BtOutput_Click);
        m_btOutput.Hide();
        this.Controls.Add(m_btOutput);

        //Exception Panel
        m_panelInfo.Width = m_btOutput.Right - m_labelLastReceived.Left;
        m_panelInfo.Height = 100;
        m_panelInfo.BorderStyle = BorderStyle.Fixed3D;
        // ypos jumps by 50 to 73, below the 28-pixel button row that starts at 23.
        m_panelInfo.Location = new Point(m_labelLastReceived.Left, ypos = ypos + 50);
        m_panelInfo.BackColor = Color.White;
        this.Controls.Add(m_panelInfo);
        //Exception Picture
        m_pboxCertificateLifetime.Width = 50;
        m_pboxCertificateLifetime.Height = 30;
        m_pboxCertificateLifetime.Location = new Point(20, 10);
        m_pboxCertificateLifetime.SizeMode = PictureBoxSizeMode.StretchImage;
        m_pboxCertificateLifetime.Image = Resources2.CertificateIcon();
        m_pboxCertificateLifetime.Hide();
        m_panelInfo.Controls.Add(m_pboxCertificateLifetime);
        //Exception message
        m_labelException.Height = 30;
        m_labelException.Width = 400;
        m_labelException.Location = new Point(m_pboxCertificateLifetime.Right, 10);
        m_labelException.TextAlign = ContentAlignment.MiddleLeft;
        m_labelException.Font = new Font(m_labelException.Font.FontFamily, 11, FontStyle.Bold);
        m_labelException.Hide();
        m_panelInfo.Controls.Add(m_labelException);
        //Exception Picture
        m_pboxTSE.Width = 50;
        m_pboxTSE.Height = 30;
        m_pboxTSE.Location = new Point(20, m_pboxCertificateLifetime.Bottom + 10);
        m_pboxTSE.SizeMode = PictureBoxSizeMode.StretchImage;
        m_pboxTSE.Image = Resources2.TseIcon();
        m_pboxTSE.Hide();
        m_panelInfo.Controls.Add(m_pboxTSE);
        //Exception message
        m_labelDisplayErrorText.Height = 30;
        m_labelDisplayErrorText.Width = 400;
        m_labelDisplayErrorText.Location = new Point(m_pboxTSE.Right, m_pboxCertificateLifetime.Bottom + 10);
        m_labelDisplayErrorText.TextAlign = ContentAlignment.MiddleLeft;
        m_labelDisplayErrorText.Font = new Font(m_labelDisplayErrorText.Font.FontFamily, 11, FontStyle.Bold);
        m_labelDisplayErrorText.Hide();
        m_panelInfo.Controls.Add(m_labelDisplayErrorText);

        //checkbox detailInfo
        m_ckSmartInfo.Text = "Smart TSE Info";
        // Placed 10 pixels under the info panel, at y 73 + 100 + 10 = 183.
        m_ckSmartInfo.Location = new Point(m_panelInfo.Left, m_panelInfo.Bottom + 10);
        m_ckSmartInfo.Hide();
        m_ckSmartInfo.CheckedChanged += new EventHandler(CheckedChanged);
        this.Controls.Add(m_ckSmartInfo);

        //panel json Information
        m_panelStatus.Width = m_btOutput.Right - m_labelLastReceived.Left;
        // Holds the four header rows plus the per-field rows added below. Inside the panel, field
        // rows start at y 125 and step by 23.
        m_panelStatus.Height = 830;
        m_panelStatus.BorderStyle = BorderStyle.Fixed3D;
        m_panelStatus.Location = new Point(m_labelLastReceived.Left, m_ckSmartInfo.Bottom + 10);
        m_panelStatus.BackColor = Color.White;
        m_panelStatus.Hide();
        this.Controls.Add(m_panelStatus);

        //label details header
        m_labelDetails.Location = new Point(LABEL_MARGIN, ypos = 10);
        // ypos restarts at 10 because the rows from here on are positioned inside m_panelStatus,
        // not on the page.
        m_labelDetails.Width = COLUMN2_WIDTH;
        m_labelDetails.Text = TextResources.NG_Details();
        m_labelDetails.Height = ROW_HEIGHT;
        m_labelDetails.Font = new Font(m_labelDetails.Font, FontStyle.Bold);
        m_labelDetails.BorderStyle = BORDERSTYLE_NONE;
        // These children are shown now but stay invisible while their panel is hidden; the panel's
        // visibility follows the checkbox.
        m_labelDetails.Show();
        m_panelStatus.Controls.Add(m_labelDetails);

        //label data integrity
        m_labelTSEStatusText.Location = new Point(COLUMN2_MARGIN, ypos += 23);
        m_labelTSEStatusText.Text = TextResources.NG_TSEStatus();
        m_labelTSEStatusText.Width = COLUMN2_WIDTH;
        m_labelTSEStatusText.Height = ROW_HEIGHT;
        m_labelTSEStatusText.AutoSize = false;
        m_labelTSEStatusText.TextAlign = ContentAlignment.TopLeft;
        m_labelTSEStatusText.BorderStyle = BORDERSTYLE_NONE;
        m_labelTSEStatusText.Show();
        m_panelStatus.Controls.Add(m_labelTSEStatusText);

        //label data integrity value
        m_labelTSEStatusValue.Location = new Point(COLUMN1_WIDTH, ypos);
        m_labelTSEStatusValue.Width = COLUMN3_WIDTH;
        m_labelTSEStatusValue.Height = ROW_HEIGHT;
        m_labelTSEStatusValue.TextAlign = ContentAlignment.TopLeft;
        m_labelTSEStatusValue.BorderStyle = BORDERSTYLE_NONE;
        m_labelTSEStatusValue.Show();
        m_panelStatus.Controls.Add(m_labelTSEStatusValue);

        //label erase lifetime status
        m_labelEraseLifetimeStatusText.Location = new Point(COLUMN2_MARGIN, ypos += 23);
        m_labelEraseLifetimeStatusText.Text = TextResources.NG_EraseLifetimeStatus();
        m_labelEraseLifetimeStatusText.Width = COLUMN2_WIDTH;
        m_labelEraseLifetimeStatusText.Height = ROW_HEIGHT;
        m_labelEraseLifetimeStatusText.TextAlign = ContentAlignment.TopLeft;
        m_labelEraseLifetimeStatusText.BorderStyle = BORDERSTYLE_NONE;
        m_labelEraseLifetimeStatusText.Show();
        m_panelStatus.Controls.Add(m_labelEraseLifetimeStatusText);

        //label erase lifetime status value
        m_labelEraseLifetimeStatusValue.Location = new Point(COLUMN1_WIDTH, ypos);
        m_labelEraseLifetimeStatusValue.Width = COLUMN3_WIDTH;
        m_labelEraseLifetimeStatusValue.Height = ROW_HEIGHT;
        m_labelEraseLifetimeStatusValue.TextAlign = ContentAlignment.TopLeft;
        m_labelEraseLifetimeStatusValue.BorderStyle = BORDERSTYLE_NONE;
        m_labelEraseLifetimeStatusValue.Show();
        m_panelStatus.Controls.Add(m_labelEraseLifetimeStatusValue);

        //label spareBlockStatus
        m_labelSpareBlockStatusText.Location = new Point(COLUMN2_MARGIN, ypos += 23);
        m_labelSpareBlockStatusText.Text = TextResources.NG_SpareBlockStatus();
        m_labelSpareBlockStatusText.Width = COLUMN2_WIDTH;
        m_labelSpareBlockStatusText.Height = ROW_HEIGHT;
        m_labelSpareBlockStatusText.TextAlign = ContentAlignment.TopLeft;
        m_labelSpareBlockStatusText.BorderStyle = BORDERSTYLE_NONE;
        m_labelSpareBlockStatusText.Show();
        m_panelStatus.Controls.Add(m_labelSpareBlockStatusText);

        //label spareBlockStatus value
        m_labelSpareBlockStatusValue.Location = new Point(COLUMN1_WIDTH, ypos);
        m_labelSpareBlockStatusValue.Width = COLUMN3_WIDTH;
        m_labelSpareBlockStatusValue.Height = ROW_HEIGHT;
        m_labelSpareBlockStatusValue.TextAlign = ContentAlignment.TopLeft;
        m_labelSpareBlockStatusValue.BorderStyle = BORDERSTYLE_NONE;
        m_labelSpareBlockStatusValue.Show();
        m_panelStatus.Controls.Add(m_labelSpareBlockStatusValue);

        //label Details for each fields
        m_labelEachFields.Location = new Point(LABEL_MARGIN, ypos += 23);
        m_labelEachFields.Text = TextResources.NG_DetailsEachFields();
        m_labelEachFields.Width = COLUMN2_WIDTH;
        m_labelEachFields.Height = ROW_HEIGHT;
        m_labelEachFields.Font = new Font(m_labelEachFields.Font, FontStyle.Bold);
        m_labelEachFields.BorderStyle = BORDERSTYLE_NONE;
        m_labelEachFields.Show();
        m_panelStatus.Controls.Add(m_labelEachFields);

        //Json Fiels
        PropertyInfo[] tseInfoProps = typeof(TSEInfo.TseInformation).GetProperties();
        // Builds one name/value label pair for each TseInformation property found by reflection,
        // so the rows follow the type's properties without a hand-written list.
        m_labelInfoText = new Label[tseInfoProps.Length][];
        int count = 0;
        foreach (PropertyInfo prop in tseInfoProps)
        {
            //json filed name
            m_labelInfoText[count] = new Label[2];
            m_labelInfoText[count][0] = new Label();
            m_labelInfoText[count][0].Location = new Point(COLUMN2_MARGIN, ypos += 23);
            m_labelInfoText[count][0].Text = prop.Name;
            m_labelInfoText[count][0].Width = COLUMN2_WIDTH;
            m_labelInfoText[count][0].Height = ROW_HEIGHT;
            m_labelInfoText[count][0].TextAlign = ContentAlignment.TopLeft;
            m_labelInfoText[count][0].BorderStyle = BORDERSTYLE_NONE;
            m_labelInfoText[count][0].Show();
            m_panelStatus.Controls.Add(m_labelInfoText[count][0]);

            //json filed value
            m_labelInfoText[count][1] = new Label();
            m_labelInfoText[count][1].Location = new Point(COLUMN1_WIDTH, ypos);
            m_labelInfoText[count][1].Width = COLUMN3_WIDTH;
            m_labelInfoText[count][1].Height = ROW_HEIGHT;
            m_labelInfoText[count][1].TextAlign = ContentAlignment.TopLeft;
            m_labelInfoText[count][1].BorderStyle = BORDERSTYLE_NONE;
            m_labelInfoText[count][1].Show();
            m_panelStatus.Controls.Add(m_labelInfoText[count][1]);
            count++;
        }

        //label footer
        m_labelFooter.AutoSize = false;
        m_labelFooter.Dock = DockStyle.Bottom;
        m_labelFooter.TextAlign = ContentAlignment.MiddleCenter;
        // Docked to the bottom. UpdateView shows it again after the hide-all that follows the
        // device checks.
        m_labelFooter.Text = StringDecoder.Decode(1634689456);
        this.Controls.Add(m_labelFooter);
    }

    #region Button

    //ButtonRefresh
    private void BtRefresh_Click(object sender, EventArgs e)
    {
        m_Util.WriteLog(LOG_DEBUG, StringDecoder.Decode(1634696790));
        try
        {
            // This is the only call in this class that passes true, so a Refresh click is what can
            // start a device query. Exceptions from the redraw are logged, not shown.
            UpdateView(true);
            this.Show();
        }
        catch (Exception ex)
        {
            m_Util.WriteLog(LOG_ERR, StringDecoder.Decode(1634696815) + ex.ToString());
        }
    }

    //ButtonOutput
    private void BtOutput_Click(object sender, EventArgs e)
    {
        //save the last received json to file
        File.WriteAllText(Path.GetTempPath() + "\\" + "LastJsonInfo.json", jsonDetails);
        // Opens the file with whatever application the desktop associates with .json.
        ViewHelper.OpenPath(Path.GetTempPath() + "\\" + "LastJsonInfo.json");
    }

    #endregion

    //request TSE information from SDK
    private void RequestTseInformation()
    {
        // Runs first on the worker thread. CheckDevice blocks until the socket exchange ends, and
        // the same thread then runs SetControlStatus to read the reply.
        m_Util.WriteLog(LOG_DEBUG, StringDecoder.Decode(1634696753));
        m_TseClient.CheckDevice();
    }

    //set smart information from TSE
    private void SetSmartInformation()
    {
        // Runs on the worker thread after CheckDevice has returned. It fills jsonDetails, jsonInfo
        // and the receive time that the redraw then reads.
        m_Util.WriteLog(LOG_DEBUG, "TabSmart, Get SMART Information from SDK. ");

        // CheckDevice fills ResponseJson through a ref parameter. It is null after an exchange that
        // returns no reply with result "success".
        jsonDetails = m_TseClient.ResponseJson;
        if (jsonDetails != null)
        {
            jsonInfo = JsonConvert.DeserializeObject<TSEInfo>(m_TseClient.ResponseJson);

            // A reply with another result is still kept in jsonInfo. UpdateView then raises the
            // IsEnabled flag and skips the status display, and the receive time keeps the value
            // from the last successful reply.
            if (jsonInfo.result == "success")
            {
                m_Util.WriteLog(LOG_DEBUG, "json Read Success by Monitor from SDK.");

                // Local time of parsing, which UpdateView shows as the time of the last data.
                m_dtLastJsonReceiveTime = DateTime.Now;
            }
            else
            {
                m_Util.WriteLog(LOG_ERR, "json Read Faild by Monitor from SDK,[Fail reason: " + jsonInfo.result);
            }
        }
        else
        {
            m_Util.WriteLog(LOG_ERR, "No Json from SDK");
            // The last reply is dropped, so its values are not shown as current.
            jsonInfo = null;
        }

        // Normally called from the worker thread, so the view refresh is marshalled to the
        // UI thread. ShowLatestInfo passes false, so a reply never triggers another query
        // itself; after a failed reply the redraw marks one as due.
        if (InvokeRequired)
        {
            this.Invoke(new MethodInvoker(this.ShowLatestInfo));
            return;
        }

        // Reached when this method is called on the UI thread.
        UpdateView(false);
    }

    //CheckedChanged
    private void CheckedChanged(object sender, EventArgs e)
    {
        // Records the choice and toggles only the status panel; the per-field labels are shown by
        // UpdateView when m_bDispDetailInfo is true.
        if (!m_ckSmartInfo.Checked)
        {
            m_bDispDetailInfo = false;

            // When raised off the UI thread, the same hide is done through Invoke with
            // HideSmartInfo.
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.HideSmartInfo));
                return;
            }
            m_panelStatus.Visible = false;
            return;
        }
        m_bDispDetailInfo = true;
        if (InvokeRequired)
        {
            this.Invoke(new MethodInvoker(this.ShowSmartInfo));
            return;
        }
        m_panelStatus.Visible = true;
    }

    #region Timer
    //TimerTick
    private void TimerTick(object sender, EventArgs e)
    {
        // Runs on a thread pool thread, so it only sets the flag and touches no control.
        IsEnabled(true);
    }
    //SetTimerEnabled
    public void SetTimerEnabled(bool turnOn)
    {
        m_Util.WriteLog(LOG_DEBUG, StringDecoder.Decode(1634697062) + turnOn.ToString());
        if (turnOn)
        {
            // A running timer is left alone, so turning on twice does not double the ticks; a
            // missing or stopped timer is replaced by a new one.
            if (m_jsonReceiveTimer == null || !m_jsonReceiveTimer.Enabled)
            {
                m_jsonReceiveTimer = new System.Timers.Timer();
                // 3,600,000 ms, so the first tick comes an hour after this call and then repeats
                // hourly, because AutoReset defaults to true.
                m_jsonReceiveTimer.Interval = 60 * 60 * 1000;//1hour
                m_jsonReceiveTimer.Elapsed += new ElapsedEventHandler(this.TimerTick);
                m_jsonReceiveTimer.Start();
            }
            return;
        }
        // Turning off stops the timer but keeps the object, which the next turn-on replaces.
        if (m_jsonReceiveTimer != null && m_jsonReceiveTimer.Enabled)
        {
            m_jsonReceiveTimer.Stop();
        }
    }
    #endregion

    //UpdateView
    public void UpdateView(bool AlwaysSetSmartInformation)
    {
        // Redraws the page from the device monitor state and jsonInfo, and may start a query when
        // AlwaysSetSmartInformation is true and the page is idle. The redraw that follows a query
        // passes false. Hiding everything first and then showing only what applies keeps controls
        // from a previous state from lingering.
        m_Util.WriteLog(LOG_DEBUG, "tab smart , get by TSE status = " + m_TseManager.GetStateOfTser().ToString());

        // Cleared first, so that text left after the switch means a device problem.
        m_labelStateMessage.Text = string.Empty;

        switch (m_TseManager.GetStateOfTser())
        {
            //usb cable not found
            case DeviceMonitor.DeviceStatus.TSER_USB_NOT_FOUND:
                m_labelStateMessage.Text = TextResources.MSG_USB_NOT_FOUND();
                m_ConnectionMonitor.SetIsTSEPresent(ConnectionMonitor.IndicatorMode.None);
                jsonInfo = null;
                break;
            //no location setting
            case DeviceMonitor.DeviceStatus.TSER_LOCATION_NONE:
                m_labelStateMessage.Text = TextResources.MSG_NOT_FINDTSE();
                m_ConnectionMonitor.SetIsTSEPresent(ConnectionMonitor.IndicatorMode.None);
                jsonInfo = null;
                break;
            //cannot conect
            case DeviceMonitor.DeviceStatus.TSER_CANNOT_CONNECT:
                m_labelStateMessage.Text = TextResources.MSG_NOT_FINDTSE();
                m_ConnectionMonitor.SetIsTSEPresent(ConnectionMonitor.IndicatorMode.None);
                jsonInfo = null;
                break;
            //session used by other
            case DeviceMonitor.DeviceStatus.TSER_SESSION_USED_BY_OTHER:
                // When another process holds the session, the message names it. If the name is
                // empty or is this process, the text stays empty and the page carries on as if the
                // device were usable, keeping jsonInfo.
                if (ViewHelper.SessionUsingAppName != string.Empty && ViewHelper.SessionUsingAppName != m_sProcessName)
                {
                    m_labelStateMessage.Text = TextResources.MSG_SESSIONUSED_BY() + ViewHelper.SessionUsingAppName;
                }
                break;
            case DeviceMonitor.DeviceStatus.TSER_NORMAL:
                break;
        }
        //no tse
        if (m_labelStateMessage.Text != string.Empty)
        {
            ViewHelper.HideItems(this.Controls);

            m_labelStateMessage.Show();
            m_labelLastReceived.Show();
            return;
        }

        switch (m_iRoutineStatus)
        {
            case WorkState.RESTORE:
                // A query starts only when the caller asks for it and the device monitor reports
                // TSER_SESSION_SMARTREF. In any other state, including TSER_NORMAL, the old reply
                // is redrawn.
                if (AlwaysSetSmartInformation && m_TseManager.GetStateOfTser() == DeviceMonitor.DeviceStatus.TSER_SESSION_SMARTREF)
                {
                    m_iRoutineStatus = WorkState.EXECUTE;
                    // The two ThreadStart delegates are combined into one multicast delegate, so
                    // the thread runs RequestTseInformation and then SetControlStatus in that
                    // order. The checkbox stays disabled until SetControlStatus re-enables it.
                    ThreadStart threadstart = new ThreadStart(this.RequestTseInformation);
                    m_ckSmartInfo.Enabled = false;
                    Thread thread = new Thread(threadstart + new ThreadStart(this.SetControlStatus));
                    // A background thread, so a query still in progress does not keep the process
                    // alive at exit.
                    thread.IsBackground = true;
                    thread.Start();
                }
                break;
            // The worker sets END before it asks for this redraw; going back to RESTORE here is
            // what lets the next Refresh start another query.
            case WorkState.END:
                m_iRoutineStatus = WorkState.RESTORE;
                break;
        }

        // Hides everything, then shows only what the current state supports.
        ViewHelper.HideItems(this.Controls);
        m_labelFooter.Show();

        // While a query runs, the message reads as acquiring; with no reply and no query running,
        // the message is empty but is still shown below.
        if (jsonInfo == null || m_iRoutineStatus == WorkState.EXECUTE)
        {
            if (m_iRoutineStatus == WorkState.EXECUTE)
            {
                m_labelStateMessage.Text = TextResources.MSG_ACQUIREING();
            }
        }
        m_labelLastReceived.Show();
        // The receive time is unset until the first reply, and the "not received" text is shown.
        if (m_dtLastJsonReceiveTime != default(DateTime))
        {
            m_labelJsonReceiveTime.Text = m_dtLastJsonReceiveTime.ToString(StringDecoder.Decode(1634697015), DateTimeFormatInfo.InvariantInfo);
        }
        else
        {
            m_labelJsonReceiveTime.Text = "Last Data Received: Has not received from SDK.";
        }
        m_labelJsonReceiveTime.Show();

        // Follows the WorkState: the button is disabled while EXECUTE and enabled otherwise.
        if (m_iRoutineStatus == WorkState.EXECUTE)
        {
            m_btRefresh.Enabled = false;
        }
        else
        {
            m_btRefresh.Enabled = true;
        }
        m_btRefresh.Show();

        // Nothing more is drawn when there is no reply yet, the reply was cleared by a device
        // problem, or a query is running.
        if (jsonInfo == null || m_iRoutineStatus == WorkState.EXECUTE)
        {
            m_labelStateMessage.Show();
            return;
        }
        // A reply whose result is not "success" sets the IsEnabled flag and leaves the health
        // display and the details hidden.
        if (jsonInfo.result != "success")
        {
            IsEnabled(true);
            return;
        }
        m_btOutput.Show();

        // Health and expiry are evaluated again from this reply on every redraw.
        var tseStatus = new TseStatusEvaluator(jsonInfo);

        //set message and color by returned-JSON
        switch (tseStatus.ExpiryStatus.Level)
        {
            case TseStatusEvaluator.StatusLevel.FATAL://fatal
                ViewHelper.ShowBalloonTip(ViewHelper.TrayIcon,
                    "Dispaly Smart Nessage", tseStatus.ExpiryStatus.Message, ToolTipIcon.Error);
                m_labelDisplayErrorText.Text = tseStatus.ExpiryStatus.Message;
                m_labelDisplayErrorText.ForeColor = Color.Red;
                break;
            case TseStatusEvaluator.StatusLevel.ALERT://alert
                ViewHelper.ShowBalloonTip(ViewHelper.TrayIcon,
                    "Dispaly Smart Nessage", tseStatus.ExpiryStatus.Message, ToolTipIcon.Warning);
                m_labelDisplayErrorText.Text = tseStatus.ExpiryStatus.Message;
                m_labelDisplayErrorText.ForeColor = Color.Orange;
                break;
            case TseStatusEvaluator.StatusLevel.OK://ok
                m_labelDisplayErrorText.Text = tseStatus.ExpiryStatus.Message;
                m_labelDisplayErrorText.ForeColor = Color.Green;
                break;
            case TseStatusEvaluator.StatusLevel.NONE://none
                m_labelDisplayErrorText.Text = tseStatus.ExpiryStatus.Message;
                m_labelDisplayErrorText.ForeColor = Color.Black;
                break;
        }

        // The health verdict goes to m_labelException, beside the certificate icon, with the same
        // colour and balloon mapping.
        switch (tseStatus.HealthStatus.Level)
        {
            case TseStatusEvaluator.StatusLevel.FATAL://fatal
                ViewHelper.ShowBalloonTip(ViewHelper.TrayIcon,
                    "Dispaly Smart Nessage", tseStatus.HealthStatus.Message, ToolTipIcon.Error);
                m_labelException.Text = tseStatus.HealthStatus.Message;
                m_labelException.ForeColor = Color.Red;
                break;
            case TseStatusEvaluator.StatusLevel.ALERT://alert
                ViewHelper.ShowBalloonTip(ViewHelper.TrayIcon,
                    "Dispaly Smart Nessage", tseStatus.HealthStatus.Message, ToolTipIcon.Warning);
                m_labelException.Text = tseStatus.HealthStatus.Message;
                m_labelException.ForeColor = Color.Orange;
                break;
            case TseStatusEvaluator.StatusLevel.OK://ok
                m_labelException.Text = tseStatus.HealthStatus.Message;
                m_labelException.ForeColor = Color.Green;
                break;
            case TseStatusEvaluator.StatusLevel.NONE://none
                m_labelException.Text = tseStatus.HealthStatus.Message;
                m_labelException.ForeColor = Color.Black;
                break;
        }

        m_panelInfo.Show();

        m_pboxCertificateLifetime.Show();
        m_labelException.Show();

        m_pboxTSE.Show();
        m_labelDisplayErrorText.Show();

        m_ckSmartInfo.Show();

        // Brings the checkbox back in line with the remembered choice after the hide-all above.
        if (m_bDispDetailInfo)
        {
            m_ckSmartInfo.Checked = true;
        }
        else
        {
            m_ckSmartInfo.Checked = false;
        }

        // status
        m_labelTSEStatusValue.Text = jsonInfo.output.smartInformation.dataIntegrity.healthStatus.ToString();//dataIntegrity
        m_labelEraseLifetimeStatusValue.Text = jsonInfo.output.smartInformation.eraseLifetimeStatus.healthStatus.ToString();//eraseLifetimeStatus
        m_labelSpareBlockStatusValue.Text = jsonInfo.output.smartInformation.spareBlockStatus.healthStatus.ToString();//spareBlockStatus

        if (m_bDispDetailInfo)
        {
            m_panelStatus.Show();
            m_labelDetails.Show();
            m_labelTSEStatusText.Show();
            m_labelTSEStatusValue.Show();
            m_labelEraseLifetimeStatusText.Show();
            m_labelEraseLifetimeStatusValue.Show();
            m_labelSpareBlockStatusText.Show();
            m_labelSpareBlockStatusValue.Show();
            m_labelEachFields.Show();
        }

        // Each fields information
        PropertyInfo[] tseInfoProps = typeof(TSEInfo.TseInformation).GetProperties();
        int count = 0;
        foreach (PropertyInfo prop in tseInfoProps)
        {
            if (m_bDispDetailInfo)
            {
                m_labelInfoText[count][0].Show();
            }
            // Each value is read by property name from the reply object and converted with
            // ToString. Values are set whatever the checkbox state, so the modelName check below
            // still runs.
            m_labelInfoText[count][1].Text = jsonInfo.output.tseInformation.GetType().GetProperty(prop.Name).GetValue(jsonInfo.output.tseInformation, null).ToString();
            if (m_bDispDetailInfo)
            {
                m_labelInfoText[count][1].Show();
            }
            // The model name prefix picks the connection indicator: a value starting with "EU"
            // selects USB, one starting with "UD" selects USD, and anything else selects None.
            if (prop.Name == "modelName")
            {
                if (m_labelInfoText[count][1].Text.StartsWith("EU"))
                {
                    m_ConnectionMonitor.SetIsTSEPresent(ConnectionMonitor.IndicatorMode.USB);
                }
                else if (m_labelInfoText[count][1].Text.StartsWith("UD"))
                {
                    m_ConnectionMonitor.SetIsTSEPresent(ConnectionMonitor.IndicatorMode.USD);
                }
                else
                {
                    m_ConnectionMonitor.SetIsTSEPresent(ConnectionMonitor.IndicatorMode.None);
                }
            }
            count++;
        }
    }

    //ShowLatestInfo
    private void ShowLatestInfo()
    {
        // Target of the Invoke in SetSmartInformation. It passes false, so this redraw does not
        // start a new query.
        UpdateView(false);
    }
    //HideSmartInfo
    private void HideSmartInfo()
    {
        // Invoke targets for CheckedChanged when it is raised off the UI thread.
        m_panelStatus.Hide();
    }
    //ShowSmartInfo
    private void ShowSmartInfo()
    {
        m_panelStatus.Show();
    }
    //SetControlStatus
    private void SetControlStatus()
    {
        // END is set before the reply is processed, so the redraw that SetSmartInformation
        // triggers sees END, returns the page to RESTORE and re-enables Refresh.
        m_iRoutineStatus = WorkState.END;
        SetSmartInformation();

        // Still on the worker thread here, so the checkbox is re-enabled through Invoke.
        if (m_ckSmartInfo.InvokeRequired)
        {
            this.Invoke(new MethodInvoker(this.EnableSmartInfoCheckBox));
            return;
        }
        m_ckSmartInfo.Enabled = true;
    }
    //EnableSmartInfoCheckBox
    private void EnableSmartInfoCheckBox()
    {
        m_ckSmartInfo.Enabled = true;
    }
}
