/*
 * Records one placed object: its position, rotation, material id and a product/sub id pair parsed
 * from a combined id string.
 */
using UnityEngine;


public class InteractiveObjectInstance {
	public int ProductId;
	public int subId;
	
	public Vector3 position;
	public Quaternion rotation;
	
	public int MaterialId;
	
	public InteractiveObjectInstance(string id , Vector3 position, Quaternion rotation, int MaterialId){
		this.position = position;
		this.rotation = rotation;
		this.MaterialId = MaterialId;
		
		// The id must hold an underscore, so "12_3" gives ProductId 12 and subId 3; without one,
		// IndexOf returns -1 and Substring throws.
		string firstId = id.Substring(0,id.IndexOf('_'));
		string secondId = id.Substring(id.IndexOf('_')+1);
		
		ProductId = int.Parse(firstId);
		subId = int.Parse(secondId);
	}
	
}
