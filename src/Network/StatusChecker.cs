using System.Net.Sockets;

namespace Launcher.Src.Network
{
    public class StatusChecker
    {
        // The game server is up when a TCP connection to it opens.
        public bool CheckStatus()
        {
            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    tcpClient.Connect(Config.ServerIP, Config.ServerPort);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        // Set from the update server's settings.
        public int IsMaintenance() => Config.Maintenance;
    }
}
