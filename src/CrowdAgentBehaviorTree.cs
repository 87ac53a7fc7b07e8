using UnityEngine;
using TreeSharpPlus;
using myNameSpace; 

public class CrowdAgentBehaviorTree : MonoBehaviour {
	public Transform wander; //The route we wish to wander
	public GameObject crowdAgent; //The crowd agent
	public GameObject gameInfo; // The object holding global info variables
	public Transform chair; // Optional chair to sit on before leaving
	public int chairInd;

	private BehaviorAgent behaviorAgent; // private scope behavior agent
	private myNameSpace.StoryArcs currarc; // the current story arc, updated every frame
	private GameObject[] exits; // All exits in the world, for agents to flee towards

	// In response to RUN arc, find the closest exit point
	private GameObject nearestExit;

    // Use this for initialization
	void Start () {
        // An empty scene object moved onto the chosen exit; CrowdFlee targets its transform.
        nearestExit = new GameObject();
		behaviorAgent = new BehaviorAgent(this.BuildTreeRoot());
		BehaviorManager.Instance.Register (behaviorAgent);
		behaviorAgent.StartBehavior ();
		exits = GameObject.FindGameObjectsWithTag("wanderpoint");
	}

    // Upon each call, update the agents current story arc
    void Update() {
		currarc = gameInfo.GetComponent<InfoScript> ().currArc;
    }

	// Node to walk to the target destination and wait
	protected Node ST_ApproachAndWait(Transform target) {
		Val<Vector3> position = Val.V (() => target.position);
		return new Sequence( crowdAgent.GetComponent<BehaviorMecanim>().Node_GoTo (position), new LeafWait(1000));
	}

    // Remove the agent from the map once it has reached its destination; its tree stops ticking
    protected RunStatus ExitMap() {
        BehaviorManager.Instance.Deregister(behaviorAgent);
        Destroy(nearestExit);
        Destroy(crowdAgent);
        Destroy(this);
        return RunStatus.Success;
    }

    // Crowd agent behavior in response to wander arc
    protected Node CrowdNormal(Transform target) {
        Val<Vector3> position = Val.V(() => target.position);
        Val<float> distRad = Val.V(() => 2.0f);
        Val<Vector3> chairPos = Val.V(() => chair.position);

		// Without a chair the agent walks to within 2 units of the target and leaves; with one it
		// sits for 10000 ms first. chairPos is only read when chair is set.
		if (chair == null) {
			return new Sequence( crowdAgent.GetComponent<BehaviorMecanim>().Node_GoToUpToRadius(position, distRad), new LeafInvoke(() => ExitMap()));
		}
		return new Sequence( crowdAgent.GetComponent<BehaviorMecanim>().Node_GoTo(chairPos), mySitDown(), new LeafWait(10000), myStandUp(), crowdAgent.GetComponent<BehaviorMecanim>().Node_GoToUpToRadius(position, distRad), new LeafInvoke(() => ExitMap()));

	}

    // Communicating worker sub-node for CrowdNormal function
	protected Node mySitDown() {
		return new LeafInvoke(() => crowdAgent.GetComponent<CharacterMecanim>().SitDown());
	}
    
    // Communicating worker sub-node for CrowdNormal function
	protected Node myStandUp() {
		return new LeafInvoke(() => crowdAgent.GetComponent<CharacterMecanim>().StandUp());
	}

    // Success node to find the nearest exit and speed the agent up
	protected RunStatus FindNearestExit() {
        // Find nearest exit point
        float min = float.PositiveInfinity;
        // Copies the nearest exit's position onto nearestExit, which the flee walk reads when it
        // runs.
        foreach(GameObject i in exits) {
            float dist = Vector3.Distance(crowdAgent.transform.position, i.transform.position);
            if (dist < min) {
                min = dist;
                nearestExit.transform.position = i.transform.position;
            }
        }
        Debug.Log(nearestExit);
        // With no "wanderpoint" objects the flee sequence fails before the agent moves.
        if (exits.Length == 0) {
            Debug.Log("no exits???");
            return RunStatus.Failure;
        }

        crowdAgent.GetComponent<UnitySteeringController>().maxSpeed = 6.6f;
        return RunStatus.Success;
	}
    
    // Crowd agent behavior for building tree in response to flee arc
	protected Node CrowdFlee() {
		// CrowdNormal gets nearestExit.transform when the tree is built; FindNearestExit sets its
		// position first, just before the walk reads it.
		return new Sequence(new LeafInvoke(() => FindNearestExit()), CrowdNormal(nearestExit.transform));
	}
    
    // Story Arc looper controlling story arcs via a selector to switch to in event of Story Arc
    protected Node BuildStoryLoop() {
        // A failing arc check aborts its branch so the selector can switch to the other arc.
        return new Selector(
			new SequenceParallel(
				new DecoratorLoop(new LeafAssert(() => currarc == myNameSpace.StoryArcs.CROWDNORMAL)),
				CrowdNormal(wander)
			),
			new SequenceParallel(
				new DecoratorLoop(new LeafAssert(() => currarc == myNameSpace.StoryArcs.CROWDFLEE)),
				CrowdFlee()
			)
		);
    }

    // Crowd agent build tree root
	protected Node BuildTreeRoot()
	{
		// Forced success keeps the root looping through the story selector.
		Node root = new DecoratorLoop( new DecoratorForceStatus(RunStatus.Success, new SequenceParallel( BuildStoryLoop() )));
        return root;
	}
} 
