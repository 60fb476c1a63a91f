// Stand-in for the game's news and telemetry server: a small HTTP server on 127.0.0.1 that answers the news
// request from its own settings and logs every impression (launch/download/play) that the front end posts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public class NewsServer
{
	public string NewsText = "Welcome to the stand-in news server!";
	public string NewsLink = "http://127.0.0.1/news-link";
	public string RawReply;		// when set, sent as it is instead of "text|link" (e.g. "Error|msg" or an HTML page)
	public readonly List<Dictionary<string, string>> Impressions = new List<Dictionary<string, string>>();
	public readonly List<string> NewsRequests = new List<string>();
	public int Port { get; private set; }
	public Action<string> Log = Console.WriteLine;
	HttpListener listener;

	public void Start(int port)
	{
		Port = port;
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		try { listener.Close(); } catch (ObjectDisposedException) { }
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); }
			catch (Exception) { return; }
			string reply;
			if (ctx.Request.Url.AbsolutePath.EndsWith("/impressions_proxy.php"))
			{
				string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
				var fields = new Dictionary<string, string>();
				foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					string[] kv = pair.Split('=', 2);
					fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
				}
				lock (Impressions) Impressions.Add(fields);
				var line = new StringBuilder("impression:");
				foreach (var f in fields) line.Append(' ').Append(f.Key).Append('=').Append(f.Value);
				Log(line.ToString());
				reply = "OK";
			}
			else
			{
				lock (NewsRequests) NewsRequests.Add(ctx.Request.Url.Query);
				Log("news request: " + ctx.Request.Url.PathAndQuery);
				reply = RawReply ?? NewsText + "|" + NewsLink;
			}
			byte[] data = Encoding.UTF8.GetBytes(reply);
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			ctx.Response.OutputStream.Write(data, 0, data.Length);
			ctx.Response.Close();
		}
	}

	// dotnet run --project stubs/NewsServer -- [--port N] [--news TEXT] [--link URL] [--reply RAW]
	public static void Main(string[] args)
	{
		var server = new NewsServer();
		int port = 8085;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--port": port = int.Parse(args[i + 1]); break;
				case "--news": server.NewsText = args[i + 1]; break;
				case "--link": server.NewsLink = args[i + 1]; break;
				case "--reply": server.RawReply = args[i + 1]; break;
			}
		}
		server.Start(port);
		Console.WriteLine("news/telemetry stand-in listening on http://127.0.0.1:" + port + "/");
		Thread.Sleep(Timeout.Infinite);
	}
}
