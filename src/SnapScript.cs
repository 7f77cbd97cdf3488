/*
 * Lets furniture snap and group by pairing its left snap points with other objects' right points,
 * and its right points with their left. Start registers the object's unjoined points with
 * SnapManager. OnPointsChanged then hands back the global lists, from which the other objects'
 * points are kept. Snapp scores the best nearby pair during a drag. On a strong match,
 * GroupObjects moves the object into place and puts both objects under a new parent with its own
 * SnapScript. UnGroupObjects gives each furniture child a fresh SnapScript again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnapScript : MonoBehaviour {

	//local confidential variables
	bool snapping = false;
	bool rotated = false;

	//the objects have to be attatched to a parent gameObject, whih contains it's own snapping script
	bool HasSnapPoints = false;
	/// <summary>
	/// This object's free snap points; the Extern arrays hold the other objects' registered points,
	/// filled by ChangeSnapPointList.
	/// </summary>
	GameObject[] MyLeftSnapPoints;
	GameObject[] MyRightSnapPoints;
	GameObject[] ExternLeftSnapPoints;
	GameObject[] ExternRigthtSnapPoints;

	//the basic snaprange, can be changed however you want in the inspector in the prefab under snappoint
	public float SnapRange = 2f;
	/// <summary>
	/// Divisor for the drag distance in Snapp; snapAngle is the largest angle, in degrees, allowed
	/// between paired points' forward axes.
	/// </summary>
	public float draggerRange = 3f;
	public float snapAngle = 30f;

	void Start () {
		Transform[] locChildTransform = GetComponentsInChildren<Transform>();
		List<GameObject> localLeftSnapPoints = new List<GameObject>();
		List<GameObject> localRightSnapPoints = new List<GameObject>();
		HasSnapPoints = false;
		foreach(Transform child in locChildTransform){
			if(child.CompareTag("snappointLeft")){
				localLeftSnapPoints.Add(child.gameObject); HasSnapPoints = true;
			} if(child.CompareTag("snappointRight")){
				localRightSnapPoints.Add(child.gameObject); HasSnapPoints = true;
			}
		}
		// Points already joined within this object, as in a group, are taken out before
		// registering, so they are never offered for snapping.
		CheckforUsedSnapPoints(localLeftSnapPoints, localRightSnapPoints);
		if(localLeftSnapPoints.Count < 1 && localRightSnapPoints.Count < 1){
			// An object with no snap points removes this component and registers nothing.
			// HasSnapPoints is set false first, so OnDestroy does not delete points that were
			// never registered.
			HasSnapPoints = false; DestroyImmediate(this); return;
		}
		MyLeftSnapPoints = localLeftSnapPoints.ToArray();
		MyRightSnapPoints = localRightSnapPoints.ToArray();
		// Subscribing comes before SetPoints, so any OnPointsChanged raised by that call reaches
		// this script.
		SnapManager.OnPointsChanged += ChangeSnapPointList;
		SnapManager.SetPoints(MyLeftSnapPoints,MyRightSnapPoints);
	}
	
	void OnDestroy(){
		// Points are removed only if Start registered them, which HasSnapPoints tracks.
		SnapManager.OnPointsChanged -= ChangeSnapPointList;
		if(HasSnapPoints){
			SnapManager.DeletePoints(MyLeftSnapPoints, MyRightSnapPoints);
		}
	}

	void OnDrawGizmos(){
		Transform[] locChildTransform = GetComponentsInChildren<Transform>();
		foreach(Transform child in locChildTransform){
			if(child.CompareTag("snappointLeft")){
				Gizmos.color = Color.yellow; Gizmos.DrawWireSphere(child.position,SnapRange/2); Gizmos.DrawIcon(child.position,"SnapPoint_Left.psd");
			} if(child.CompareTag("snappointRight")){
				Gizmos.color = Color.red; Gizmos.DrawWireSphere(child.position,SnapRange/2); Gizmos.DrawIcon(child.position,"SnapPoint_Right.psd");
			}
		}
	}

	/// <summary>
	/// Keeps the global entries that are not this object's own points. Each array is sized global
	/// count minus own count. It is filled from its end while the global list is walked backward,
	/// so global order is kept. With 5 global left points, 2 of them own, 3 are kept. The j &gt; -1
	/// check stops the copy if more foreign points turn up than the size allows, dropping the
	/// earliest.
	/// </summary>
	void ChangeSnapPointList(GameObject[] globalLeftPointList, GameObject[] globalRightPointList){
		ExternLeftSnapPoints = new GameObject[Mathf.Max(globalLeftPointList.Length - MyLeftSnapPoints.Length,0)];
		ExternRigthtSnapPoints = new GameObject[Mathf.Max(globalRightPointList.Length - MyRightSnapPoints.Length,0)];

		int j = ExternLeftSnapPoints.Length-1; bool isOwnPoint;
		for (int i = globalLeftPointList.Length-1; i > -1; i--) {
			isOwnPoint = false;
			for (int k = MyLeftSnapPoints.Length-1; k > -1; k--) {
				if(globalLeftPointList[i] == MyLeftSnapPoints[k]){
					isOwnPoint = true; break;
				}
			}if(!isOwnPoint && j>-1){
				ExternLeftSnapPoints[j] = globalLeftPointList[i]; j--;
			}
		}
		j = ExternRigthtSnapPoints.Length-1;
		for (int i = globalRightPointList.Length-1; i > -1; i--) {
			isOwnPoint = false;
			for (int k = MyRightSnapPoints.Length-1; k > -1; k--) {
				if(globalRightPointList[i] == MyRightSnapPoints[k]){
					isOwnPoint = true; break;
				}
			}if(!isOwnPoint && j>-1){
				ExternRigthtSnapPoints[j] = globalRightPointList[i]; j--;
			}
		}
	}

	/// <summary>
	/// Scores both pairings and returns the stronger; on a tie the second wins. The drag value is
	/// scaled by localScale.x / draggerRange and clamped to 0.011..1.1. For example, 0.9 at scale 1
	/// with range 3 gives 0.3, which is stored only as dragForce.
	/// </summary>
	public SnapObject Snapp(float SqrDraggerDistance){
		float ScaledDraggerSqrDist = Mathf.Clamp((1/draggerRange)*transform.localScale.x*SqrDraggerDistance,0.011f,1.1f);
		SnapObject locFirstCheck = GetSnappingInformation(ScaledDraggerSqrDist,ExternLeftSnapPoints,MyRightSnapPoints);
		SnapObject locSecondCheck = GetSnappingInformation(ScaledDraggerSqrDist,ExternRigthtSnapPoints,MyLeftSnapPoints);
		return ((locFirstCheck.snapForce>locSecondCheck.snapForce) ? locFirstCheck : locSecondCheck);
	}

	public void GroupObjects(){
		SnapObject locFirstCheck = GetSnappingInformation(0f,ExternLeftSnapPoints,MyRightSnapPoints);
		SnapObject locSecondCheck = GetSnappingInformation(0f,ExternRigthtSnapPoints,MyLeftSnapPoints);
		SnapObject locStrongSnap = (locFirstCheck.snapForce>locSecondCheck.snapForce) ? locFirstCheck : locSecondCheck;
		// With SnapRange 2 at scale 1, a force above 0.9 needs a squared distance under about
		// 0.63, a distance under about 0.8.
		if( locStrongSnap.snapForce > 0.9f){
			transform.position = locStrongSnap.targetPoint;
			CreateParent(locStrongSnap.externSnapPoint,locStrongSnap.internSnapPoint);
		}
	}

	public void UnGroupObjects(){
		// HasSnapPoints is cleared after this removal, so OnDestroy, run by Destroy(gameObject)
		// below, does not remove the points twice.
		SnapManager.OnPointsChanged -= ChangeSnapPointList;
		SnapManager.DeletePoints(MyLeftSnapPoints, MyRightSnapPoints);
		HasSnapPoints = false;

		Transform[] locChildTransform = GetComponentsInChildren<Transform>();
		foreach (Transform child in locChildTransform) {
			if(child.gameObject.CompareTag(ObjectDraggerInfo.furnitureTag)){
				child.parent = null;
				// Each freed piece's new SnapScript registers its points in Start as a single
				// object.
				child.gameObject.AddComponent<SnapScript>();
			}
		}
		Destroy(gameObject);
	}

	void CheckforUsedSnapPoints(List<GameObject> localLeftSnapPoints, List<GameObject> localRightSnapPoints){
		// A left and a right point within SnapRange of each other are joined; each pair is taken
		// once.
		for (int i = localLeftSnapPoints.Count-1; i > -1; i--) {
			// Walking backward keeps RemoveAt from shifting entries not yet visited; break moves
			// on once a left point is paired.
			for (int j = localRightSnapPoints.Count-1; j > -1; j--) {
				// The limit scales with localScale.x: SnapRange 2 at scale 0.5 joins points closer
				// than 1 unit.
				if((localLeftSnapPoints[i].transform.position-localRightSnapPoints[j].transform.position).sqrMagnitude
				   <(SnapRange*transform.localScale.x)*(SnapRange*transform.localScale.x)){
					localLeftSnapPoints.RemoveAt(i);
					localRightSnapPoints.RemoveAt(j);
					break;
				}
			}
		}
	}

	/// <summary>
	/// An existing group gives its direct children and a single object gives itself. The new parent
	/// sits at the average of those positions and takes topParent1's scale.
	/// </summary>
	void CreateParent(Transform targetPoint1, Transform targetPoint2){
		Transform topParent1 = FindTopParent(targetPoint1);
		Transform topParent2 = FindTopParent(targetPoint2);
		GameObject groupParent = new GameObject("FurnitureGroupParent");
		groupParent.tag = ObjectDraggerInfo.groupParentTag;
		groupParent.transform.localScale = topParent1.localScale;
		List<Transform> myChildTransforms = new List<Transform>();
		if(topParent1.CompareTag(ObjectDraggerInfo.groupParentTag)){
			AttatchChildrenTo(topParent1,myChildTransforms);
		} else{
			myChildTransforms.Add(topParent1);
		} if(topParent2.CompareTag(ObjectDraggerInfo.groupParentTag)){
			AttatchChildrenTo(topParent2,myChildTransforms);
		} else{
			myChildTransforms.Add(topParent2);
		}
		Vector3 targetPosition = Vector3.zero;
		for (int i = myChildTransforms.Count-1; i > -1; i--) {
			targetPosition += myChildTransforms[i].position;
		}
		targetPosition = targetPosition/myChildTransforms.Count;
		groupParent.transform.position = targetPosition;
		for (int i = myChildTransforms.Count-1; i >-1; i--) {
			myChildTransforms[i].parent = groupParent.transform;
		}
		// A single object now has the new parent and stays. A former group parent is emptied,
		// still has no parent, and is destroyed.
		if(topParent1.parent == null){
			Destroy(topParent1.gameObject); //the old objects were not controlled by a parent gameObject and have to be destroyed
		}if(topParent2.parent == null){
			Destroy(topParent2.gameObject);
		}
		// Its Start gathers all children's points and drops the pair just joined, which now lie
		// together.
		groupParent.AddComponent<SnapScript>();
	}

	/// <summary>
	/// Walks up to the root and removes each Rigidbody and SnapScript found on the way;
	/// DestroyImmediate makes that SnapScript's OnDestroy unregister its points at once.
	/// </summary>
	Transform FindTopParent(Transform target){
		if(target.GetComponent<Rigidbody>()!=null){
			Destroy(target.GetComponent<Rigidbody>()); //it's a single object instance
		} if(target.GetComponent<SnapScript>()!=null){
			DestroyImmediate(target.GetComponent<SnapScript>());
		}if(target.parent == null){
			return target;
		} else {
			return FindTopParent(target.parent);
		}
	}
	
	void AttatchChildrenTo(Transform fromTarget, List<Transform> childTransformArray){
		//adds all children to the childTransformArray and finds only the top children
		foreach(Transform child in fromTarget.GetComponentsInChildren<Transform>()){
			// GetComponentsInChildren also returns fromTarget and deeper descendants; this test
			// keeps direct children only.
			if(child.parent == fromTarget){
				childTransformArray.Add(child);
			}
		}
	}

	/// <summary>
	/// Finds the closest extern/intern pair within SnapRange whose forward axes differ by less than
	/// snapAngle. Both positions are multiplied by localScale.x, so the distance and its limit both
	/// carry the scale squared. snapForce is 1 minus d² / SnapRange², where d is the squared
	/// distance, clamped to 0..1. At scale 1 with SnapRange 2, a distance of 1 gives 0.75. If no
	/// pair qualifies, snapForce stays 0.
	/// </summary>
	SnapObject GetSnappingInformation(float draggerForce, GameObject[] externSnappoints, GameObject[] internSnappoints){
		SnapObject locSnapOb = new SnapObject();
		locSnapOb.dragForce = draggerForce;
		locSnapOb.snapForce = 0;
		float locSnapDistance = SnapRange * transform.localScale.x * SnapRange * transform.localScale.x; //This is the max Square Distance, that is possible to Snap, it decides for the smallest distance to snap if multiple are possible
		float locCompDistance = 0;
		Quaternion hitRotation;
		for (int i = externSnappoints.Length-1; i > -1; i--) {
			for (int j = internSnappoints.Length-1; j > -1; j--) {
				locCompDistance = (externSnappoints[i].transform.position * transform.localScale.x - internSnappoints[j].transform.position * transform.localScale.x).sqrMagnitude;//iterfering the points and calculate the distance
				if(locSnapDistance > locCompDistance){			//found snapping distance
					hitRotation = Quaternion.FromToRotation(internSnappoints[j].transform.forward,externSnappoints[i].transform.forward);
					if(Quaternion.Angle(Quaternion.identity,hitRotation) < snapAngle){
						locSnapDistance = locCompDistance;
						locSnapOb.snapForce = Mathf.Clamp(((-1/(SnapRange*SnapRange))*locSnapDistance*locSnapDistance+1),0f,1f);
						// Moving the object by this offset puts its internal point onto the
						// external one.
						locSnapOb.targetPoint = externSnappoints[i].transform.position + (transform.position-internSnappoints[j].transform.position);
						locSnapOb.externSnapPoint = externSnappoints[i].transform;
						locSnapOb.internSnapPoint = internSnappoints[j].transform;
						locSnapOb.targetRotation = transform.rotation * hitRotation;
						// Only the inner loop ends here: each external point takes its first
						// accepted internal point, and later pairs replace it only when strictly
						// closer.
						break;
					}
				}
			}
		}
		return locSnapOb;
	}
}
