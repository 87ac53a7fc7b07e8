/*
 * Holds the story arc other scripts read each frame; it starts at CROWDNORMAL.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class InfoScript : MonoBehaviour {
	public StoryArcs currArc;
	public Text arcText;

	// Use this for initialization
	void Start () {
		currArc = StoryArcs.CROWDNORMAL;
	}
}
