// Part of the SQL Server stand-in (see Program.cs). Accepts TDS clients on 127.0.0.1 and runs one TdsSession (with its own PostgreSQL connection) per client.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace SqlServerStandIn
{
	public sealed class TdsServer
	{
		readonly string postgres;
		readonly ConcurrentDictionary<TdsSession, bool> sessions = new ConcurrentDictionary<TdsSession, bool>();
		TcpListener listener;

		public TdsServer(int port, string postgresConnectionString)
		{
			Port = port;
			postgres = postgresConnectionString;
		}

		// The bound port (the real one once started with port 0)
		public int Port { get; private set; }

		public void Start()
		{
			listener = new TcpListener(IPAddress.Loopback, Port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Task.Run(AcceptLoop);
		}

		public void Stop()
		{
			listener?.Stop();
			foreach (TdsSession s in sessions.Keys)
			{
				s.Close();
			}
		}

		async Task AcceptLoop()
		{
			TcpListener l = listener;
			while (true)
			{
				TcpClient client;
				try
				{
					client = await l.AcceptTcpClientAsync();
				}
				catch
				{
					return; // listener stopped
				}
				client.NoDelay = true;
				TdsSession session = new TdsSession(client, postgres);
				sessions[session] = true;
				_ = Task.Factory.StartNew(() =>
				{
					try
					{
						session.Run();
					}
					finally
					{
						sessions.TryRemove(session, out _);
					}
				}, TaskCreationOptions.LongRunning);
			}
		}
	}
}
