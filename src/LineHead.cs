/*
 * Guards the head of the ticket line and hands it to the one agent whose identity was announced
 * through prepareForNextCustomer. When that agent stands in the trigger, it becomes guy and the
 * head is marked taken. An ON_CUSTOMER_AT_LINE_HEAD message carrying the agent's id then goes to
 * the server. When the agent leaves while waiting for a ticket, the head is freed. Only one
 * customer is accepted per call to prepareForNextCustomer.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Network.Messages;
using UnityEngine;

public class LineHead : MonoBehaviour
{
    public GameObject next;
    public bool waitingForNextCustomer;
    public bool taken;
    public CrowdAgentNonBT guy;
    public GameSessionClient sessionClient;
    public UnityEngine.GameObject[] tickets;
    public long oldCustomerID;
    public float timeSinceLastTransmission;
    public float transmissionThreshold;
    public long customerShouldHaveThisId;

    // Start is called before the first frame update
    void Start()
    {
        sessionClient = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();
        this.transmissionThreshold = Random.Range(0.05f, 0.1f);
        this.oldCustomerID = -1;
        // Both ids start at -1, so the check against oldCustomerID rejects any agent with identity
        // -1. Until prepareForNextCustomer sets another id, no agent is accepted.
        this.customerShouldHaveThisId = -1;
        this.waitingForNextCustomer = true;
    }

    // Update is called once per frame
    void Update()
    {
        this.timeSinceLastTransmission += Time.deltaTime;
    }

   

    public void prepareForNextCustomer(long newCustomerID)
    {
        this.customerShouldHaveThisId = newCustomerID;
        this.waitingForNextCustomer = true;
    }

    void OnTriggerStay(Collider other){
        if (other.CompareTag("crowdagent"))
        {
            CrowdAgentNonBT boy = other.GetComponent<CrowdAgentNonBT>();
            // OnTriggerStay fires every physics step, so comparing with the last accepted id stops
            // the same agent from being accepted twice.
            if (boy.identity != oldCustomerID) { 
                if (this.waitingForNextCustomer && boy.identity == this.customerShouldHaveThisId)
                {
                    print("new customer");
                    print("person in head is: " + boy.identity + "should be in head is: " + this.customerShouldHaveThisId);
                    guy = boy;
                    taken = true;
                    this.waitingForNextCustomer = false;
                    oldCustomerID = guy.identity;
                    //add the update to servers
                    TicketLineMessage temp = new TicketLineMessage(sessionClient.PlayerID, "ON_CUSTOMER_AT_LINE_HEAD", 0, 0, true);
                    // The id travels as an int in the message.
                    temp.crowdGuyId = (int) guy.identity;
                    sessionClient.Send(temp);
                }
            }
        }
    }

    void OnTriggerExit(Collider other){
        if (other.CompareTag("crowdagent"))
        {
            CrowdAgentNonBT boy = other.GetComponent<CrowdAgentNonBT>();
            // Only the accepted customer frees the head, and only once it is waiting for its
            // ticket.
            if (boy.waitingTicket && boy.identity == this.oldCustomerID)
            {
                guy = null;
                taken = false;
            }
        }
    }

    //sendMessage waits briefly, then sends the message to the server
    IEnumerator sendMessage(TicketLineMessage message)
    {
        float waitTime = this.transmissionThreshold - this.timeSinceLastTransmission;
        waitTime = 0.05f;
        // Waits a fixed 0.05 seconds before sending, then restarts the transmission timer with a
        // new threshold between 0.1 and 0.2 seconds.
        yield return new WaitForSeconds(waitTime);
        sessionClient.Send(message);
        print("sent message");
        this.timeSinceLastTransmission = 0.0f;
        this.transmissionThreshold = Random.Range(0.1f, 0.2f);
    }
}
