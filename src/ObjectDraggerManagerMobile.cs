using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Touch input of the furniture scene: a finger on a piece makes a dragger for it, a second finger
/// turns the drag into a rotation, or into scaling the room while scaleDesicion is set. Touches that
/// begin inside an ignore rect (GUI coordinates) are left to the GUI.
/// </summary>
public class ObjectDraggerManagerMobile : MonoBehaviour
{
	public delegate void InputEventHandler ();
	public delegate void DraggerObjectEventHandler (Transform target);
	public delegate void SecondTouchEventHandler (Vector2 firstTouch, Vector2 secondTouch);
	public delegate void HighlightEventHandler (bool isHighlighted, Transform target);

	public static event InputEventHandler OnFirstInputEnded;
	public static event InputEventHandler OnSecondInputEnded;
	public static event DraggerObjectEventHandler OnNewDraggerObject;
	public static event InputEventHandler OnScaleStateChange;
	public static event SecondTouchEventHandler OnNewSecondTouch;
	public static event HighlightEventHandler OnObjectHighlight;
	public static event InputEventHandler OnScaleSizeChanged;

	public static Camera mainCamera;
	public bool scaleDesicion = false;

	Dictionary<string, Rect> ignoreRects = new Dictionary<string, Rect> ();
	List<ObjectDraggerMobile> draggers = new List<ObjectDraggerMobile> ();
	Transform highlightTarget;
	bool hasColorPickerBar;
	bool scaling;
	float scaleStartDistance;
	Vector3 scaleStart;

	void Start ()
	{
		mainCamera = Camera.main;
		hasColorPickerBar = FindObjectOfType (typeof(ColorPickerBar)) != null;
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

		for (int i = 0; i < Input.touchCount && i < 2; i++) {
			Touch touch = Input.GetTouch (i);
			if (touch.phase == TouchPhase.Began) {
				if (i == 0) {
					NewFirstTouch (touch.position);
				} else {
					NewSecondTouch (Input.GetTouch (0).position, touch.position);
				}
			} else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				scaling = false;
				if (i == 0 && OnFirstInputEnded != null) {
					OnFirstInputEnded ();
				} else if (i == 1 && OnSecondInputEnded != null) {
					OnSecondInputEnded ();
				}
			}
		}

