using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Network.Messages;
using UnityEngine.Networking;
using Assets.Scripts.Network;

//Handles all  orchestration related to the lines at the ticket booths
public class LineManager : MonoBehaviour {

	public GameObject[] platform;

	public List <CrowdAgentNonBT> crowdAgents;
	private CrowdAgentNonBT placeHolder;
	public TicketBooth boothOne; 
	public TicketBooth boothTwo; 
	public TicketBooth boothThree;
	public LineHead lineHead;
	public GameSessionClient sessionClient;
	public int currentOverallQueueLength;
	public int currentLineHeadPosition;
	public int currenLineLength;
	/// <summary>
	/// Starts at 32 and drops by one on each arrival. Its current value is sent to the session as
	/// the line capacity.
	/// </summary>
	public int nextOpenPosition = 32;
	/// <summary>
	/// Slot 0 is the head of the line. An agent in slot i gets assignedLinePosition 32 - i, so slot
	/// 0 maps to 32 and slot 31 maps to 1.
	/// </summary>
	public CrowdAgentNonBT[] crowdAgentsAtLinePositions = new CrowdAgentNonBT[32];
	public Dictionary<long, int> identityLinePlaceMap = new Dictionary<long, int>();
	public Dictionary<int, CrowdAgentNonBT> indexMap = new Dictionary<int, CrowdAgentNonBT>();
	/// <summary>
	/// -1 means the line is empty, so the first arrival lands in slot 0.
	/// </summary>
	public int currentLineTailPosition = -1;

	// Use this for initialization
	void Start () {


		nextOpenPosition = 32;

		InvokeRepeating("CheckUpdate", 5, 10f);

		boothOne = GameObject.Find("TicketBoothOne").GetComponent<TicketBooth>();
		boothTwo = GameObject.Find("TicketBoothTwo").GetComponent<TicketBooth>();
		boothThree = GameObject.Find("TicketBoothThree").GetComponent<TicketBooth>();

		for (int i = 0; i<crowdAgentsAtLinePositions.Length;i++)
		{
			crowdAgentsAtLinePositions[i] = null;
		}

		sessionClient = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();

		// The head spot is the scene object named "32", which matches the assignedLinePosition
		// given to slot 0.
		lineHead = GameObject.Find("32").GetComponent<LineHead>();
	}

	/*
	 * This method is for when a crowd agent first enters the line. We first increment the queue lengths since we don't want to overwrite
	 * anyone's spot. There is a infinite queue but the number of agents who can get tickets at any given time is 32, so we don't want to place
	 * the new member at a spot that is greater than 32. There will be agents lagging behind esp because sometimes each agent in a queue has to get a ticket,
	 * so they don't advance until you've had your ticket taken care of. But we don't want to render agents who aren't going to be serviced, so we create a 
	 * diff string in the queue to indicate that we cannot accept more people. Plus the money science guys liked the queue modeling in a finite way.
	 * 
	 * After inserting the new member, we have to check to see if the tailqueueplace is at 0, to indicate that everyone before this crowd agent
	 * has been serviced. If that is the case, we let the line head know so that the line head will enable the crowd agent to move on to the booth.
	 * 
	 * Lastly in this method we let the next service machine know that we are now out of spaces in the line. The next machine is supposed to put in
	 * the next highest value as the capacity of the line. We do this to overwrite the value serviced machine put in when they advanced the
	 * agents one space in the line. (Had to be done due to ~~~~logistics~~~~)
	 */
	public void addCrowdToLine(CrowdAgentNonBT newMember)
	{
		// The tail is incremented before the write so the new member goes one past the previous
		// tail. Example: after three arrivals the tail is 2, so the fourth lands in slot 3 with
		// assignedLinePosition 29.
		currenLineLength++;
		currentLineTailPosition++;
		nextOpenPosition--;
		int index = currentLineTailPosition;
		crowdAgentsAtLinePositions[index] = newMember;
		newMember.assignedLinePosition = 32 - index;
		currentOverallQueueLength++;
		// Only an arrival into an empty line is handed to the line head here. Later arrivals reach
		// the head through advanceLineCustomerIndexes.
		if(index == 0)
		{
			lineHead.prepareForNextCustomer(newMember.identity);
		}
		TicketLineMessage our_msg = new TicketLineMessage (sessionClient.PlayerID, "LINE_CAPACITY_UPDATE", nextOpenPosition,0,false);
		sessionClient.Send(our_msg);
	}

	public void advanceLineCustomerIndexes()
	{
		currentLineHeadPosition ++;
		// An empty line keeps its tail at -1, so the next arrival still lands in slot 0.
		if (currentLineTailPosition > -1)
			currentLineTailPosition --;
		nextOpenPosition --;
		currenLineLength --;
		crowdAgentsAtLinePositions [0] = null;
		for (int i = 1; i < crowdAgentsAtLinePositions.Length; i++) 
		{
			crowdAgentsAtLinePositions [i - 1] = crowdAgentsAtLinePositions [i];
		}

		// The line head is told only when someone has actually shifted into slot 0.
		if (crowdAgentsAtLinePositions [0] != null) {
			lineHead.prepareForNextCustomer (crowdAgentsAtLinePositions[0].identity);
		}
	}

	void CheckUpdate()
	{
		
	}

