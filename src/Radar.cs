/*
 * Pressing the E key toggles playback of the movie texture shown by this object's RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class Radar: MonoBehaviour {
    private MovieTexture mt;
    private RectTransform rt;

    private Vector2 origPos;

    void Awake () {
        RawImage ri = GetComponent<RawImage>();
        // The cast throws if the image's texture is not a MovieTexture.
        mt = (MovieTexture) ri.mainTexture;
    }

    void Update() {
        if (Input.GetKeyDown("e")) {
            if (mt.isPlaying) {
                mt.Stop();
            } else {
                // Stopping first rewinds the movie, so playback restarts from the beginning.
                mt.Stop ();
                mt.Play();
            }
        }
    }
}
