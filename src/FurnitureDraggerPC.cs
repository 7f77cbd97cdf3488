using UnityEngine;

public class FurnitureDraggerPC : ObjectDraggerPC
{
	public FurnitureDraggerPC (Transform targetTransform, Vector3 hitPosition, Vector2 mousePosition, MoveBehaviour behave) : base (targetTransform, hitPosition, mousePosition, behave)
	{
	}

	public override void FixedUpdate ()
	{
		if (!target || !rigidbody) {
			EndDragging ();
			return;
		}

		// The mouse position is clamped to the screen so that dragging past the window edge cannot
		// produce extreme rays.
		Vector2 clampedMousePosition = new Vector2 (Mathf.Clamp (Input.mousePosition.x, 0.0f, Screen.width), Mathf.Clamp (Input.mousePosition.y, 0.0f, Screen.height));
		if (myMoveBehaviour == MoveBehaviour.drag) {
			//kameraretning med middelpunkt af objektet
			Ray camRay = camera.ScreenPointToRay (new Vector3 (clampedMousePosition.x + dragCorrection.x, clampedMousePosition.y + dragCorrection.y, 0));
			float directionY = camRay.direction.y;
			if (directionY >= 0) {
				directionY = -0.01f;
			}
			float travelledLength = -camRay.origin.y / directionY;
			draghelperPos = camRay.GetPoint (travelledLength);
		
			//snapping af objekt
			if (snapScript != null) {
				SnapObject mySnapper = snapScript.Snapp ((draghelperPos - target.position).sqrMagnitude);
				// The translate snap only teleports the object when the drag weight is low;
				// otherwise both pulls are blended.
				if ((mySnapper.targetPoint - target.position).sqrMagnitude < 0.1f * target.localScale.x && mySnapper.dragForce < 0.8f) {
					target.position = mySnapper.targetPoint;
					target.rotation = Quaternion.Lerp (target.rotation, mySnapper.targetRotation, mySnapper.snapForce);
				} else {
					Vector3 dragForce = Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed);
					Vector3 snapForce = ((mySnapper.targetPoint - target.position).normalized) * dragForce.magnitude;
				
					// The weights sum to 1, e.g. snap 0.2 with drag 0.8 gives 20%/80%; if both are
					// zero the result is NaN.
					float snapPercentage = mySnapper.snapForce / (mySnapper.snapForce + mySnapper.dragForce);
					float dragPercentage = mySnapper.dragForce / (mySnapper.snapForce + mySnapper.dragForce);
				
					rigidbody.velocity = (dragForce * dragPercentage) + (snapForce * snapPercentage);
				
					target.rotation = Quaternion.Lerp (target.rotation, mySnapper.targetRotation, mySnapper.snapForce);
				}
			} else {
				rigidbody.velocity = Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed);
			}
		} else if (myMoveBehaviour == MoveBehaviour.slide) {
		
			//skubning ved brug af horisontalt plan
			if ((draghelperPos.x - target.position.x) * (draghelperPos.x - target.position.x) + (draghelperPos.z - target.position.z) * (draghelperPos.z - target.position.z) < 0.2f * target.localScale.x) {
				myMoveBehaviour = MoveBehaviour.finished;
			}
		
			//snapping af objekt
			if (snapScript != null) {
				SnapObject mySnapper = snapScript.Snapp ((draghelperPos - target.position).sqrMagnitude);
				if ((mySnapper.targetPoint - target.position).sqrMagnitude < 0.1f * target.localScale.x && mySnapper.snapForce > 0.8f) {
					target.position = mySnapper.targetPoint;
					target.rotation = mySnapper.targetRotation;
					myMoveBehaviour = MoveBehaviour.finished;
				} else {

					Vector3 dragForce = Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed);
					Vector3 snapForce = ((mySnapper.targetPoint - target.position).normalized) * dragForce.magnitude;
				
					float snapPercentage = mySnapper.snapForce / (mySnapper.snapForce + mySnapper.dragForce);
					float dragPercentage = mySnapper.dragForce / (mySnapper.snapForce + mySnapper.dragForce);
				
					rigidbody.velocity = (dragForce * dragPercentage) + (snapForce * snapPercentage);
				
					target.rotation = Quaternion.Lerp (target.rotation, mySnapper.targetRotation, mySnapper.snapForce);
				}
			} else {
				rigidbody.velocity = Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed);
			}
			// The return keeps a slide from finishing in the same frame; finishing waits for the
			// next FixedUpdate.
			return;
		} else if (myMoveBehaviour == MoveBehaviour.rotate) {

			//cross produkt
			Ray camRay = camera.ScreenPointToRay (new Vector3 (clampedMousePosition.x, clampedMousePosition.y, 0));
			// The cursor ray is intersected with the horizontal plane at the original hit height,
			// so the grab point stays at its grab height.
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
			//snapping af objekt
			if (snapScript != null) {
				SnapObject mySnapper = snapScript.Snapp ((draghelperPos - target.position).sqrMagnitude);
				// Only a very strong snap (over 0.9) at release locks the object in place and
				// groups it.
				if ((mySnapper.targetPoint - target.position).sqrMagnitude < 0.1f * target.localScale.x&& mySnapper.snapForce > 0.9f) {
					target.position = mySnapper.targetPoint;
					target.rotation = mySnapper.targetRotation;
					snapScript.GroupObjects ();
				}
			}
			EndDragging ();
		}
	}
}
