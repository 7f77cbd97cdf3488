/*
 * Tests for the "My rooms" feature, in two groups. The first group starts the program through
 * Harness and then calls FillSaveDatabase, which needs the savePath and the save accessor that the
 * start sets up. These tests drive taps and waits, then check the drawn records, the top page, the
 * database rows and the image files. The second group uses NewDatabase instead: a separate save
 * database in a temporary folder, tested without any program running.
 */
using System;
using System.IO;
using System.Linq;
using JPGEncoding;
using UnityEngine;
using Xunit;

/// <summary>My rooms: albums, a saved room, help, and the save database's rules.</summary>
public class RoomsTests
{
	// 1 October 2013, 12:00 UTC, and one day in seconds: the list headers are the days
	const long Day1 = 1380628800, Day = 86400;

	/// <summary>
	/// Converts the seconds to the local date in the list's dd.MM.yyyy form. Because the times are
	/// at noon UTC, the local date equals the UTC day for offsets from -12 to +11 hours.
	/// </summary>
	static string Header(long unixTime) { return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime.ToString("dd.MM.yyyy"); }

	/// <summary>
	/// The image's content does not matter: the tests recognise each image only by its width and
	/// height, e.g. 150x150 for a thumbnail.
	/// </summary>
	static void Jpg(string path, int width, int height)
	{
		// The album and scene folders do not exist in a fresh save path, and WriteAllBytes does
		// not create them.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, new JPGEncoder(new Texture2D(width, height), 90).GetBytes());
	}

	/// <summary>After a start: a save database made anew through the accessor, album 1 with scene 1 (furnished) and album 2 with scenes 2 (empty) and 3 (furnished), their thumbnails 150x150 and scene images 400x300.</summary>
	static string FillSaveDatabase()
	{
		// Used as a plain string prefix, so every path below is built by concatenation onto it.
		string save = FileManager.savePath;
		// Starting from an empty database makes the new ids 1, 2 and 3, so scene i+1 and its
		// folder name line up with the loop index.
		File.Delete(save + "Save.db");
		LoadAndSaveAcess db = DatabaseManager.loadAndSaveAcessObject;
		(int album, bool empty)[] scenes = { (1, false), (2, true), (2, false) };
		// Both albums are deletable. The first album's row carries Day1 and the second's Day1 +
		// Day.
		db.CreateNewAlbum(Day1, true);
		db.CreateNewAlbum(Day1 + Day, true);
		for (int i = 0; i < scenes.Length; i++)
		{
			// Scene dates are Day1, Day1 + Day and Day1 + 2 * Day, so scene 3 is the newest one in
			// album 2.
			db.CreateNewSceneId(scenes[i].album, scenes[i].empty, 1f, new Vector3(0, -1, 0), Day1 + i * Day);
			// Its one object is product 101, sub 0, material 0, parsed as in
			// PlacedObjectsComeBackUnderTheirProductSubName.
			if (!scenes[i].empty) db.CreateInteractiveObjectInstance(i + 1, "101_0", Vector3.zero, Quaternion.identity, 0);
			// Files go to savePath/album/Scene{id}/, e.g. 2/Scene3/ThumbImage.jpg for the third
			// scene.
			Jpg(save + scenes[i].album + "/Scene" + (i + 1) + "/ThumbImage.jpg", 150, 150);
			Jpg(save + scenes[i].album + "/Scene" + (i + 1) + "/SceneImage.jpg", 400, 300);
		}
		return save;
	}

	/// <summary>
	/// Takes the last matching record, i.e. the latest frame drawn. Last throws if no Box carries
	/// that exact text.
	/// </summary>
	static GUIRecord Box(string text) { return Engine.drawn.Last(r => r.kind == "Box" && r.text == text); }
	/// <summary>
	/// openPages[0] is the page on top.
	/// </summary>
	static GUIPageToOpen Top() { return ((GUI_Handler)UnityEngine.Object.FindObjectOfType(typeof(GUI_Handler))).openPages[0].pageId; }