	/*
	 * Every agent tagged as a crowd agent that enters this trigger is put in the line. Once an agent is put in the line, it is first added to a list
	 * of crowd agents namedd "crowdAgents. This is cool because it allows us to do stuff with the crowdAgents list in other
	 * places later when we need to send them to the booth. ^^~~~~
	 * 
	 * Then, the agent is flagged as waiting for a ticket and as being in the line, and is moved on to another method
	 * so that the agent can be placed in the line.
	 */void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("crowdagent")) 
		{
			CrowdAgentNonBT crowdAgent = other.GetComponent<CrowdAgentNonBT>();
			// A full line, all 32 slots taken, takes no one more: the agent, not to be served, is
			// not bound for the line any longer and leaves the map on arrival.
			if (currentLineTailPosition == crowdAgentsAtLinePositions.Length - 1)
			{
				crowdAgent.goingToLine = false;
				return;
			}
			// crowdAgents holds every agent still in line. sendToBooth removes them as they leave
			// for a booth.
			crowdAgents.Add (other.GetComponent<CrowdAgentNonBT>());
			crowdAgent.waitingTicket = true;
			crowdAgent.inLineForTicket = true;
			addCrowdToLine (crowdAgent);
		}
	}
		
	public void sendCustomerToTrain(int boothNumber, int train)
	{
		CrowdAgentNonBT temp = null;
		switch (boothNumber) {
		case 0:
			temp = boothOne.currentCustomer;
			boothOne.currentCustomer = null;
			boothOne.isAvailable = true;
			break;
		case 1:
			temp = boothTwo.currentCustomer;
			boothTwo.currentCustomer = null;
			boothTwo.isAvailable = true;
			break;
		case 2:
			temp = boothThree.currentCustomer;
			boothThree.currentCustomer = null;
			boothThree.isAvailable = true;
			break;
		default:
			break;	
		}
		// boothNumber must be 0, 1 or 2, and that booth must hold a customer. Otherwise temp stays
		// null and this line throws. train must also index into platform.
		temp.goal = platform[train].transform;
		temp.goingToLine = false;
		temp.waitingTicket = false;
		temp.agent.destination = temp.goal.position;
		temp.goingTrain = true;
		Debug.Log ("Sending to train: " + train);
	}

	/*
	 * This method is for when a customer is serviced and ready to leave the line head. Here we
	 * token is given and a ticket is ready to be taken. We actually remove the customer
	 * from the line head, then proceed to grab the next customer. It is very important that we still get the
	 * actual agent before we advance customers, since the next customer will be put at the head of the line.
	 *
	 * Then:
	 * 1) we advancethe agent towards the booth service
	 * 2) we then advance the other the rest of the agents in the queue (virtually decrementing all the indexes in
	 * the array holding agents in the queue, and moving the agents physically in the scene as per instructions of
	 * the queue design) 
	 */
	public void advanceLine(int sendHeadCustomerToThisBooth)
	{
		// Prefer the agent standing on the head spot. Fall back to slot 0 when the spot reports
		// nobody.
		CrowdAgentNonBT nextCustomer = lineHead.guy; 


		if (nextCustomer == null) 
		{
			nextCustomer = crowdAgentsAtLinePositions [0];
		}


		// The head customer has to be read before advanceCustomers runs, because the shift
		// overwrites slot 0.
		sendToBooth(sendHeadCustomerToThisBooth, nextCustomer);
		// Together with the decrement in advanceLineCustomerIndexes and the capped increment in
		// advanceCustomers, this nets +1 per advance, held at 32. Example: 30 -> 31 -> 30 -> 31.
		// Starting at 32 it goes 33 -> 32 and then stays at 32.
		nextOpenPosition ++;

		advanceCustomers(sendHeadCustomerToThisBooth);
	}

	private void sendToBooth(int sendHeadCustomerToThisBooth, CrowdAgentNonBT nextCustomer) {
		// With a null customer nothing is sent, but advanceLine still shifts the line.
		if (nextCustomer != null) {
			Debug.Log ("advance line command ");
			crowdAgents.Remove (nextCustomer);
			nextCustomer.inLineForTicket = false;

			// Any other booth number removes the agent from crowdAgents without giving it a
			// destination.
			switch (sendHeadCustomerToThisBooth) {
			case 0:

				nextCustomer.agent.destination = boothOne.gameObject.transform.position;
				boothOne.customerShouldHaveThisId = nextCustomer.identity;
				break;

			case 1:
				
				nextCustomer.agent.destination = boothTwo.gameObject.transform.position;
				boothTwo.customerShouldHaveThisId = nextCustomer.identity;
				break;

			case 2:
				
				nextCustomer.agent.destination = boothThree.gameObject.transform.position;
				boothThree.customerShouldHaveThisId = nextCustomer.identity;
				break;
			}
		}
	}

	private void advanceCustomers(int boothNumber)
	{
		Debug.Log ("advance line order given");
		advanceLineCustomerIndexes ();

		// This loop iterates over a copy because sendToBooth removes entries from crowdAgents.
		foreach (CrowdAgentNonBT eachMember in new List<CrowdAgentNonBT>(crowdAgents)) 
		{

			// Agents already at 32 are sent on to the booth. Every other agent moves one step
			// toward 32.
			if (eachMember.assignedLinePosition != 32) {
				eachMember.assignedLinePosition++;
			} else {
				sendToBooth (boothNumber, eachMember);
			}
		}

		if (nextOpenPosition < 32) {
			nextOpenPosition = nextOpenPosition + 1;
		}
	}
} 
