using System;

/// <summary>
/// Holds how the device is connected, as the status tab last found it, and tells listeners when
/// that changes.
/// </summary>
internal sealed class ConnectionMonitor
{
    private static readonly ConnectionMonitor s_Instance = new ConnectionMonitor();

    private IndicatorMode m_Mode = IndicatorMode.None;

    public event EventHandler PropertyChanged;

    public enum IndicatorMode
    {
        None,
        USB,
        USD
    }

    public static ConnectionMonitor GetInstance()
    {
        return s_Instance;
    }

    /// <summary>
    /// Raises PropertyChanged on the caller's thread, only when the mode changes.
    /// </summary>
    public void SetIsTSEPresent(IndicatorMode mode)
    {
        if (m_Mode == mode)
        {
            return;
        }
        m_Mode = mode;
        EventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    public IndicatorMode getConnectionStatus()
    {
        return m_Mode;
    }
}
