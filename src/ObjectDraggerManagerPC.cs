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
		RaycastHit hit;
		Transform target = ObjectDraggerManagerMobile.PieceAt (mousePosition, mainCamera, out hit);
		if (target == null) {
			return;
		}
		// Grouped furniture is dragged by its group parent.
		target = ObjectDraggerManagerMobile.DragTarget (target);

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
