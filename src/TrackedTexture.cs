using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A loaded texture and the objects using it; the DownloadManager destroys it when no user is left.
/// </summary>
public class TrackedTexture {
	public Texture2D texture;
	
	private List<object> users;
	
	public TrackedTexture(Texture2D texture) {
		this.texture = texture;
		users = new List<object>();
	}
	
	// A user is counted once, however often it asks for the texture.
	public void Add(object user) {
		if(!users.Contains(user))
			users.Add(user);
	}
	
	public void Remove(object user) {
		users.Remove(user);
	}
	
	public bool Usedby(object user) {
		return users.Contains(user);
	}
	
	public bool IsTextureUsed() {
		return users.Count > 0;
	}
}
