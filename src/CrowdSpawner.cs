/*
 * Instantiates crowd agents when network messages request them. SpawnAgent places an agent at a
 * wander point and picks its goal from a code in the message. SpawnTrainAgent places one at a
 * train door and sends it to a wander point. Start must run first, because it flags the server as
 * started on GameEvents and builds trainDoors from the three door arrays.
 */
using Assets.Scripts.Network.Messages;
using UnityEngine;
using UnityEngine.AI;

public class CrowdSpawner : MonoBehaviour 
{
    public GameObject[] crowdPrefabs = new GameObject[14]; //type of characters
    public GameObject eventManager;
    public float LAMBDA = 10;
    public int SETSIZE = 20;
    public int maxCrowdSize; //Maximum agents in the crowd
    public bool gameOver;
    private double interval;

    //Train 1 variables
    public GameObject train1;
    public bool train1InStation;
    public GameObject[] platformWaitPoints;
    public GameObject[] train1Doors;
    public GameObject[] train2Doors;
    public GameObject[] train3Doors;
    public GameObject[] wanderPoints;
    public GameObject trainPoint;
    public Transform lineStart;

    private LineManager lineManager;
    private GameObject[][] trainDoors;

    // Use this for initialization
    void Start () 
	{
        eventManager.GetComponent<GameEvents>().serverStarted = true;
        lineManager = GameObject.Find("LineManager").GetComponent<LineManager>();
        trainDoors = new GameObject[][] { train1Doors, train2Doors, train3Doors };
    }

    private void SpawnCrowd() {
    }

    internal void SpawnAgent(CreateAgentMessage message) {
        // Fields are set after Instantiate but before the agent's own Start runs, which reads goal
        // to set the first destination.
        GameObject boy = Instantiate(crowdPrefabs[message.cAgent], wanderPoints[message.spawnLoc].transform.position, Quaternion.identity);
        CrowdAgentNonBT agentController = boy.GetComponent<CrowdAgentNonBT>();
        agentController.identity = message.identity;
        // A goal of -1 means the train point on train1, -2 means the ticket line start, and any
        // other value indexes wanderPoints.
        if (message.goal == -1)
        {
            agentController.goingTrain = true;
            agentController.goal = trainPoint.transform;
            agentController.train = train1;
        }
        else if (message.goal == -2){
            agentController.goal = lineStart;
            agentController.goingToLine = true;
        }
        else {
            agentController.goal = wanderPoints[message.goal].transform;
        }

        boy.GetComponent<NavMeshAgent>().speed = message.speed;
    }

    internal void SpawnTrainAgent(CreateTrainAgentMessage message) {
        // message.train counts from 1, so train 2 with door 0 spawns at train2Doors[0].
        GameObject boy = Instantiate(crowdPrefabs[message.cAgent], trainDoors[message.train - 1][message.door].transform.position, Quaternion.identity);
        boy.GetComponent<CrowdAgentNonBT>().goal = wanderPoints[message.goal].transform;
        boy.GetComponent<NavMeshAgent>().speed = message.speed;
        boy.GetComponent<CrowdAgentNonBT>().goingToLine = false;
    }
}
