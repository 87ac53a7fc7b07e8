using UnityEngine;

public class RoomInfo : MonoBehaviour {
	public GameObject[] adjacent;
	public int roomPopulation;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter(Collider other) {
		// Only colliders tagged Untagged are counted; this count drives the attacker's room
		// choice.
		if (other.CompareTag("Untagged")) {
			roomPopulation ++;
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (other.CompareTag("Untagged")) {
			roomPopulation --;
		}
	}
}
