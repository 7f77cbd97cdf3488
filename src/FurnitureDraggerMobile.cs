/*
 * Steers touch-dragged furniture with the same move states as the accessory dragger, but snaps
 * differently. When the furniture comes close to a snap point and the snapper's weights pass a
 * threshold, it is placed directly on that point. Otherwise its velocity blends a drag pull and a
 * snap pull of equal length, weighted by the snapper's normalised factors. When the drag finishes,
 * one stricter snap check may place the furniture exactly and group the objects before the drag
 * ends.
 */
using UnityEngine;

public class FurnitureDraggerMobile : ObjectDraggerMobile
{
	public FurnitureDraggerMobile (Transform targetTransform, Vector3 hitPosition, Vector2 firstTouch, MoveBehaviour behave) : this (targetTransform, hitPosition, firstTouch, Vector2.zero, behave)
	{
	}

	public FurnitureDraggerMobile (Transform targetTransform, Vector3 hitPosition, Vector2 firstTouch, Vector2 secondTouch, MoveBehaviour behave) : base (targetTransform, hitPosition, firstTouch, secondTouch, behave)
	{
	}

	public override void FixedUpdate ()
	{
		if (!target || !rigidbody) {
			EndDragging ();
			return;
		}

		// The x value -1 marks a missing touch; the rotate branch tests for it.
		Vector2 fingerTouch1 = new Vector2 (-1, 0);
		Vector2 fingerTouch2 = new Vector2 (-1, 0);
		if (Input.touchCount > 0) {
			fingerTouch1 = Input.GetTouch (0).position;
			if (Input.touchCount > 1) {
				fingerTouch2 = Input.GetTouch (1).position;
			}
		}
	
		if (myMoveBehaviour == MoveBehaviour.drag) {
		
			//kameraretning med middelpunkt af objektet
			Ray camRay = camera.ScreenPointToRay (new Vector3 (fingerTouch1.x + dragCorrection.x, fingerTouch1.y + dragCorrection.y, 0));
			float directionY = camRay.direction.y;
			// Keeps the ground-plane hit finite for rays that are level or point upward.
			if (directionY >= 0) {
				directionY = -0.01f;
			}
			float travelledLength = -camRay.origin.y / directionY;
			draghelperPos = camRay.GetPoint (travelledLength);
		
			//snapping af objekt
			if (snapScript != null) {
				SnapObject mySnapper = snapScript.Snapp ((draghelperPos - target.position).sqrMagnitude);
				// Within √(0.1 × scale.x) of the snap point, and with dragForce below 0.8, the
				// furniture is placed on the point. The return leaves the velocity from the
				// previous step as it is.
				if ((mySnapper.targetPoint - target.position).sqrMagnitude < 0.1f * target.localScale.x && mySnapper.dragForce < 0.8f) {
					target.position = mySnapper.targetPoint;
					target.rotation = Quaternion.Lerp (target.rotation, mySnapper.targetRotation, mySnapper.snapForce);
					return;
				} else {
					Vector3 dragForce = Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed);
					// The snap pull points at the snap point but has the same length as the drag
					// pull. With non-negative weights that add up to one, the blend is therefore
					// no longer than the clamped drag pull.
					Vector3 snapForce = ((mySnapper.targetPoint - target.position).normalized) * dragForce.magnitude;
				
					// The weights are scaled so they add up to one, so snapForce and dragForce
					// must not both be zero. Example: snap 0.3 and drag 0.9 give 0.25 and 0.75.
					float snapPercentage = mySnapper.snapForce / (mySnapper.snapForce + mySnapper.dragForce);
					float dragPercentage = mySnapper.dragForce / (mySnapper.snapForce + mySnapper.dragForce);
				
					rigidbody.velocity = (dragForce * dragPercentage) + (snapForce * snapPercentage);
				
					target.rotation = Quaternion.Lerp (target.rotation, mySnapper.targetRotation, mySnapper.snapForce);
				}
			} else {
				// Without snapping, the velocity moves 30% of the way toward the clamped pull on
				// each step.
				rigidbody.velocity = Vector3.Lerp (rigidbody.velocity, Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed), 0.3f);
			}
		} else if (myMoveBehaviour == MoveBehaviour.slide) {
		
			//skubning ved brug af horisontalt plan
			if ((draghelperPos.x - target.position.x) * (draghelperPos.x - target.position.x) + (draghelperPos.z - target.position.z) * (draghelperPos.z - target.position.z) < 0.2f * target.localScale.x) {
				// No return here: the snap block below still runs on this step, and the finished
				// state is handled on the next call.
				myMoveBehaviour = MoveBehaviour.finished;
			}
		
			//snapping af objekt
			if (snapScript != null) {
				SnapObject mySnapper = snapScript.Snapp ((draghelperPos - target.position).sqrMagnitude);
				// During a slide the placement test uses snapForce above 0.8. The rotation is set
				// exactly, and the drag finishes.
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
				rigidbody.velocity = Vector3.Lerp (rigidbody.velocity, Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed), 0.3f);
			}
		} else if (myMoveBehaviour == MoveBehaviour.rotate) {
			//cross produkt
			if (fingerTouch1.x == -1 || fingerTouch2.x == -1) {//check if there are more than 1 fingers
				return;
			}
			
			Quaternion diffQuat = Quaternion.identity;
			// Measured from the finger vector at the gesture start and applied to rotationStart,
			// so turns do not build up.
			diffQuat.SetFromToRotation (new Vector3 (rotationInputstart.x, 0, rotationInputstart.y), new Vector3 (fingerTouch2.x - fingerTouch1.x, 0, fingerTouch2.y - fingerTouch1.y));
			target.rotation = rotationStart * diffQuat;
		} else if (myMoveBehaviour == MoveBehaviour.finished) {
			//snapping af objekt
			if (snapScript != null) {
				SnapObject mySnapper = snapScript.Snapp ((draghelperPos - target.position).sqrMagnitude);
				// A stricter final test with snapForce above 0.9. The furniture is placed exactly
				// before GroupObjects runs.
				if ((mySnapper.targetPoint - target.position).sqrMagnitude < 0.1f * target.localScale.x&& mySnapper.snapForce > 0.9f) {
					target.position = mySnapper.targetPoint;
					target.rotation = mySnapper.targetRotation;
					snapScript.GroupObjects ();
				}
			}
			// Ends the drag whether or not the final snap took place.
			EndDragging ();
		}
	}
}
