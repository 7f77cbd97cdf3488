/*
 * Static helpers keyed by album and scene id; CreateEmptyScene loads the album's background JPEG
 * bytes from the save folder.
 */
using UnityEngine;
using System.IO;

public static class AppSpecificImageProcessing
{
    static AppSpecificImageProcessing()
    {
    }

    public static void CreateThumbnail(int albumId, int SceneId)
    {
    }

    public static void CreateEmptyScene(int albumId, int SceneId)
    {
        byte[] backgroundBytes = File.ReadAllBytes(FileManager.savePath + albumId + "/AlbumBackground.jpg");
    }
}
