using System;
using UnityEngine;

//This script manages the orchestration of crowd agents in the ticket booth line.
public class LineUp : MonoBehaviour {

	public GameObject next;
	public bool end;
	public bool taken;
	public CrowdAgentNonBT guy;
	public GameObject[] tickets;

	// Use this for initialization
	void Start () {
		if (name.Contains ("Ticket")) {
			return;
		
		}
		// Line spots other than booth spots must be named by an integer. Any other name makes
		// Convert throw a FormatException.
		int thisguy = Convert.ToInt32 (name);
		int nextguy = thisguy + 1;
		// Spot "34" is the last in the chain and leads to "GettingTicket" instead of to a spot
		// named "35".
		if (nextguy == 35) {
			next = GameObject.Find ("GettingTicket");
			return;
		}
		next = GameObject.Find (Convert.ToString (nextguy));
	}
	
	// Update is called once per frame
	void Update () {

		/*
		 * Because of the way the line moves, the agent must have a position registered into the
		 * line. Then, the agent must also know that they are waiting for the ticket to properly navigate
		 * through the line. I hypothesize that if an agent is waiting at a spot in the line, they
		 * will continue to wait and the down stream agents should all be affected.
		 * 
		 * But that is not the desired behavior because
		 * agents might take that chance to take the positon in the line and there will not be
		 * a gap in between that may occur. The parent of this script will always move up people
		 * from the head of the line, so by leaving the antecedent space open, all agents in the queue
		 * will move up.
		 * 
		 * 
		 * Therefore, the first if checks to see if there is indeed a guy at this spot in the line,
		 * and that amin is not waiting for his ticket. 
		 * 
		 * The second if is a logic to determine whether the agent should stop or not. For all
		 * agents (including the tailend agents), there should be logic in place that determines
		 * whether there is one agent in front of them or not.
		 * 
		 * The last if estimates that if the agent is at the tailend, the agent should try to get the ticket rendering service.
		 * There might be instances where all the ticket rendering services are being occupied, so there needs to be some
		 * sort of else-if there. In those instances, we should have an implementation where the one agent services other
		 * booths if there are more people lagging in line. But we have to eventually implement a mechanism where agents
		 * at this point just stop in line so that the occupied status is reset. Possible still due to possible time lapse,
		 * but expected rare.
		 */
		if (guy != null && !guy.waitingTicket) 
		{

			// The agent waits while the next spot is occupied. The end spot never waits on next.
			if (next.GetComponent<LineUp> ().taken && !end) 
			{
				guy.agent.isStopped = true;
			} 
			else 
			{
				guy.agent.isStopped = false;

				// The end spot hands its agent to the first free ticket spot. If every ticket spot
				// is taken, nothing is assigned and the check repeats next frame.
				if (end) 
				{
					for (int i = 0; i < tickets.Length; i++) 
					{
						if (!tickets[i].GetComponent<LineUp>().taken) 
						{
							// Once waitingTicket is set, this Update no longer steers the agent.
							guy.waitingTicket = true;
							// The ticket spot is marked taken before the agent arrives, so no
							// other agent picks the same spot.
							tickets [i].GetComponent<LineUp> ().taken = true;
							guy.agent.destination = tickets[i].transform.position;
							Debug.Log(i);
							break;
						}	
					}
				} 
				else 
				{
					guy.agent.destination = next.transform.position;
				}
			}
		}
	}

	//These scripts handle the triggers associated with the object's collider.
	// The next to methods handle setting the taken status of the spot that the agent is in.
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag ("crowdagent")) 
		{
			taken = true;
			guy = other.GetComponent<CrowdAgentNonBT> ();
		}
	}
	void OnTriggerExit(Collider other)
	{
		if (other.CompareTag ("crowdagent")) 
		{
			// Any crowd agent leaving clears the spot, whether or not it is the one recorded in
			// guy.
			guy = null;
			taken = false;
		}
	}
}
