/*
 * Rotates the screen to follow the physical device orientation, but only for orientations listed
 * in allowedDeviceOrientation. Update spots a new sensor reading and checks it against the list,
 * and AdjustOrientation records it and sets the matching Screen.orientation. Start keeps the
 * object across scene loads and turns off keyboard autorotation in all four directions.
 */
using UnityEngine;

public class DeviceOrientationManager : MonoBehaviour {
    DeviceOrientation orientation;
    public DeviceOrientation[] allowedDeviceOrientation;
    // Use this for initialization
    void Start() {
        DontDestroyOnLoad(this);
        TouchScreenKeyboard.autorotateToPortrait = false;
        TouchScreenKeyboard.autorotateToPortraitUpsideDown = false;
        TouchScreenKeyboard.autorotateToLandscapeRight = false;
        TouchScreenKeyboard.autorotateToLandscapeLeft = false;
    }
    void Update() {
        // orientation holds the last accepted reading, so the list is scanned only when the sensor
        // reports something else; a reading not in the list leaves it unchanged and is checked
        // again each frame.
        if(orientation != Input.deviceOrientation) {
            for(int i = allowedDeviceOrientation.Length-1; i > -1; i--){
                if(Input.deviceOrientation == allowedDeviceOrientation[i]) {
                    AdjustOrientation();
                }
            }
        }
    }
    private void AdjustOrientation() {
        orientation = Input.deviceOrientation;
        // If allowed, FaceUp, FaceDown and Unknown match no case, so they are recorded without
        // changing the screen.
        switch(orientation) {
            case DeviceOrientation.LandscapeRight:
                if(Screen.orientation!=ScreenOrientation.LandscapeRight) {
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                }
                break;
            case DeviceOrientation.LandscapeLeft:
                if(Screen.orientation != ScreenOrientation.LandscapeLeft) {
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                }
                break;
            case DeviceOrientation.Portrait:
                if(Screen.orientation != ScreenOrientation.Portrait) {
                    Screen.orientation = ScreenOrientation.Portrait;
                }
                break;
            case DeviceOrientation.PortraitUpsideDown:
                if(Screen.orientation != ScreenOrientation.PortraitUpsideDown) {
                    Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                }
                break;
        }
    }
}
