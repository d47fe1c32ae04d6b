using System.Net;
using System.Net.Sockets;

/// <summary>
/// Tells the state of the signature device's SDK service and of the console application.
/// </summary>
internal sealed class DeviceMonitor
{
    public const ushort DEFAULT_PORT = 8009;
    private static readonly DeviceMonitor s_Instance = new DeviceMonitor();

    public enum DeviceStatus
    {
        TSER_USB_NOT_FOUND,
        TSER_LOCATION_NONE,
        TSER_CANNOT_CONNECT,
        TSER_SESSION_USED_BY_OTHER,
        TSER_NORMAL,
        TSER_SESSION_SMARTREF,
        CONSOLE_NP_ERROR,
        CONSOLE_NP_OK,
        CONSOLE_WARN
    }

    public static DeviceMonitor GetInstance()
    {
        return s_Instance;
    }

    /// <summary>
    /// TSER_SESSION_SMARTREF when the SDK service accepts a TCP connection on the loopback address
    /// at the configured port (8009 when unset), TSER_CANNOT_CONNECT when it does not.
    /// </summary>
    public DeviceStatus GetStateOfTser()
    {
        ushort port;
        if (!ushort.TryParse(AppConfig.GetConfig().m_Item.EPOSDeviceXMLPort, out port))
        {
            port = DEFAULT_PORT;
        }
        try
        {
            using (TcpClient probe = new TcpClient())
            {
                probe.Connect(IPAddress.Loopback, port);
            }
            return DeviceStatus.TSER_SESSION_SMARTREF;
        }
        catch (SocketException)
        {
            return DeviceStatus.TSER_CANNOT_CONNECT;
        }
    }

    /// <summary>
    /// CONSOLE_NP_OK when the console application is installed, CONSOLE_NP_ERROR when not.
    /// </summary>
    public DeviceStatus getConsoleAppStatus()
    {
        if (ProductLookup.FindByDisplayName(ProductLookup.MIVOLIX_PRINTER_NAME) != null)
        {
            return DeviceStatus.CONSOLE_NP_OK;
        }
        return DeviceStatus.CONSOLE_NP_ERROR;
    }
}
