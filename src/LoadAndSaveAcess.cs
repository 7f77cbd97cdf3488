using System.Collections.Generic;
using UnityEngine;
using System.Data.SQLite;

/// <summary>
/// Accessor of the save database: albums (one room photo each), their scenes and the objects
/// placed in a scene. Like ProductNavigationShopAcess every method opens and closes the connection.
/// </summary>
public class LoadAndSaveAcess {
	private SQLiteConnection con;

	public LoadAndSaveAcess(string path) {
		// The file is created when missing, so the tables below are made on first use.
		con = new SQLiteConnection("Data Source = " + path + "; Version=3; Compress=False;");
		Execute("CREATE TABLE IF NOT EXISTS SaveAlbum(\tAlbumid INTEGER PRIMARY KEY,serverAlbumId TEXT,DateTime INTEGER,Deletable BOOL);" +
				"CREATE TABLE IF NOT EXISTS SaveScene(\tSceneid INTEGER PRIMARY KEY,Albumid INTEGER NOT NULL,isEmptyScene BOOL,isFavorite BOOL," +
													"serverSceneId TEXT,SceneScale REAL,AccelerometerX REAL,AccelerometerY REAL,AccelerometerZ REAL,DateTime INTEGER);" +
				"CREATE TABLE IF NOT EXISTS SaveInteractiveObject(\tInstanceid INTEGER PRIMARY KEY,Sceneid INTEGER NOT NULL,ProductId INTEGER,subId INTEGER," +
													"PositionX REAL,PositionY REAL,PositionZ REAL,RotationX REAL,RotationY REAL,RotationZ REAL,RotationW REAL,MaterialId INTEGER);");
	}

	#region helper
	// The values are bound in order to @p0, @p1, ...
	private SQLiteCommand CreateCommand(string sql, object[] values) {
		SQLiteCommand command = con.CreateCommand();
		command.CommandText = sql;
		for(int i = 0; i < values.Length; i++) {
			command.Parameters.Add(new SQLiteParameter("@p" + i, values[i]));
		}
		return command;
	}

	private void Execute(string sql, params object[] values) {
		con.Open();
		CreateCommand(sql, values).ExecuteNonQuery();
		con.Close();
	}

	// NULL (no row, or MAX of an empty table) gives 0.
	private int ReadId(string sql, params object[] values) {
		con.Open();
		object result = CreateCommand(sql, values).ExecuteScalar();
		con.Close();
		return (result == null || result is System.DBNull) ? 0 : System.Convert.ToInt32(result);
	}

	private List<SceneInformation> ReadScenes(string condition, params object[] values) {
		List<SceneInformation> scenes = new List<SceneInformation>();
		con.Open();
		using(SQLiteDataReader r = CreateCommand("SELECT Sceneid,Albumid,isEmptyScene,isFavorite,serverSceneId,SceneScale,AccelerometerX,AccelerometerY,AccelerometerZ,DateTime " +
												 "FROM SaveScene " + condition + ";", values).ExecuteReader()) {
			while(r.Read()) {
				SceneInformation scene = new SceneInformation();
				scene.Sceneid = r.GetInt32(0);
				scene.Albumid = r.GetInt32(1);
				scene.isEmptyScene = r.GetBoolean(2);
				scene.isFavorite = r.GetBoolean(3);
				if(!r.IsDBNull(4)) scene.serverSceneId = r.GetString(4);
				scene.SceneScale = r.GetFloat(5);
				scene.acellerometerValues = new Vector3(r.GetFloat(6), r.GetFloat(7), r.GetFloat(8));
				scene.DateTime = r.GetInt64(9);
				scenes.Add(scene);
			}
		}
		con.Close();
		return scenes;
	}

	private static SaveScenePoint[] ScenePoints(List<SceneInformation> scenes) {
		SaveScenePoint[] points = new SaveScenePoint[scenes.Count];
		for(int i = 0; i < points.Length; i++) {
			points[i] = new SaveScenePoint(scenes[i].Albumid, scenes[i].Sceneid, DateHeader(scenes[i].DateTime), LinkedObj.Scene);
		}
		return points;
	}

