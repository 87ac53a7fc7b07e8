using UnityEngine;

/// <summary>
/// Stretches a two-point line between the two transforms each frame.
/// </summary>
public class LinePosScript : MonoBehaviour {

	public Transform startpos;
	public Transform endpos;

	public LineRenderer line;

	// Use this for initialization
	void Start () {
		line = gameObject.GetComponent<LineRenderer>();
	}

	// Update is called once per frame
	void LateUpdate () {
		line.SetPosition(0,startpos.transform.position);
		line.SetPosition(1, endpos.position);
	}
}
