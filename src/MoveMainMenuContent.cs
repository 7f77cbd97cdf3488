/*
 * Plays a one-time slide-in: Start pushes the content out to five times its offset from this
 * object, then each frame moves it 3% of the way back until it is within about 0.14 units. Later
 * instances in the same run destroy themselves.
 */
using UnityEngine;

public class MoveMainMenuContent : MonoBehaviour
{
    public Transform ContentToMove;
    private static bool alreadysPlayed = false;
    private Vector3 startVector;
    private Vector3 endPosition;

    void Start() {
        if (!alreadysPlayed) {
            endPosition = ContentToMove.position;
            ContentToMove.position = transform.position + (ContentToMove.position - transform.position) * 5;
        }
        else {
            Destroy(gameObject);
        }
    }

    void Update() {
        if (alreadysPlayed) {
            return;
        }

        if ((ContentToMove.position - endPosition).sqrMagnitude > 0.02f) {
            ContentToMove.position = Vector3.Lerp(ContentToMove.position, endPosition, 0.03f);
        }
        else {
            alreadysPlayed = true;
            Destroy(gameObject);
        }
    }
}
