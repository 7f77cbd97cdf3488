using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Saving the furnished room, and going home with the save question.</summary>
public class SaveTests
{
	static LoadAndSaveAcess Db { get { return DatabaseManager.loadAndSaveAcessObject; } }
	static GUI_Handler Handler { get { return (GUI_Handler)UnityEngine.Object.FindObjectOfType(typeof(GUI_Handler)); } }

	static void AddProduct(string folder, string product) { Harness.Run("tap Möbel hinzufügen", "tap Katalog", "tap " + folder, "tap " + product, "wait 2"); }

	/// <summary>Opens the sample album 9's scene in VisualizeSzene ("Bearbeiten" on its page).</summary>
	static void OpenSampleScene() { Harness.Run("tap Visualisieren", "tap 09.10.2013", "wait 1", "tap 09.10.2013", "wait 1", "tap Bearbeiten", "wait 2"); }

	static string Image(int album, int scene, string name) { return FileManager.savePath + album + "/Scene" + scene + "/" + name + ".jpg"; }

	static Texture2D Read(string path)
	{
		Texture2D t = new Texture2D(2, 2);
		t.LoadImage(File.ReadAllBytes(path));
		return t;
	}

	static List<(string, Vector3, Quaternion)> Pieces()
	{
		return InstantiateManager.objectList.Select(g => (g.name, g.transform.position, g.transform.rotation)).OrderBy(p => p.name + p.position).ToList();
	}

	static void Tap(string text)
	{
		GUIRecord r = Engine.drawn.Last(x => x.text == text);
		Engine.Tap(r.rect.x + r.rect.width / 2, r.rect.y + r.rect.height / 2);
	}

	/// <summary>Starts a save and runs two seconds of frames; gives the save statuses, whether the opened scene's images were on disk at status 2, and what the progress dialog and the SaveInfo page showed, in order.</summary>
	static (List<int> status, bool imagesAtTwo, List<string> shown) Save(Action start)
	{
		List<int> status = new List<int>();
		List<string> shown = new List<string>();
		bool imagesAtTwo = false;
		SaveManager.SceneSavedEventHandler h = s =>
		{
			status.Add(s);
			if (s == 2) imagesAtTwo = File.Exists(Image(SaveManager.openAlbum, SaveManager.openScene, "SceneImage")) && File.Exists(Image(SaveManager.openAlbum, SaveManager.openScene, "ThumbImage"));
		};
		SaveManager.OnSaveStatusChanged += h;
		start();
		for (int i = 0; i < 60; i++)
		{
			Engine.Frame();
			foreach (string t in Engine.drawn.Where(r => r.owner is GUISaveScene && r.kind == "Box").Select(r => r.text.Trim()).Append(EtceteraAndroid.progressDialog?[1]))
				if (t != null && (shown.Count == 0 || shown[shown.Count - 1] != t)) shown.Add(t);
		}
		SaveManager.OnSaveStatusChanged -= h;
		return (status, imagesAtTwo, shown);
	}

	[Fact]
	public void SavingAFurnishedNewPhotoWritesImagesAndRowsAndReopensIt()
	{
		Harness.Start(s => s.camera = true);
		Engine.acceleration = new Vector3(0.2f, -0.6f, -0.75f);
		Harness.Run("tap Visualisieren", "tap Neues Foto aufnehmen", "tap Ja");
		AddProduct("Wohnen", "Sofa-Modul Arve");
		AddProduct("Leuchten", "Tischleuchte Luna");
		var pieces = Pieces();
		int album = Db.GetLastAlbumId() + 1, scene = Db.GetLastSceneId() + 1;
		float scale = InstantiateManager.staticScaleObject.transform.localScale.x;

		var save = Save(() => Tap("Speichern"));
		Assert.Equal(new[] { "Das Bild wird aufgenommen …", "Das Bild wurde gespeichert." }, save.shown.Take(2));
		// a status 1 a shot; 2 comes last, once the furnished scene's images are written
		Assert.Equal(new[] { 1, 1, 2 }, save.status);
		Assert.True(save.imagesAtTwo);
		// the new album with its empty first scene (the bare photo), then the furnished scene with one row a piece
		Assert.Equal(album, Db.GetLastAlbumId());
		Assert.Equal(scene + 1, Db.GetLastSceneId());
		SceneInformation empty = Db.GetSceneInformation(scene), furnished = Db.GetSceneInformation(scene + 1);
		Assert.Equal((album, true, album, false), (empty.Albumid, empty.isEmptyScene, furnished.Albumid, furnished.isEmptyScene));
		Assert.Equal((scale, new Vector3(PhotoManager.x, PhotoManager.y, PhotoManager.z)), (furnished.SceneScale, furnished.acellerometerValues));
		Assert.NotEqual(Vector3.zero, furnished.acellerometerValues);
		Assert.Equal(pieces.Select(p => p.Item1), Db.ReadInteractiveObjectInstances(scene + 1).Select(o => o.ProductId + "_" + o.subId).OrderBy(n => n));
		Assert.Empty(Db.ReadInteractiveObjectInstances(scene));
		foreach (int id in new[] { scene, scene + 1 })
		{
			Texture2D image = Read(Image(album, id, "SceneImage")), thumb = Read(Image(album, id, "ThumbImage"));
			Assert.Equal((1136, 640, 150, 150), (image.width, image.height, thumb.width, thumb.height));
		}
		// the albums, and the furnished scene's page over them
		Assert.Equal("MainMenu_Phone", Application.loadedLevelName);
		Assert.Equal(new[] { GUIPageToOpen.SceneInfo, GUIPageToOpen.SceneNavigation }, Handler.openPages.Take(2).Select(p => p.pageId));
		Assert.Equal(scene + 1, ActiveObjects.scene);

		Harness.Run("tap Bearbeiten", "wait 3");
		Assert.Equal("VisualizeSzene", Application.loadedLevelName);
		Assert.Equal(pieces, Pieces());
	}

