// Stand-in for Unity's WWW and WWWForm: http(s) through HttpClient, file:// URLs and plain paths from disk.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
		readonly string boundary = Guid.NewGuid().ToString("N");
		/// <summary>As Unity's: a new table on each get, holding the Content-Type of data; what is added to it is sent only with that table.</summary>
		public Hashtable headers { get { return new Hashtable { { "Content-Type", "multipart/form-data; boundary=\"" + boundary + "\"" } }; } }
		/// <summary>The form as a multipart/form-data body.</summary>
		public byte[] data
		{
			get
			{
				MultipartFormDataContent body = new MultipartFormDataContent(boundary);
				foreach (KeyValuePair<string, string> f in fields) body.Add(new StringContent(f.Value ?? "", Encoding.UTF8), f.Key);
				foreach (Tuple<string, byte[], string, string> f in files)
				{
					ByteArrayContent c = new ByteArrayContent(f.Item2);
					c.Headers.ContentType = MediaTypeHeaderValue.Parse(f.Item4);
					body.Add(c, f.Item1, f.Item3);
				}
				return body.ReadAsByteArrayAsync().Result;
			}
		}
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}
	}

	public class WWW
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<byte[]> task;
		readonly int startFrame;
		string failure;

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		/// <summary>A POST of postData with these headers (the Content-Type among them); a GET when postData is null.</summary>
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			startFrame = Time.frameCount;
			task = Task.Run(() => Fetch(url, postData, headers));
		}

		async Task<byte[]> Fetch(string url, byte[] postData, Hashtable headers)
		{
			try
			{
				if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(new Uri(url).LocalPath) : url;
					if (!File.Exists(path)) { failure = "Couldn't open file " + path; return new byte[0]; }
					return File.ReadAllBytes(path);
				}
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					foreach (DictionaryEntry h in headers ?? new Hashtable())
						if (string.Equals((string)h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.Content.Headers.TryAddWithoutValidation("Content-Type", Convert.ToString(h.Value));
						else req.Headers.TryAddWithoutValidation((string)h.Key, Convert.ToString(h.Value));
				}
				using (HttpResponseMessage res = await http.SendAsync(req))
				{
					byte[] data = await res.Content.ReadAsByteArrayAsync();
					if (!res.IsSuccessStatusCode) failure = (int)res.StatusCode + " " + res.ReasonPhrase;
					return data;
				}
			}
			catch (TaskCanceledException) { failure = "Request timeout"; }
			catch (Exception e) { failure = e.InnerException != null ? e.InnerException.Message : e.Message; }
			return new byte[0];
		}

		/// <summary>True from the frame after the start: the simulated frame waits for the transfer, so runs repeat.</summary>
		public bool isDone { get { if (Time.frameCount <= startFrame) return false; task.Wait(); return true; } }
		public string error { get { return task.IsCompleted ? failure : null; } }
		/// <summary>The body; waits for the transfer when it is still running.</summary>
		public byte[] bytes { get { return task.Result; } }
		public string text { get { string s = Encoding.UTF8.GetString(bytes); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
		/// <summary>A new texture from the bytes each time (an 8x8 placeholder when they are no image).</summary>
		public Texture2D texture { get { return Texture2D.Engine_Decode(bytes) ?? new Texture2D(8, 8); } }
		AssetBundle bundle;
		public AssetBundle assetBundle { get { return bundle ?? (bundle = AssetBundle.CreateFromMemoryImmediate(bytes)); } }
	}
}