	// Header of a list entry: the day the scene was saved, e.g. "24.12.2013".
	private static string DateHeader(long unixTime) {
		return new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(unixTime).ToLocalTime().ToString("dd.MM.yyyy");
	}
	#endregion

	#region Album
	public int GetLastAlbumId() {
		return ReadId("SELECT MAX(Albumid) FROM SaveAlbum;");
	}

	/// <summary>
	/// The new album gets GetLastAlbumId() + 1, the folder SaveManager.GetPhotoFolder made for it.
	/// </summary>
	public void CreateNewAlbum(long unixTime, bool deletable) {
		Execute("INSERT INTO SaveAlbum (Albumid,DateTime,Deletable) VALUES ((SELECT IFNULL(MAX(Albumid),0) + 1 FROM SaveAlbum), @p0, @p1);", unixTime, deletable);
	}

	public AlbumInformation GetAlbumInformation(int albumId) {
		AlbumInformation album = new AlbumInformation();
		album.Albumid = albumId;
		con.Open();
		using(SQLiteDataReader r = CreateCommand("SELECT serverAlbumId,DateTime,Deletable FROM SaveAlbum WHERE Albumid = @p0;", new object[] {albumId}).ExecuteReader()) {
			while(r.Read()) {
				if(!r.IsDBNull(0)) album.serverAlbumId = r.GetString(0);
				album.DateTime = r.GetInt64(1);
				album.Deletable = r.GetBoolean(2);
			}
		}
		con.Close();
		return album;
	}

	public void UpdateAblumServerId(int albumId, string serverAlbumId) {
		Execute("UPDATE SaveAlbum SET serverAlbumId = @p1 WHERE Albumid = @p0;", albumId, serverAlbumId);
	}

	public int FindAlbumByServerId(string serverAlbumId) {
		return ReadId("SELECT Albumid FROM SaveAlbum WHERE serverAlbumId = @p0;", serverAlbumId);
	}

	/// <summary>
	/// First the favourites entry (when a favourite exists, showing the newest one), then one entry
	/// per album that holds a scene, newest album first, showing the album's newest scene. Empty
	/// scenes count: an album whose photo was saved without furniture is listed too.
	/// </summary>
	public SaveScenePoint[] GetAlbumList() {
		List<SaveScenePoint> points = new List<SaveScenePoint>();
		List<SceneInformation> favorites = ReadScenes("WHERE isFavorite = 1 ORDER BY Sceneid DESC");
		if(favorites.Count > 0) {
			points.Add(new SaveScenePoint(favorites[0].Albumid, favorites[0].Sceneid, string.Empty, LinkedObj.FavoritesAlbum));
		}
		foreach(SceneInformation scene in ReadScenes("WHERE Sceneid IN (SELECT MAX(Sceneid) FROM SaveScene GROUP BY Albumid) ORDER BY Albumid DESC")) {
			points.Add(new SaveScenePoint(scene.Albumid, scene.Sceneid, DateHeader(scene.DateTime), LinkedObj.Album));
		}
		return points.ToArray();
	}
	#endregion

	#region Scene
	public int GetLastSceneId() {
		return ReadId("SELECT MAX(Sceneid) FROM SaveScene;");
	}

	/// <summary>
	/// The new scene gets GetLastSceneId() + 1, the id SaveManager named its folder after.
	/// </summary>
	public void CreateNewSceneId(int albumId, bool isEmptyScene, float sceneScale, Vector3 accelerometer, long unixTime) {
		Execute("INSERT INTO SaveScene (Sceneid,Albumid,isEmptyScene,isFavorite,SceneScale,AccelerometerX,AccelerometerY,AccelerometerZ,DateTime) " +
				"VALUES ((SELECT IFNULL(MAX(Sceneid),0) + 1 FROM SaveScene), @p0, @p1, 0, @p2, @p3, @p4, @p5, @p6);",
				albumId, isEmptyScene, sceneScale, accelerometer.x, accelerometer.y, accelerometer.z, unixTime);
	}

