// Stand-in for the publisher's servers: `PublisherServer [port] [--code BSDEMO=500 ...]` (port 8080 by default).
using System;
using System.Collections.Generic;
using System.Threading;

namespace PublisherServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8080;
			var codes = new Dictionary<string, int>();
			for (int i = 0; i < args.Length; i++) {
				if (args[i] == "--code" && i + 1 < args.Length) {
					string[] pair = args[++i].Split('=');
					codes[pair[0]] = int.Parse(pair[1]);
				} else
					port = int.Parse(args[i]);
			}
			var server = new Server();
			server.Start(port, codes);
			Console.WriteLine("Publisher stand-in listening on " + server.Url + "/ (Ctrl+C stops it)");
			var stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			server.Stop();
		}
	}
}
