// Part of the stand-in for SQL Server: listens on a loopback port and runs one TDS session per client.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn
{
    public sealed class StandInServer : IDisposable
    {
        private readonly string dataFolder;
        private readonly int requestedPort;
        private readonly List<(TdsSession Session, Thread Thread)> sessions = new List<(TdsSession, Thread)>();
        private TcpListener listener;
        private Thread acceptThread;
        private volatile bool stopped;
        private int nextSpid = 51;

        public StandInServer(string dataFolder, int port = 0)
        {
            this.dataFolder = Path.GetFullPath(dataFolder);
            requestedPort = port;
        }

        public int Port { get; private set; }

        public void Start()
        {
            Directory.CreateDirectory(dataFolder);
            // This stub binds only to loopback, and with the default port 0 the operating system
            // picks a free port, which is read back into Port, whereas SQL Server listens on its
            // configured addresses and port, 1433 by default.
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "tds-accept" };
            acceptThread.Start();
        }

        public void Dispose()
        {
            if (stopped)
            {
                return;
            }

            stopped = true;
            listener?.Stop();
            acceptThread?.Join(5000);
            List<(TdsSession Session, Thread Thread)> open;
            lock (sessions)
            {
                open = sessions.ToList();
            }

            foreach (var entry in open)
            {
                entry.Session.Abort();
            }

            foreach (var entry in open)
            {
                entry.Thread.Join(5000);
            }
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    break;
                }

                socket.NoDelay = true;
                var session = new TdsSession(socket, dataFolder, nextSpid++);
                var thread = new Thread(() => RunSession(session)) { IsBackground = true, Name = "tds-session" };
                lock (sessions)
                {
                    if (stopped)
                    {
                        socket.Dispose();
                        break;
                    }

                    sessions.Add((session, thread));
                }

                thread.Start();
            }
        }

        private void RunSession(TdsSession session)
        {
            session.Run();
            lock (sessions)
            {
                sessions.RemoveAll(entry => entry.Session == session);
            }
        }
    }
}
