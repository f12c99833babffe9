// Stand-in for the Unity engine's WWW, WWWForm and AssetBundle (UnityEngine API): real HTTP through HttpClient and EngineSettings.Proxy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityHost;

namespace UnityEngine {
	/// <summary>GET, or POST when a body is given; file:// URLs and bare paths read from disk. Never throws.</summary>
	public sealed class WWW : IDisposable {
		static readonly byte[] none = new byte[0];
		readonly CancellationTokenSource cts = new CancellationTokenSource();
		byte[] body = none;
		string err;
		volatile bool done;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Hashtable headers) {
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !url.Contains("://")) {
				try { body = File.ReadAllBytes(url.Contains("://") ? new Uri(url).LocalPath : url); }
				catch (Exception e) { err = "Couldn't open file " + url + ": " + e.Message; }
				done = true;
				return;
			}
			lock (Engine.net) Engine.inFlight++;
			_ = Run(url, postData, headers);
		}
		async Task Run(string url, byte[] postData, Hashtable headers) {
			try {
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (DictionaryEntry h in headers) {
						string k = h.Key.ToString(), v = h.Value == null ? "" : h.Value.ToString();
						if (req.Content != null && k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.Content.Headers.TryAddWithoutValidation(k, v);
						else req.Headers.TryAddWithoutValidation(k, v);
					}
				using (HttpResponseMessage res = await Engine.http.SendAsync(req, cts.Token)) {
					byte[] b = await res.Content.ReadAsByteArrayAsync(cts.Token);
					if ((int)res.StatusCode >= 400) err = (int)res.StatusCode + " " + (res.ReasonPhrase ?? res.StatusCode.ToString());
					body = b;
				}
			} catch (Exception e) {
				err = cts.IsCancellationRequested ? "Aborted" : e.GetBaseException().Message;
			}
			done = true;
			lock (Engine.net) { Engine.inFlight--; System.Threading.Monitor.PulseAll(Engine.net); }
		}
		/// <summary>Empty until done.</summary>
		public byte[] bytes { get { return done ? body : none; } }
		/// <summary>Null until done; then null or e.g. "404 Not Found".</summary>
		public string error { get { return done ? err : null; } }
		public float progress { get { return done ? 1f : 0f; } }
		internal bool isDone { get { return done; } }
		/// <summary>Cancels a request still running.</summary>
		public void Dispose() { cts.Cancel(); }

		/// <summary>UTF-8; space to '+'; bytes outside 0x20-0x7E and the reserved set to lower-case %xx.</summary>
		public static string EscapeURL(string s) {
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s)) {
				if (b == ' ') sb.Append('+');
				else if (b < 0x20 || b > 0x7E || "@&;:<>=?\"'/\\!#%+$,{}|^[]`".IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}
		public static string UnEscapeURL(string s) {
			List<byte> r = new List<byte>();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '+') r.Add(32);
				else if (s[i] == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2])) { r.Add(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
				else { int n = char.IsSurrogatePair(s, i) ? 2 : 1; r.AddRange(Encoding.UTF8.GetBytes(s.Substring(i, n))); i += n - 1; }
			}
			return Encoding.UTF8.GetString(r.ToArray());
		}
	}

	public sealed class WWWForm {
		readonly List<string> fields = new List<string>();
		/// <summary>A new table holding Content-Type: application/x-www-form-urlencoded.</summary>
		public Hashtable headers { get { Hashtable h = new Hashtable(); h["Content-Type"] = "application/x-www-form-urlencoded"; return h; } }
		public void AddField(string fieldName, string value) { fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value)); }
		/// <summary>The fields as "name=value" pairs joined by '&amp;', UTF-8.</summary>
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
	}

	public sealed class AssetBundle : Object {
		public Object mainAsset { get; internal set; }
		/// <summary>Done at once; the host's Engine.AssetBundleResolver gives the main asset (null bundle when unknown or unreadable).</summary>
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) {
			Object a;
			try { a = Engine.AssetBundleResolver == null ? null : Engine.AssetBundleResolver(binary); } catch (Exception) { a = null; }
			return new AssetBundleCreateRequest { isDone = true, assetBundle = a == null ? null : new AssetBundle { mainAsset = a } };
		}
		/// <summary>false keeps the loaded main asset.</summary>
		public void Unload(bool unloadAllLoadedObjects) {
			if (unloadAllLoadedObjects) Destroy(mainAsset);
			destroyed = true;
		}
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation {
		public AssetBundle assetBundle { get; internal set; }
	}
}
