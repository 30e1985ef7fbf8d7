// Stand-in for UnityEngine.WWW, WWWForm, AssetBundle and Caching: real HTTP with HttpClient. A request
// runs on the thread pool; the engine's next frame waits for it (Internal/Requests.cs), so it is done one
// simulated frame after it started. An asset bundle's assets are the placeholders that Resources gives
// for the same names; Caching remembers the bundle versions downloaded, in a file under the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Internal;

namespace UnityEngine
{
	public sealed class WWW : IDisposable, IWaitable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		readonly int m_StartFrame;
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		AssetBundle m_Bundle;
		Texture2D m_Texture;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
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

		internal Task Finished
		{
			get { return m_Task; }
		}

		internal bool Failed
		{
			get { return m_Error != null; }
		}

		public bool isDone
		{
			get { return m_Task.IsCompleted && Time.s_FrameCount > m_StartFrame; }
		}

		bool IWaitable.IsDone
		{
			get { return isDone; }
		}

		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}

		public float uploadProgress
		{
			get { return isDone ? 1f : 0f; }
		}

		public string url
		{
			get { return m_Url; }
		}

		public string error
		{
			get { return isDone ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_Bytes : new byte[0]; }
		}

		public int bytesDownloaded
		{
			get { return bytes.Length; }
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

		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2);
					m_Texture.LoadImage(bytes);
				}
				return m_Texture;
			}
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

		public void Dispose()
		{
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW(url);
			Caching.Downloaded(url, version, www);
			return www;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return LoadFromCacheOrDownload(url, version);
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

		public static string UnEscapeURL(string s)
		{
			return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> m_Files = new List<Tuple<string, byte[], string, string>>();
		readonly string m_Boundary = "----form" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_Files.Add(Tuple.Create(fieldName, contents, fileName, mimeType));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_Files.Count == 0 ? "application/x-www-form-urlencoded"
					: "multipart/form-data; boundary=\"" + m_Boundary + "\"";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (m_Files.Count == 0)
				{
					List<string> parts = new List<string>();
					foreach (KeyValuePair<string, string> f in m_Fields)
						parts.Add(WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value));
					return Encoding.UTF8.GetBytes(string.Join("&", parts));
				}
				MemoryStream ms = new MemoryStream();
				foreach (KeyValuePair<string, string> f in m_Fields)
					Write(ms, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				foreach (Tuple<string, byte[], string, string> f in m_Files)
				{
					Write(ms, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3
						+ "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
					ms.Write(f.Item2, 0, f.Item2.Length);
					Write(ms, "\r\n");
				}
				Write(ms, "--" + m_Boundary + "--\r\n");
				return ms.ToArray();
			}
		}

		static void Write(MemoryStream ms, string s)
		{
			byte[] b = Encoding.UTF8.GetBytes(s);
			ms.Write(b, 0, b.Length);
		}
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset
		{
			get { return null; }
		}

		public Object Load(string name)
		{
			return Resources.Load(name);
		}

		public Object Load(string name, Type type)
		{
			return Resources.Load(name, type);
		}

		public Object[] LoadAll()
		{
			return new Object[0];
		}

		public bool Contains(string name)
		{
			return true;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public sealed class Caching
	{
		static Dictionary<string, int> s_Versions;

		static string FilePath
		{
			get { return Path.Combine(Engine.DataFolder, "cache", "bundles.txt"); }
		}

		static Dictionary<string, int> Versions
		{
			get
			{
				if (s_Versions != null && s_Folder == Engine.DataFolder) return s_Versions;
				s_Folder = Engine.DataFolder;
				s_Versions = new Dictionary<string, int>();
				if (File.Exists(FilePath))
				{
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int space = line.IndexOf(' ');
						if (space > 0) s_Versions[line.Substring(space + 1)] = int.Parse(line.Substring(0, space));
					}
				}
				return s_Versions;
			}
		}

		static string s_Folder;

		internal static void Downloaded(string url, int version, WWW www)
		{
			www.Finished.ContinueWith(delegate
			{
				if (www.Failed) return;
				lock (typeof(Caching))
				{
					Versions[url] = version;
					Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
					List<string> lines = new List<string>();
					foreach (KeyValuePair<string, int> p in Versions) lines.Add(p.Value + " " + p.Key);
					File.WriteAllLines(FilePath, lines);
				}
			}, TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously);
		}

		public static bool enabled
		{
			get { return true; }
		}

		public static bool ready
		{
			get { return true; }
		}

		public static bool IsVersionCached(string url, int version)
		{
			lock (typeof(Caching))
			{
				int v;
				return Versions.TryGetValue(url, out v) && v == version;
			}
		}

		public static bool CleanCache()
		{
			lock (typeof(Caching))
			{
				Versions.Clear();
				if (File.Exists(FilePath)) File.Delete(FilePath);
			}
			return true;
		}
	}
}
