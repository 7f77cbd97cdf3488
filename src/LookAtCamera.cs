/*
 * Each frame, faces the object toward the camera's position projected onto y = 0.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    public Camera cameraToLookAt;

    void Update() {
        transform.LookAt(new Vector3(cameraToLookAt.transform.position.x, 0, cameraToLookAt.transform.position.z));
    }
}
