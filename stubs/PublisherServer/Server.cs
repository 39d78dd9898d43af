// Stand-in for the publisher's servers (accounts, cloud save, code redeem): loopback only, in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PublisherServer
{
	public class Server
	{
		const string Hash = "sha256(password+salt)";
		HttpListener listener;
		readonly Dictionary<string, string> accounts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, string> saves = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, int> codes = new Dictionary<string, int>();
		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		// Redeem codes are kept as the game sends them: SHA-256 (lowercase hex) of the upper-cased code.
		public void Start(int port, IDictionary<string, int> redeemCodes)
		{
			if (redeemCodes != null)
				foreach (var c in redeemCodes)
					codes[HashCode(c.Key.ToUpperInvariant())] = c.Value;
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			var l = listener;
			new Thread(() => {
				while (l.IsListening) {
					HttpListenerContext ctx;
					try { ctx = l.GetContext(); } catch (Exception) { break; }
					// A request that Stop cuts off is dropped (it must not end the process).
					ThreadPool.QueueUserWorkItem(_ => { try { Handle(ctx); } catch (Exception) { } });
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			if (listener != null) listener.Close();
			listener = null;
		}

		public static int FreePort()
		{
			var t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int port = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return port;
		}

		public static string HashCode(string code)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(code))).ToLowerInvariant();
		}

		void Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
			string path = req.Url.AbsolutePath.TrimEnd('/');
			int status = 200;
			string answer;
			try {
				lock (accounts)
					answer = Route(req.HttpMethod, path, body, req.Headers["Authorization"], ref status);
			} catch (Exception e) {
				status = 400;
				answer = Error(e.Message);
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = answer.StartsWith("{") ? "application/json" : "text/plain";
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		// LoadingScreen shows "result" for register/reset failures and "errorMessage" for sign-in failures.
		static string Error(string message)
		{
			return new JObject { ["result"] = message, ["errorMessage"] = message }.ToString(Newtonsoft.Json.Formatting.None);
		}

		const string OK = "{\"result\":\"OK\"}";

		string Route(string method, string path, string body, string authorization, ref int status)
		{
			if (method == "POST" && path.EndsWith("/crypt/crypt.php")) {
				string hash = null;
				foreach (string pair in body.Split('&')) {
					int eq = pair.IndexOf('=');
					if (eq > 0 && Uri.UnescapeDataString(pair.Substring(0, eq)) == "hash")
						hash = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
				}
				int gold;
				if (hash != null && codes.TryGetValue(hash.ToLowerInvariant(), out gold))
					return gold.ToString();
				status = 404;
				return "Unknown code";
			}
			if (method == "POST" && path.EndsWith("/accounts")) {
				JObject json = JObject.Parse(body);
				string email = (string)json["email"], hash = (string)json[Hash];
				if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(hash)) {
					status = 400;
					return Error("Email and password are required");
				}
				if (accounts.ContainsKey(email)) {
					status = 409;
					return Error("Email already registered");
				}
				accounts[email] = hash;
				return OK;
			}
			if (method == "POST" && path.EndsWith("/accounts/password-reset")) {
				string email = (string)JObject.Parse(body)["email"];
				if (email == null || !accounts.ContainsKey(email)) {
					status = 404;
					return Error("Unknown email");
				}
				Console.WriteLine("password reset sent to " + email);
				return OK;
			}
			bool auth = path.EndsWith("/accounts/auth"), save = path.EndsWith("/accounts/save");
			if (auth || save) {
				string email = Authorised(authorization);
				if (email == null) {
					status = 401;
					return Error("Wrong email or password");
				}
				if (auth && method == "GET")
					return OK;
				if (save && method == "GET") {
					string data;
					return new JObject { ["result"] = "OK", ["save"] = saves.TryGetValue(email, out data) ? data : "" }.ToString(Newtonsoft.Json.Formatting.None);
				}
				if (save && method == "PUT") {
					saves[email] = body;
					return OK;
				}
			}
			status = 404;
			return Error("Not found");
		}

		// The email of the account that the Authorization JSON {"hawk":{"email":..,"sha256(password+salt)":..}} names, or null.
		string Authorised(string authorization)
		{
			if (string.IsNullOrEmpty(authorization)) return null;
			JToken hawk = JObject.Parse(authorization)["hawk"];
			string email = (string)hawk?["email"], hash = (string)hawk?[Hash], known;
			return email != null && accounts.TryGetValue(email, out known) && known == hash ? email : null;
		}
	}
}
