using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// News, credits, quit, nearest shop by GPS, database error page, tablet menu bar, language, quality.
public class MainMenuTests
{
	static HostSettings Start(Action<HostSettings> change = null) { return Harness.Start(change); }


	static GUI_Handler Handler { get { return (GUI_Handler)UnityEngine.Object.FindObjectOfType(typeof(GUI_Handler)); } }

	/// <summary>Opens the credits and goes back: the last page closing loads the main menu scene again.</summary>
	static string ReloadMainMenu() { return Harness.Run("tap [LogoButton]", "key Escape"); }

	[Fact]
	public void NewsBoxOpensTheNewsAddress()
	{
		Start();
		Assert.Contains("Box \"Neuigkeiten\"", HostApp.Describe());
		Harness.Run("tap Neu im Katalog: Sofa Arve in drei Farben.");
		Assert.Equal("https://example.org/news", EtceteraAndroid.webView[1]);
	}

	// The backend stand-in has no French news: it answers 404 "Not Found", an error that is asked again at the
	// next main menu. A "Not Found" text or a reply without "address" shows nothing either, but is kept 300 s.
	[Theory]
	[InlineData(null, false)]
	[InlineData("Not Found", true)]
	[InlineData("{\"news\": \"Neu\"}", true)]
	public void NewsWithoutAddressOrNotFoundShowsNoneAndOnlyAnErrorIsAskedAgain(string reply, bool kept)
	{
		Start(s => s.language = SystemLanguage.French);
		string news = "Box \"" + LanguageManager.GetString("news") + "\"", dir = Harness.TempFolder();
		Directory.CreateDirectory(Path.Combine(dir, "fr"));
		NewsLoader.newsServerAdress = "file://" + dir;
		if (reply != null)
		{
			File.WriteAllText(Path.Combine(dir, "fr", "news.json"), reply);
			ReloadMainMenu();
		}
		Assert.DoesNotContain(news, HostApp.Describe());
		File.WriteAllText(Path.Combine(dir, "fr", "news.json"), "{\"news\": \"Neu\", \"address\": \"https://example.org/fr\"}");
		Assert.Equal(!kept, ReloadMainMenu().Contains(news));
	}

