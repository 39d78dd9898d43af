// Stand-in for the HTTP client plug-in (its URL.cs is in src/HTTP), written over HttpClient; not the real plug-in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
	public class Response
	{
		public string Text;
	}

	public class Request
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		public string method, uri;
		public byte[] bytes;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		volatile bool done;
		volatile Exception error;
		public Response response;

		public Request (string method, string uri) { this.method = method; this.uri = uri; }

		Task task;
		int sentFrame;

		// As with WWW, from the frame after Send the frame waits for the answer (up to the timeout).
		public bool isDone { get { if (task != null && UnityEngine.Time.frameCount > sentFrame) task.Wait(TimeSpan.FromSeconds(35)); return done; } }
		public Exception exception { get { return error; } }

		public void SetHeader (string name, string value) { headers[name] = value; }

		// Sends in the background; any status is a response, a failed connection sets exception.
		public void Send ()
		{
			sentFrame = UnityEngine.Time.frameCount;
			task = Task.Run(async () => {
				try
				{
					HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), uri);
					if (bytes != null) msg.Content = new ByteArrayContent(bytes);
					foreach (KeyValuePair<string, string> h in headers)
						if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
							msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					HttpResponseMessage r = await client.SendAsync(msg);
					response = new Response { Text = await r.Content.ReadAsStringAsync() };
					done = true;
				}
				catch (Exception e) { error = e; }
			});
		}
	}
}
