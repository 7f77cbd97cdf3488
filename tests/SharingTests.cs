/*
 * Tests sharing rooms through CloudManager: uploading a saved scene to the backend, downloading it
 * by its key into another data folder, and refusing bad keys, altered signatures and repeats.
 * Start boots the program and adds handlers for both status events to the shared static statuses
 * list. Outcome clears that list, makes the call and runs frames until a final status arrives.
 * Upload builds the key from the server ids the upload stored. Altering puts a one-shot relay
 * between the program and the backend that changes the upload's signature.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class SharingTests
{
	// every status CloudManager reports, in order
	static readonly List<string> statuses = new List<string>();

	static LoadAndSaveAcess Db { get { return DatabaseManager.loadAndSaveAcessObject; } }

	/// <summary>Starts the program on a fresh data folder and listens to CloudManager's reports.</summary>
	static HostSettings Start()
	{
		HostSettings s = Harness.Start();
		CloudManager.OnUploadStatusChanged += status => statuses.Add(status.ToString());
		CloudManager.OnDownloadStatusChanged += status => statuses.Add(status.ToString());
		return s;
	}

	/// <summary>Makes the call, runs frames until it reports its outcome and returns that.</summary>
	static string Outcome(Action call)
	{
		statuses.Clear();
		call();
		// The progress check is a substring test against these three words, so the loop goes on
		// while the last status is Prepairing, Uploading or Downloading, and stops at the first
		// other status.
		Engine.RunUntil(() => statuses.Count > 0 && !"Prepairing Uploading Downloading".Contains(statuses[statuses.Count - 1]), 10f);
		return statuses[statuses.Count - 1];
	}

	/// <summary>Uploads a saved room and gives its key.</summary>
	static string Upload(int scene)
	{
		Assert.Equal("UploadDone", Outcome(() => CloudManager.UploadScene(scene)));
		SceneInformation info = Db.GetSceneInformation(scene);
		// The key is the album's server id and the scene's server id joined by two colons, for
		// example AB::CD, the form the key tests expect.
		return Db.GetAlbumInformation(info.Albumid).serverAlbumId + "::" + info.serverSceneId;
	}

	[Fact]
	public void UploadSendsASavedRoomAndStoresItsServerIds()
	{
		Start();
		string key = Upload(3);
		Assert.Matches("^[A-Z]{2}::[A-Z]{2}$", key);
		Assert.Equal(new[] { "Prepairing", "Uploading", "UploadDone" }, statuses);
	}

	[Fact]
	public void DownloadBringsTheRoomIntoAnotherDataFolderAndItOpensInTheAlbums()
	{
		Start();
		// A furniture row is added to scene 3 before the upload, so the download can be checked
		// for it field by field.
		Db.CreateInteractiveObjectInstance(3, "101_0", new Vector3(0.5f, 0f, 2f), new Quaternion(0f, 0.6f, 0f, 0.8f), 1);
		string key = Upload(3);
		// The second Start gives a fresh data folder, so the room arrives as album 10 and scene
		// 10, after the nine sample scenes.
		HostSettings s = Start();
		Assert.Equal("DownloadDone", Outcome(() => CloudManager.DownloadScene(key)));
		Assert.Equal(key, Db.GetAlbumInformation(10).serverAlbumId + "::" + Db.GetSceneInformation(10).serverSceneId);
		InteractiveObjectInstance o = Assert.Single(Db.ReadInteractiveObjectInstances(10));
		Assert.Equal(new object[] { 101, 0, new Vector3(0.5f, 0f, 2f), new Quaternion(0f, 0.6f, 0f, 0.8f), 1 }, new object[] { o.ProductId, o.subId, o.position, o.rotation, o.MaterialId });
		Assert.True(File.Exists(Path.Combine(s.data, "saveData", "10", "AlbumBackground.jpg")));
		Assert.Equal(150, Texture2D.Engine_Decode(File.ReadAllBytes(Path.Combine(s.data, "saveData", "10", "Scene10", "ThumbImage.jpg"))).width);
		// the newest album comes first, under the date the room was saved; its room opens and is edited like any other
		Assert.Contains("Box \"03.10.2013\" (116,539,80,40)", Harness.Run("tap Visualisieren"));
		// Tapping the album's point twice brings up its page with the Bearbeiten button.
		Assert.Contains("Button \"Bearbeiten\"", Harness.Run("tap 156 472", "tap 156 472"));
		Assert.Contains("Object \"101_0\"", Harness.Run("tap Bearbeiten"));
	}

	[Theory]
	[InlineData("AB::C")]
	[InlineData("AB::CDE")]
	[InlineData("ab::cd")]
	[InlineData("AB--CD")]
	public void AKeyOtherThanSixCapitalsAndColonsIsAKeyError(string key)
	{
		Start();
		// A malformed key is refused without storing anything, so the last scene id stays at the
		// nine sample scenes.
		Assert.Equal("KeyError", Outcome(() => CloudManager.DownloadScene(key)));
		Assert.Equal(9, Db.GetLastSceneId());
	}

	[Fact]
	public void AWellFormedKeyTheServerDoesNotKnowFails()
	{
		Start();
		Assert.Equal("DownloadFailed", Outcome(() => CloudManager.DownloadScene("ZY::ZY")));
		Assert.Equal(9, Db.GetLastSceneId());
	}

	static int relayed;

	/// <summary>An upload address that hands the upload on to the backend with its signature changed, as a request altered on its way.</summary>
	static string Altering()
	{
		// Port 0 lets the system choose a free loopback port; the probe is stopped at once so that
		// HttpListener can take that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener relay = new HttpListener();
		relay.Prefixes.Add(url);
		relay.Start();
		// Only the first request is handled: after relaying it, the listener stops.
		relay.GetContextAsync().ContinueWith(t =>
		{
			HttpRequestMessage m = new HttpRequestMessage(HttpMethod.Post, Harness.Backend + "upload") { Content = new StreamContent(t.Result.Request.InputStream) };
			m.Content.Headers.TryAddWithoutValidation("Content-Type", t.Result.Request.ContentType);
			// Appending a 0 makes the signature differ from the one the program sent, while the
			// body and content type pass through unchanged.
			m.Headers.Add("signature", t.Result.Request.Headers["signature"] + "0");
			// The backend's status code goes both into relayed and back to the program, so the
			// test can check that the backend answered 403.
			t.Result.Response.StatusCode = relayed = (int)new HttpClient().Send(m).StatusCode;
			t.Result.Response.Close();
			relay.Stop();
		});
		return url;
	}

	[Fact]
	public void AnUploadWhoseSignatureDoesNotMatchIsRefusedAndNothingIsStored()
	{
		Start();
		CloudManager.uploadAdress = Altering();
		Assert.Equal("UploadFailed", Outcome(() => CloudManager.UploadScene(3)));
		Assert.Equal(403, relayed);
		// A refused upload stores neither server id.
		Assert.Null(Db.GetSceneInformation(3).serverSceneId);
		Assert.Null(Db.GetAlbumInformation(3).serverAlbumId);
	}

	[Fact]
	public void AnUploadedRoomIsNotUploadedAgain()
	{
		Start();
		Upload(3);
		Assert.Equal("SceneAlreadyUploaded", Outcome(() => CloudManager.UploadScene(3)));
	}

	[Fact]
	public void ARoomAlreadyPresentIsNotDownloadedAgainButOneFromAnotherAlbumIs()
	{
		Start();
		string first = Upload(3), second = Upload(4);
		// In the folder the room was uploaded from, downloading it finds it already present; after
		// a fresh Start it downloads once, is refused the second time, and the room from scene 4
		// still downloads, making scenes 10 and 11.
		Assert.Equal("SceneAlreadyPresent", Outcome(() => CloudManager.DownloadScene(first)));
		Start();
		Assert.Equal("DownloadDone", Outcome(() => CloudManager.DownloadScene(first)));
		Assert.Equal("SceneAlreadyPresent", Outcome(() => CloudManager.DownloadScene(first)));
		Assert.Equal("DownloadDone", Outcome(() => CloudManager.DownloadScene(second)));
		Assert.Equal(11, Db.GetLastSceneId());
	}
}
