// Stands in for the app's web backend (apibackend.php, images, AssetBundles, news, scene sharing) on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

static class Program {
	static string data, scenes;
	static readonly object uploadLock = new object();
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	// Backend PORT [DATAFOLDER] [SCENEFOLDER]
	static void Main(string[] args) {
		string url = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
		data = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data"));
		scenes = Path.GetFullPath(args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "scenes" + args[0]));
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		Console.WriteLine("listening on " + url);
		while (true) {
			HttpListenerContext c = listener.GetContext();
			ThreadPool.QueueUserWorkItem(_ => Handle(c));
		}
	}

	static void Handle(HttpListenerContext c) {
		int status = 200;
		string type = "application/json";
		byte[] body;
		try {
			string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath);
			if (path == "/apibackend.php") {
				body = Api(c.Request.QueryString["action"]);
				if (body == null) { status = 400; body = Encoding.UTF8.GetBytes("Unknown action"); type = "text/plain"; }
			} else if (path == "/upload" && c.Request.HttpMethod == "POST") {
				body = Upload(c.Request, out status);
			} else {
				string file = Locate(path);
				if (file != null && File.Exists(file)) {
					body = File.ReadAllBytes(file);
					type = file.EndsWith(".json") ? "application/json" : file.EndsWith(".jpg") ? "image/jpeg" : "application/octet-stream";
				} else {
					status = 404; type = "text/plain"; body = Encoding.UTF8.GetBytes("Not Found");
				}
			}
		} catch (Exception e) {
			status = 500; type = "text/plain"; body = Encoding.UTF8.GetBytes(e.Message);
		}
		c.Response.StatusCode = status;
		c.Response.ContentType = type;
		c.Response.ContentLength64 = body.Length;
		c.Response.OutputStream.Write(body, 0, body.Length);
		c.Response.Close();
	}

	// Maps /images/, /AssetBundles/, /news/ to the data folder and /scenes/ to the upload folder.
	static string Locate(string path) {
		string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < 2 || parts.Any(p => p == "..")) return null;
		string rest = Path.Combine(parts.Skip(1).ToArray());
		switch (parts[0]) {
			case "images": case "AssetBundles": case "news": return Path.Combine(data, parts[0], rest);
			case "scenes": return Path.Combine(scenes, rest);
		}
		return null;
	}

	static string Md5(string s) {
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
	}

	// The catalogue lists of one action, every value written as a string, counts too, signed.
	static byte[] Api(string action) {
		string[] lists;
		switch (action) {
			case "products": lists = new[] { "products" }; break;
			case "designersandshops": lists = new[] { "designers", "shops" }; break;
			case "navigation": lists = new[] { "navigationinfos", "navigationproducts" }; break;
			default: return null;
		}
		JsonObject catalogue = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "catalogue.json"))).AsObject();
		JsonObject result = new JsonObject();
		foreach (string name in lists) {
			JsonArray rows = new JsonArray();
			foreach (JsonNode row in catalogue[name].AsArray()) {
				JsonObject o = new JsonObject();
				foreach (KeyValuePair<string, JsonNode> field in row.AsObject())
					o[field.Key] = AsString(field.Value);
				rows.Add(o);
			}
			result[name + "_count"] = rows.Count.ToString();
			result[name] = rows;
		}
		string text = result.ToJsonString(options);
		string signed = File.Exists(Path.Combine(data, "badsignature")) ? "bad" + text : text;
		return Encoding.UTF8.GetBytes("{\"data\":" + text + ",\"signature\":\"" + Md5(signed) + "\"}");
	}

	static string AsString(JsonNode v) {
		if (v == null) return null;
		switch (v.GetValueKind()) {
			case JsonValueKind.String: return v.GetValue<string>();
			case JsonValueKind.True: return "1";
			case JsonValueKind.False: return "0";
			default: return v.ToJsonString();
		}
	}

	// POST /upload: checks the signature of sharedSceneData, gives the scene (and a new album) a
	// two-letter server id (a scene's is unique over all albums: the app finds a scene by it alone)
	// and stores the JSON and both images under scenes/<album>/<scene>/.
	static byte[] Upload(HttpListenerRequest request, out int status) {
		MemoryStream ms = new MemoryStream();
		request.InputStream.CopyTo(ms);
		string boundary = request.ContentType.Split("boundary=")[1].Split(';')[0].Trim('"');
		Dictionary<string, byte[]> form = Multipart(ms.ToArray(), boundary);
		string json = Encoding.UTF8.GetString(form["sharedSceneData"]);
		if (request.Headers["signature"] != Md5(json)) {
			status = 403;
			return Encoding.UTF8.GetBytes("Forbidden");
		}
		JsonObject scene = JsonNode.Parse(json).AsObject();
		string albumId, sceneId;
		lock (uploadLock) {
			albumId = (string)scene["albumInfo"]["serverAlbumId"];
			if (string.IsNullOrEmpty(albumId) || albumId.Length != 2 || !albumId.All(char.IsAsciiLetterUpper) || !Directory.Exists(Path.Combine(scenes, albumId)))
				albumId = FreeId(id => Directory.Exists(Path.Combine(scenes, id)));
			string albumFolder = Path.Combine(scenes, albumId);
			Directory.CreateDirectory(albumFolder);
			sceneId = FreeId(id => Directory.GetDirectories(scenes).Any(a => Directory.Exists(Path.Combine(a, id))));
			Directory.CreateDirectory(Path.Combine(albumFolder, sceneId));
			scene["albumInfo"]["serverAlbumId"] = albumId;
			scene["sceneInfo"]["serverSceneId"] = sceneId;
			File.WriteAllText(Path.Combine(albumFolder, sceneId, "sceneData.json"), scene.ToJsonString(options));
			File.WriteAllBytes(Path.Combine(albumFolder, "AlbumBackground.jpg"), form["AlbumBackground"]);
			File.WriteAllBytes(Path.Combine(albumFolder, sceneId, "SceneImage.jpg"), form["SceneImage"]);
		}
		status = 200;
		JsonObject answer = new JsonObject { ["signature"] = Md5(albumId + sceneId), ["serverAlbumId"] = albumId, ["serverSceneId"] = sceneId };
		return Encoding.UTF8.GetBytes(answer.ToJsonString());
	}

	// First two-letter id (AA, AB, ...) not taken.
	static string FreeId(Func<string, bool> taken) {
		for (int i = 0; i < 26 * 26; i++) {
			string id = "" + (char)('A' + i / 26) + (char)('A' + i % 26);
			if (!taken(id)) return id;
		}
		throw new InvalidOperationException("No free id");
	}

	// Parts of a multipart/form-data body by their name.
	static Dictionary<string, byte[]> Multipart(byte[] body, string boundary) {
		Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>();
		byte[] separator = Encoding.ASCII.GetBytes("--" + boundary);
		ReadOnlySpan<byte> all = body;
		int at = all.IndexOf(separator);
		while (at >= 0) {
			int start = at + separator.Length;
			int length = all.Slice(start).IndexOf(separator);
			if (length < 0) break;
			ReadOnlySpan<byte> part = all.Slice(start, length);
			int head = part.IndexOf("\r\n\r\n"u8);
			string headers = Encoding.UTF8.GetString(part.Slice(0, head));
			int n = headers.IndexOf("name=") + 5;
			string name = headers.Substring(n).Split(';', '\r', '\n')[0].Trim('"');
			parts[name] = part.Slice(head + 4, part.Length - head - 6).ToArray();
			at = start + length;
		}
		return parts;
	}
}
