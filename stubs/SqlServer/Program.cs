// Stand-in for SQL Server: speaks TDS 7.4 on a loopback port and hands every request to PostgreSQL through Npgsql. Holds no procedures or data of its own.
using System;
using System.Threading;

namespace SqlServerStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 14330;
			string envPort = Environment.GetEnvironmentVariable("SQLSTANDIN_PORT");
			if (args.Length > 0)
			{
				port = int.Parse(args[0]);
			}
			else if (!string.IsNullOrEmpty(envPort))
			{
				port = int.Parse(envPort);
			}
			string pg = Environment.GetEnvironmentVariable("MICROCORE_PG");
			if (string.IsNullOrEmpty(pg))
			{
				pg = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=microcore";
			}
			TdsServer server = new TdsServer(port, pg);
			server.Start();
			Console.WriteLine("listening on 127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
