/*
 * Restores a stored scene or product on start, and saves the current arrangement as database rows
 * plus a scene folder holding a full-size JPEG and a thumbnail. All state is static and
 * callerScript hosts the coroutines, so Start has to run before any save. SaveScene opens the save
 * page and starts the work a tenth of a second later. SaveSceneCoroutine then starts screenshots
 * whose callback setTexture writes the images and raises status 1, and CheckforImageEncodingDone
 * polls until the current scene's image is written and raises status 2. A new picture first gets
 * an empty scene with only the background shot, then a second scene for the objects.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JPGEncoding;

public class SaveManager : MonoBehaviour {
    public delegate void SceneSavedEventHandler(int saveStatus);
    public static event SceneSavedEventHandler OnSaveStatusChanged;

    public Shader iOS_AAShader;
    public Shader Android_AAShader;
    public Camera SceneCamera;

    public static bool sceneModified;

    private static Shader _AAShader;
    private static Camera _sceneCamera;
    private static Texture2D _savedImage;
    private static bool isEmptyImageConversionDone;
    private static bool isImageConversionDone;

    public static int openAlbum;
    public static int openScene;
    public static bool isNewPicture;

    private static string AlbumName;
    private static string SceneName;
    private static MonoBehaviour callerScript;

    public static Texture2D savedImage {
        get { return _savedImage; }
    }

    private void Start() {
        _AAShader = Android_AAShader;
        callerScript = this.gameObject.GetComponent<MonoBehaviour>();
        _sceneCamera = SceneCamera;
        sceneModified = false;
        #region OldPicture 
        Debug.Log("SaveManager Started");
        // A nonzero ActiveObjects.scene reopens a stored scene: its album and scene ids become the
        // open ones, its scale is restored, and either all saved instances or only
        // ActiveObjects.product are placed. With no scene but a product, only that product is
        // placed.
        if(ActiveObjects.scene != 0) {
            Debug.Log("new ActiveScene");
            SceneInformation currentSceneInformation = DatabaseManager.loadAndSaveAcessObject.GetSceneInformation(ActiveObjects.scene);
            openAlbum = currentSceneInformation.Albumid;
            openScene = currentSceneInformation.Sceneid;
            Debug.Log("AlbumId: " + openAlbum + ", SceneId: " + openScene);
            InstantiateManager.staticScaleObject.transform.localScale = new Vector3(currentSceneInformation.SceneScale, currentSceneInformation.SceneScale, currentSceneInformation.SceneScale);
            isNewPicture = false;
            if(ActiveObjects.product == 0) {
                InteractiveObjectInstance[] instanceList = DatabaseManager.loadAndSaveAcessObject.ReadInteractiveObjectInstances(openScene);
                InstantiateManager.InstantiateProducts(instanceList);
            } else {
                InstantiateManager.InstantiateProduct(ActiveObjects.product);
            }
        } else if(ActiveObjects.product != 0) {
            InstantiateManager.InstantiateProduct(ActiveObjects.product);
        }
        #endregion
    }

    void OnDestroy() {
        sceneModified = false;
    }

    /// <summary>
    /// Starts a new album. It clears the active scene, takes the id after the highest stored album
    /// id and marks the picture new, so SaveScene runs even without edits. It returns the album
    /// folder and creates it if missing; a last id of 7 gives savePath + "8".
    /// </summary>
    public static string GetPhotoFolder() {
        Debug.Log("GetPhotoFolder");
        #region Create unique, unused Folder 

        ActiveObjects.scene = 0;
        openAlbum = DatabaseManager.loadAndSaveAcessObject.GetLastAlbumId() + 1;
        AlbumName = openAlbum.ToString();
        isNewPicture = true;

        if(System.IO.Directory.Exists(FileManager.savePath + openAlbum.ToString())) {
            return FileManager.savePath + openAlbum.ToString();
        } else {
            System.IO.DirectoryInfo oDir = new System.IO.DirectoryInfo(FileManager.savePath);
            oDir.CreateSubdirectory(openAlbum.ToString());
            return FileManager.savePath + openAlbum.ToString();;
        }
        #endregion
    }

    #region TIME

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, truncated by the cast to long.
    /// </summary>
    public static long UnixTimeNow() {
        return (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
    }

    #endregion

    #region SAVE FUNCTIONS
    /// <summary>
    /// Does nothing unless the scene was modified or is a new picture. The scene id is the highest
    /// stored id plus one, so a last id of 12 gives the folder name Scene13 inside the open album.
    /// </summary>
    public static void SaveScene() {
        if(!sceneModified && !isNewPicture) {
            return;
        }
        sceneModified = false;
        TimePrints.PrintTime(callerScript, "SaveScene");
        AlbumName = openAlbum.ToString();
        openScene = DatabaseManager.loadAndSaveAcessObject.GetLastSceneId() + 1;
        SceneName = "Scene" + openScene.ToString();

        GUI_Handler gui = (GUI_Handler)GameObject.FindObjectOfType(typeof(GUI_Handler));
        gui.NewPage(GUIPageToOpen.SaveInfo);
        callerScript.StartCoroutine(StartSaving());
    }

	private static IEnumerator StartSaving() {
        yield return new WaitForSeconds(0.1f); //don't remove this!
		SaveSceneCoroutine();
    }

    private static void SaveSceneCoroutine() {
        isImageConversionDone = false;

        #region TAKE SCREENSHOTS
        // For a new picture, openScene gets a screenshot without the anti-aliasing shader, a new
        // album row and an empty-scene row. openScene moves up by one for the object scene only if
        // objects exist.
        if(isNewPicture) {
            CreateSceneFolder();
            ScreenShotManager.OnScreenshotDone += new ScreenShotManager.ScreenshotDoneEventHandler(setTexture);
            ScreenShotManager.AAShader = null;
            callerScript.StartCoroutine(ScreenShotManager.TakeScreenshot(_sceneCamera, Screen.width, Screen.height, FileManager.savePath + AlbumName + "/" + SceneName, false));
            CreateNewAlbum();
            SaveSceneDatabase(true);
            if(InstantiateManager.objectList.Count > 0) openScene++;
            isNewPicture = false;
        }

        // With no objects, a new picture's SceneName still matches the empty-scene capture path,
        // so setTexture is what ends this wait.
        if(InstantiateManager.objectList.Count < 1) {
            callerScript.StartCoroutine(CheckforImageEncodingDone());
            return;
        }
		// Rebuilt because openScene may have moved up for a new picture.
		SceneName = "Scene" + openScene.ToString();

        CreateSceneFolder();
        ScreenShotManager.OnScreenshotDone += new ScreenShotManager.ScreenshotDoneEventHandler(setTexture);
        ScreenShotManager.AAShader = _AAShader;
        // High-performance devices capture at twice the screen size. Any width over 2048 is capped
        // to 2048 with the height scaled to the screen aspect: a 1536x2048 screen doubles to
        // 3072x4096 and becomes 2048x2730, since 2048*2048/1536 truncates to 2730.
        Vector2 desiredSize = DeviceProperties.devicePerformance == DevicePerformance.High ? new Vector2(Screen.width * 2, Screen.height * 2) : new Vector2(Screen.width, Screen.height);
        if(desiredSize.x > 2048) {
            desiredSize = new Vector2(2048, Screen.height * 2048 / Screen.width);
        }

        callerScript.StartCoroutine(ScreenShotManager.TakeScreenshot(_sceneCamera, (int)desiredSize.x,(int)desiredSize.y, FileManager.savePath + AlbumName + "/" + SceneName, true));
        SaveSceneDatabase(false);
        callerScript.StartCoroutine(CheckforImageEncodingDone());
        #endregion
    }

    /// <summary>
    /// Polls every 0.1 s; status 2 is raised only after setTexture has flagged the current scene's
    /// image as written.
    /// </summary>
    private static IEnumerator CheckforImageEncodingDone() {
        while(!isImageConversionDone) {
            yield return new WaitForSeconds(0.1f);
        }
        TimePrints.PrintTime(callerScript,"Image saving Done");
        if(OnSaveStatusChanged != null) OnSaveStatusChanged(2);
    }

    #region TAKESCREENSHOT

    /// <summary>
    /// Removes one subscription of itself, matching the one added per capture. It writes a
    /// screen-size JPEG and a square thumbnail into the capture folder, 256 px on tablets and 150
    /// px otherwise, scaled and cropped. Only the capture whose path matches the current album and
    /// scene keeps the texture and completes the save; an earlier empty-scene capture just writes
    /// its files.
    /// </summary>
    private static void setTexture(Texture2D screenshotTex, string savePath) {
        ScreenShotManager.OnScreenshotDone -= new ScreenShotManager.ScreenshotDoneEventHandler(setTexture);
        byte[] bytes = ImageUtil.ResizeAndEncodeToJPEG(screenshotTex, Screen.width, Screen.height);
        System.IO.File.WriteAllBytes(savePath + "/SceneImage.jpg", bytes);
        if(DeviceProperties.isTablet) {
            bytes = ImageUtil.ResizeAndEncodeToJPEG(screenshotTex, 256, 256, ScaleMode.ScaleAndCrop);
        } else {
            bytes = ImageUtil.ResizeAndEncodeToJPEG(screenshotTex, 150, 150, ScaleMode.ScaleAndCrop);
        }
        System.IO.File.WriteAllBytes(savePath + "/ThumbImage.jpg", bytes);
        if(savePath == FileManager.savePath + AlbumName + "/" + SceneName ) {
            _savedImage = screenshotTex;
            saveImageAvailable();
            isImageConversionDone = true;
        }
    }

    /// <summary>
    /// Writes the encoder's bytes as the sender folder's scene image and unsubscribes; completion
    /// is flagged only for the current scene's folder.
    /// </summary>
    private static void JPGEncodingDone(JPGEncoder sender, byte[] imagebytes) {
        Debug.Log("SaveSceneImage");
        System.IO.File.WriteAllBytes(sender.savePath + "/SceneImage.jpg", imagebytes);
        sender.OnEncodingFinished -= new JPGEncoder.EncodedEventHandler(JPGEncodingDone);
        if(sender.savePath == FileManager.savePath + AlbumName + "/" + SceneName) {
            isImageConversionDone = true;

        }
    }

    /// <summary>
    /// Making the saved scene active means a later Start treats it as a stored scene to reopen.
    /// </summary>
    private static void saveImageAvailable() {
        Debug.Log("SaveImgalmostDone");
        if(OnSaveStatusChanged != null) OnSaveStatusChanged(1);
        ActiveObjects.scene = openScene;
    }
    #endregion
    #region SQL
    /// <summary>
    /// CreateSubdirectory also creates the album level when it is missing.
    /// </summary>
    private static void CreateSceneFolder() {
        System.IO.DirectoryInfo oDir = new System.IO.DirectoryInfo(FileManager.savePath);
        oDir.CreateSubdirectory(AlbumName + "/" + SceneName);
    }

    /// <summary>
    /// Writes a scene row under openAlbum with the current scale, the PhotoManager position and the
    /// save time; an empty scene stops there. Otherwise each object gets an instance row under
    /// openScene with its GameObject name, world position, rotation and ColorPicker colour, or 0
    /// when it has no ColorPicker.
    /// </summary>
    private static void SaveSceneDatabase(bool isEmptyScene) {
        Debug.Log("SaveSceneToDatabase");
        DatabaseManager.loadAndSaveAcessObject.CreateNewSceneId(openAlbum, isEmptyScene,InstantiateManager.staticScaleObject.transform.localScale.x,new Vector3(PhotoManager.x,PhotoManager.y,PhotoManager.z), UnixTimeNow());
        if(isEmptyScene) {
            return;
        }
        // Walks the list backwards, so rows are written from the last object to the first.
        for(int i = InstantiateManager.objectList.Count - 1; i > -1; i--) {
            int color = 0;
            ColorPicker colorPicker = InstantiateManager.objectList[i].GetComponent<ColorPicker>();
            if(colorPicker != null) {
                color = colorPicker.selectedColor;
            }
            DatabaseManager.loadAndSaveAcessObject.CreateInteractiveObjectInstance(openScene, 
                                                                                   InstantiateManager.objectList[i].name, 
                                                                                   InstantiateManager.objectList[i].transform.position,
                                                                                   InstantiateManager.objectList[i].transform.rotation,
                                                                                   color);
        }
    }

    private static void CreateNewAlbum() {
        DatabaseManager.loadAndSaveAcessObject.CreateNewAlbum(UnixTimeNow(),true);
    }

    public static SaveScenePoint[] GetAlbumNavigation() {
        return DatabaseManager.loadAndSaveAcessObject.GetAlbumList();
    }

    public static SaveScenePoint[] GetScenesInAlbum(int albumId) {
        return DatabaseManager.loadAndSaveAcessObject.GetScenesInAlbum(albumId); 
    }

    public static SaveScenePoint[] GetScenesInFavoritesAlbum() {
        return DatabaseManager.loadAndSaveAcessObject.GetScenesInFavoritesAlbum();
    }

    public static SceneInformation GetSceneInformation(int sceneId) {
        return DatabaseManager.loadAndSaveAcessObject.GetSceneInformation(sceneId);
    }

    /// <summary>
    /// Removes the scene row and both image files; the scene folder itself is left in place.
    /// </summary>
    public static void DeleteScene(SceneInformation sceneInformation) {
        DatabaseManager.loadAndSaveAcessObject.DeleteScene(sceneInformation.Sceneid);
        System.IO.File.Delete(FileManager.savePath + sceneInformation.Albumid.ToString() + "/Scene" + sceneInformation.Sceneid + "/SceneImage.jpg");
        System.IO.File.Delete(FileManager.savePath + sceneInformation.Albumid.ToString() + "/Scene" + sceneInformation.Sceneid + "/ThumbImage.jpg");
    }
    #endregion
    #endregion
}
