// Plain stand-in for the UnityHTTP library (HTTP.Request / HTTP.Response): real HTTP through one shared
// HttpClient. The URL is rewritten by Engine.MapUrl (the GAME_HOSTS setting), characters that may not stand
// in a URL (the game writes JSON into its queries unencoded) are percent-encoded, and the request runs off
// the main thread; the callback runs on the main thread for every response, errors included.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(5) })
		{
			Timeout = TimeSpan.FromSeconds(15)
		};

		readonly string method;
		readonly string uri;
		readonly byte[] bytes;
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public Request(string method, string uri, byte[] bytes)
		{
			this.method = method;
			this.uri = uri;
			this.bytes = bytes;
		}

		public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

		public void Send(Action<Response> requestDelegate)
		{
			string url = Escape(Engine.MapUrl(uri));
			Engine.RunAsync(() => Run(url), response => { if (requestDelegate != null) requestDelegate(response); });
		}

		Response Run(string url)
		{
			try
			{
				using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), url))
				{
					// GET requests carry a body in the game's code; like UnityHTTP's server side, only other methods send one.
					bool withBody = bytes != null && !method.Equals("GET", StringComparison.OrdinalIgnoreCase);
					if (withBody) message.Content = new ByteArrayContent(bytes);
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							if (message.Content != null)
							{
								message.Content.Headers.Remove(h.Key);
								message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
						}
						else
						{
							message.Headers.Remove(h.Key);
							message.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage reply = client.Send(message))
					{
						string text;
						using (System.IO.StreamReader reader = new System.IO.StreamReader(reply.Content.ReadAsStream(), Encoding.UTF8))
							text = reader.ReadToEnd();
						return new Response((int)reply.StatusCode, reply.ReasonPhrase ?? string.Empty, text);
					}
				}
			}
			catch (Exception e)
			{
				return new Response(0, e.GetBaseException().Message, string.Empty);
			}
		}

		// Percent-encodes (as UTF-8) every character of the path and query that may not stand in a URL,
		// leaving existing escapes alone.
		static string Escape(string url)
		{
			int scheme = url.IndexOf("://");
			int path = url.IndexOf('/', scheme < 0 ? 0 : scheme + 3);
			if (path < 0) return url;
			StringBuilder sb = new StringBuilder(url.Substring(0, path), url.Length + 16);
			foreach (byte b in Encoding.UTF8.GetBytes(url.Substring(path)))
			{
				char c = (char)b;
				bool plain = b < 0x80 && b > 0x20 && "\"<>\\^`{|}[]".IndexOf(c) < 0;
				if (plain) sb.Append(c);
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
	}

	public class Response
	{
		public Response(int status, string message, string text)
		{
			this.status = status;
			this.message = message;
			Text = text;
		}

		/// <summary>The HTTP status code; 0 when no answer came (the connection failed).</summary>
		public int status;
		/// <summary>The reason phrase, or what went wrong when no answer came.</summary>
		public string message;
		/// <summary>The body, or empty.</summary>
		public string Text { get; private set; }
	}
}
