/*
 * Checks that TseSocketClient.CheckDevice returns false within ten seconds in two cases: when
 * nothing listens on the configured port, and when the service sends its welcome, reads the
 * authentication request and then resets the connection. The check runs on a pool thread so this
 * thread can act as the service.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class TseSocketClientTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CheckDevice_FailsWhenNothingListensOrTheServiceResets(bool listening)
    {
        // Port 0 lets the system choose a free loopback port, which the settings then name.
        TcpListener service = new TcpListener(IPAddress.Loopback, 0);
        service.Start();
        AppConfig.GetConfig().m_Item.EPOSDeviceXMLPort = ((IPEndPoint)service.LocalEndpoint).Port.ToString();
        if (!listening)
        {
            service.Stop();
        }
        Task<bool> check = Task.Run(() => new TseSocketClient().CheckDevice());
        if (listening)
        {
            using (Socket accepted = service.AcceptSocket())
            {
                // The welcome, then the authentication request is read up to its NUL, and the
                // connection is reset (closed without lingering) while the answer is awaited.
                accepted.Send(Encoding.ASCII.GetBytes("<response><cmd>interface</cmd></response>\0"));
                byte[] next = new byte[1];
                while (accepted.Receive(next) == 1 && next[0] != 0)
                {
                }
                // A zero linger timeout makes the close send a reset.
                accepted.LingerState = new LingerOption(true, 0);
            }
            service.Stop();
        }
        Assert.True(check.Wait(10000), "the exchange hangs");
        Assert.False(check.Result);
    }
}
