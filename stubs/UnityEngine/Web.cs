// Stand-in for the Unity engine: WWW, WWWForm, AssetBundle and Caching. Requests are real HTTP,
// but only to this machine: the setting GAME_HOSTS ("name=127.0.0.1:port;…") points a host name
// at a local address; any other outside host is refused without a call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		Task task;
		byte[] data;
		int version = -1;
		AssetBundle bundle;

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return task == null || task.IsCompleted; } }
		/// <summary>
		/// Only 0 or 1 here; Unity reports fractions while the download runs.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
		public byte[] bytes { get { return data ?? new byte[0]; } }
		public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }
		/// <summary>
		/// Each call makes a new 2x2 texture, and LoadImage does not decode, so the size never
		/// follows the image; Unity decodes the downloaded image.
		/// </summary>
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public AssetBundle assetBundle { get { return bundle ?? (error == null && data != null ? bundle = AssetBundle.FromBytes(data) : null); } }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

		public WWW(string url) { Start(url, null, null); }
		public WWW(string url, WWWForm form) { Start(url, form.data, null); }
		public WWW(string url, byte[] postData) { Start(url, postData, null); }
		public WWW(string url, byte[] postData, Hashtable headers) { Start(url, postData, headers); }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { Start(url, postData, headers == null ? null : new Hashtable(headers)); }

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string cached = Caching.PathFor(url, version);
			if (File.Exists(cached)) return new WWW { url = url, data = File.ReadAllBytes(cached) };
			var w = new WWW(url) { version = version };
			return w;
		}
		WWW() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace("+", " ")); }

		/// <summary>Where a URL really goes: its host mapped to a local address by GAME_HOSTS, or
		/// null when the host is outside this machine.</summary>
		public static Uri Resolve(string url)
		{
			Uri u;
			if (!Uri.TryCreate(url, UriKind.Absolute, out u)) return null;
			if (u.IsFile || u.IsLoopback) return u;
			foreach (string pair in (Environment.GetEnvironmentVariable("GAME_HOSTS") ?? "").Split(';'))
			{
				string[] kv = pair.Split('=');
				if (kv.Length == 2 && kv[0].Trim() == u.Host)
				{
					var b = new UriBuilder(u) { Scheme = "http" };
					string[] hp = kv[1].Trim().Split(':');
					b.Host = hp[0];
					b.Port = hp.Length > 1 ? int.Parse(hp[1]) : 80;
					return b.Uri;
				}
			}
			return null;
		}

		void Start(string address, byte[] post, Hashtable headers)
		{
			url = address;
			Uri target = Resolve(address);
			if (target == null) { error = "Cannot resolve destination host"; return; }
			if (target.IsFile)
			{
				if (File.Exists(target.LocalPath)) data = File.ReadAllBytes(target.LocalPath); else error = "File not found";
				return;
			}
			var req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, target);
			if (post != null) req.Content = new ByteArrayContent(post);
			if (headers != null)
				foreach (DictionaryEntry h in headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString()) && req.Content != null)
						req.Content.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString());
			task = Fetch(req);
		}

		async Task Fetch(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage res = await http.SendAsync(req).ConfigureAwait(false))
				{
					byte[] body = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					foreach (var h in res.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
					if (!res.IsSuccessStatusCode) { error = (int)res.StatusCode + " " + res.ReasonPhrase; return; }
					data = body;
					if (version >= 0) File.WriteAllBytes(Caching.PathFor(url, version), body);
				}
			}
			catch (Exception e) { error = e.Message; }
		}

		/// <summary>
		/// Nothing is cancelled here, so a running request keeps going; Unity's Dispose aborts the
		/// download.
		/// </summary>
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<string> fields = new List<string>();
		public void AddField(string name, string value) { fields.Add(WWW.EscapeURL(name) + "=" + WWW.EscapeURL(value)); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	/// <summary>A bundle is a zip archive: each entry is an asset named by its file name, a
	/// Texture2D for images, an AudioClip for sound, else a TextAsset.</summary>
	public class AssetBundle : Object
	{
		readonly List<Object> assets = new List<Object>();

		internal static AssetBundle FromBytes(byte[] data)
		{
			var b = new AssetBundle();
			try
			{
				using (var zip = new ZipArchive(new MemoryStream(data)))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						var ms = new MemoryStream();
						using (Stream s = e.Open()) s.CopyTo(ms);
						string ext = Path.GetExtension(e.Name).ToLowerInvariant();
						Object o;
						// The AudioClip keeps no sound data, and its length stays 0.
						if (ext == ".png" || ext == ".jpg") { var t = new Texture2D(2, 2); t.LoadImage(ms.ToArray()); o = t; }
						else if (ext == ".ogg" || ext == ".wav" || ext == ".mp3") o = new AudioClip();
						else o = new TextAsset(ms.ToArray());
						o.name = Path.GetFileNameWithoutExtension(e.Name);
						b.assets.Add(o);
					}
			}
			catch (InvalidDataException) { return null; }
			return b;
		}

		public Object[] LoadAll() { return assets.ToArray(); }
		public Object[] LoadAllAssets() { return LoadAll(); }
		public Object Load(string name) { return assets.FirstOrDefault(a => a.name == name); }
		public Object LoadAsset(string name) { return Load(name); }
		public bool Contains(string name) { return Load(name) != null; }
		/// <summary>
		/// Nothing is released, and assets loaded from the bundle stay; in Unity, Unload(true) also
		/// destroys the assets loaded from it.
		/// </summary>
		public void Unload(bool all) { }
	}

	public static class Caching
	{
		static string Folder { get { string d = Path.Combine(Application.persistentDataPath, "bundles"); Directory.CreateDirectory(d); return d; } }
		internal static string PathFor(string url, int version) { return Path.Combine(Folder, Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant() + "_" + version); }
		public static bool IsVersionCached(string url, int version) { return File.Exists(PathFor(url, version)); }
		public static bool CleanCache() { foreach (string f in Directory.GetFiles(Folder)) File.Delete(f); return true; }
		public static bool ready { get { return true; } }
	}
}
