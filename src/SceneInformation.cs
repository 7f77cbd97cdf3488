/*
 * Saved-scene metadata whose accelerometer vector is kept in two synced forms: a Unity Vector3
 * that JsonFx ignores and a plain serializable copy that it writes.
 */
using UnityEngine;
using JsonFx.Json;

public class SceneInformation {
	public int Sceneid;
	public int Albumid;
	
	public bool isEmptyScene;
	public bool isFavorite;
	public string serverSceneId;
	public float SceneScale;
	
	
	private Vector3 _acellerometerValues;
	
	[JsonIgnore]
	public Vector3 acellerometerValues{
		get{return _acellerometerValues;}
		set{
			_acellerometerValues = value;
			accelerometerSerializableVector = new JsonSerializableVector3(_acellerometerValues);
		}
	}
	
	
	private JsonSerializableVector3 _accelerometerSerializableVector;
	
	public JsonSerializableVector3 accelerometerSerializableVector{
		get{return _accelerometerSerializableVector;}
		// Setting either property rebuilds the other, so a deserialized value also restores the
		// Vector3; a null value throws here.
		set{
			_accelerometerSerializableVector = value;
			_acellerometerValues = new Vector3(value.x, value.y, value.z);
		}
	}
	
	
	public long DateTime;
}
