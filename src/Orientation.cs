using UnityEngine;

public class Orientation : MonoBehaviour {
	// Update is called once per frame
	void Update () {
    // Sets the orientation again every frame whenever it drifts from LandscapeLeft.
    if (Screen.orientation != ScreenOrientation.LandscapeLeft) {
      Screen.orientation = ScreenOrientation.LandscapeLeft;
    }
  }
}