		if (scaling && Input.touchCount > 1) {
			ScaleRoom (Vector2.Distance (Input.GetTouch (0).position, Input.GetTouch (1).position) / scaleStartDistance);
		}
	}

	void NewFirstTouch (Vector2 touchPosition)
	{
		// A page drawn over the scene turns the scene cameras off (GUI_Handler); its touches are not for the pieces.
		if (!mainCamera.enabled) {
			return;
		}
		Vector2 guiPosition = new Vector2 (touchPosition.x, Screen.height - touchPosition.y);
		foreach (Rect ignoreRect in ignoreRects.Values) {
			if (ignoreRect.Contains (guiPosition)) {
				return;
			}
		}

		RaycastHit hit;
		Transform piece = PieceAt (touchPosition, mainCamera, out hit);
		// A touch on the empty floor selects nothing; a shown tooltip stays until it is closed.
		if (piece == null) {
			return;
		}
		// Grouped furniture moves as a group: the group parent is dragged, the touched piece is highlighted.
		Transform target = DragTarget (piece);

		// Raised first, so an old dragger of the same target ends before the new one takes it.
		if (OnNewDraggerObject != null) {
			OnNewDraggerObject (target);
		}
		// Accessories sit on the surface below them; fixed accessories keep their height like furniture.
		if (target.CompareTag (ObjectDraggerInfo.accessoireTag)) {
			draggers.Add (new AcessoireDraggerMobile (target, hit.point, touchPosition, MoveBehaviour.drag));
		} else {
			draggers.Add (new FurnitureDraggerMobile (target, hit.point, touchPosition, MoveBehaviour.drag));
		}

		// A shown tooltip follows the touched piece; a hidden one waits for showTooltip, which takes
		// the last dragged object (GUIToolTip.lastActiveObject).
		if (highlightTarget != null && highlightTarget != piece && piece != InstantiateManager.staticScaleObject.transform) {
			SetHighlightTarget (piece);
		}
	}

	/// <summary>
	/// The piece under a screen point: the nearest interactive object hit, walked up to the piece it
	/// belongs to, or to the scale object; null on the empty floor.
	/// </summary>
	public static Transform PieceAt (Vector2 screenPosition, Camera camera, out RaycastHit hit)
	{
		hit = default(RaycastHit);
		RaycastHit[] hits = Physics.RaycastAll (camera.ScreenPointToRay (screenPosition), 1000, 1 << ObjectDraggerInfo.InteractiveObjectLayer.value);
		if (hits.Length < 1) {
			return null;
		}
		hit = hits [0];
		for (int i = hits.Length - 1; i > 0; i--) {
			if (hits [i].distance < hit.distance) {
				hit = hits [i];
			}
		}

		Transform scaleObject = InstantiateManager.staticScaleObject.transform;
		Transform piece = hit.transform;
		while (piece != null && piece != scaleObject && !piece.CompareTag (ObjectDraggerInfo.furnitureTag) && !piece.CompareTag (ObjectDraggerInfo.accessoireTag) && !piece.CompareTag (ObjectDraggerInfo.fixedAccessoireTag)) {
			piece = piece.parent;
		}
		return piece;
	}

	/// <summary>
	/// What a drag of the piece moves: the group parent of grouped furniture, else the piece.
	/// </summary>
	public static Transform DragTarget (Transform piece)
	{
		if (!piece.CompareTag (ObjectDraggerInfo.accessoireTag) && piece.parent != null && piece.parent.CompareTag (ObjectDraggerInfo.groupParentTag)) {
			return piece.parent;
		}
		return piece;
	}

	void NewSecondTouch (Vector2 firstTouch, Vector2 secondTouch)
	{
		if (scaleDesicion) {
			scaling = true;
			scaleStartDistance = Mathf.Max (Vector2.Distance (firstTouch, secondTouch), 1);
			scaleStart = InstantiateManager.staticScaleObject.transform.localScale;
			if (OnScaleStateChange != null) {
				OnScaleStateChange ();
			}
		} else if (OnNewSecondTouch != null) {
			OnNewSecondTouch (firstTouch, secondTouch);
		}
	}

	/// <summary>
	/// The pinch scales the scale object by the ratio of the finger distances, e.g. fingers moving
	/// from 200 to 300 px apart make it 1.5 times its start size.
	/// </summary>
	void ScaleRoom (float ratio)
	{
		Vector3 newScale = scaleStart * ratio;
		if (newScale == InstantiateManager.staticScaleObject.transform.localScale) {
			return;
		}
		InstantiateManager.staticScaleObject.transform.localScale = newScale;
		// The pieces take the room scale, as when they are spawned; grouped pieces and accessories
		// placed on others follow their topmost parent.
		foreach (GameObject placedObject in InstantiateManager.objectList) {
			Transform top = placedObject.transform;
			while (top.parent != null) {
				top = top.parent;
			}
			top.localScale = newScale;
		}
		if (OnScaleSizeChanged != null) {
			OnScaleSizeChanged ();
		}
	}

	public void SetIgnoreRect (string key, Rect guiRect)
	{
		ignoreRects [key] = guiRect;
	}

	public void RemoveIgnoreRect (string key)
	{
		ignoreRects.Remove (key);
	}

	void SetHighlightTarget (Transform target)
	{
		highlightTarget = target;
		if (OnObjectHighlight != null) {
			OnObjectHighlight (true, target);
		}
		// A scene with a colour bar shows the colours of the highlighted piece on it.
		if (hasColorPickerBar) {
			ColorPickerBar.NewObject (target.gameObject);
		}
	}

	void ResettHighlight ()
	{
		if (OnObjectHighlight != null) {
			OnObjectHighlight (false, highlightTarget);
		}
		if (hasColorPickerBar) {
			ColorPickerBar.NewObject (null);
		}
		highlightTarget = null;
	}
}
