using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

// The room photo, the visualize scene, placing, dragging, snapping, scale, tooltip and colours.
public class FurnishTests
{
	static HostSettings Start(Action<HostSettings> change = null) { return Harness.Start(change); }

	/// <summary>Takes a new room photo with the camera and keeps it: the visualize scene, empty.</summary>
	static void Room(Action<HostSettings> change = null)
	{
		Start(s => { s.camera = true; if (change != null) change(s); });
		Harness.Run("tap Visualisieren", "tap Neues Foto aufnehmen", "tap Ja");
	}

	static string Add(string list, string product) { return Harness.Run("tap Möbel hinzufügen", "tap Katalog", "tap " + list, "tap " + product); }

	static GUI_Handler Handler { get { return (GUI_Handler)UnityEngine.Object.FindObjectOfType(typeof(GUI_Handler)); } }

	static ObjectDraggerManagerMobile Input { get { return (ObjectDraggerManagerMobile)UnityEngine.Object.FindObjectOfType(typeof(ObjectDraggerManagerMobile)); } }

	static GameObject Piece(string name) { return InstantiateManager.objectList.Find(g => g && g.name == name); }

	/// <summary>A photo file of two colour halves, 8 x 4 pixels, as PNG.</summary>
	static string Photo(byte[] left, byte[] right)
	{
		byte[] px = new byte[8 * 4 * 3];
		for (int i = 0; i < 32; i++) Array.Copy(i % 8 < 4 ? left : right, 0, px, i * 3, 3);
		string file = Path.Combine(Harness.TempFolder(), "room.png");
		using (FileStream f = File.Create(file)) new ImageWriter().WritePng(px, 8, 4, ColorComponents.RedGreenBlue, f);
		return file;
	}

	/// <summary>Where a point of the room is on screen, in GUI coordinates.</summary>
	static Vector2 Gui(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		return new Vector2(p.x, Engine.screenHeight - p.y);
	}

