// Stand-in for the game's HTTP server (the real one is not rebuilt). It binds 127.0.0.1 on a free
// port and answers each request path with the file of the same name from a data folder:
// "/ajax/active/log" answers "<data>/ajax/active/log.json"; no file answers 404, so the game's own
// error path shows. It holds no game logic and no answers of its own. (Assets are not served: the
// game's NetworkManager.UseAssetBundle is off, so it loads them from its own resources.)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
	public static class StubServer
	{
		private static HttpListener listener;
		private static string root;

		/// <summary>Starts serving dataFolder; returns the base URL, e.g. "http://127.0.0.1:PORT/".</summary>
		public static string Start(string dataFolder)
		{
			Stop();
			root = Path.GetFullPath(dataFolder);
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string url = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			var thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			thread.Start(listener);
			return url;
		}

		public static void Stop()
		{
			if (listener == null) return;
			try { listener.Close(); } catch (ObjectDisposedException) { }
			listener = null;
		}

		private static void Serve(object state)
		{
			var l = (HttpListener)state;
			while (l.IsListening)
			{
				HttpListenerContext context;
				try { context = l.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private static void Answer(HttpListenerContext context)
		{
			var response = context.Response;
			try
			{
				// The request body is read and dropped: the answer depends on the path alone.
				context.Request.InputStream.CopyTo(Stream.Null);
				string file = FileFor(context.Request.Url.AbsolutePath);
				if (file == null)
				{
					response.StatusCode = 404;
				}
				else
				{
					byte[] body = File.ReadAllBytes(file);
					response.StatusCode = 200;
					response.ContentType = "application/json";
					response.ContentLength64 = body.Length;
					response.OutputStream.Write(body, 0, body.Length);
				}
			}
			catch (Exception)
			{
				response.StatusCode = 500;
			}
			finally
			{
				try { response.Close(); } catch (Exception) { }
			}
		}

		private static string FileFor(string urlPath)
		{
			string relative = Uri.UnescapeDataString(urlPath).Trim('/');
			if (relative.Length == 0) return null;
			string path = Path.Combine(root, relative + ".json");
			return File.Exists(path) ? path : null;
		}
	}
}
