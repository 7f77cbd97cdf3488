/*
 * Holds one album's local id, server id, timestamp and deletable flag.
 */
using UnityEngine;


public class AlbumInformation {
	
	public int Albumid;

	public string serverAlbumId;

	public long DateTime;
	
	public bool Deletable;
}
