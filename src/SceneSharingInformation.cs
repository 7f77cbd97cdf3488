/*
 * Bundles a scene, its album and its placed object instances into one object; the empty
 * constructor leaves all three null.
 */
using UnityEngine;

public class SceneSharingInformation {

	public SceneInformation sceneInfo;
	public AlbumInformation albumInfo;
	public InteractiveObjectInstance[] ObjectInstances;
	
	public SceneSharingInformation(SceneInformation sceneInformation, AlbumInformation albumInformation, InteractiveObjectInstance[] ObjectInstancesInformation){
		sceneInfo = sceneInformation;
		albumInfo = albumInformation;
		ObjectInstances = ObjectInstancesInformation;
	}
	
	public SceneSharingInformation(){}
}