	[Fact]
	public void AlbumsShowTheirThumbnailsAndListTheirScenes()
	{
		Harness.Start();
		FillSaveDatabase();
		string shown = Harness.Run("tap Visualisieren", "wait 1");
		// newest album first, each with the day of its newest scene and its thumbnail read from savePath
		Assert.True(Box(Header(Day1 + 2 * Day)).rect.x < Box(Header(Day1)).rect.x);
		// Scene 2's day appears nowhere in the album list, because album 2 is represented by scene
		// 3.
		Assert.DoesNotContain(Header(Day1 + Day), shown);
		// One 150x150 thumbnail is drawn per album, and there are two albums.
		Assert.Equal(2, Engine.drawn.Count(r => r.kind == "DrawTexture" && r.image != null && r.image.width == 150 && r.image.height == 150));
		// Tapping album 2's header opens its scene list, where scene 2's own day appears.
		shown = Harness.Run("tap " + Header(Day1 + 2 * Day), "wait 1");
		Assert.Contains(Header(Day1 + Day), shown);
		Harness.Run("tap " + Header(Day1 + Day));
		Assert.Equal(GUIPageToOpen.SceneInfo, Top());
		// The empty scene 2 opens as well, as SceneInfo.
		Assert.Equal(2, ActiveObjects.scene);
	}

	[Fact]
	public void ASavedRoomShowsItsImageTurnsFavouriteSendsAndDeletes()
	{
		Harness.Start();
		string save = FillSaveDatabase();
		// The same header is tapped twice: first album 2 in the album list, then scene 3 in its
		// scene list, which shows the same day.
		Harness.Run("tap Visualisieren", "tap " + Header(Day1 + 2 * Day), "wait 1", "tap " + Header(Day1 + 2 * Day), "wait 1");
		Assert.Contains(Engine.drawn, r => r.kind == "DrawTexture" && r.image != null && r.image.width == 400 && r.image.height == 300);

		Assert.Contains("Button \"Aus Favoriten entfernen\"", Harness.Run("tap Zu Favoriten"));
		// Marking scene 3 as a favourite makes the favourites album the first entry of the album
		// navigation.
		Assert.True(SaveManager.GetSceneInformation(3).isFavorite);
		Assert.Equal(LinkedObj.FavoritesAlbum, SaveManager.GetAlbumNavigation()[0].linkedObject);

		Harness.Run("tap Senden", "tap Per E-Mail");
		// The mail attaches scene 3's 400x300 image from its album folder.
		Assert.Equal(save + "2/Scene3/SceneImage.jpg", EtceteraAndroid.mail.attachment);
		Assert.Equal("Mein eingerichteter Raum", EtceteraAndroid.mail.subject);
		Harness.Run("key Escape");

		// "Nein" keeps the scene, "Ja" removes its row, its objects and its two images and goes back
		Assert.Contains("[alert] Bild löschen | Möchten Sie dieses Bild wirklich löschen? | buttons: Ja, Nein", Harness.Run("tap Bild löschen"));
		Harness.Run("tap Nein");
		// A scene still present reads back with Albumid 2. A removed row reads back with Albumid
		// 0, which is how deletion is checked in this file.
		Assert.Equal(2, SaveManager.GetSceneInformation(3).Albumid);
		Assert.True(File.Exists(save + "2/Scene3/SceneImage.jpg"));
		Harness.Run("tap Bild löschen", "tap Ja");
		Assert.Equal(0, SaveManager.GetSceneInformation(3).Albumid);
		Assert.False(File.Exists(save + "2/Scene3/SceneImage.jpg") || File.Exists(save + "2/Scene3/ThumbImage.jpg"));
		// After "Ja" the page goes back to the album and scene list.
		Assert.Equal(GUIPageToOpen.SceneNavigation, Top());
	}

	[Fact]
	public void AnAlbumWithoutItsThumbnailKeepsTheSharedPlaceholderAfterThePageCloses()
	{
		Harness.Start();
		// FillSaveDatabase returns savePath, so album 1's only thumbnail is removed.
		File.Delete(FillSaveDatabase() + "1/Scene1/ThumbImage.jpg");
		Harness.Run("tap Visualisieren", "wait 1");
		// The album without its thumbnail draws the shared DownloadImage instead.
		Assert.Contains(Engine.drawn, r => r.kind == "DrawTexture" && r.image == DownloadManager.DownloadImage);
		Harness.Run("key Escape");
		// The UnityEngine.Object bool conversion is false for a destroyed object, so closing the
		// page must leave the shared texture alive.
		Assert.True(DownloadManager.DownloadImage);
	}

