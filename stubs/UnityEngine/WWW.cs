// Stand-in for UnityEngine.WWW, AssetBundle and Caching: real HTTP with HttpClient. A request
// runs on the thread pool; the engine's next frame waits for it (Internal/Requests.cs), so it is done one
// simulated frame after it started. An asset bundle's assets are the placeholders that Resources gives
// for the same names; nothing is cached.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Internal;

namespace UnityEngine
{
	public sealed class WWW : IDisposable, IWaitable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly int m_StartFrame;
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_StartFrame = Time.s_FrameCount;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			}
			catch (Exception e)
			{
				m_Error = e.Message;
				m_Task = Task.CompletedTask;
				return;
			}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
					{
						request.Content.Headers.Remove(h.Key);
						request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else
					{
						request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
			}
			m_Task = Send(request);
			Engine.TrackRequest(m_Task);
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
				{
					Dictionary<string, string> headers = new Dictionary<string, string>();
					headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					m_Headers = headers;
					m_Bytes = body;
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public bool isDone
		{
			get { return m_Task.IsCompleted && Time.s_FrameCount > m_StartFrame; }
		}

		bool IWaitable.IsDone
		{
			get { return isDone; }
		}

		public string error
		{
			get { return isDone ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_Bytes : new byte[0]; }
		}

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return isDone ? m_Headers : new Dictionary<string, string>(); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || m_Error != null) return null;
				if (m_Bundle == null) m_Bundle = new AssetBundle();
				return m_Bundle;
			}
		}

		/// <summary>
		/// This does nothing here, so a request still running goes on to the end. In Unity, Dispose
		/// aborts it.
		/// </summary>
		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return EscapeURL(s, Encoding.UTF8);
		}

		// As Unity: form encoding, space as '+'.
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public sealed class AssetBundle : Object
	{
		public Object Load(string name)
		{
			return Resources.Load(name);
		}

		/// <summary>
		/// This always returns an empty array here. Unity returns every asset in the bundle.
		/// </summary>
		public Object[] LoadAll()
		{
			return new Object[0];
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public sealed class Caching
	{
		public static bool enabled
		{
			get { return true; }
		}

		// No asset bundle is cached here (a bundle's assets are loaded as resources), so none is left to clean.
		public static bool CleanCache()
		{
			return true;
		}
	}
}