	/// <summary>A finger drags from one point of the room to another on screen and rests there a second before it lifts.</summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		Vector2 a = Gui(from), b = Gui(to);
		Engine.QueueTouches(Engine.Finger(0, a, TouchPhase.Began));
		for (int i = 1; i <= 40; i++) Engine.QueueTouches(Engine.Finger(0, Vector2.Lerp(a, b, i / 10f), i < 10 ? TouchPhase.Moved : TouchPhase.Stationary));
		Engine.QueueTouches(Engine.Finger(0, b, TouchPhase.Ended));
		Harness.Run("wait 1");
	}

	/// <summary>A finger held at first while a second one moves from first + from to first + to, then both lift.</summary>
	static void TwoFingers(Vector2 first, Vector2 from, Vector2 to)
	{
		Harness.Run(string.Format("fingers {0} {1} {2} {3} {4} {5}", first.x, first.y, first.x + from.x, first.y + from.y, first.x + to.x, first.y + to.y));
	}

	[Fact]
	public void TakingAPhotoOpensTheRoomOnItAndAsksToKeepIt()
	{
		HostSettings s = null;
		Start(x => { s = x; x.camera = true; x.photo = Photo(new byte[] { 200, 0, 0 }, new byte[] { 0, 0, 100 }); });
		string shown = Harness.Run("tap Visualisieren", "tap Neues Foto aufnehmen");
		Assert.Contains("Scene VisualizeSzene", shown);
		Assert.Contains("Box \"Foto behalten?\"", shown);
		Assert.True(SaveManager.isNewPicture);
		Assert.Equal(File.ReadAllBytes(s.photo), File.ReadAllBytes(Path.Combine(s.data, "saveData", "10", "AlbumBackground.jpg")));
		// the photo's mean colour and brightness, and the light tinted by them
		Assert.Equal(8, PhotoManager.photo.width);
		Assert.Equal(new Color(100f / 255, 0, 50f / 255, 1), PhotoManager.imageColor);
		Assert.Equal(50f / 255, PhotoManager.imageBrightness, 5);
		Assert.Equal((100f / 255 + 1.7f) / 3, ((Light)UnityEngine.Object.FindObjectOfType(typeof(Light))).color.r, 3);
		// the prompt's other answer takes the photo again and asks again
		Assert.Contains("Box \"Foto behalten?\"", Harness.Run("tap Neues Foto aufnehmen"));
		Assert.DoesNotContain("Foto behalten?", Harness.Run("tap Ja"));
	}

	[Fact]
	public void WithoutACameraTheSameEntryOpensSampleRoomSix()
	{
		Start();
		// the albums page offers no photo without a camera; the entry is GUI_Handler's all the same
		Assert.DoesNotContain("Neues Foto aufnehmen", Harness.Run("tap Visualisieren"));
		Handler.NewPage(GUIPageToOpen.CameraScene);
		string shown = Harness.Run("wait 1");
		Assert.Contains("Scene VisualizeSzene", shown);
		Assert.DoesNotContain("Foto behalten?", shown);
		Assert.Equal(6, SaveManager.openScene);
		Assert.True(PhotoManager.photoLoaded);
	}

	/// <summary>Saves a blue sofa module at (0.5, 0.4, 2) into sample room 6.</summary>
	static void SaveSofaInRoomSix(HostSettings s)
	{
		using (SQLiteConnection con = new SQLiteConnection("Data Source=" + Path.Combine(s.data, "saveData", "Save.db")))
		{
			con.Open();
			new SQLiteCommand("INSERT INTO SaveInteractiveObject(Sceneid,ProductId,subId,PositionX,PositionY,PositionZ,RotationX,RotationY,RotationZ,RotationW,MaterialId) VALUES (6,101,0,0.5,0.4,2,0,0,0,1,2)", con).ExecuteNonQuery();
		}
	}

	[Fact]
	public void EditingASavedRoomPlacesItsSavedPieces()
	{
		HostSettings s = null;
		Start(x => s = x);
		SaveSofaInRoomSix(s);
		Assert.Contains("Scene VisualizeSzene", Harness.Run("tap Visualisieren", "tap 06.10.2013", "tap 06.10.2013", "tap Bearbeiten"));
		GameObject sofa = Assert.Single(InstantiateManager.objectList);
		Assert.Equal("101_0", sofa.name);
		Assert.Equal(new Vector3(0.5f, 0.4f, 2), sofa.transform.position);
		Assert.StartsWith("Stoff Blau", sofa.GetComponent<Renderer>().materials[0].name);
		Assert.True(PhotoManager.photoLoaded && !SaveManager.isNewPicture);
	}

	[Fact]
	public void AddingFurniturePlacesThePiecesOfItsModel()
	{
		Room();
		string list = Harness.Run("tap Möbel hinzufügen", "tap Katalog", "tap Wohnen");
		// only products with a model are offered: not the table without one
		Assert.Contains("Sofa-Modul Arve", list);
		Assert.DoesNotContain("Esstisch Lago", list);
		Assert.False(SaveManager.sceneModified);
		string shown = Harness.Run("tap Sofa-Modul Arve");
		Assert.Contains("Object \"101_0\"", shown);
		Assert.Contains("Object \"101_1\"", shown);
		Assert.Equal(2, InstantiateManager.objectList.Count);
		Assert.True(SaveManager.sceneModified);
		// the pieces keep their layout: the stool stands 1.2 behind the sofa module
		Assert.Equal(1.2f, Piece("101_1").transform.position.z - Piece("101_0").transform.position.z, 3);
	}

	[Fact]
	public void ANewPieceStandsAsNearAsTheFrontOne()
	{
		Room();
		Add("Wohnen", "Sofa-Modul Arve");
		Transform sofa = Piece("101_0").transform;
		Drag(sofa.position, sofa.position + sofa.rotation * Vector3.forward * 1.5f);
		// the card's copy stands on the floor where the module, now the front piece, is on screen
		Harness.Run("tap [dublicateIcon]");
		Assert.Equal(Gui(sofa.position).y, Gui(InstantiateManager.objectList[2].transform.position).y, 1f);
	}

	[Fact]
	public void ADragMovesAPieceOnTheFloorAndTwoFingersTurnIt()
	{
		Room();
		Add("Wohnen", "Sofa-Modul Arve");
		Transform sofa = Piece("101_0").transform, stool = Piece("101_1").transform;
		Vector3 start = sofa.position, stoolStart = stool.position, low = new Vector3(0, 0.3f, 0);
		Drag(start - low, start - low + new Vector3(-1.5f, 0, 0.5f));
		Assert.Equal(0, (sofa.position - start - new Vector3(-1.5f, 0, 0.5f)).magnitude, 0.05f);
		Assert.Equal(stoolStart, stool.position);
		// the second finger goes round the first by a quarter turn: the piece turns by as much about the vertical
		TwoFingers(Gui(sofa.position), new Vector2(100, 0), new Vector2(0, -100));
		Assert.Equal(0, Quaternion.Angle(Quaternion.Euler(0, 60, 0), sofa.rotation), 1);
	}

	[Fact]
	public void OnADesktopTheLeftButtonMovesAPieceAndTheRightOneTurnsIt()
	{
		HostSettings s = null;
		Start(x => { s = x; x.platform = RuntimePlatform.WindowsPlayer; });
		SaveSofaInRoomSix(s);
		// the album page's thumbnails read touches only: the scene page opens as a tap on one opens it
		Harness.Run("tap Visualisieren");
		ActiveObjects.scene = 6;
		Handler.NewPage(GUIPageToOpen.SceneInfo);
		Harness.Run("wait 1", "tap Bearbeiten");
		Transform sofa = Assert.Single(InstantiateManager.objectList).transform;
		Vector2 a = Gui(sofa.position - new Vector3(0, 0.3f, 0)), b = Gui(sofa.position + new Vector3(-1, -0.3f, 0));
		Harness.Run(string.Format("drag {0} {1} {2} {3}", a.x, a.y, b.x, b.y));
		// released at once, it slides on until it is within the slide's stop distance (the root of 0.2) of the cursor
		Assert.InRange(sofa.position.x, -0.5f, -0.5f + Mathf.Sqrt(0.2f));
		Assert.Equal(new Vector2(0.4f, 2), new Vector2(sofa.position.y, sofa.position.z));
		// the right button takes the piece at its grab point and carries that point a quarter turn round the centre
		RaycastHit hit;
		ObjectDraggerManagerMobile.PieceAt(new Vector2(b.x, Engine.screenHeight - b.y), Camera.main, out hit);
		Vector3 centre = new Vector3(sofa.position.x, hit.point.y, sofa.position.z), to = Gui(centre + Quaternion.Euler(0, 90, 0) * (hit.point - centre));
		Engine.Drag(b.x, b.y, to.x, to.y, 10, 1);
		Harness.Run("wait 1");
		Assert.Equal(0, Quaternion.Angle(Quaternion.Euler(0, 90, 0), sofa.rotation), 1);
		// taken on up past the horizon, where the cursor's ray never comes down to the grab height, the grab point stays turned into the room
		Quaternion turned = sofa.rotation;
		ObjectDraggerManagerMobile.PieceAt(new Vector2(to.x, Engine.screenHeight - to.y), Camera.main, out hit);
		Vector3 grab = hit.point - new Vector3(sofa.position.x, hit.point.y, sofa.position.z);
		Engine.Drag(to.x, to.y, to.x, 5, 10, 1);
		Harness.Run("wait 1");
		Assert.InRange(Quaternion.Angle(Quaternion.identity, Quaternion.FromToRotation(Vector3.forward, sofa.rotation * Quaternion.Inverse(turned) * grab)), 0, 30);
	}

	/// <summary>A room with two sofa modules, where the second stands on the first, one of them then dragged by `by` along the
	/// modules' near direction: the moved one, the one left standing, the modules' right and near directions, the height
	/// below their centre where they are taken, and where both stood.</summary>
	static (GameObject moved, GameObject stayed, Vector3 right, Vector3 near, Vector3 low, Vector3 start) TwoModules(float by)
	{
		Room();
		Add("Wohnen", "Sofa-Modul Arve");
		Add("Wohnen", "Sofa-Modul Arve");
		GameObject a = InstantiateManager.objectList[1], b = InstantiateManager.objectList[3];
		Vector3 right = a.transform.rotation * Vector3.right, near = a.transform.rotation * Vector3.forward;
		Vector3 low = new Vector3(0, 0.3f, 0), start = a.transform.position;
		Drag(start - low, start - low + near * by);
		return a.transform.position == start ? (b, a, right, near, low, start) : (a, b, right, near, low, start);
	}

	// A module held 0.5 from where its right snap point meets the other's left one is pulled there and joins it
	// in a group; held 1.5 from there, within SnapRange but with no pull left, it stays under the finger, alone.
	[Theory]
	[InlineData(0.5f, true)]
	[InlineData(1.5f, false)]
	public void SofaModulesSnapAndGroupOnlyNearTheirSnapPoints(float off, bool grouped)
	{
		// one module is taken 1.5 nearer first, square to the snap points' line
		var (b, a, right, near, low, _) = TwoModules(1.5f);
		Vector3 snap = a.transform.position - right * 2;
		Drag(b.transform.position - low, snap + near * off - low);
		Assert.Equal(grouped, b.transform.parent != null);
		Assert.Equal(grouped ? ObjectDraggerInfo.groupParentTag : "Furniture", (b.transform.parent ?? b.transform).tag);
		Assert.Same(b.transform.parent, a.transform.parent);
		Assert.Equal(0, (b.transform.position - (grouped ? snap : snap + near * off)).magnitude, 0.1f);
	}

	// Where two grouped modules meet their snap points are taken: a third module held 1 in front of that joint, where a
	// free snap point would still pull it in, stays under the finger, alone.
	[Fact]
	public void TheJointOfAGroupTakesNoThirdModule()
	{
		// one module goes 1.5 back, the other joins it on its left
		var (a, b, right, near, low, start) = TwoModules(-1.5f);
		Drag(start - low, a.transform.position - right * 2 + near * 0.5f - low);
		Assert.NotNull(b.transform.parent);
		Add("Wohnen", "Sofa-Modul Arve");
		Transform third = InstantiateManager.objectList[5].transform;
		Drag(start - low, start - low - near * 0.5f);
		Assert.Null(third.parent);
		Assert.Equal(0, (third.position - start + near * 0.5f).magnitude, 0.1f);
	}

	[Fact]
	public void TheTooltipShowsThePieceAndActsOnIt()
	{
		Room();
		string shown = Add("Wohnen", "Sofa-Modul Arve");
		Assert.Contains("Label \"Sofa-Modul Arve\"", shown);
		Assert.Contains("Label \"CHF 1890.00\"", shown);
		GameObject sofa = Piece("101_0");
		// the second of the three swatches: the red cover
		GUIRecord swatch = Engine.drawn.FindAll(r => r.kind == "Button" && r.style == "ColorPicker")[1];
		Harness.Run(string.Format("tap {0} {1}", swatch.rect.x + 10, swatch.rect.y + 10));
		Assert.StartsWith("Stoff Rot", sofa.GetComponent<Renderer>().materials[0].name);
		Assert.Equal(1, sofa.GetComponent<ColorPicker>().selectedColor);
		Assert.Contains("Modulares Sofa aus Arvenholz", Harness.Run("tap [infoIcon]"));
		Assert.Equal(101, ActiveObjects.product);
		Harness.Run("key Escape", "tap [shopIcon]");
		Assert.Equal(new[] { "Shop", "https://example.org/shop/de/ar-01" }, EtceteraAndroid.webView);
		// the copy is highlighted, so the trash takes the copy
		Harness.Run("key Escape");
		Assert.DoesNotContain("Error", Harness.Run("tap [dublicateIcon]"));
		Assert.Equal(2, InstantiateManager.objectList.FindAll(g => g.name == "101_0").Count);
		Harness.Run("tap [trashIcon]");
		Assert.Same(sofa, Assert.Single(InstantiateManager.objectList.FindAll(g => g.name == "101_0")));
		Assert.False(GUIToolTip.highlightBool);
	}

	[Fact]
	public void TheTrashTakesAPieceWithoutAGroundMarker()
	{
		HostSettings s = null;
		Start(x => s = x);
		SaveSofaInRoomSix(s);
		Harness.Run("tap Visualisieren", "tap 06.10.2013", "tap 06.10.2013", "tap Bearbeiten");
		// the marker rings furniture and accessories only: a fixed accessory, the first piece shown on the card, has none
		GameObject piece = Assert.Single(InstantiateManager.objectList);
		piece.tag = ObjectDraggerInfo.fixedAccessoireTag;
		Harness.Run("tap Infos zeigen", "tap [trashIcon]");
		Assert.Empty(InstantiateManager.objectList);
		Assert.False(piece);
	}

	[Fact]
	public void ThePinchScalesTheRoomOnlyWhileTheScaleIsShown()
	{
		Room();
		Add("Wohnen", "Sofa-Modul Arve");
		GameObject scale = InstantiateManager.staticScaleObject;
		Assert.False(scale.active);
		Assert.Contains("Maßstab ausblenden", Harness.Run("tap Maßstab zeigen"));
		Assert.True(scale.active && Input.scaleDesicion);
		// fingers from 100 to 150 apart: the room and the pieces in it half as large again
		TwoFingers(new Vector2(150, 300), new Vector2(100, 0), new Vector2(150, 0));
		Assert.Equal(Vector3.one * 1.5f, scale.transform.localScale);
		Assert.Equal(Vector3.one * 1.5f, Piece("101_1").transform.localScale);
		Harness.Run("tap Maßstab ausblenden");
		Assert.False(scale.active);
		TwoFingers(new Vector2(150, 300), new Vector2(100, 0), new Vector2(200, 0));
		Assert.Equal(Vector3.one * 1.5f, scale.transform.localScale);
	}

	[Fact]
	public void ATapOnTheEmptyFloorSelectsNothing()
	{
		Room();
		Add("Wohnen", "Sofa-Modul Arve");
		Transform sofa = Piece("101_0").transform, stool = Piece("101_1").transform;
		// the module is taken off the stool behind it first
		Drag(sofa.position, sofa.position + sofa.rotation * Vector3.forward * 1.5f);
		Vector3 at = sofa.position;
		Harness.Run("tap 150 300");
		Assert.Same(sofa, GUIToolTip.lastActiveObject);
		Assert.Equal(at, sofa.position);
		Vector2 p = Gui(stool.position);
		Harness.Run(string.Format("tap {0} {1}", p.x, p.y));
		Assert.Same(stool, GUIToolTip.lastActiveObject);
	}

	[Fact]
	public void AProductWhoseModelTheBackendLacksShowsTheModelError()
	{
		string from = Path.Combine(Harness.Output, "data"), data = Harness.TempFolder();
		foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(f.Replace(from, data)));
			if (!f.Contains("lamp1")) File.Copy(f, f.Replace(from, data));
		}
		string backend = Harness.StartBackend(data);
		Room(s => s.backend = backend);
		Assert.Contains("[alert] Fehler | Das Modell konnte nicht geladen werden.", Add("Leuchten", "Tischleuchte Luna"));
		Assert.Empty(InstantiateManager.objectList);
		Assert.DoesNotContain("[alert]", Harness.Run("tap OK"));
	}

	// A lamp dragged onto the sofa: an accessory gets the accessory dragger and sits on the sofa's top (0.8), a
	// child of it, and back on the floor again at 0 with no parent; furniture and fixed accessories keep their height.
	[Theory]
	[InlineData("Accessoire", true)]
	[InlineData("FixedAccessoire", false)]
	[InlineData("Furniture", false)]
	public void OnlyAnAccessorySitsOnTheSurfaceBelowIt(string tag, bool sits)
	{
		Room();
		Add("Leuchten", "Tischleuchte Luna");
		Transform lamp = Piece("102_0").transform;
		lamp.tag = tag;
		Vector3 floor = lamp.position + new Vector3(1.5f, 0, 0), up = new Vector3(0, 0.15f, 0);
		Drag(lamp.position, floor);
		float height = lamp.position.y;
		Assert.Equal(sits ? 0 : 0.25f, height, 3);
		Add("Wohnen", "Sofa-Modul Arve");
		Transform sofa = Piece("101_0").transform;
		Drag(lamp.position, new Vector3(sofa.position.x, height, sofa.position.z));
		Assert.Equal(sits ? 0.8f : height, lamp.position.y, 3);
		Assert.Same(sits ? sofa : null, lamp.parent);
		Drag(lamp.position + up, floor + up);
		Assert.Equal(height, lamp.position.y, 3);
		Assert.Null(lamp.parent);
	}

	[Fact]
	public void TouchesInAnIgnoreRectAreLeftToTheGUI()
	{
		Room();
		Add("Wohnen", "Sofa-Modul Arve");
		Transform sofa = Piece("101_0").transform;
		Vector3 at = sofa.position, to = at + new Vector3(-1, 0, 0);
		Vector2 p = Gui(at);
		Input.SetIgnoreRect("card", new Rect(p.x - 5, p.y - 5, 10, 10));
		Drag(at, to);
		Assert.Equal(at, sofa.position);
		Input.RemoveIgnoreRect("card");
		Drag(at, to);
		Assert.NotEqual(at, sofa.position);
	}

	// The plug-in reports the raw sensor: each axis is divided by -10; a tablet's x and y are swapped.
	[Theory]
	[InlineData(false, -0.2f, -0.4f)]
	[InlineData(true, -0.4f, -0.2f)]
	public void ThePhotosAccelerometerValuesAreScaledAndSwappedOnTablets(bool tablet, float x, float y)
	{
		DeviceProperties.isTablet = tablet;
		new GameObject("CameraObject").AddComponent<CameraControle>().SendMessage("parseAccelData", "2/4/9");
		Assert.Equal(new Vector3(x, y, -0.9f), new Vector3(PhotoManager.x, PhotoManager.y, PhotoManager.z));
	}

	// No button of the app opens this page; GUI_Handler does.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheVisualizePageTakesANewPhotoOrOpensTheAlbums(bool camera)
	{
		Start(s => s.camera = camera);
		Handler.NewPage(GUIPageToOpen.VisualizeProduct);
		Assert.Contains("Box \"06.10.2013\"", Harness.Run("wait 1", "tap Meine Räume"));
		string shown = Harness.Run("key Escape", "tap Neues Foto", "wait 1");
		Assert.Contains("Scene VisualizeSzene", shown);
		// with a camera the new photo gets a new album (10); without one sample room 1 opens
		Assert.Equal(camera, shown.Contains("Foto behalten?"));
		Assert.Equal(camera ? 10 : 1, SaveManager.openAlbum);
	}

	[Fact]
	public void OnATabletTheMenuBarHasTheSameActions()
	{
		Start(s => { s.width = 2048; s.height = 1536; s.camera = true; });
		Harness.Run("tap Visualisieren", "tap Neues Foto aufnehmen", "tap Ja");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MenuBar_VisualizeMenu)));
		Assert.Contains("Label \"Sofa-Modul Arve\"", Add("Wohnen", "Sofa-Modul Arve"));
		Assert.Equal(2, InstantiateManager.objectList.Count);
		Assert.DoesNotContain("Sofa-Modul Arve", Harness.Run("tap Infos ausblenden"));
		Assert.Contains("Toggle \"Maßstab ausblenden\"", Harness.Run("tap Maßstab zeigen"));
		Assert.True(InstantiateManager.staticScaleObject.active && Input.scaleDesicion);
	}
}
