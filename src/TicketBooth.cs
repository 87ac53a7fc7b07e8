/*
 * Serves one queued crowd agent at a time. Each frame, Update derives availability from whether a
 * customer is held and counts time spent with it. While an agent stands in the trigger, the booth
 * takes it only if it is waiting for a ticket, the booth is free and its identity matches
 * customerShouldHaveThisId. The first time a given customer is taken, the booth sends the server
 * an arrival message carrying its booth number.
 */
using UnityEngine;
using Assets.Scripts.Network;
using Assets.Scripts.Network.Messages;

public class TicketBooth : MonoBehaviour {
    public bool isAvailable = true;
    public long customerShouldHaveThisId = -1;
    public float timeWithCurrentCustomer = 0f;
    public CrowdAgentNonBT currentCustomer;
    public LineManager mLineManager;
    public long oldCustomerId;
    public GameSessionClient sessionClient;
    public int boothNumber;
	// Use this for initialization
	void Start () {
        oldCustomerId = -1;
        sessionClient = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();
        mLineManager = GameObject.Find("LineManager").GetComponent<LineManager>();
    }
	
	// Update is called once per frame
	void Update () {
		if (currentCustomer == null)
        {
            isAvailable = true;
        }
        else
        {
            timeWithCurrentCustomer += Time.deltaTime;
            isAvailable = false;
        }
	}

    
   void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("crowdagent"))
        {
            if (other.GetComponent<CrowdAgentNonBT>().waitingTicket && isAvailable && customerShouldHaveThisId == other.GetComponent<CrowdAgentNonBT>().identity)
            {
                currentCustomer = other.GetComponent<CrowdAgentNonBT>();
                timeWithCurrentCustomer = 0;
                isAvailable = false;
                // OnTriggerStay runs on every physics step, so comparing with the last customer's
                // identity limits the arrival message to one send per customer.
                if(currentCustomer.identity!= oldCustomerId)
                {
                    oldCustomerId = currentCustomer.identity;
                    TicketLineMessage message;
                    message = new TicketLineMessage(sessionClient.PlayerID, "ON_CUSTOMER_ARRIVE_AT_BOOTH", 0, boothNumber, false);
                    sessionClient.Send(message); 
                }
               
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
    }
}