	[Fact]
	public void ASecondBackWhileTheSavedRoomSlidesOutNeitherHoldsItNorGoesFurther()
	{
		Harness.Start();
		FillSaveDatabase();
		// The two taps on Header(Day1) open album 1 and then its scene 1.
		Harness.Run("tap Visualisieren", "tap " + Header(Day1), "wait 1", "tap " + Header(Day1), "wait 1");
		Assert.Equal(GUIPageToOpen.SceneInfo, Top());
		// the second press comes while the page slides out, a second after the first it is gone
		Engine.Key(KeyCode.Escape);
		Engine.RunSeconds(0.5f);
		Engine.Key(KeyCode.Escape);
		Engine.RunSeconds(0.5f);
		// A single Escape would end on this page as well. Here the second press must neither keep
		// SceneInfo on top nor pop the list page below it.
		Assert.Equal(GUIPageToOpen.SceneNavigation, Top());
	}

	[Fact]
	public void HelpShowsTheTextForThePageUnderItAndATapClosesIt()
	{
		Harness.Start();
		FillSaveDatabase();
		string shown = Harness.Run("tap Visualisieren", "tap [HelpIcon]");
		Assert.Contains("Label \"Wählen Sie links ein Album und darin einen Raum.", shown);
		// A tap anywhere closes the help and leaves the page under it on top.
		Assert.DoesNotContain("Label \"Hilfe\"", Harness.Run("tap 500 300"));
		Assert.Equal(GUIPageToOpen.SceneNavigation, Top());
		shown = Harness.Run("tap " + Header(Day1), "wait 1", "tap " + Header(Day1), "wait 1", "tap [HelpIcon]");
		Assert.Contains("Label \"Das ist Ihr gespeicherter Raum.", shown);
		Assert.Contains("Label \"Hilfe\"", shown);
	}

	/// <summary>
	/// This database is separate from the program's save database, so these tests need no Start.
	/// </summary>
	static LoadAndSaveAcess NewDatabase() { return new LoadAndSaveAcess(Path.Combine(Harness.TempFolder(), "Save.db")); }

	[Fact]
	public void TheNextAlbumAndSceneGetTheLastIdPlusOne()
	{
		LoadAndSaveAcess db = NewDatabase();
		// An empty database gives 0, so the first album and scene get id 1.
		Assert.Equal(0, db.GetLastAlbumId());
		Assert.Equal(0, db.GetLastSceneId());
		// SaveManager names the folders after GetLast...Id() + 1 before the rows are made
		for (int i = 1; i <= 3; i++)
		{
			int album = db.GetLastAlbumId() + 1, scene = db.GetLastSceneId() + 1;
			// Album 2 is made not deletable and scene 1 empty. For i = 2 the scale is 1 and z is
			// 0.4, as checked below.
			db.CreateNewAlbum(Day1 + i, i != 2);
			db.CreateNewSceneId(album, i == 1, 0.5f * i, new Vector3(0.1f, -0.9f, 0.2f * i), Day1 + i * Day);
			Assert.Equal(album, db.GetLastAlbumId());
			Assert.Equal(scene, db.GetLastSceneId());
			Assert.Equal(album, db.GetSceneInformation(scene).Albumid);
		}
		SceneInformation s = db.GetSceneInformation(2);
		Assert.Equal((2, false, false, 1f, new Vector3(0.1f, -0.9f, 0.4f), Day1 + 2 * Day), (s.Albumid, s.isEmptyScene, s.isFavorite, s.SceneScale, s.acellerometerValues, s.DateTime));
		Assert.True(db.GetSceneInformation(1).isEmptyScene);
		AlbumInformation a = db.GetAlbumInformation(2);
		// Album i's row carries Day1 + i, so album 2 has Day1 + 2.
		Assert.Equal((Day1 + 2, false), (a.DateTime, a.Deletable));
		// a deleted scene below the last leaves the next id alone; the last one deleted is given again
		db.DeleteScene(2);
		Assert.Equal(3, db.GetLastSceneId());
		db.DeleteScene(3);
		// Only scene 1 is left, so the last id falls from 3 to 1, past the id 2 deleted earlier.
		Assert.Equal(1, db.GetLastSceneId());
		Assert.Equal(0, db.GetSceneInformation(3).Albumid);
	}

