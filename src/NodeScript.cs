using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds only data; Start and Update are empty, so nothing runs per frame.
/// </summary>
public class NodeScript : MonoBehaviour {
    public List<GameObject> adjacentNodes;
    public int num;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
