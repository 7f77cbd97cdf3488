/*
 * Holds the shared state and event wiring for mouse-driven object dragging. The constructor
 * records the camera, the target and the cursor's screen offset from the target's floor point. It
 * also records the grab reference for turning and sets up a rigidbody that moves only on the
 * horizontal plane. Subclasses do the per-step motion in FixedUpdate. Manager events move the
 * state from drag to slide or finished. EndDragging stops the motion, unsubscribes from every
 * event and sets toDelete.
 */
using UnityEngine;

public class ObjectDraggerPC
{
	protected MoveBehaviour myMoveBehaviour;
	/// <summary>
	/// Set only by EndDragging.
	/// </summary>
	public bool toDelete = false;
	protected Camera camera;
	protected Transform target;
	protected Rigidbody rigidbody;
	protected SnapScript snapScript;
	protected Vector3 draghelperPos;
	protected Vector2 dragCorrection;
	protected Vector3 rotateCorrection;
	protected Quaternion rotationstart;

	public ObjectDraggerPC (Transform targetTransform, Vector3 hitPosition, Vector2 mousePosition, MoveBehaviour behave)
	{
		myMoveBehaviour = behave;
		camera = ObjectDraggerManagerPC.mainCamera;
		target = targetTransform;
		Vector3 screenPos = camera.WorldToScreenPoint (new Vector3 (target.position.x, 0, target.position.z));
		// The target's floor point on screen minus the cursor, so later cursor positions plus this
		// offset aim at the object's centre. Example: target at (400, 300) and click at (420, 310)
		// give (-20, -10).
		dragCorrection = new Vector2 (screenPos.x, screenPos.y) - mousePosition;
		// Rotate keeps the hit height, because the cursor ray is later cut at that height; moving
		// drags work at floor level.
		if (myMoveBehaviour == MoveBehaviour.rotate) {
			draghelperPos = hitPosition;
		} else {
			draghelperPos = new Vector3 (hitPosition.x, 0, hitPosition.z);
		}
		rotationstart = target.rotation;
		// The horizontal vector from the target's centre to the grab point, with y equal to 0. It
		// is the "from" direction for the mouse rotation.
		rotateCorrection = hitPosition - new Vector3 (target.position.x, hitPosition.y, target.position.z);
		if (!target.GetComponent<Rigidbody>()) {
			rigidbody = target.gameObject.AddComponent<Rigidbody> ();
		} else {
			rigidbody = target.GetComponent<Rigidbody>();
		}
		rigidbody.drag = 4;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = false;
		// Physics can move the object only in x and z. Turning is done by setting the transform
		// directly.
		rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
		snapScript = target.GetComponent<SnapScript> ();
		// These subscriptions to static events must be removed through RemoveAllListeners.
		// Otherwise a finished dragger would keep reacting.
		ObjectDraggerManagerPC.OnFirstInputEnded += EndFirstInput;
		ObjectDraggerManagerPC.OnSecondInputEnded += EndSecondInput;
		ObjectDraggerManagerPC.OnNewDraggerObject += CheckForOldObjectDragger;
	}

	public virtual void FixedUpdate ()
	{
	}

	protected void EndDragging ()
	{
		// The rigidbody may already have been destroyed.
		if (rigidbody) {
			rigidbody.isKinematic = true;//ville ellers snurre når slipped
		}
		RemoveAllListeners ();
		myMoveBehaviour = MoveBehaviour.finished;
		toDelete = true;
	}

	protected void RemoveAllListeners ()
	{
		//fjerner alle eventListeners
		ObjectDraggerManagerPC.OnFirstInputEnded -= EndFirstInput;
		ObjectDraggerManagerPC.OnSecondInputEnded -= EndSecondInput;
		ObjectDraggerManagerPC.OnNewDraggerObject -= CheckForOldObjectDragger;
	}

	void CheckForOldObjectDragger (Transform oldTarget)
	{//er der et nyt objekt der skal trækkes i end det det gamle
		// When a new dragger is announced for the same target, this one stops so that only one
		// dragger drives it.
		if (oldTarget == target) {
			EndDragging ();
		}
	}
	
	void EndFirstInput ()
	{
		// Unsubscribes from the first-input event only, so it fires once; the second-input
		// subscription stays.
		ObjectDraggerManagerPC.OnFirstInputEnded -= EndFirstInput;
		if (myMoveBehaviour == MoveBehaviour.rotate) {//hvis en anden udover den første finger har ændret på MoveBehaviour er denne her ikke sand
			myMoveBehaviour = MoveBehaviour.finished;
		} else {
			// Releasing during a drag continues as a slide toward the last drag point.
			myMoveBehaviour = MoveBehaviour.slide;
		}
	}

	void EndSecondInput ()
	{
		myMoveBehaviour = MoveBehaviour.finished;
	}
}
