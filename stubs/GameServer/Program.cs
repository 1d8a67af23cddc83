// Game server stand-in: the console program (dotnet run --project stubs/GameServer -- [--port N] [--http-port N] [--setting DIR]).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int tcpPort = 0;
			int httpPort = Server.DefaultHttpPort;
			string settingDir = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length)
					tcpPort = int.Parse(args[++i]);
				else if (args[i] == "--http-port" && i + 1 < args.Length)
					httpPort = int.Parse(args[++i]);
				else if (args[i] == "--setting" && i + 1 < args.Length)
					settingDir = args[++i];
				else if (args[i] == "--quiet")
					Server.g_Quiet = true;
				else
				{
					Console.Error.WriteLine("usage: GameServer [--port N] [--http-port N] [--setting DIR] [--quiet]");
					return 2;
				}
			}
			if (settingDir == null)
				settingDir = Server.FindSettingDir();
			if (tcpPort == 0)
				tcpPort = Server.ConnectionPort(settingDir);
			if (tcpPort == 0)
				tcpPort = Server.DefaultTcpPort;

			Server server = new Server();
			server.Start(httpPort, tcpPort, settingDir);

			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
