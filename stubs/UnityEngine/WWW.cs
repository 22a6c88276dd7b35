// Stands in for UnityEngine.WWW and WWWForm: a real HTTP request made with System.Net, done when constructed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		byte[] data = new byte[0];
		Dictionary<string, string> headersIn = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		Texture2D tex;

		public string url { get; private set; }
		/// <summary>
		/// Always true, and progress is always 1, because the constructor has already finished the
		/// request.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public float uploadProgress { get { return 1f; } }
		public int bytesDownloaded { get { return data.Length; } }
		public string error { get; private set; }
		public byte[] bytes { get { return data; } }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get { return headersIn; } }
		// No asset bundle is in the repository: the one a WWW names is blank and its assets are placeholders.
		public AssetBundle assetBundle { get { return new AssetBundle { name = url.Substring(url.LastIndexOf('/') + 1) }; } }
		/// <summary>
		/// Gives a blank 2x2 texture, and the downloaded bytes are never decoded into it as Unity
		/// does with an image response.
		/// </summary>
		public Texture2D texture { get { return tex ?? (tex = new Texture2D(2, 2)); } }
		public Texture2D textureNonReadable { get { return texture; } }
		public ThreadPriority threadPriority { get; set; }
		public override bool keepWaiting { get { return false; } }

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }
		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDictionary(headers)) { }
		/// <summary>
		/// The whole request, including reading the body, runs on the calling thread inside the
		/// constructor, so it blocks until it is done or the 30 s timeout passes, whereas Unity's
		/// WWW downloads in the background.
		/// </summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Send(postData, headers ?? new Dictionary<string, string>());
		}
		static Dictionary<string, string> ToDictionary(Hashtable h)
		{
			var d = new Dictionary<string, string>();
			if (h != null) foreach (DictionaryEntry e in h) d[e.Key.ToString()] = e.Value == null ? "" : e.Value.ToString();
			return d;
		}

		void Send(byte[] postData, Dictionary<string, string> headers)
		{
			HttpWebResponse response = null;
			if (url != null && url.StartsWith("file://"))
			{
				string file = Uri.UnescapeDataString(url.Substring(7));
				if (File.Exists(file)) data = File.ReadAllBytes(file);
				else error = "Couldn't open file " + file;
				return;
			}
			try
			{
				var req = (HttpWebRequest)WebRequest.Create(url);
				req.Proxy = null;
				req.KeepAlive = false;
				req.Timeout = req.ReadWriteTimeout = 30000;
				req.Method = postData == null ? "GET" : "POST";
				foreach (var h in headers)
				{
					string k = h.Key.ToLowerInvariant();
					if (k == "content-type") req.ContentType = h.Value;
					else if (k == "user-agent") req.UserAgent = h.Value;
					else if (k == "accept") req.Accept = h.Value;
					else if (k == "content-length" || k == "host" || k == "connection") continue;
					else req.Headers[h.Key] = h.Value;
				}
				if (postData != null)
				{
					if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
					req.ContentLength = postData.Length;
					using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
				}
				response = (HttpWebResponse)req.GetResponse();
			}
			catch (WebException e)
			{
				response = e.Response as HttpWebResponse;
				if (response == null)
				{
					error = e.Status == WebExceptionStatus.ConnectFailure ? "Cannot connect to destination host"
						: e.Status == WebExceptionStatus.Timeout ? "Request timeout" : e.Message;
					return;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
				return;
			}
			using (response)
			{
				int code = (int)response.StatusCode;
				headersIn["STATUS"] = "HTTP/" + response.ProtocolVersion + " " + code + " " + response.StatusDescription;
				foreach (string k in response.Headers.AllKeys) headersIn[k] = response.Headers[k];
				using (Stream s = response.GetResponseStream())
				{
					Stream r = s;
					string enc = response.Headers["Content-Encoding"] ?? "";
					if (enc.IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0) r = new GZipStream(s, CompressionMode.Decompress);
					else if (enc.IndexOf("deflate", StringComparison.OrdinalIgnoreCase) >= 0) r = new DeflateStream(s, CompressionMode.Decompress);
					var m = new MemoryStream();
					var buf = new byte[16384];
					int n;
					while ((n = r.Read(buf, 0, buf.Length)) > 0) m.Write(buf, 0, n);
					data = m.ToArray();
				}
				if (code < 200 || code >= 300) error = code + " " + response.StatusDescription;
			}
		}

		/// <summary>
		/// Gives an empty clip, and the downloaded audio is not decoded.
		/// </summary>
		public AudioClip GetAudioClip() { return new AudioClip(); }
		public AudioClip GetAudioClip(bool threeD) { return new AudioClip(); }
		/// <summary>
		/// Does nothing, unlike Unity, which loads the downloaded image into the given texture.
		/// </summary>
		public void LoadImageIntoTexture(Texture2D texture) { }
		/// <summary>
		/// Has nothing to release or abort, since the request is already complete once the object
		/// is constructed.
		/// </summary>
		public void Dispose() { }

		/// <summary>
		/// There is no cache, so every call downloads again and version and crc are ignored.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			var b = new StringBuilder();
			foreach (byte c in e.GetBytes(s))
			{
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.') b.Append((char)c);
				else if (c == ' ') b.Append('+');
				else b.Append('%').Append(c.ToString("x2"));
			}
			return b.ToString();
		}
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			var m = new MemoryStream();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '+') m.WriteByte((byte)' ');
				else if (c == '%' && i + 2 < s.Length) { m.WriteByte(Convert.ToByte(s.Substring(i + 1, 2), 16)); i += 2; }
				else { byte[] bs = e.GetBytes(c.ToString()); m.Write(bs, 0, bs.Length); }
			}
			return e.GetString(m.ToArray());
		}
	}

	public class WWWForm
	{
		readonly List<string> names = new List<string>(), files = new List<string>(), types = new List<string>();
		readonly List<byte[]> values = new List<byte[]>();
		bool multipart;
		readonly string boundary = "monsum-" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e) { Add(fieldName, e.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			multipart = true;
			Add(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
		}
		void Add(string n, byte[] v, string file, string type) { names.Add(n); values.Add(v); files.Add(file); types.Add(type); }

		public Dictionary<string, string> headers
		{
			get
			{
				var h = new Dictionary<string, string>();
				h["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				var m = new MemoryStream();
				Action<string> w = str => { byte[] b = Encoding.UTF8.GetBytes(str); m.Write(b, 0, b.Length); };
				for (int i = 0; i < names.Count; i++)
				{
					if (!multipart)
					{
						if (i > 0) w("&");
						w(WWW.EscapeURL(names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(values[i])));
						continue;
					}
					w("--" + boundary + "\r\nContent-Type: " + types[i] + "\r\nContent-disposition: form-data; name=\"" + names[i] + "\"");
					if (files[i] != null) w("; filename=\"" + files[i] + "\"");
					w("\r\n\r\n");
					m.Write(values[i], 0, values[i].Length);
					w("\r\n");
				}
				if (multipart) w("--" + boundary + "--\r\n");
				return m.ToArray();
			}
		}
	}
}
