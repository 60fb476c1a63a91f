// Stand-in for the Unity engine (UnityEngine.WWW): file: URLs read the file; http(s): a real request (GET, or POST of a WWWForm),
// finished before the constructor returns, so the simulated clock never outruns the network.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IPending, IDisposable
	{
		static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		byte[] _bytes = new byte[0];
		string _error;
		AssetBundle _bundle;

		public string url { get; }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url ?? "";
			string u = this.url;
			if (u.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) ReadFile(FilePath(u));
			else if (u.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || u.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) Fetch(u, form).GetAwaiter().GetResult();
			else if (u.StartsWith("jar:", StringComparison.OrdinalIgnoreCase) && u.Contains("!/assets/")) ReadFile(JarPath(u));
			else if (u.Length > 0 && (u[0] == '/' || File.Exists(u))) ReadFile(u);
			else Finish(null, "Unsupported URL: " + u);
		}

		static string FilePath(string u)
		{
			string p = u.Substring(5);
			if (p.StartsWith("//")) p = p.Substring(2);
			if (!File.Exists(p) && p.Contains("%")) { string d = Uri.UnescapeDataString(p); if (File.Exists(d)) p = d; }
			return p;
		}

		// The Android player serves jar:file://<dataPath>!/assets/<file> from its assets folder: <dataPath>/StreamingAssets/<file>.
		static string JarPath(string u)
		{
			int bang = u.IndexOf("!/assets/", StringComparison.Ordinal);
			return FilePath(u.Substring(4, bang - 4)) + "/StreamingAssets/" + u.Substring(bang + "!/assets/".Length);
		}

		void ReadFile(string path)
		{
			if (File.Exists(path)) Finish(File.ReadAllBytes(path), null);
			else Finish(null, "Couldn't open file " + path);
		}

		async Task Fetch(string u, WWWForm form)
		{
			try
			{
				HttpResponseMessage resp;
				if (form != null)
				{
					var content = new ByteArrayContent(form.data);
					// Content-Type is always application/x-www-form-urlencoded, while Unity takes
					// it from form.headers, which becomes multipart/form-data once the form holds
					// binary fields.
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
					resp = await Http.PostAsync(u, content);
				}
				else resp = await Http.GetAsync(u);
				using (resp)
				{
					byte[] body = await resp.Content.ReadAsByteArrayAsync();
					Finish(body, resp.IsSuccessStatusCode ? null : ((int)resp.StatusCode + " " + resp.ReasonPhrase).Trim());
				}
			}
			catch (Exception e)
			{
				string msg = e is TaskCanceledException ? "Request timed out" : e.InnerException?.Message ?? e.Message;
				Finish(null, string.IsNullOrEmpty(msg) ? "Couldn't connect to host" : msg);
			}
		}

		void Finish(byte[] bytes, string error)
		{
			_bytes = bytes ?? new byte[0];
			_error = error;
		}

		public bool isDone => true;
		public float progress => 1f;
		public string error => _error;
		public byte[] bytes => _bytes;
		public string text
		{
			get
			{
				var b = _bytes; int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_bundle != null || _error != null || _bytes.Length == 0) return _bundle;
				try
				{
					string n = url; int q = n.IndexOfAny(new[] { '?', '#' }); if (q >= 0) n = n.Substring(0, q);
					_bundle = AssetBundle.FromBytes(_bytes, Path.GetFileNameWithoutExtension(n));
				}
				catch (InvalidDataException) { Debug.LogError("The asset bundle '" + url + "' can't be loaded because it is not a valid asset bundle."); }
				return _bundle;
			}
		}

		public void Dispose() { _bytes = new byte[0]; }
	}
}
