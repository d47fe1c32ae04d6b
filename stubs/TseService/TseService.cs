// Stand-in for the signature device's local SDK service, which is a vendor program that can't be
// had here. It speaks the protocol as TseSocketClient writes it: every message is XML ended by
// one NUL byte. The device's reply is read from the JSON file it is given, at every request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

public sealed class TseService
{
    private static readonly Regex CommandPattern = new Regex("<message\\s+cmd\\s*=\\s*\"([^\"]*)\"");

    private readonly TcpListener m_Listener;
    private readonly string m_ReplyFile;

    public TseService(int port, string replyFile)
    {
        m_Listener = new TcpListener(IPAddress.Loopback, port);
        m_ReplyFile = replyFile;
    }

    /// <summary>
    /// Usage: TseService.exe REPLY_JSON_FILE PORT
    /// </summary>
    public static void Main(string[] args)
    {
        TseService service = new TseService(int.Parse(args[1]), args[0]);
        service.Start();
        Console.WriteLine("SDK service stand-in on 127.0.0.1:" + args[1] + " serving " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        m_Listener.Start();
        Thread accept = new Thread(AcceptLoop);
        accept.IsBackground = true;
        accept.Start();
    }

    public void Stop()
    {
        m_Listener.Stop();
    }

    private void AcceptLoop()
    {
        try
        {
            while (true)
            {
                TcpClient client = m_Listener.AcceptTcpClient();
                Thread session = new Thread(() => Serve(client));
                session.IsBackground = true;
                session.Start();
            }
        }
        catch (SocketException)
        {
            // Stop() closes the listener.
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                Send(stream, new XElement("response", new XElement("cmd", "interface")));
                string message;
                while ((message = Receive(stream)) != null)
                {
                    Match command = CommandPattern.Match(message);
                    if (command.Groups[1].Value == "getTSE")
                    {
                        Send(stream, new XElement("response",
                            new XElement("result", "success"),
                            new XElement("json", File.ReadAllText(m_ReplyFile))));
                    }
                    else if (command.Groups[1].Value == "setInterface")
                    {
                        // Both the authentication and the close message.
                        Send(stream, new XElement("response", new XElement("cmd", "success")));
                    }
                    else
                    {
                        Send(stream, new XElement("response", new XElement("cmd", "error")));
                    }
                }
            }
            catch (IOException)
            {
                // The client went away without a word.
            }
        }
    }

    /// <summary>
    /// The next message without its NUL byte, or null when the client has closed.
    /// </summary>
    private static string Receive(NetworkStream stream)
    {
        List<byte> message = new List<byte>();
        int next;
        while ((next = stream.ReadByte()) != 0)
        {
            if (next < 0)
            {
                return null;
            }
            message.Add((byte)next);
        }
        return Encoding.UTF8.GetString(message.ToArray());
    }

    private static void Send(NetworkStream stream, XElement message)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(message.ToString(SaveOptions.DisableFormatting) + "\0");
        stream.Write(bytes, 0, bytes.Length);
    }
}
