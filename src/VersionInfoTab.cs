/*
 * Builds a tab page that shows a two-column table of component version numbers, a button that
 * opens the log folder, a status label colored by the console application's state, and two stacked
 * power pictures. The constructor fetches shared singletons and subscribes to the connection
 * monitor's change event. BuildLayout should then be called once the tab has its final width,
 * since horizontal positions are computed from Width at call time. Afterwards SetStatus and
 * onPropertyChange update the label and pictures, each switching to the UI thread through Invoke
 * when called from another thread.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Drawing;

internal sealed class VersionInfoTab : TabPage
{
	/// <summary>
	/// Log levels passed as the first argument to logger.WriteLog.
	/// </summary>
	private const int LOG_ERR = 1;
	private const int LOG_WARN = 2;
	private const int LOG_DEBUG = 3;

	ActivityLog logger;
	DeviceMonitor controller;
	ConnectionMonitor LMNS2Tcontrol;
	AppConfig setting;

	/// <summary>
	/// Holds the last text passed to SetStatus. BuildLayout copies it into the label, so a message
	/// set before layout still appears; it stays null until then, which leaves the label blank.
	/// </summary>
	String consoleMessage = null;

	/// <summary>
	/// These exist from construction, so onPropertyChange can show or hide them even before
	/// BuildLayout has added them to the tab.
	/// </summary>
	PictureBox acChargerPic = new PictureBox();
	PictureBox batteryPic = new PictureBox();
	Label consoleLabel = new Label();

	public VersionInfoTab()
	{
		logger = ActivityLog.GetLog();
		controller = DeviceMonitor.GetInstance();
		setting = AppConfig.GetConfig();

		LMNS2Tcontrol = ConnectionMonitor.GetInstance();
		// The handler may run on a non-UI thread, so it marshals with Invoke before touching
		// controls.
		LMNS2Tcontrol.PropertyChanged += onPropertyChange;
	}

	public void BuildLayout()
	{
		// Version files are looked up next to the running executable, not in the current working
		// directory.
		string installDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

		logger.WriteLog(LOG_DEBUG, "TSE_INFO:drawComponent installDir=" + installDir);

		string ses2Version;
		string ffiVersion;
		string sysSetVersion;
		string npLavaflowVersion;
		string consoleVersion;

		string initializing = TextResources.initializing();
		string sysSetDllFile = Path.Combine(installDir, LibFileName.SYSSET_DLL_FILE);
		string npLavaFlowDllFile = Path.Combine(installDir, LibFileName.NPLF_DLL_FILE);
		string ses2DllFile = Path.Combine(installDir, LibFileName.SES2_DLL_FILE);
		string ffiDllFile = Path.Combine(installDir, LibFileName.FFI_DLL_FILE);

		string programVersion = Application.ProductVersion.ToString();
		// Each DLL is read in its own try. A missing or unreadable file replaces only that entry
		// with the initializing text instead of aborting the layout.
		try
		{
			ffiVersion = FileVersionInfo.GetVersionInfo(ffiDllFile).ProductVersion.ToString();
		}
		catch (Exception)
		{
			ffiVersion = initializing;
		}

		try
		{
			npLavaflowVersion = FileVersionInfo.GetVersionInfo(npLavaFlowDllFile).ProductVersion.ToString();
		}
		catch (Exception)
		{
			npLavaflowVersion = initializing;
		}

		try
		{
			ses2Version = FileVersionInfo.GetVersionInfo(ses2DllFile).ProductVersion.ToString();
		}
		catch (Exception)
		{
			ses2Version = initializing;
		}

		try
		{
			sysSetVersion = FileVersionInfo.GetVersionInfo(sysSetDllFile).ProductVersion.ToString();
		}
		catch (Exception)
		{
			sysSetVersion = initializing;
		}

		// The console version comes from an installed product found by display name. When none is
		// found, the initializing text is shown, as for the DLLs.
		ProductLookup printer = ProductLookup.FindByDisplayName(ProductLookup.MIVOLIX_PRINTER_NAME);
		if (printer != null)
		{
			consoleVersion = printer.GetDisplayVersion();
		}
		else
		{
			consoleVersion = initializing;
		}

		// Six label/value rows. Their order here is the display order, and row 0 gets the
		// highlight below.
		string[,] versionData = new string[,]
		{
			{
				TextResources.consoleAppDllVersion(), consoleVersion
			},
			{
				TextResources.exeVersion(), programVersion
			},
			{
				TextResources.ffiDllVersion(), ffiVersion
			},
			{
				TextResources.ses2DllVersion(), ses2Version
			},
			{
				TextResources.nplfDllVersion(), npLavaflowVersion
			},
			{
				TextResources.syssetDllVersion(), sysSetVersion
			}
		};

		System.Windows.Forms.DataGridView versionTable = new System.Windows.Forms.DataGridView();
		int row = versionData.GetLength(0);
		int column = versionData.GetLength(1);
		versionTable.ColumnCount = column;
		versionTable.Columns[0].HeaderCell.Value = TextResources.logItem();
		versionTable.Columns[0].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
		versionTable.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
		versionTable.Columns[1].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
		versionTable.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
		versionTable.Columns[1].HeaderCell.Value = TextResources.saveStatus();
		versionTable.CellBorderStyle = DataGridViewCellBorderStyle.None;
		versionTable.RowsDefaultCellStyle.SelectionBackColor = Color.White;
		versionTable.RowsDefaultCellStyle.SelectionForeColor = Color.Black;
		versionTable.RowsDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
		versionTable.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
		versionTable.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
		versionTable.ReadOnly = true;
		versionTable.Enabled = false;
		versionTable.RowHeadersVisible = false;
		versionTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		// Sized to fit every row exactly, so no scroll bar is needed: header height plus one
		// template row per row, e.g. 23 + 22 × 6 = 155 pixels with a 23-pixel header and 22-pixel
		// rows.
		versionTable.Height = versionTable.ColumnHeadersHeight + (versionTable.RowTemplate.Height * row);
		versionTable.ScrollBars = ScrollBars.None;
		// Half the tab's width, centered. With Width 600 the table is 300 wide and starts at 150.
		versionTable.Width = Width / 2;
		versionTable.Left = (Width - versionTable.Width) / 2;
		versionTable.Top = 20;
		Controls.Add(versionTable);

		// Each row is also logged at warning level, so the versions reach the log whenever the
		// layout is built.
		for (var i = 0; i < row; i++)
		{
			var line = new DataGridViewRow();
			line.CreateCells(versionTable);

			logger.WriteLog(LOG_WARN, versionData[i, 0] + ":" + versionData[i, 1]);

			for (var j = 0; j < column; j++)
			{
				line.Cells[j].Value = versionData[i, j];
			}
			// Only the console version value cell gets the light background.
			if (i == 0)
				line.Cells[1].Style.BackColor = SystemColors.ControlLight;
			versionTable.Rows.Add(line);
		}

		Button logFolderButton = new Button();
		logFolderButton.Height = 28;
		logFolderButton.Width = 150;
		logFolderButton.TextAlign = ContentAlignment.MiddleCenter;
		// Centered horizontally, 20 pixels below the table's bottom edge. With Width 600 its left
		// edge is (600 - 150) / 2 = 225.
		logFolderButton.Location = new Point((Width - logFolderButton.Width) / 2, versionTable.Location.Y + versionTable.Height + 20);
		logFolderButton.ImageAlign = ContentAlignment.MiddleCenter;
		logFolderButton.Text = TextResources.openLogFolderButtonLabel();
		logFolderButton.Click += OpenLogFolderClicked;
		Controls.Add(logFolderButton);

		consoleLabel.TextAlign = ContentAlignment.MiddleCenter;
		consoleLabel.Text = consoleMessage;
		consoleLabel.Font = new Font(consoleLabel.Font.FontFamily, 13, FontStyle.Bold);
		// Same color mapping as in SetStatus: red for error, green for OK, blue for warning, black
		// otherwise. Changing one means changing both.
		switch (controller.getConsoleAppStatus())
		{
			case DeviceMonitor.DeviceStatus.CONSOLE_NP_ERROR:
				consoleLabel.ForeColor = Color.Red;
				break;
			case DeviceMonitor.DeviceStatus.CONSOLE_NP_OK:
				consoleLabel.ForeColor = Color.Green;
				break;
			case DeviceMonitor.DeviceStatus.CONSOLE_WARN:
				consoleLabel.ForeColor = Color.Blue;
				break;
			default:
				consoleLabel.ForeColor = Color.Black;
				break;
		}

		consoleLabel.Location = new Point(0, logFolderButton.Location.Y + logFolderButton.Height + 15);
		consoleLabel.Height = 45;
		consoleLabel.Width = Width - 10;
		consoleLabel.TextAlign = ContentAlignment.MiddleCenter;
		Controls.Add(consoleLabel);


		// Both pictures share the spot under the label and start hidden. onPropertyChange decides
		// which one, if any, is visible.
		acChargerPic.Width = 100;
		acChargerPic.Height = 100;
		acChargerPic.Location = new Point((Width - batteryPic.Width) / 2, consoleLabel.Location.Y + consoleLabel.Height + 10);
		acChargerPic.SizeMode = PictureBoxSizeMode.StretchImage;
		acChargerPic.Image = Resources2.LmnPowerPluggedPic();
		acChargerPic.Hide();
		Controls.Add(acChargerPic);

		batteryPic.Width = 100;
		batteryPic.Height = 100;
		batteryPic.Location = new Point((Width - batteryPic.Width) / 2, consoleLabel.Location.Y + consoleLabel.Height + 10);
		batteryPic.SizeMode = PictureBoxSizeMode.StretchImage;
		batteryPic.Image = Resources2.LmnBatteryPic();
		batteryPic.Hide();
		Controls.Add(batteryPic);

		Label tseNameLabel = new Label();
		tseNameLabel.AutoSize = false;
		// Docked to the bottom edge, so unlike the other controls its position follows the tab's
		// size.
		tseNameLabel.Dock = DockStyle.Bottom;
		tseNameLabel.TextAlign = ContentAlignment.MiddleCenter;
		tseNameLabel.Text = LibNameFixed.ESC_NAME;
		Controls.Add(tseNameLabel);
	}

	public void SetStatus(String message)
	{
		// Off the UI thread, the method re-enters itself on the UI thread through Invoke, which
		// blocks the caller until it finishes, and then returns. The assignments below therefore
		// only run on the UI thread.
		if (consoleLabel.InvokeRequired)
		{
			this.Invoke((MethodInvoker)delegate { SetStatus(message); });
			return;
		}
		consoleMessage = message;
		consoleLabel.Text = consoleMessage;
		// The color comes from the device monitor's state at the time of the call, not from the
		// message text.
		switch (controller.getConsoleAppStatus())
		{
			case DeviceMonitor.DeviceStatus.CONSOLE_NP_ERROR:
				consoleLabel.ForeColor = Color.Red;
				break;
			case DeviceMonitor.DeviceStatus.CONSOLE_NP_OK:
				consoleLabel.ForeColor = Color.Green;
				break;
			case DeviceMonitor.DeviceStatus.CONSOLE_WARN:
				consoleLabel.ForeColor = Color.Blue;
				break;
			default:
				consoleLabel.ForeColor = Color.Black;
				break;
		}
	}

	private void OpenLogFolderClicked(object sender, EventArgs e)
	{
		// The configured path may contain a user-profile placeholder, replaced here with this
		// user's USERPROFILE value. If that variable is unset, Replace with null removes the
		// placeholder.
		string profile = Environment.GetEnvironmentVariable(EnvNameFixed.USERPROFILE);
		string logFolderPath = setting.LogIni.LogDirectoryPath.Replace(LogFixed.LOG_INI_ENV_USERPROFILE, profile);
		// An empty path after substitution is logged as an error instead of being opened.
		if (logFolderPath != String.Empty)
		{
			// The log line records the configured path before substitution, not the expanded one.
			logger.WriteLog(LOG_DEBUG, TextResources.openLogFolder() + setting.LogIni.LogDirectoryPath);
			ViewHelper.OpenPath(logFolderPath);
		}
		else
		{
			logger.WriteLog(LOG_ERR, TextResources.openLogFolderFail());
		}
	}

	private void onPropertyChange(Object sender, EventArgs e)
	{
		logger.WriteLog(LOG_WARN, "TSE_INFO:Get Message from LMNS2T. Msg=" + LMNS2Tcontrol.getConnectionStatus());
		// Exactly one of three states: USB shows the mains picture, USD shows the battery picture,
		// anything else hides both. toUsbPic, toUsdPic and toNoPic repeat these branches for
		// calls from other threads.
		if (LMNS2Tcontrol.getConnectionStatus() == ConnectionMonitor.IndicatorMode.USB)
		{
			if (this.InvokeRequired)
			{
				this.Invoke((MethodInvoker)toUsbPic);
				return;
			}
			acChargerPic.Show();
			batteryPic.Hide();
		}
		else if (LMNS2Tcontrol.getConnectionStatus() == ConnectionMonitor.IndicatorMode.USD)
		{
			if (this.InvokeRequired)
			{
				this.Invoke((MethodInvoker)toUsdPic);
				return;
			}
			acChargerPic.Hide();
			batteryPic.Show();
		}
		else
		{
			if (this.InvokeRequired)
			{
				this.Invoke((MethodInvoker)toNoPic);
				return;
			}
			acChargerPic.Hide();
			batteryPic.Hide();
		}
	}

	/// <summary>
	/// These run only through onPropertyChange's Invoke calls, on the UI thread. Keep each in step
	/// with its matching branch there.
	/// </summary>
	private void toUsbPic()
	{
		acChargerPic.Show();
		batteryPic.Hide();
	}
	private void toUsdPic()
	{
		acChargerPic.Hide();
		batteryPic.Show();
	}
	private void toNoPic()
	{
		acChargerPic.Hide();
		batteryPic.Hide();
	}
}