	[Fact]
	public void CreditsOpenScrollByDragAndClose()
	{
		Start();
		// The credits text fits its box on every screen; only a longer one scrolls, so the test makes it longer.
		Hashtable strings = (Hashtable)typeof(LanguageManager).GetField("activeLanguage", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		string credits = string.Join("\n", Enumerable.Repeat((string)strings["credits"], 8));
		strings["credits"] = credits;
		Harness.Run("tap [LogoButton]");
		// the stand-in records the visible part of the text, always the whole box: the scroll is the text's own rect
		GUICreditsPage page = (GUICreditsPage)UnityEngine.Object.FindObjectOfType(typeof(GUICreditsPage));
		FieldInfo text = typeof(GUICreditsPage).GetField("variableTextRect", BindingFlags.Instance | BindingFlags.NonPublic);
		Assert.Equal(0, ((Rect)text.GetValue(page)).y);
		Harness.Run("drag 500 500 500 200");
		Assert.True(((Rect)text.GetValue(page)).y < -300);
		string shown = Harness.Run("tap Zurück");
		Assert.DoesNotContain(credits, shown);
		Assert.Contains("Button \"Katalog\"", shown);
	}

	[Fact]
	public void EscapeOpensTheQuitPopupCancelClosesItEscapeAgainQuits()
	{
		Start();
		string question = LanguageManager.GetString("androidQuit");
		Assert.Contains(question, Harness.Run("key Escape"));
		Assert.DoesNotContain(question, Harness.Run("tap Abbrechen"));
		Assert.Contains(question, Harness.Run("key Escape"));
		Assert.False(Engine.quitRequested);
		Harness.Run("key Escape");
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void ShopsOpensTheNearestShopAndReusesItFor300Seconds()
	{
		Start();
		Assert.Contains(LanguageManager.GetString("locationSearch"), Harness.Run("gps 46.2 6.15", "tap Händler"));
		Assert.Contains("Label \"Maison Léman\"", Harness.Run("wait 1"));
		// back to the main menu; from Zürich within 300 s the last shop comes again, after them the nearest
		Assert.Contains("Label \"Maison Léman\"", Harness.Run("key Escape", "key Escape", "gps 47.37 8.54", "tap Händler", "wait 1"));
		Assert.Contains("Label \"Wohnhaus Limmat\"", Harness.Run("key Escape", "key Escape", "wait 300", "tap Händler", "wait 1"));
	}

	[Theory]
	[InlineData(47.4f, 8.5f, "Wohnhaus Limmat")]
	[InlineData(46.1f, 8.8f, "Casa Ceresio")]
	public void LocationFinderTakesTheShopNearestToThePosition(float lat, float lon, string shop)
	{
		Start();
		Assert.Contains("Label \"" + shop + "\"", Harness.Run("gps " + lat + " " + lon, "tap Händler", "wait 1"));
	}

	[Fact]
	public void ShopSearchWithoutPositionGivesUpAndCancelClosesThePopup()
	{
		Start();
		string search = LanguageManager.GetString("locationSearch");
		string shown = Harness.Run("tap Händler", "wait " + LocationFinder.waitTime);
		Assert.DoesNotContain(search, shown);
		Assert.Contains("Box \"Geschäfte\"", shown);
		Assert.Equal(GUIPageToOpen.ShopNavigation, Handler.openPages[0].pageId);
		// cancelled, a position found later opens no shop
		shown = Harness.Run("key Escape", "gps 46.2 6.15", "tap Händler", "tap Abbrechen", "wait 2");
		Assert.DoesNotContain(search, shown);
		Assert.Equal(GUIPageToOpen.ShopNavigation, Handler.openPages[0].pageId);
	}

	[Fact]
	public void EmptyCatalogueOpensTheDatabaseErrorPageOnceWhichRestarts()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Start(s => s.backend = "http://127.0.0.1:" + port + "/");
		Assert.Contains("Label \"Database Error\"", Harness.Run("tap Katalog"));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GUIDatabaseErrorPage)));
		// about 3 s after the page opened (at the start of the tap's 1.5 s), level 0 loads
		Assert.False(Engine.RunUntil(() => Application.loadedLevelName == "Boot", 1.4f));
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Boot", 0.3f));
		Assert.Contains("Scene MainMenu_Phone", Harness.Run("wait 3"));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(GUIDatabaseErrorPage)));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GUI_Handler)));
	}

	[Fact]
	public void TabletMenuBarOpensThePages()
	{
		Start(s => { s.width = 2048; s.height = 1536; });
		Assert.Equal("TabletHighRes", GUI_Handler.usedGUISkin.name);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(MenuBar_MainMenu)));
		Assert.DoesNotContain("Button \"Katalog\"", HostApp.Describe());
		Harness.Run("tap Katalog");
		Assert.Equal(GUIPageToOpen.ProductNavigation, Handler.openPages[0].pageId);
		Harness.Run("tap Inspiration");
		Assert.Equal(GUIPageToOpen.InspirationNavigation, Handler.openPages[0].pageId);
	}

	[Fact]
	public void ChangeLanguageSwitchesStringsAndCatalogueTexts()
	{
		Start();
		((LanguageManager)UnityEngine.Object.FindObjectOfType(typeof(LanguageManager))).ChangeLanguage(SystemLanguage.French);
		string shown = Harness.Run("wait 0.1", "tap Catalogue", "tap Catalogue");
		Assert.Contains("Button \"Retour\"", shown);
		Assert.Contains("Salon", shown);
	}

	// A language without a file falls back to German, for the strings and, through usedLanguage, the catalogue.
	[Theory]
	[InlineData(SystemLanguage.French, "Catalogue", "Salon")]
	[InlineData(SystemLanguage.Italian, "Katalog", "Wohnen")]
	public void SystemLanguagePicksTheStringsOrFallsBackToGerman(SystemLanguage language, string catalogue, string header)
	{
		Start(s => s.language = language);
		Assert.Contains(header, Harness.Run("tap " + catalogue, "tap " + catalogue));
	}

	[Fact]
	public void AntiAliasingIsOffWhileAPageIsOpen()
	{
		Start();
		Assert.Equal(4, QualitySettings.antiAliasing);
		Harness.Run("tap [LogoButton]");
		Assert.Equal(0, QualitySettings.antiAliasing);
	}

	[Theory]
	[InlineData(480, 320, 0, DeviceResolition.Low, false)]
	[InlineData(800, 480, 0, DeviceResolition.Mid, false)]
	[InlineData(1136, 640, 0, DeviceResolition.High, false)]
	[InlineData(1024, 768, 0, DeviceResolition.TabletLow, true)]
	[InlineData(2048, 1536, 0, DeviceResolition.TabletHigh, true)]
	[InlineData(1280, 800, 320, DeviceResolition.High, false)]
	[InlineData(1280, 800, 160, DeviceResolition.TabletLow, true)]
	[InlineData(2560, 1600, 300, DeviceResolition.TabletHigh, true)]
	public void DevicePropertiesClassifiesBySizeAndDpi(int width, int height, float dpi, DeviceResolition resolution, bool tablet)
	{
		Harness.Classify(width, height, dpi);
		Assert.Equal(resolution, DeviceProperties.deviceResolution);
		Assert.Equal(tablet, DeviceProperties.isTablet);
	}

	[Fact]
	public void BackwardsPastTheLastPageOnlyWarns()
	{
		Start();
		Handler.Backwards();
		Assert.Contains("Warning: Nice Try to Kill more then all Pages, get a better Idea!", Engine.log);
		Assert.Single(Handler.openPages);
		Assert.Contains("Button \"Katalog\"", Harness.Run("wait 0.5"));
	}
}
