/*
 * Initializes the Facebook Android plugin with an app id once the component starts.
 */
using UnityEngine;

public class InitFacebookKeys : MonoBehaviour
{
    void Start() {
        FacebookAndroid.init("YOUR_FACEBOOK_APP_ID");
    }

    void Update() {
    }
}