	/// <summary>
	/// With no matching row only Sceneid is set.
	/// </summary>
	public SceneInformation GetSceneInformation(int sceneId) {
		List<SceneInformation> scenes = ReadScenes("WHERE Sceneid = @p0", sceneId);
		if(scenes.Count > 0) {
			return scenes[0];
		}
		SceneInformation scene = new SceneInformation();
		scene.Sceneid = sceneId;
		return scene;
	}

	// Empty scenes (the bare photo of a new album) are listed; their info page has no delete button.
	public SaveScenePoint[] GetScenesInAlbum(int albumId) {
		return ScenePoints(ReadScenes("WHERE Albumid = @p0 ORDER BY Sceneid", albumId));
	}

	public SaveScenePoint[] GetScenesInFavoritesAlbum() {
		return ScenePoints(ReadScenes("WHERE isFavorite = 1 ORDER BY Sceneid"));
	}

	public void SetSceneFavorite(int sceneId, bool favorite) {
		Execute("UPDATE SaveScene SET isFavorite = @p1 WHERE Sceneid = @p0;", sceneId, favorite);
	}

	/// <summary>
	/// Removes the scene and its objects, so a later scene that gets the same id starts empty.
	/// </summary>
	public void DeleteScene(int sceneId) {
		Execute("DELETE FROM SaveInteractiveObject WHERE Sceneid = @p0; DELETE FROM SaveScene WHERE Sceneid = @p0;", sceneId);
	}

	public void UpdateSceneServerId(int sceneId, string serverSceneId) {
		Execute("UPDATE SaveScene SET serverSceneId = @p1 WHERE Sceneid = @p0;", sceneId, serverSceneId);
	}

	public int FindSceneByServerId(string serverSceneId) {
		return ReadId("SELECT Sceneid FROM SaveScene WHERE serverSceneId = @p0;", serverSceneId);
	}
	#endregion

	#region InteractiveObject
	/// <summary>
	/// objectName is "productId_subId"; both numbers are stored in their own columns.
	/// </summary>
	public void CreateInteractiveObjectInstance(int sceneId, string objectName, Vector3 position, Quaternion rotation, int materialId) {
		InteractiveObjectInstance instance = new InteractiveObjectInstance(objectName, position, rotation, materialId);
		Execute("INSERT INTO SaveInteractiveObject (Sceneid,ProductId,subId,PositionX,PositionY,PositionZ,RotationX,RotationY,RotationZ,RotationW,MaterialId) " +
				"VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10);",
				sceneId, instance.ProductId, instance.subId, position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w, materialId);
	}

	public InteractiveObjectInstance[] ReadInteractiveObjectInstances(int sceneId) {
		List<InteractiveObjectInstance> instances = new List<InteractiveObjectInstance>();
		con.Open();
		using(SQLiteDataReader r = CreateCommand("SELECT ProductId,subId,PositionX,PositionY,PositionZ,RotationX,RotationY,RotationZ,RotationW,MaterialId " +
												 "FROM SaveInteractiveObject WHERE Sceneid = @p0 ORDER BY Instanceid;", new object[] {sceneId}).ExecuteReader()) {
			while(r.Read()) {
				instances.Add(new InteractiveObjectInstance(r.GetInt32(0) + "_" + r.GetInt32(1),
															new Vector3(r.GetFloat(2), r.GetFloat(3), r.GetFloat(4)),
															new Quaternion(r.GetFloat(5), r.GetFloat(6), r.GetFloat(7), r.GetFloat(8)),
															r.GetInt32(9)));
			}
		}
		con.Close();
		return instances.ToArray();
	}
	#endregion
}
