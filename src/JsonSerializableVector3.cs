/*
 * Plain float x, y, z copy of a Vector3; the empty constructor leaves all three at zero.
 */
using UnityEngine;


public class JsonSerializableVector3 {
	public float x;
	public float y;
	public float z;
	
	public JsonSerializableVector3(Vector3 unityVector){
		x = unityVector.x;
		y = unityVector.y;
		z = unityVector.z;
	}
	
	public JsonSerializableVector3(){}
}
