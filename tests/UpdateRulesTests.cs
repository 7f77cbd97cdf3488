using System;
using System.Collections;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class UpdateRulesTests
{
	static readonly string[] tables = { "ProductList", "designers", "ShopList", "navigation_info", "navigation_products" };

	static string Counts(string data)
	{
		using (SQLiteConnection con = new SQLiteConnection("Data Source=" + Harness.ContentDatabase(data)))
		{
			con.Open();
			return string.Join(",", tables.Select(t => new SQLiteCommand("SELECT COUNT(*) FROM " + t, con).ExecuteScalar()));
		}
	}

	// Has WebUpdateManager store the reply's data through one of its Create...Object methods; says whether it did.
	static bool Create(string method, string reply)
	{
		WebUpdateManager update = new GameObject("update").AddComponent<WebUpdateManager>();
		return (bool)typeof(WebUpdateManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(update, new object[] { JsonFx.Json.JsonReader.Deserialize<Hashtable>(reply) });
	}

	// The signature covers the text of "data" as JsonHelper slices it out of the reply.
	[Theory]
	[InlineData("", "{\"a\":{\"b\":\"1\"}}", "", true)]
	[InlineData("", "{\"a\":\"signature}\"}", "", true)]
	[InlineData("", "{\"zip\":\"8001 Zürich\"}", "", true)]
	[InlineData(" ", "{\"a\":\"1\"}", " ", true)]
	[InlineData("", "{\"a\":\"1\"}", "", false)]
	public void SignatureCoversTheDataSlice(string before, string data, string after, bool valid)
	{
		JsonHelper helper = new JsonHelper("{\"data\":" + before + data + after + ",\"signature\":\"" + MD5Hasher.GetSignature(valid ? data : data + " ") + "\"}");
		Assert.Equal(data, helper.data);
		Assert.Equal(valid, helper.signature == MD5Hasher.GetSignature(helper.data));
	}

	// WebUpdateManager reads objects as IDictionary, arrays as object[] and every count and value as a
	// string; a reply of another shape stores nothing and leaves the four products stored before.
	[Theory]
	[InlineData("\"1\"", "\"7\"", 1)]
	[InlineData("1", "\"7\"", 4)]
	[InlineData("\"1\"", "7", 4)]
	public void ProductsAreReadFromStringsOnly(string count, string id, int rows)
	{
		HostSettings s = Harness.Start();
		string reply = "{\"data\":{\"products_count\":" + count + ",\"products\":[{\"ID_intern\":" + id +
			",\"product_activated\":\"1\",\"modell_version\":\"0\",\"image_version\":\"0\"}]}}";
		Assert.Equal(rows == 1, Create("CreateProductObject", reply));
		Assert.StartsWith(rows + ",", Counts(s.data));
	}

	// A record with a field missing (a shop without coordinates, ...) stores nothing and leaves the table as it was.
	[Theory]
	[InlineData("CreateDesignerObject", "designers", "{\"designer_ID\":\"7\"}")]
	[InlineData("CreateShopObject", "shops", "{\"shop_ID\":\"7\",\"shop_activated\":\"1\"}")]
	[InlineData("CreateNavigationMenuObject", "navigationinfos", "{\"navigation_ID\":\"7\"}")]
	[InlineData("CreateNavigationLinkObject", "navigationproducts", "{\"ID_intern_navigation\":\"7\"}")]
	public void ARecordWithAFieldMissingLeavesItsTable(string method, string list, string record)
	{
		HostSettings s = Harness.Start();
		Assert.False(Create(method, "{\"data\":{\"" + list + "_count\":\"1\",\"" + list + "\":[" + record + "]}}"));
		Assert.Equal("4,2,3,9,11", Counts(s.data));
	}

	// The stored version text beside a download, the asked version, whether that one is newer.
	[Theory]
	[InlineData(null, 1, true)]
	[InlineData("1", 1, false)]
	[InlineData("1", 2, true)]
	[InlineData("2", 1, false)]
	[InlineData("NOTEXIST 1", 1, false)]
	[InlineData("NOTEXIST 1", 2, true)]
	[InlineData("x", 1, true)]
	public void StoredVersionDecidesWhatIsNewer(string stored, int version, bool newer)
	{
		if (Engine.persistentDataPath == "") Engine.persistentDataPath = Harness.TempFolder();
		string folder = "v" + Guid.NewGuid().ToString("N");
		AssetDownloadValues asset = new AssetDownloadValues(1, folder, version);
		ImageBundleDownloadValues bundle = new ImageBundleDownloadValues(folder + "/b", version);
		ImageDownloadValues image = new ImageDownloadValues(folder, "i", version);
		Directory.CreateDirectory(FileManager.assetPath + folder);
		Directory.CreateDirectory(FileManager.imagePath + folder);
		if (stored != null)
		{
			File.WriteAllText(FileManager.assetPath + folder + "/AssetVersion.txt", stored);
			File.WriteAllText(FileManager.imagePath + folder + "/b.txt", stored);
			File.WriteAllText(FileManager.imagePath + folder + "/i.txt", stored);
		}
		Assert.Equal(newer, FileManager.isAssetVersionNewer(asset));
		Assert.Equal(newer, FileManager.isImageBundleVersionNewer(bundle));
		Assert.Equal(newer, FileManager.isImageVersionNewer(image));
		// only a newer model is written, with its version
		FileManager.saveAssetToDevice(new byte[] { 1 }, asset);
		Assert.Equal(newer, FileManager.doesAssetExist(asset));
		Assert.Equal(newer ? version + "" : stored, File.Exists(FileManager.assetPath + folder + "/AssetVersion.txt") ? File.ReadAllText(FileManager.assetPath + folder + "/AssetVersion.txt") : null);
	}

	[Fact]
	public void WrongSignatureLeavesTheTables()
	{
		HostSettings s = Harness.Start();
		Assert.Equal("4,2,3,9,11", Counts(s.data));
		// the next start keeps its content (no copy of the bundled database) and gets wrongly signed replies
		PlayerPrefs.SetInt("SetupApplication", 2);
		string bad = Harness.TempFolder();
		File.Copy(Path.Combine(Harness.Output, "data", "catalogue.json"), Path.Combine(bad, "catalogue.json"));
		File.WriteAllText(Path.Combine(bad, "badsignature"), "");
		string backend = Harness.StartBackend(bad);
		Harness.Start(x => { x.backend = backend; x.data = s.data; });
		Assert.Equal(3, Engine.log.Count(l => l == "Warning: SecurityBreach"));
		Assert.Equal("4,2,3,9,11", Counts(s.data));
		Assert.Contains("Button \"Katalog\"", HostApp.Describe());
	}

	[Fact]
	public void WithoutBackendTheMainMenuStillOpens()
	{
		HostSettings s = Harness.Start(x => x.backend = "http://127.0.0.1:1/");
		Assert.Equal("Scene MainMenu_Phone", HostApp.Describe().Split('\n')[0]);
		Assert.Contains("Button \"Katalog\"", HostApp.Describe());
		Assert.Equal("0,0,0,0,0", Counts(s.data));
	}
}
