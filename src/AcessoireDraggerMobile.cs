/*
 * Steers a touch-dragged accessory once per physics step, according to the current move state.
 * Drag projects the first finger, shifted by the grab offset, onto the ground plane y = 0 and
 * points the rigidbody's velocity at that spot. Slide keeps steering toward the last projected
 * spot until it is close enough, then finishes. Rotate turns the accessory by the angle between
 * the two fingers. With a SnapScript the velocity blends a drag pull and a snap pull. Without one,
 * the accessory is set onto the highest interactive surface beneath it and parented to that
 * surface.
 */
using UnityEngine;

public class AcessoireDraggerMobile : ObjectDraggerMobile
{
	/// <summary>
	/// One-finger start: the second touch is passed on as Vector2.zero.
	/// </summary>
	public AcessoireDraggerMobile (Transform targetTransform, Vector3 hitPosition, Vector2 firstTouch, MoveBehaviour behave) : this (targetTransform, hitPosition, firstTouch, Vector2.zero, behave)
	{
	}

	public AcessoireDraggerMobile (Transform targetTransform, Vector3 hitPosition, Vector2 firstTouch, Vector2 secondTouch, MoveBehaviour behave) : base (targetTransform, hitPosition, firstTouch, secondTouch, behave)
	{
	}

	public override void FixedUpdate ()
	{
		// Unity's bool test on objects is also false for destroyed objects, so a deleted target or
		// rigidbody ends the drag instead of throwing.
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
		
			Ray camRay = camera.ScreenPointToRay (new Vector3 (fingerTouch1.x + dragCorrection.x, fingerTouch1.y + dragCorrection.y, 0));
			float directionY = camRay.direction.y;
			// A ray that is level or points upward never meets y = 0, so its slope is forced to
			// -0.01, which gives a far but finite point. Example: with origin y 10 and slope 0,
			// the length is 10 / 0.01 = 1000.
			if (directionY >= 0) {
				directionY = -0.01f;
			}
			// This length t solves origin.y + t * direction.y = 0. Example: origin y 10 and slope
			// -0.5 give t = 20.
			float travelledLength = -camRay.origin.y / directionY;
			draghelperPos = camRay.GetPoint (travelledLength);
		
			if (snapScript != null) {
				SnapObject mySnapper = snapScript.Snapp ((draghelperPos - target.position).sqrMagnitude);

				Vector3 dragForce = Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed);
				// Unlike the drag pull, the snap pull is not clamped to maxSpeed and is ten times
				// stronger per unit of distance.
				Vector3 snapForce = ((mySnapper.targetPoint - target.position) * ObjectDraggerInfo.speed) * 10.0f;
				
				rigidbody.velocity = (dragForce * mySnapper.dragForce) + (snapForce * mySnapper.snapForce);
				
				// Quaternion.Lerp clamps snapForce to [0, 1], so 0 leaves the rotation as it is
				// and 1 jumps straight to the snap rotation.
				target.rotation = Quaternion.Lerp (target.rotation, mySnapper.targetRotation, mySnapper.snapForce);
			} else {
				rigidbody.velocity = Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed);
				SetAcessoireHeight ();
			}
		} else if (myMoveBehaviour == MoveBehaviour.slide) {
		
			// Squared horizontal distance against 0.2 × scale.x. With scale 1 the slide stops
			// within about 0.45 units. This step still sets a velocity, and the finished state is
			// handled on the next call.
			if ((draghelperPos.x - target.position.x) * (draghelperPos.x - target.position.x) + (draghelperPos.z - target.position.z) * (draghelperPos.z - target.position.z) < 0.2f * target.localScale.x) {
				myMoveBehaviour = MoveBehaviour.finished;
			}
		
			if (snapScript != null) {
				SnapObject mySnapper = snapScript.Snapp ((draghelperPos - target.position).sqrMagnitude);

				Vector3 dragForce = Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed);
				Vector3 snapForce = ((mySnapper.targetPoint - target.position) * ObjectDraggerInfo.speed) * 10.0f;
				
				rigidbody.velocity = (dragForce * mySnapper.dragForce) + (snapForce * mySnapper.snapForce);
				
				target.rotation = Quaternion.Lerp (target.rotation, mySnapper.targetRotation, mySnapper.snapForce);
			} else {
				rigidbody.velocity = Vector3.ClampMagnitude ((draghelperPos - target.position) * ObjectDraggerInfo.speed, ObjectDraggerInfo.maxSpeed);
				SetAcessoireHeight ();
			}
		} else if (myMoveBehaviour == MoveBehaviour.rotate) {
			// Rotation needs two fingers down.
			if (fingerTouch1.x == -1 || fingerTouch2.x == -1) {//check if there are more than 1 fingers
				return;
			}

			Quaternion diffQuat = Quaternion.identity;
			// The rotation is measured from the finger vector at the gesture start to the current
			// one, with screen y mapped to world z. It is applied to rotationStart, so it does not
			// build up from step to step.
			diffQuat.SetFromToRotation (new Vector3 (rotationInputstart.x, 0, rotationInputstart.y), new Vector3 (fingerTouch2.x - fingerTouch1.x, 0, fingerTouch2.y - fingerTouch1.y));
			target.rotation = rotationStart * diffQuat;
		} else if (myMoveBehaviour == MoveBehaviour.finished) {
			EndDragging ();
		}
	}

	void SetAcessoireHeight ()
	{
		// Casts down from 100 above the accessory over 110 units, so surfaces down to 10 below it
		// are found, on the interactive layer only.
		RaycastHit[] hits = Physics.RaycastAll (target.position + Vector3.up * 100, Vector3.down, 110, 1 << ObjectDraggerInfo.InteractiveObjectLayer.value);
		float height = 0;
		Transform parent = null;
		// The highest hit that is not the accessory itself wins. Hits at or below 0 are skipped,
		// so with none left the height is 0 and the parent is null, which moves the accessory to
		// the scene root.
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
