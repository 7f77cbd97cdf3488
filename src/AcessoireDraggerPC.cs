using UnityEngine;

/// <summary>
/// Mouse dragger for accessories: no snapping; each move re-seats the accessory on the surface
/// below it.
/// </summary>
public class AcessoireDraggerPC : ObjectDraggerPC
{
	public AcessoireDraggerPC (Transform targetTransform, Vector3 hitPosition, Vector2 mousePosition, MoveBehaviour behave) : base (targetTransform, hitPosition, mousePosition, behave)
	{
	}

	public override void FixedUpdate ()
	{
		if (!target || !rigidbody) {
			EndDragging ();
			return;
		}

		Vector2 clampedMousePosition = new Vector2 (Mathf.Clamp (Input.mousePosition.x, 0.0f, Screen.width), Mathf.Clamp (Input.mousePosition.y, 0.0f, Screen.height));
		if (myMoveBehaviour == MoveBehaviour.drag) {
		
			Ray camRay = camera.ScreenPointToRay (new Vector3 (clampedMousePosition.x + dragCorrection.x, clampedMousePosition.y + dragCorrection.y, 0));
			float directionY = camRay.direction.y;
			if (directionY >= 0) {
				directionY = -0.01f;
			}
			float travelledLength = -camRay.origin.y / directionY;
			draghelperPos = camRay.GetPoint (travelledLength);
			//kameraretning med middelpunkt af objektet
			rigidbody.velocity = Vector3.Lerp (rigidbody.velocity, Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed), 0.3f);
			SetAcessoireHeight ();
		} else if (myMoveBehaviour == MoveBehaviour.slide) {
		
			if ((draghelperPos.x - target.position.x) * (draghelperPos.x - target.position.x) + (draghelperPos.z - target.position.z) * (draghelperPos.z - target.position.z) < 0.2f * target.localScale.x) {
				myMoveBehaviour = MoveBehaviour.finished;
			}

			rigidbody.velocity = Vector3.Lerp (rigidbody.velocity, Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed), 0.3f);
			SetAcessoireHeight ();
			// The return delays finishing by one frame, after the last height update.
			return;
		} else if (myMoveBehaviour == MoveBehaviour.rotate) {
			//cross produkt
			Ray camRay = camera.ScreenPointToRay (new Vector3 (clampedMousePosition.x, clampedMousePosition.y, 0));
			// The cursor ray is intersected at the grab height so the rotation follows the cursor
			// at that level.
			// A ray level with that plane or pointing away from it never meets it: the piece keeps
			// its turn until the cursor comes back.
			if (camRay.direction.y * (draghelperPos.y - camRay.origin.y) <= 0) {
				return;
			}
			float travelledLength = (draghelperPos.y - camRay.origin.y) / camRay.direction.y;
			draghelperPos = camRay.GetPoint (travelledLength);
			Vector3 targetFloorPosition = new Vector3 (target.position.x, 0, target.position.z);
			// from the current position, assume that we are holding the object following the mouse
			Vector3 mouseDraggingVector = new Vector3 (draghelperPos.x, 0, draghelperPos.z);
			// we derive the rotation quaternion resulted by the mouse dragging by going form the first world point to the second
			Quaternion mouseDraggedRotation = Quaternion.FromToRotation (rotateCorrection, mouseDraggingVector - targetFloorPosition);
			target.rotation = rotationstart * mouseDraggedRotation;
		}
		if (myMoveBehaviour == MoveBehaviour.finished) {
			EndDragging ();
		}
	
	}

	void SetAcessoireHeight ()
	{
		// Casts down through a 110-unit span on the interactive layer to find the surface under
		// the accessory.
		RaycastHit[] hits = Physics.RaycastAll (target.position + Vector3.up * 100, Vector3.down, 110, 1 << ObjectDraggerInfo.InteractiveObjectLayer.value);
		float height = 0;
		Transform parent = null;
		// The accessory sits on the highest hit other than itself and becomes its child; with no
		// hit it drops to y 0 and is unparented.
		for (int i = hits.Length - 1; i > -1; i--) {
			if (hits [i].transform != target) {
				if (hits [i].point.y > height) {
					height = hits [i].point.y;
					parent = hits [i].transform;
				}
			}
		}
		target.position = new Vector3 (target.position.x, height, target.position.z);
		target.parent = parent;
	}
}