	[Fact]
	public void FavouritesMakeTheirOwnAlbumAheadOfTheAlbums()
	{
		LoadAndSaveAcess db = NewDatabase();
		db.CreateNewAlbum(Day1, true);
		db.CreateNewAlbum(Day1, true);
		// Scene 1 goes to album 1, and scenes 2 and 3 go to album 2. All rows share Day1, so the
		// order checked below does not come from differing dates.
		foreach (int album in new[] { 1, 2, 2 }) db.CreateNewSceneId(album, false, 1, Vector3.zero, Day1);
		// newest album first, shown by its newest scene
		Assert.Equal(new[] { (2, 3, LinkedObj.Album), (1, 1, LinkedObj.Album) }, db.GetAlbumList().Select(p => (p.AlbumId, p.SceneId, p.linkedObject)));
		// An album's scenes are listed by ascending id.
		Assert.Equal(new[] { 2, 3 }, db.GetScenesInAlbum(2).Select(p => p.idToOpen));
		Assert.Empty(db.GetScenesInFavoritesAlbum());
		db.SetSceneFavorite(1, true);
		db.SetSceneFavorite(2, true);
		// With scenes 1 and 2 as favourites, the favourites entry comes first and is shown by
		// scene 2.
		Assert.Equal((2, LinkedObj.FavoritesAlbum), (db.GetAlbumList()[0].SceneId, db.GetAlbumList()[0].linkedObject));
		// Favourite scenes stay in their albums, so the list has the two albums plus the
		// favourites entry.
		Assert.Equal(3, db.GetAlbumList().Length);
		db.SetSceneFavorite(2, false);
		Assert.Equal(new[] { (1, LinkedObj.Scene) }, db.GetScenesInFavoritesAlbum().Select(p => (p.idToOpen, p.linkedObject)));
		Assert.True(db.GetSceneInformation(1).isFavorite);
		Assert.False(db.GetSceneInformation(2).isFavorite);
	}

	[Fact]
	public void DeletingASceneRemovesItsRowObjectsAndImagesOnly()
	{
		Harness.Start();
		string save = FillSaveDatabase();
		LoadAndSaveAcess db = DatabaseManager.loadAndSaveAcessObject;
		// The scene is deleted through SaveManager, which works on both the database and the image
		// files.
		SaveManager.DeleteScene(db.GetSceneInformation(1));
		Assert.Equal(0, db.GetSceneInformation(1).Albumid);
		Assert.Empty(db.ReadInteractiveObjectInstances(1));
		Assert.False(File.Exists(save + "1/Scene1/SceneImage.jpg") || File.Exists(save + "1/Scene1/ThumbImage.jpg"));
		// the other scenes keep theirs; the album without scenes leaves the list
		Assert.Single(db.ReadInteractiveObjectInstances(3));
		Assert.True(File.Exists(save + "2/Scene3/SceneImage.jpg") && File.Exists(save + "2/Scene3/ThumbImage.jpg"));
		// Album 1 has no scenes left and drops out of the list. It is not checked as a row.
		Assert.Equal(new[] { 2 }, db.GetAlbumList().Select(p => p.AlbumId));
	}

	[Fact]
	public void PlacedObjectsComeBackUnderTheirProductSubName()
	{
		LoadAndSaveAcess db = NewDatabase();
		Quaternion turn = Quaternion.Euler(0, 150, 0);
		// The object name is product and sub id joined by "_", e.g. "101_1" reads back as product
		// 101, sub 1. The material is stored separately.
		db.CreateInteractiveObjectInstance(4, "101_1", new Vector3(0.25f, 0, -1.5f), turn, 2);
		db.CreateInteractiveObjectInstance(5, "7_0", Vector3.one, Quaternion.identity, 0);
		// "12_10" checks a sub id with two digits. The scene 5 row must not appear when scene 4 is
		// read.
		db.CreateInteractiveObjectInstance(4, "12_10", Vector3.zero, Quaternion.identity, 11);
		InteractiveObjectInstance[] read = db.ReadInteractiveObjectInstances(4);
		Assert.Equal(new[] { (101, 1, 2), (12, 10, 11) }, read.Select(o => (o.ProductId, o.subId, o.MaterialId)));
		Assert.Equal((new Vector3(0.25f, 0, -1.5f), turn), (read[0].position, read[0].rotation));
	}
}
