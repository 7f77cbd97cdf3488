using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A loaded image bundle, its texture (the bundle's mainAsset) and the objects using it.
/// </summary>
public class TrackedImageBundle {
	public Texture2D texture;
	
	private AssetBundle imageBundle;
	private List<object> users;
	
	public TrackedImageBundle(AssetBundle imageBundle) {
		this.imageBundle = imageBundle;
		texture = imageBundle.mainAsset as Texture2D;
		users = new List<object>();
	}
	
	// A user is counted once, however often it asks for the texture.
	public void AddUser(object user) {
		if(!users.Contains(user))
			users.Add(user);
	}
	
	public void RemoveUser(object user) {
		users.Remove(user);
	}
	
	public bool IsTextureUsed() {
		return users.Count > 0;
	}
	
	//frees the bundle together with its texture
	public void Unload() {
		imageBundle.Unload(true);
		texture = null;
	}
}
