/*
 * Waits two seconds, then loads the MainMenu_Phone scene and removes this component.
 */
using UnityEngine;
using System.Collections;

public class loader : MonoBehaviour {
	IEnumerator Start(){
		yield return new WaitForSeconds(2f);
		Application.LoadLevel("MainMenu_Phone");
		Destroy(this);
	}
}
