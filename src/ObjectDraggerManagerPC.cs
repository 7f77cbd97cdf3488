using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mouse input of the furniture scene: the left button drags the piece under the cursor, the right
/// button turns it. Releasing the left button is the first input's end, the right one the second's.
/// </summary>
public class ObjectDraggerManagerPC : MonoBehaviour
{
	public delegate void InputEventHandler ();
	public delegate void DraggerObjectEventHandler (Transform target);

	public static event InputEventHandler OnFirstInputEnded;
	public static event InputEventHandler OnSecondInputEnded;
	public static event DraggerObjectEventHandler OnNewDraggerObject;

	public static Camera mainCamera;

	List<ObjectDraggerPC> draggers = new List<ObjectDraggerPC> ();

	void Start ()
	{
		mainCamera = Camera.main;
	}

	void Update ()
	{
		// The draggers run first, as FixedUpdate runs before Update; a new one starts next frame.
		for (int i = draggers.Count - 1; i > -1; i--) {
			if (!draggers [i].toDelete) {
				draggers [i].FixedUpdate ();
			}
			if (draggers [i].toDelete) {
				draggers.RemoveAt (i);
			}
		}

		if (Input.GetMouseButtonDown (0)) {
			NewInput (MoveBehaviour.drag);
		} else if (Input.GetMouseButtonDown (1)) {
			NewInput (MoveBehaviour.rotate);
		}
		if (Input.GetMouseButtonUp (0) && OnFirstInputEnded != null) {
			OnFirstInputEnded ();
		}
		if (Input.GetMouseButtonUp (1) && OnSecondInputEnded != null) {
			OnSecondInputEnded ();
		}
	}

	void NewInput (MoveBehaviour behave)
	{
		// A page drawn over the scene turns the scene cameras off (GUI_Handler); its clicks are not for the pieces.
		if (!mainCamera.enabled) {
			return;
		}
		Vector2 mousePosition = Input.mousePosition;
		RaycastHit[] hits = Physics.RaycastAll (mainCamera.ScreenPointToRay (mousePosition), 1000, 1 << ObjectDraggerInfo.InteractiveObjectLayer.value);
		if (hits.Length < 1) {
			return;
		}
		RaycastHit hit = hits [0];
		for (int i = hits.Length - 1; i > 0; i--) {
			if (hits [i].distance < hit.distance) {
				hit = hits [i];
			}
		}

		// Up from the hit collider to its piece; grouped furniture is dragged by its group parent.
		Transform target = hit.transform;
		while (target != null && !target.CompareTag (ObjectDraggerInfo.furnitureTag) && !target.CompareTag (ObjectDraggerInfo.accessoireTag) && !target.CompareTag (ObjectDraggerInfo.fixedAccessoireTag)) {
			target = target.parent;
		}
		if (target == null) {
			return;
		}
		if (!target.CompareTag (ObjectDraggerInfo.accessoireTag) && target.parent != null && target.parent.CompareTag (ObjectDraggerInfo.groupParentTag)) {
			target = target.parent;
		}

		// Raised first, so an old dragger of the same target ends before the new one takes it.
		if (OnNewDraggerObject != null) {
			OnNewDraggerObject (target);
		}
		if (target.CompareTag (ObjectDraggerInfo.accessoireTag)) {
			draggers.Add (new AcessoireDraggerPC (target, hit.point, mousePosition, behave));
		} else {
			draggers.Add (new FurnitureDraggerPC (target, hit.point, mousePosition, behave));
		}
	}
}