	[Fact]
	public void HomeAsksToSaveOnlyAfterChangesAndYesSaves()
	{
		Harness.Start();
		OpenSampleScene();
		int last = Db.GetLastSceneId();
		// saving with nothing changed does nothing, and home goes at once
		Assert.DoesNotContain("[progress]", Harness.Run("tap Speichern"));
		Assert.Equal(GUIPageToOpen.FurnitureScene, Handler.openPages[0].pageId);
		Assert.Equal(last, Db.GetLastSceneId());
		Assert.Equal("Scene MainMenu_Phone", Harness.Run("tap Möbel hinzufügen", "key Menu", "wait 1").Split('\n')[0]);
		Assert.Null(EtceteraAndroid.alert);

		OpenSampleScene();
		AddProduct("Leuchten", "Tischleuchte Luna");
		Assert.Contains("[alert] Raum speichern | Möchten Sie Ihre Änderungen speichern? | buttons: Ja, Nein", Harness.Run("tap [HomeIcon]"));
		// an opened scene is saved as a new scene of its album
		var save = Save(() => EtceteraAndroid.Engine_ClickAlertButton("Ja"));
		Assert.Equal(new[] { 1, 2 }, save.status);
		Assert.True(save.imagesAtTwo);
		Assert.Equal((9, false, 1), (Db.GetSceneInformation(last + 1).Albumid, Db.GetSceneInformation(last + 1).isEmptyScene, Db.ReadInteractiveObjectInstances(last + 1).Length));
		Assert.Equal(GUIPageToOpen.SceneInfo, Handler.openPages[0].pageId);
		Assert.Equal(last + 1, ActiveObjects.scene);
	}

	[Theory]
	[InlineData("tap Nein")]
	[InlineData("key Escape")]
	public void HomeWithoutYesGoesHomeWithoutSaving(string answer)
	{
		Harness.Start();
		OpenSampleScene();
		AddProduct("Leuchten", "Tischleuchte Luna");
		int last = Db.GetLastSceneId();
		// the Menu key over the catalogue closes the pages first, then asks
		Assert.Contains("[alert] Raum speichern", Harness.Run("tap Möbel hinzufügen", "key Menu", "wait 1"));
		Assert.Equal("Scene MainMenu_Phone", Harness.Run(answer, "wait 1").Split('\n')[0]);
		Assert.Equal(last, Db.GetLastSceneId());
		Assert.Empty(InstantiateManager.objectList);
		Assert.Null(EtceteraAndroid.alert);
	}

	/// <summary>A new photo without furniture saves its album and only the empty scene, and opens that scene (with furniture, the furnished one after it: SavingAFurnishedNewPhotoWritesImagesAndRowsAndReopensIt).</summary>
	[Fact]
	public void ANewPhotoWithoutFurnitureOpensItsSavedEmptyScene()
	{
		Harness.Start(s => s.camera = true);
		Harness.Run("tap Visualisieren", "tap Neues Foto aufnehmen", "tap Ja");
		int album = Db.GetLastAlbumId() + 1, scene = Db.GetLastSceneId() + 1;

		var save = Save(() => Tap("Speichern"));
		Assert.Equal(new[] { 1, 2 }, save.status);
		Assert.True(save.imagesAtTwo);
		Assert.Equal((album, scene), (Db.GetLastAlbumId(), Db.GetLastSceneId()));
		Assert.Equal((album, true), (Db.GetSceneInformation(scene).Albumid, Db.GetSceneInformation(scene).isEmptyScene));
		Assert.False(Directory.Exists(FileManager.savePath + album + "/Scene" + (scene + 1)));
		Assert.Equal(scene, ActiveObjects.scene);
		Assert.Equal(GUIPageToOpen.SceneInfo, Handler.openPages[0].pageId);
	}

	/// <summary>ScaleAndCrop fills the thumbnail and cuts the overflow off both ends evenly: of three stripes along the long side only the middle one is left.</summary>
	[Theory]
	[InlineData(300, 100)]
	[InlineData(100, 300)]
	public void ThumbnailsAreScaledAndCroppedToTheMiddle(int width, int height)
	{
		Texture2D source = new Texture2D(width, height);
		Color[] pixels = new Color[width * height];
		for (int y = 0; y < height; y++)
			for (int x = 0; x < width; x++)
			{
				int third = width > height ? x * 3 / width : y * 3 / height;
				pixels[y * width + x] = third == 0 ? Color.red : third == 1 ? Color.green : Color.blue;
			}
		source.SetPixels(pixels);
		Texture2D thumb = new Texture2D(2, 2);
		thumb.LoadImage(ImageUtil.ResizeAndEncodeToJPEG(source, 150, 150, ScaleMode.ScaleAndCrop));
		Assert.Equal((150, 150), (thumb.width, thumb.height));
		foreach (Color c in new[] { thumb.GetPixel(2, 2), thumb.GetPixel(147, 147), thumb.GetPixel(75, 75) })
			Assert.True(c.g > 0.8f && c.r < 0.2f && c.b < 0.2f, c.ToString());
		// stretched (the scene image), all three stripes stay
		Texture2D stretched = new Texture2D(2, 2);
		stretched.LoadImage(ImageUtil.ResizeAndEncodeToJPEG(source, 60, 60));
		Assert.True(stretched.GetPixel(2, 2).r > 0.8f && stretched.GetPixel(57, 57).b > 0.8f);
	}
}
