using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Network.Messages;
using Assets.Scripts.Network;

public class StationCrowdManagerScript : MonoBehaviour {

    //sends crowd agents on random courses after the train leaves
    public Transform[] traindoors; //keep these for convenience in case we need them when authoritative server
    public Transform[] waitpoints;
    private int wlen;
    private int tlen;

	public List<CrowdAgentNonBT> crowdAgents;
    public GameObject train;
	// Use this for initialization
	void Start () {
        // Length of each array, the exclusive upper bound for the random picks below.
        wlen = waitpoints.Length;
        tlen = traindoors.Length;
	}
	
	// Update is called once per frame
	void Update () {
        if (train.GetComponent<TrainScript>().isAtStation) //if the train is waiting at the station
        {
            // Empties the list from the front each frame the train is at the station, sending
            // every recorded agent to a train door.
            while (crowdAgents.Count > 0)
            {
                //this is for if the train gets back as possible a lot earlier than the authoritative server
                Debug.Log("never should happen");
                try
                {
                    crowdAgents[0].GetComponent<Animator>().SetFloat("vel", 0.05f);
                    crowdAgents[0].goal = traindoors[Random.Range(0, tlen)].transform;
                    crowdAgents[0].agent.destination = crowdAgents[0].goal.position;
                    crowdAgents[0].agent.stoppingDistance = 1.1f;
                    crowdAgents[0].goingTrain = false;
                    crowdAgents.RemoveAt(0);
                }
                catch (MissingReferenceException)
                {
                    // If a listed agent has been destroyed, the whole list is dropped so the loop
                    // ends instead of retrying the same entry forever.
                    crowdAgents.Clear();
                }
            }
        }
	}

    /// <summary>
    /// Agents entering the trigger are recorded so they can be sent to the train later, and
    /// meanwhile walk to a random wait point.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        //if its a crowdagent directs them to an initial interest point once train leaves the station.
        if (other.gameObject.CompareTag("crowdagent"))
        {
            CrowdAgentNonBT temp = other.GetComponent<CrowdAgentNonBT>();
            crowdAgents.Add(temp);
            temp.agent.stoppingDistance = 1.5f;
            temp.goal = waitpoints[Random.Range(0, wlen)].transform;
            temp.agent.destination = temp.goal.position;
            // The tagged object must carry both CrowdAgentNonBT and AgentScript, or this line
            // throws.
            other.GetComponent<AgentScript>().destChange = true;
        }
    }
}
