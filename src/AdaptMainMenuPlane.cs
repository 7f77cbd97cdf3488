using UnityEngine;

public class AdaptMainMenuPlane : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Above 16, the size is reset so the view spans 33 units in width (2 * size * aspect =
		// 33).
		float halfWidth = camera.aspect * camera.orthographicSize;
		if (halfWidth > 16f) {
			camera.orthographicSize = (33f / camera.aspect) / 2f;
		}
	
	}
}
