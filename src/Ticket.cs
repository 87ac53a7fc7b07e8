using UnityEngine;

/// <summary>
/// One place in a chain of queue places; taken and guy follow the crowd agent standing in this
/// trigger.
/// </summary>
public class Ticket : MonoBehaviour {

    public GameObject next;
    public bool end; //denotes end of chain
    public bool taken;
    public CrowdAgentNonBT guy;
    public GameObject[] tickets;

	// Use this for initialization
	void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("crowdagent")) 
        {
            taken = true;
            guy = other.GetComponent<CrowdAgentNonBT>();
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Only the agent standing here frees the place; another passing through leaves it taken.
        if (other.CompareTag("crowdagent") && other.GetComponent<CrowdAgentNonBT>() == guy)
        {
            guy = null;
            taken = false;
        }
    }
}
