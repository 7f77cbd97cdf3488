/*
 * Tests the catalogue, inspiration and shop pages by driving the running app, and tests the
 * content database and the download manager by calling them directly. The UI tests start the
 * harness, feed it scripted taps, waits, drags and keys, and then check the GUI records of the
 * last frame and whether the drawn textures came from the backend's image bundles. The database
 * tests build a small database through the access class and read it back per language. One of them
 * copies the bundled database to check reads of rows that cannot be parsed. The download tests
 * preset version files and, for the offline cases, point the backend address at an unreachable
 * local port, then check caching, NOTEXIST marks and the order of events.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CatalogueTests
{
	// The photo drawn in the phone pages' image rect (product, designer and shop pages).
	static Texture Photo()
	{
		// The last texture drawn with its rect at (20, 82), or null when no such draw was
		// recorded, as happens once the product page switches to its 3D view.
		GUIRecord r = Engine.drawn.LastOrDefault(d => d.kind == "DrawTexture" && d.rect.x == 20 && d.rect.y == 82);
		return r == null ? null : r.image;
	}

	/// <summary>
	/// Compares by reference with each loaded bundle's texture, so null, a placeholder or the error
	/// image all give false.
	/// </summary>
	static bool FromBundle(Texture t) { return t != null && DownloadManager.loadedImageBundles.Values.Any(b => b.texture == t); }

	// Textures that the backend's image bundles gave, drawn in the last frame (thumbnails, photos).
	static int BundleImages() { return Engine.drawn.Count(d => FromBundle(d.image)); }

	/// <summary>
	/// Bypasses the menu buttons by asking the GUI_Handler that FindObjectOfType returns for the
	/// page, then runs 1.5 simulated seconds so the page can load its data and images before the
	/// caller inspects it.
	/// </summary>
	static void Open(GUIPageToOpen page)
	{
		((GUI_Handler)UnityEngine.Object.FindObjectOfType(typeof(GUI_Handler))).NewPage(page);
		Engine.RunSeconds(1.5f);
	}

	[Fact]
	public void CatalogueListsFoldersAndActiveProducts()
	{
		Harness.Start();
		// The first tap opens the catalogue's top level, where Katalog is itself a folder box; the
		// second tap opens that folder.
		string shown = Harness.Run("tap Katalog");
		Assert.Contains("Box \"Katalog\"", shown);
		shown = Harness.Run("tap Katalog");
		Assert.Contains("Box \"Wohnen\"", shown);
		Assert.Contains("Box \"Leuchten\"", shown);
		Assert.Equal(3, BundleImages());
		shown = Harness.Run("tap Wohnen");
		Assert.Contains("Box \"Sofa-Modul Arve\"", shown);
		Assert.Contains("Box \"Esstisch Lago\"", shown);
		Assert.DoesNotContain("Regal Fjell", shown);
		// the upper strip goes back to its level
		Assert.Contains("Box \"Leuchten\"", Harness.Run("tap 93 251"));
		// product 103's picture 2 is missing on the backend: marked, the other photos are shown
		shown = Harness.Run("tap Wohnen", "tap Esstisch Lago");
		Assert.Contains("Label \"Tisch Lago\"", shown);
		// imageNames[1] names the product's second picture; the version file beside it must hold
		// the NOTEXIST mark for version 1, which is the same form ImageBundleFollowsItsVersion
		// checks for thumbnails.
		Assert.Equal("NOTEXIST 1", File.ReadAllText(FileManager.imagePath + "products/table1/" + DeviceSpecificRescources.imageNames[1] + ".txt"));
		Assert.True(FromBundle(Photo()));
	}

	[Fact]
	public void InspirationLeadsToTheDesignerPage()
	{
		Harness.Start();
		string shown = Harness.Run("tap Inspiration");
		// Inspiration opens with no box of its own name; the navigation button then leads to the
		// Ideen box.
		Assert.DoesNotContain("Box \"Inspiration\"", shown);
		Assert.Contains("Box \"Ideen\"", Harness.Run("tap [NavigationButton]"));
		shown = Harness.Run("tap Designer", "tap Luca Bernasconi, Lugano");
		Assert.Contains("Label \"Luca Bernasconi\"", shown);
		Assert.Contains("Label \"Luca Bernasconi gestaltet Tische und Leuchten.\"", shown);
		Assert.True(FromBundle(Photo()));
	}

	[Fact]
	public void ShopsListLeadsToTheShopPage()
	{
		Harness.Start();
		// The dealers entry first shows the location search; the shop list is tapped only after 10
		// simulated seconds.
		Assert.Contains("Ihr Standort wird gesucht", Harness.Run("tap Händler"));
		string shown = Harness.Run("wait 10", "tap Geschäfte");
		Assert.Contains("Box \"Deutschschweiz\"", shown);
		Assert.Contains("Box \"Casa Ceresio\"", Harness.Run("tap Romandie und Tessin"));
		Assert.Contains("Label \"Casa Ceresio\"", Harness.Run("tap Casa Ceresio"));
	}

	[Fact]
	public void ProductPageShowsTextPhotosModelColoursDesignerAndShop()
	{
		Harness.Start();
		// The product is chosen before the page opens, because the page reads ActiveObjects when
		// it loads.
		ActiveObjects.product = 101;
		Open(GUIPageToOpen.ProductInfo);
		string shown = Harness.Run("wait 1");
		Assert.Contains("Label \"Sofa Arve\"", shown);
		// The expected text contains the literal characters backslash-n, because the recorded GUI
		// output escapes newlines.
		Assert.Contains("Label \"\\nCHF 1890.00\\n\\nDesigner: Anna Keller\\n\\nModulares Sofa aus Arvenholz mit Bezug in drei Farben.\"", shown);
		Assert.True(FromBundle(Photo()));

		Harness.Run("tap Im Raum ansehen");
		Transform model = GameObject.Find("rotationParent").transform.GetChild(0);
		Assert.Null(Photo());
		Quaternion before = model.localRotation;
		// A 100-pixel horizontal drag must turn the model by more than 45 degrees.
		Harness.Run("drag 200 300 300 300");
		Assert.True(Quaternion.Angle(before, model.localRotation) > 45);

		// the colour bar: two columns of swatches; the second one is red, for the sofa and its stool alike, and the pick closes the bar
		Harness.Run("tap [colorWheelLogo]", "tap 101 286");
		ColorPicker[] pickers = model.GetComponentsInChildren<ColorPicker>();
		Assert.Equal(2, pickers.Length);
		Assert.All(pickers, p => Assert.StartsWith("Stoff Rot", p.AffectedRendererObject.materials[0].name));
		Assert.DoesNotContain(Engine.drawn, r => r.style == "ColorBar");

		Harness.Run("tap Online kaufen");
		// Index 1 holds the URL; the tooltip test in FurnishTests shows index 0 holding the title
		// "Shop".
		Assert.Equal("https://example.org/shop/de/ar-01", EtceteraAndroid.webView[1]);
		// Escape closes the web view first; the designer button on the product page must then open
		// the designer page.
		Assert.Contains("Label \"Anna Keller\"", Harness.Run("key Escape", "tap Designer"));
	}

	[Fact]
	public void ShopPageShowsAddressTimesAndPhotosAndContactsTheShop()
	{
		Harness.Start();
		ActiveObjects.shop = 2;
		Open(GUIPageToOpen.ShopInfo);
		string shown = Harness.Run("wait 1");
		Assert.Contains("Label \"Rue du Rhône 40\\n2e étage\\n1204 Genf\\n\\nTel: +41 22 310 40 40\"", shown);
		Assert.Contains("Label \"Öffnungszeiten\\nMo\\nDi, Mi, Do, Fr\\nSa\\n\"", shown);
		Assert.Contains("Label \"\\n13:30 - 18:30\\n09:30 - 18:30\\n09:30 - 17:00\\n\"", shown);
		// the photos change every 3 seconds
		HashSet<Texture> photos = new HashSet<Texture>();
		// Four samples taken 3 seconds apart: each sample must be a bundle texture, and at least
		// two of them must differ, so the slideshow may repeat a photo but must not stay on one.
		for (int i = 0; i < 4; i++)
		{
			Assert.True(FromBundle(Photo()));
			photos.Add(Photo());
			Engine.RunSeconds(3);
		}
		Assert.True(photos.Count > 1);

		// The map button opens a maps query built from the shop's coordinates.
		Assert.Contains("Opened http://maps.google.com/maps?q=46.2033,6.1475", Harness.Run("tap Auf der Karte"));
		Harness.Run("tap Anfrage per E-Mail");
		Assert.Equal("info@example.com", EtceteraAndroid.mail.to);
		// Escape leaves the mail view. Anrufen asks for confirmation: Nein must open nothing, and
		// Ja must open a tel: URL.
		Harness.Run("key Escape", "tap Anrufen");
		Assert.DoesNotContain("Opened", Harness.Run("tap Nein"));
		Harness.Run("tap Anrufen");
		Assert.Contains("Opened tel:", Harness.Run("tap Ja"));
		Assert.Contains("Box \"Geschäfte\"", Harness.Run("tap Alle Händler"));
	}

	// A content database filled through ProductNavigationShopAcess itself.
	static ProductNavigationShopAcess Content(string path = null)
	{
		// Without a path, the database file goes in the folder Harness.TempFolder gives.
		ProductNavigationShopAcess db = new ProductNavigationShopAcess(path ?? Path.Combine(Harness.TempFolder(), "content.db"));
		// Three top-level folders (parent 0), two of them under Catalogue with folderOrder 2 and
		// 1, plus folder 11 under folder 1; only folder 11 has French and Italian headers.
		db.SaveNavigationInformation(new[] {
			new NavigationMenuObject { navigation_ID = 1, navparent_ID = 0, folderOrder = 2, menu_item = "Catalogue", image_path = "nav/a", header_de = "Katalog", header_en = "Catalogue" },
			new NavigationMenuObject { navigation_ID = 2, navparent_ID = 0, folderOrder = 1, menu_item = "Catalogue", image_path = "nav/b", header_de = "Neu", header_en = "New" },
			new NavigationMenuObject { navigation_ID = 3, navparent_ID = 0, folderOrder = 3, menu_item = "Inspiration", image_path = "nav/c", header_de = "Inspiration", header_en = "Inspiration" },
			new NavigationMenuObject { navigation_ID = 11, navparent_ID = 1, folderOrder = 1, menu_item = "Catalogue", image_path = "nav/d", header_de = "Wohnen", header_fr = "Salon", header_it = "Soggiorno", header_en = "Living" } });
		// Product 104 is inactive; only product 101 has French and Italian headers.
		db.SaveProductInformation(new[] {
			new ProductObject { ID_intern = 101, product_activated = true, product_header_de = "Sofa", product_header_fr = "Canapé", product_header_it = "Divano", image_path = "p/1" },
			new ProductObject { ID_intern = 104, product_activated = false, product_header_de = "Regal", image_path = "p/4" } });
		db.SaveDesignerInformation(new[] { new DesignerObject { designer_ID = 1, designer_activated = true, designer_header = "Anna Keller", designer_image_path = "d/1" } });
		db.SaveShopInformation(new[] { new ShopObject { shop_ID = 1, shop_activated = true, shop_name_de = "Limmat", shop_name_fr = "Limmat FR", shop_name_it = "Limmat IT", shop_image_path = "s/1" } });
		// The link order under folder 1 differs from the AutoincrementID order: by folderOrder it
		// is designer (1), product 101 (2), shop (3) and product 104 (4), while AutoincrementID 1
		// is the shop. The expected designer-product-shop order therefore shows that folderOrder
		// does the sorting.
		db.SaveNavigationLinking(new[] {
			new NavigationLinkObject { AutoincrementID = 1, navigation_ID = 1, folderOrder = 3, shop_ID = 1 },
			new NavigationLinkObject { AutoincrementID = 2, navigation_ID = 1, folderOrder = 1, designer_ID = 1 },
			new NavigationLinkObject { AutoincrementID = 3, navigation_ID = 1, folderOrder = 2, intern_ID = 101 },
			new NavigationLinkObject { AutoincrementID = 4, navigation_ID = 1, folderOrder = 4, intern_ID = 104 } });
		return db;
	}

	[Theory]
	[InlineData("Catalogue", "de", "Neu,Katalog")]
	[InlineData("Catalogue", "es", "New,Catalogue")]
	[InlineData("Inspiration", "de", "")]
	public void TopLevelPointsAreTheMenuItemsFolders(string category, string language, string headers)
	{
		// Worked case: Catalogue in de gives Neu (folderOrder 1) before Katalog (2); es has no
		// header of its own and gets the English ones; for Inspiration the joined headers must be
		// empty, although folder 3 is a top-level folder with that menu item.
		Assert.Equal(headers, string.Join(",", Content().ReadTopNavigationPoints(language, category).Select(p => p.header)));
	}

	// Linked designers, products and shops in link order (inactive ones left out), then the folders;
	// folders have an English header, products and shops fall back to German.
	[Theory]
	[InlineData("de", "Anna Keller,Sofa,Limmat,Wohnen")]
	[InlineData("fr", "Anna Keller,Canapé,Limmat FR,Salon")]
	[InlineData("it", "Anna Keller,Divano,Limmat IT,Soggiorno")]
	[InlineData("en", "Anna Keller,Sofa,Limmat,Living")]
	[InlineData("es", "Anna Keller,Sofa,Limmat,Living")]
	public void ObjectsUnderParentFallBackPerLanguage(string language, string headers)
	{
		// Four points remain: inactive product 104 is dropped, and folder 11 comes after the
		// linked objects even though its own folderOrder is 1.
		NavigationPoint[] points = Content().ReadObjectsUnderParent(language, 1);
		Assert.Equal(headers, string.Join(",", points.Select(p => p.header)));
		Assert.Equal(new[] { LinkedObj.Designer, LinkedObj.Product, LinkedObj.Shop, LinkedObj.Navigation }, points.Select(p => p.linkedObject));
	}

	// Texts that look like numbers (a model name, a price) are read back as they were saved.
	[Fact]
	public void ProductTextsThatLookLikeNumbersAreReadBackAsSaved()
	{
		ProductNavigationShopAcess db = Content();
		// Read back as a number, 1890.00 would lose its trailing zeros, and the whole line would
		// no longer match.
		db.SaveProductInformation(new ProductObject { ID_intern = 105, product_header_de = "606", product_price = "1890.00" });
		ProductObject product = db.ReadProductInformation(105);
		Assert.Equal("606 1890.00", product.product_header_de + " " + product.product_price);
	}

	// A row a reader cannot read opens the error page and the reader still closes its connection, so the next
	// read works: a price such as 1890.00 in a database of an earlier version (the bundled one, whose product
	// texts keep numbers as numbers), and a folder without an image version.
	[Fact]
	public void AReaderThatCannotReadARowClosesItsConnection()
	{
		string path = Path.Combine(Harness.TempFolder(), "content.db");
		// Starts from the bundled database in the output's StreamingAssets, then adds the test
		// rows through Content.
		File.Copy(Harness.ContentDatabase(Path.Combine(Harness.Output, "StreamingAssets")), path);
		ProductNavigationShopAcess db = Content(path);
		db.SaveProductInformation(new ProductObject { ID_intern = 105, product_price = "1890.00" });
		using (SQLiteConnection con = new SQLiteConnection("Data Source=" + path))
		{
			con.Open();
			// Marks folder 11 as having a 3D model and clears its image version, so the 3D-model
			// reader reaches a folder row without an image version.
			new SQLiteCommand("UPDATE navigation_info SET has3D_modell = 1, image_version = NULL WHERE navigation_ID = 11", con).ExecuteNonQuery();
		}
		// Neither result is checked; both reads only have to leave their connection closed.
		db.ReadProductInformation(105);
		db.ReadObjectsUnderParentWith3dModell("de", 1);
		// This read is the actual check: it still has to return the two Catalogue folders in
		// order.
		Assert.Equal("Neu,Katalog", string.Join(",", db.ReadTopNavigationPoints("de", "Catalogue").Select(p => p.header)));
	}

	// A thumbnail bundle: stored version text (with a local copy unless it is a NOTEXIST mark), asked version,
	// whether the backend answers, and what comes of it.
	[Theory]
	[InlineData("products/sofa1", null, 1, true, true, "1")]
	[InlineData("products/sofa1", "1", 1, false, true, "1")]
	[InlineData("products/sofa1", "1", 2, true, true, "2")]
	[InlineData("products/sofa1", "1", 2, false, true, "1")]
	[InlineData("products/sofa1", "NOTEXIST 1", 1, true, false, "NOTEXIST 1")]
	[InlineData("products/none", null, 1, true, false, "NOTEXIST 1")]
	public void ImageBundleFollowsItsVersion(string folder, string stored, int version, bool online, bool loaded, string storedAfter)
	{
		// Worked rows: stored "1" and asked 2 while online downloads again and stores "2"; offline
		// it keeps the local copy and "1"; a NOTEXIST mark for the asked version is not retried; a
		// folder the backend lacks gets the mark "NOTEXIST 1".
		Harness.Start();
		string file = FileManager.imagePath + folder + "/" + DeviceSpecificRescources.thumbnailName;
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		if (stored != null) File.WriteAllText(file + ".txt", stored);
		// Only a plain stored version gets a local bundle copy, taken from the backend's data in
		// the output folder.
		if (stored == "1") File.Copy(Path.Combine(Harness.Output, "data", "images", folder, DeviceSpecificRescources.thumbnailName), file);
		// Port 1 on the local machine makes every image request fail, which is the offline case.
		if (!online) WebUpdateManager.webImageAddress = "http://127.0.0.1:1/images/";
		NavigationPoint point = new NavigationPoint { imgPath = folder, imgVersion = version };
		point.LoadImage();
		Engine.RunSeconds(1);
		Assert.Equal(loaded, FromBundle(point.img));
		// The error image must be shown exactly when no bundle texture was loaded.
		Assert.Equal(!loaded, point.img == DownloadManager.ErrorImage);
		Assert.Equal(storedAfter, File.ReadAllText(file + ".txt"));
	}

	[Fact]
	public void AssetDownloadsQueueNewestFirst()
	{
		Harness.Start();
		List<string> events = new List<string>();
		DownloadManager.OnAssetLoaded += v => events.Add(v.internId + " " + v.asset.name);
		DownloadManager.OnAssetLoadFailed += v => events.Add(v.internId + " failed");
		DownloadManager.LoadAsset(101, "models/sofa1", 1);
		DownloadManager.LoadAsset(102, "models/lamp1", 2);
		DownloadManager.LoadAsset(105, "models/none", 1);
		Engine.RunSeconds(1);
		// The first request starts at once; of the two queued behind it, the newest one (105) runs
		// before 102.
		Assert.Equal(new[] { "101 Arve", "105 failed", "102 Luna" }, events);
		// The failed model leaves a NOTEXIST mark in its asset folder, so later loads of it do not
		// ask the backend again.
		Assert.Equal("NOTEXIST 1", File.ReadAllText(FileManager.assetPath + "models/none/AssetVersion.txt"));
		// Only the two models that loaded are kept, named by their intern IDs as text.
		Assert.Equal(new[] { "101", "102" }, DownloadManager.LoadedAssets.Select(a => a.name));
		Assert.NotNull(EtceteraAndroid.alert);

		// offline, each at once: the cached bundle, the stored current copy, and the mark that asks no more
		events.Clear();
		WebUpdateManager.webAssetAddress = "http://127.0.0.1:1/AssetBundles/";
		// Dropping 102 from the cache makes its load come from the stored current copy rather than
		// from the cached bundle.
		DownloadManager.CleanAssetFromCash("102");
		DownloadManager.LoadAsset(101, "models/sofa1", 1);
		DownloadManager.LoadAsset(102, "models/lamp1", 2);
		DownloadManager.LoadAsset(105, "models/none", 1);
		Engine.RunSeconds(1);
		Assert.Equal(new[] { "101 Arve", "102 Luna", "105 failed" }, events);
	}

	// An image already loaded is reported at once, and the other names are still downloaded, in the caller's order.
	[Fact]
	public void ImagesAlreadyLoadedAreReportedAndTheOthersDownloaded()
	{
		Harness.Start();
		List<string> events = new List<string>();
		DownloadManager.OnImageLoaded += v => events.Add(v.imageName);
		// This first load puts 2_pic in the loaded set before the batch request.
		DownloadManager.LoadImage("shops/lugano", "2_pic_t_Android.unity3d", 1);
		Engine.RunSeconds(1);
		DownloadManager.LoadImage("shops/lugano", new[] { "1_pic_t_Android.unity3d", "2_pic_t_Android.unity3d", "3_pic_m_Android.unity3d" }, 1);
		Engine.RunSeconds(1);
		// The second 2_pic event is the immediate report of the already loaded image; 1_pic and
		// 3_pic follow as downloads, in the order the caller gave.
		Assert.Equal(new[] { "2_pic_t_Android.unity3d", "2_pic_t_Android.unity3d", "1_pic_t_Android.unity3d", "3_pic_m_Android.unity3d" }, events);
	}
}
