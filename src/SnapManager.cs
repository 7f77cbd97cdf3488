using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the shared lists of left and right snap points and tells listeners about every change.
/// </summary>
public static class SnapManager
{
	static List<GameObject> globalLeftSnapPoints = new List<GameObject> ();
	static List<GameObject> globalRightSnapPoints = new List<GameObject> ();
	//EventHandler til at holde styr på lister af snap points
	public static event PointsChangedEventHandler OnPointsChanged;
	
	/// <summary>
	/// Points are appended without checking for duplicates, so adding the same point twice makes it
	/// appear twice.
	/// </summary>
	public static void SetPoints (GameObject[] newLeftPoints, GameObject[] newRightPoints)
	{
		foreach (GameObject newPoint in newLeftPoints) {
			globalLeftSnapPoints.Add (newPoint);	
		}
		foreach (GameObject newPoint in newRightPoints) {
			globalRightSnapPoints.Add (newPoint);	
		}
		//sender besked om at SnapPoints listen er blevet ændret
		if (OnPointsChanged != null) {
			// Listeners receive copies of the lists, so changing those arrays leaves the stored
			// lists unchanged.
			OnPointsChanged (globalLeftSnapPoints.ToArray (), globalRightSnapPoints.ToArray ());
		}
	}
	
	public static void DeletePoints (GameObject[] deleteLeftPoints, GameObject[] deleteRightPoints)
	{//fjerner de angivne snapping punkter fra listerne
		
		// Iterating backward keeps the indices valid through RemoveAt; each break removes one
		// stored entry per match, while other duplicates of the same point are checked at their
		// own index.
		for (int i = globalLeftSnapPoints.Count - 1; i > -1; i--) {
			for (int ii = deleteLeftPoints.Length - 1; ii > -1; ii--) {
				if (globalLeftSnapPoints [i] == deleteLeftPoints [ii]) {
					globalLeftSnapPoints.RemoveAt (i);
					break;
				}
			}
		}
		
		for (int i = globalRightSnapPoints.Count - 1; i > -1; i--) {
			for (int ii = deleteRightPoints.Length - 1; ii > -1; ii--) {
				if (globalRightSnapPoints [i] == deleteRightPoints [ii]) {
					globalRightSnapPoints.RemoveAt (i);
					break;
				}
			}
		}
		//sender besked om at SnapPoints listen er blevet ændret
		if (OnPointsChanged != null) {
			OnPointsChanged (globalLeftSnapPoints.ToArray (), globalRightSnapPoints.ToArray ());
		}
	}
	
	public delegate void PointsChangedEventHandler (GameObject[] AllLeftSnapPoints, GameObject[] AllRightSnapPoints);
}
