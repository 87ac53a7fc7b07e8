/*
 * Moves a pedestrian over the NavMesh toward its goal transform and removes it once it arrives.
 * After 5 seconds, CheckStuff runs every 0.8 seconds and destroys wandering agents near their
 * destination. While the agent is in line, Update keeps retargeting it to its numbered line slot.
 * WaitAtBooth later sends it on toward the train, and OnDestroy takes it out of its current node's
 * agent list.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class CrowdAgentNonBT : MonoBehaviour 
{	
	public Transform goal;
	public NavMeshAgent agent;
	public SpawnerScriptNonBT ssnbt;
	public bool startForTicket;
	public bool stop;
	public bool hasStopped;
	public bool waitingTicket;
	public bool inLineForTicket;
    public bool goingToLine;
	public bool goingTrain;
    public long identity;
    public int assignedLinePosition;
	public GameObject train;
	public NodeCounter currentLocation;
	public GameObject ragver;
    /// <summary>
    /// Turns the agent 82 degrees about world Y and waits one second. It then points the agent at
    /// goal, marks it as bound for the train and clears isStopped so it moves again.
    /// </summary>
    public IEnumerator WaitAtBooth() {
        transform.Rotate(new Vector3(0, 82, 0), Space.World);

        yield return new WaitForSeconds(1f);
        print("time up");
        agent.destination = goal.position;
		this.goingTrain = true;
        agent.isStopped = false;
    }

	// Use this for initialization
	void Start () 
	{
        stop = false;
        waitingTicket = false;
        inLineForTicket = false;
        this.hasStopped = false;
        agent = GetComponent<NavMeshAgent>();
        agent.destination = goal.position;
        
        // The first check runs 5 seconds after Start, then every 0.8 seconds until CheckStuff
        // cancels it.
        InvokeRepeating("CheckStuff", 5.00f, 0.8f);
    }
	
	// Update is called once per frame
	void Update () 
	{
		//if is the agents turn to go for tickets,send the agent to positions
		//that are set up for line
		if(inLineForTicket)
		{
            print("position is: " + assignedLinePosition);
            // Re-resolved every frame: the slot is the scene object named by the number, so
            // position 3 finds the object named "3".
            agent.destination = GameObject.Find(System.Convert.ToString(assignedLinePosition)).gameObject.transform.position;
        }
	}
	
	// destroy itself when reaching its goal
	void CheckStuff()
	{
		if (this.train != null && !this.train.GetComponent<TrainScript>().isAtStation){
        }

        // Only wanderers are removed here; agents heading to the line or the train survive
        // reaching their goal.
        if (!goingToLine && !goingTrain && this.agent.remainingDistance < 1.5f) {
            CancelInvoke();
            print("Check Stuff Destroyer");
            Destroy(this.gameObject);
            return;
        }

    }

    void OnDestroy()
    {
        try
        {
			// The catch covers an agent whose currentLocation was never set.
			currentLocation.agents.Remove(this.gameObject);
        }
        catch (System.NullReferenceException)
        {
            print("Pedestrain Leaves, this is a null reference");
        }
    }
}
