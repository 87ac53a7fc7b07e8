/*
 * Spawns crowd agents at train doors or wander points, and tracks which trains are in the station
 * and which chairs are taken. Start collects the chairs tagged "chair", clears their occupancy
 * flags and reads each train's isAtStation, which Update then refreshes every frame. FixedUpdate
 * only adds to spawnInterval. OldFixedUpdate spawns one agent once more than 0.1 s has built up,
 * the crowd is below its desired size and the arc is CROWDNORMAL, then resets the timer.
 * SpawnAttacker creates an agent and attaches an AttackerAIBehaviorTree to the spawner's own
 * object.
 */
using UnityEngine;
using TreeSharpPlus;
using System;
using myNameSpace;
public class SpawnerScriptNonBT : MonoBehaviour {
	public int crowdDesiredSize;
	public int crowdActualSize;

	public GameObject agentPrefab;

	float spawnInterval;

	public GameObject[] wanderpoints;
	public GameObject[] trainwaitpoints;

	public GameObject[] train1doors;
	public GameObject[] train2doors;
	public GameObject[] train3doors;
	public GameObject gameInfo;

	public GameObject bombAsset;

	public bool train1InStation;
	public GameObject train1;
	public bool train2InStation;
	public GameObject train2;
	public bool train3InStation;
	public GameObject train3;

	GameObject[] chairs;
	public bool[] chairocc;
	// Use this for initialization
	void Start () {
		spawnInterval = 0;
		crowdActualSize = 0;
		chairs = GameObject.FindGameObjectsWithTag("chair");
		// The occupancy array is index-aligned with chairs, as returned by FindGameObjectsWithTag.
		chairocc = new bool[chairs.Length];
		for(int i = 0; i < chairocc.Length; i++){
			chairocc[i] = false;
		}
		train1InStation = train1.GetComponent<TrainScript>().isAtStation;
		train2InStation = train2.GetComponent<TrainScript>().isAtStation;
		train3InStation = train3.GetComponent<TrainScript>().isAtStation;

	}

	// Update is called once per frame
	void Update () {
		train1InStation = train1.GetComponent<TrainScript>().isAtStation;
		train2InStation = train2.GetComponent<TrainScript>().isAtStation;
		train3InStation = train3.GetComponent<TrainScript>().isAtStation;
	}
	
	void FixedUpdate () {
		Debug.Log ("HELLO");
		spawnInterval+= Time.deltaTime;
	}
	public void OldFixedUpdate () {
		if (spawnInterval>0.1 && crowdActualSize < crowdDesiredSize &&gameInfo.GetComponent<InfoScript> ().currArc == StoryArcs.CROWDNORMAL) {
			
			Transform walkTo;
			float r = UnityEngine.Random.value;
			float r1 = UnityEngine.Random.value;
			// Tests fall through when a train is away: r = 0.1 with train 1 absent goes to a train
			// 2 door if that train is present, since 0.1 < 0.3333; any r of 0.5 or more always
			// goes to a wander point.
			if(r<0.166f && train1InStation){
				// Integer Random.Range excludes its upper bound, so the index stays within the
				// door array.
				walkTo = train1doors[(UnityEngine.Random.Range(0, train1doors.Length))].transform;
			} else if (r < 0.3333f && train2InStation) {
				walkTo = train2doors[(UnityEngine.Random.Range(0, train2doors.Length))].transform;
			} else if (r < 0.5f && train3InStation){
				walkTo = train3doors[(UnityEngine.Random.Range(0, train3doors.Length))].transform;
			} else {
				walkTo = wanderpoints[(UnityEngine.Random.Range(0, wanderpoints.Length))].transform;
			}
			GameObject newagent = Instantiate (agentPrefab, walkTo.position, Quaternion.identity);
				float goLine = UnityEngine.Random.value;
				// About 80% of agents get goingToLine false and 20% get true.
				if(goLine<0.8f){
					newagent.GetComponent<CrowdAgentNonBT>().goingToLine = false;
				} else {
					newagent.GetComponent<CrowdAgentNonBT>().goingToLine = true;
				}
			crowdActualSize++;
			spawnInterval = 0;
			// Marks the first free chair as occupied; if every chair is taken, nothing changes.
			for(int i = 0; i < chairocc.Length; i++){
				if(!chairocc[i]){
					chairocc[i] = true;
					break;
				}
			}
		}
	}

	void SpawnAttacker () {
		// The attacker starts at the first wander point and is given the last wander point as its
		// wander target.
		GameObject newagent = Instantiate (agentPrefab, wanderpoints[0].transform.position, Quaternion.identity);
		// The tree component goes on the spawner's object, not on the new agent, so each call adds
		// another component here.
		AttackerAIBehaviorTree b = this.gameObject.AddComponent<AttackerAIBehaviorTree>();
		b.wander = wanderpoints[wanderpoints.Length-1].transform;
		b.attackAgent = newagent;
		b.gameInfo = gameInfo;
		b.bombAsset = bombAsset;
		newagent.GetComponent<UnitySteeringController>().maxSpeed = 4.4f;
	}
}
