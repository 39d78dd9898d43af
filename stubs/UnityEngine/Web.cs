// Stand-in for the engine (no rendering, physics or assets): WWW requests over HttpClient, in the background.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		// application/x-www-form-urlencoded
		public byte[] data { get { return new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result; } }
	}

	// A GET, or a POST when there is data. A coroutine that yields it resumes once it is done
	// (the frame waits for the answer, up to the timeout).
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;

		public string url { get; }
		public bool isDone { get; private set; }
		public string error { get; private set; }
		public string text { get; private set; } = "";

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (DictionaryEntry h in headers) {
					string k = h.Key.ToString(), v = h.Value.ToString();
					if (!req.Headers.TryAddWithoutValidation(k, v)) req.Content?.Headers.TryAddWithoutValidation(k, v);
				}
			task = Task.Run(() => Send(req));
		}

		async Task Send(HttpRequestMessage req)
		{
			try {
				using (var res = await client.SendAsync(req)) {
					text = System.Text.Encoding.UTF8.GetString(await res.Content.ReadAsByteArrayAsync());
					if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.Message;
			}
			isDone = true;
		}

		internal bool WaitDone()
		{
			task.Wait(TimeSpan.FromSeconds(35));
			return isDone;
		}
	}
}
