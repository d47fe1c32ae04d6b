using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;

/// <summary>
/// Runs one request/response exchange with the local SDK over TCP on the loopback address. Each
/// message is XML terminated by a NUL byte.
/// </summary>
public sealed class TseSocketClient
{
    private const int LOG_ERR = 1;
    private const int LOG_DEBUG = 3;

    public string ResponseJson;
    private ActivityLog m_Util = ActivityLog.GetLog();
    private AppConfig m_Config = AppConfig.GetConfig();
    /// <summary>
    /// The wait handles and the response text are static, so all instances share them. Only one
    /// exchange can be in progress at a time.
    /// </summary>
    private static ManualResetEvent connectDone = new ManualResetEvent(false);
    private static ManualResetEvent sendDone = new ManualResetEvent(false);
    private static ManualResetEvent receiveDone = new ManualResetEvent(false);
    private static String response = String.Empty;

    public TseSocketClient()
    {
    }

    /// <summary>
    /// DTDs are refused and no resolver is set, so parsing a reply never fetches external entities.
    /// </summary>
    private static XDocument ParseXml(string xml)
    {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
        {
            return XDocument.Load(reader);
        }
    }

    /// <summary>
    /// The reply JSON leaves through responseJson, re-serialized by Json.NET's ToString(); the return
    /// value is always an empty string.
    /// </summary>
    private static string getJsonFromTCP(string reply, ref string responseJson)
    {
        ActivityLog m_Util = ActivityLog.GetLog();

        // Strips a JSON prefix (including a literal tab) that would otherwise come before the XML
        // root and stop it from parsing.
        reply = reply.Replace("{" + System.Environment.NewLine + "	\"cmd\": \"replyGetTSE\",", string.Empty);
        reply = reply.Replace("replyGetTSE", "replyGetTSELoopback");

        foreach (var node in ParseXml(reply).Root.Descendants())
        {
            m_Util.WriteLog(LOG_DEBUG, "hello json value: " + node.Name);
            if (node.Name == "json")
            {
                try
                {
                    responseJson = JsonConvert.DeserializeObject(node.Value).ToString();
                    m_Util.WriteLog(LOG_DEBUG, "hello  jsoninfo: " + responseJson);
                }
                catch
                {
                    m_Util.WriteLog(LOG_ERR, "hello RETURN NULL: " + node.Name);
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns on the first element with this name, whether or not its value matches; later
    /// elements with the same name are ignored.
    /// </summary>
    private static bool containsTheNode(string reply, string key, string value)
    {
        ActivityLog m_Util = ActivityLog.GetLog();
        m_Util.WriteLog(LOG_DEBUG, "Manager, containsTheNode. key[" + key + "]=" + value);
        reply = reply.Replace("{" + System.Environment.NewLine + "	\"cmd\": \"replyGetTSE\",", string.Empty);

        foreach (var node in ParseXml(reply).Root.Descendants())
        {
            m_Util.WriteLog(LOG_DEBUG, "hello json value: " + node.Name.ToString() + "]=" + node.Value.ToString());
            if (node.Name == key)
            {
                return node.Value == value;
            }
        }
        return false;
    }

    private static bool connectSDKSentJSON(string getJSON, ref string responseJson)
    {
        ActivityLog m_Util = ActivityLog.GetLog();
        m_Util.WriteLog(LOG_DEBUG, "Manager, set by json and get output.");

        AppConfig m_Config = AppConfig.GetConfig();

        ushort port;
        // TryParse sets port to 0 when parsing fails, so the default has to be assigned again in
        // the else branch.
        if (ushort.TryParse(m_Config.m_Item.EPOSDeviceXMLPort, out port))
        {
            m_Util.WriteLog(LOG_ERR, "The System Port set for ZalriZo Configured in SDK TCP server is: " + m_Config.m_Item.EPOSDeviceXMLPort);
        }
        else
        {
            m_Util.WriteLog(LOG_ERR, "The System Port set for ZalriZo Configured in SDK TCP server is not set, As default setting for Monitor: 8009.");
            port = DeviceMonitor.DEFAULT_PORT;
        }

        Socket client = null;
        try
        {
            // Establish the local endpoint for the socket.
            IPAddress ipAddress = IPAddress.Loopback;
            IPEndPoint remoteEP = new IPEndPoint(ipAddress, port);

            string request = String.Empty;

            // Create a TCP/IP socket.
            client = new Socket(ipAddress.AddressFamily,
                SocketType.Stream, ProtocolType.Tcp);
            // Connect to the remote endpoint.
            client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), client);
            // Each wait is followed by Reset, so the next wait on the same event blocks until the
            // next callback.
            connectDone.WaitOne();
            connectDone.Reset();

            // Receive welcome message
            Receive(client);
            receiveDone.WaitOne();
            receiveDone.Reset();

            // The server must open with cmd = "interface"; otherwise the exchange ends here.
            if (!containsTheNode(response, "cmd", "interface"))
            {
                client.Close();
                return false;
            }

            // Send request for authentication
            request = "<?xml version=\"1.0\"  encoding=\"UTF-8\" standalone=\"yes\"?><epos-print xmlns=\"http://www.mivolix-pos.com/schemas/2011/03/epos-print\"><getRequest requestURL = \"/device_common/interface\"><message cmd = \"setInterface\" option = \"interface=2&lock=false\">{\"cmd\":\"authentication\",\"pcInfo\":\"USD-M25@203.0.113.1\",\"terminalSubName\":\"TseTest\",\"version\":\"1.0.0\"}</message></getRequest><effect content = \"applyToAll\"><action to = \"ROOT::/controlimpl/device_common/interface@PRINTER#RP01\"/></effect></epos-print>";
            Send(client, request);
            sendDone.WaitOne();
            sendDone.Reset();

            // Receive ack response from server
            Receive(client);
            receiveDone.WaitOne();
            receiveDone.Reset();

            // TSE details are requested only after authentication is acknowledged.
            if (containsTheNode(response, "cmd", "success"))
            {
                // Send request to get tse details
                request = "<epos-print xmlns=\"http://www.mivolix-pos.com/schemas/2011/03/epos-print\"><getRequest requestURL = \"/device_common/tse\"><message cmd = \"getTSE\">" + getJSON + "</message></getRequest><effect content = \"applyToAll\"><action to = \"ROOT::/controlimpl/device_common/tse@PRINTER#TSE\" /></effect></epos-print>";
                Send(client, request);
                sendDone.WaitOne();
                sendDone.Reset();

                // Receive tse details from server
                Receive(client);
                receiveDone.WaitOne();
                receiveDone.Reset();

                // responseJson (the caller's ResponseJson) is written only when result is "success";
                // otherwise it stays null.
                if (containsTheNode(response, "result", "success"))
                {
                    getJsonFromTCP(response, ref responseJson);
                }
            }

            // Send close session to server
            request = "<epos-print xmlns=\"http://www.mivolix-pos.com/schemas/2011/03/epos-print\"><getRequest requestURL = \"/device_common/interface\"><message cmd = \"setInterface\">{\"cmd\":\"close\"}</message></getRequest><effect content = \"applyToAll\"><action to = \"ROOT::/controlimpl/device_common/interface@PRINTER#RP01\" /></effect></epos-print>";
            Send(client, request);
            sendDone.WaitOne();
            sendDone.Reset();

            // Receive close response from server
            Receive(client);
            receiveDone.WaitOne();
            receiveDone.Reset();

            bool closed = containsTheNode(response, "cmd", "success");

            // Shutdown connection and release resources
            client.Shutdown(SocketShutdown.Both);
            client.Close();

            m_Util.WriteLog(LOG_DEBUG, "Exit from connectSDKAndSentJSON");
            // The result reflects only the acknowledgement of the close command, not whether
            // details arrived.
            return closed;
        }
        catch (Exception e)
        {
            m_Util.WriteLog(LOG_DEBUG, "Exception in connectSDKSentJSON" + e.ToString());
            if (client != null)
            {
                client.Close();
            }
            return false;
        }
    }

    private static void ConnectCallback(IAsyncResult ar)
    {
        ActivityLog m_Util = ActivityLog.GetLog();
        try
        {
            // Retrieve the socket from the state object.
            Socket client = (Socket)ar.AsyncState;

            // Complete the connection.
            client.EndConnect(ar);
            m_Util.WriteLog(LOG_DEBUG, "Socket connected to " + client.RemoteEndPoint.ToString());
            // Signal that the connection has been made.
            connectDone.Set();
        }
        catch (Exception e)
        {
            m_Util.WriteLog(LOG_ERR, "Exception in ConnectCallback" + e.ToString());
            // Released without a connection; the read that follows fails and ends the exchange.
            connectDone.Set();
        }
    }

    private static void Receive(Socket client)
    {
        ActivityLog m_Util = ActivityLog.GetLog();
        try
        {
            // Each read starts empty, so a read that gets no reply is not answered by the last one.
            response = String.Empty;
            // Create the state object.
            ReceiveState state = new ReceiveState();
            state.ClientSocket = client;
            client.BeginReceive(state.buffer, 0, ReceiveState.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
        }
        catch (Exception e)
        {
            m_Util.WriteLog(LOG_ERR, "Exception in Receive" + e.ToString());
            receiveDone.Set();
        }
    }

    private static void ReceiveCallback(IAsyncResult ar)
    {
        ActivityLog m_Util = ActivityLog.GetLog();
        try
        {
            ReceiveState state = (ReceiveState)ar.AsyncState;
            Socket client = state.ClientSocket;

            // Read data from the remote device.
            int bytesRead = client.EndReceive(ar);

            // A message ends with a NUL byte. Reads of up to 256 bytes are appended until a
            // chunk's last byte is 0.
            if (bytesRead > 0)
            {
                // There might be more data, so store the data received so far.
                state.response.Append(Encoding.ASCII.GetString(state.buffer, 0, bytesRead));
                // If last character is null, the transfer is complete.
                if (state.buffer[bytesRead - 1] == 0)
                {
                    response = state.response.ToString().TrimEnd('\0');
                    receiveDone.Set();
                }
                else
                {
                    // Not all data received. Get more.
                    client.BeginReceive(state.buffer, 0, ReceiveState.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
                }
            }
            else
            {
                // All the data has arrived;
                if (state.response.Length > 1)
                {
                    response = state.response.ToString();
                }
                receiveDone.Set();
                m_Util.WriteLog(LOG_DEBUG, "All the data has arrived");
            }
        }
        catch (Exception e)
        {
            m_Util.WriteLog(LOG_ERR, "Exception in ReceiveCallback" + e.ToString());
            receiveDone.Set();
        }
    }

    private static void Send(Socket client, String data)
    {
        byte[] byteData = Encoding.ASCII.GetBytes(data);

        // Begin sending the data to the remote device.
        client.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendCallback), client);

        // Send Null Char
        byte[] NullChar = new byte[1];
        NullChar[0] = 0;
        client.BeginSend(NullChar, 0, 1, SocketFlags.None, new AsyncCallback(SendCallback), client);
    }

    private static void SendCallback(IAsyncResult ar)
    {
        ActivityLog m_Util = ActivityLog.GetLog();
        try
        {
            // Complete sending the data to the remote device.
            int bytesSent = ((Socket)ar.AsyncState).EndSend(ar);
            m_Util.WriteLog(LOG_DEBUG, "Sent " + bytesSent.ToString());

            // Signal that all bytes have been sent.
            sendDone.Set();
        }
        catch (Exception e)
        {
            m_Util.WriteLog(LOG_ERR, "Exception in SendCallback" + e.ToString());
            sendDone.Set();
        }
    }

    public bool CheckDevice()
    {
        m_Util.WriteLog(LOG_DEBUG, "Get TSE Information");

        // ResponseJson is passed by ref, so it receives the reply JSON directly; it is cleared first,
        // so a failed exchange leaves no earlier reply in it.
        ResponseJson = null;
        return connectSDKSentJSON("{\"cmd\":\"outputLifetimeMonitoring\",\"version\":\"1.0.0\"}", ref ResponseJson);
    }

    /// <summary>
    /// Per-read state: the socket, a 256-byte buffer, and the text collected so far.
    /// </summary>
    private sealed class ReceiveState
    {
        public const int BufferSize = 256;
        public Socket ClientSocket;
        public byte[] buffer = new byte[BufferSize];
        public StringBuilder response = new StringBuilder();
    }
}
