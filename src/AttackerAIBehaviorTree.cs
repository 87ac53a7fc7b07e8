using UnityEngine;
using TreeSharpPlus;
using myNameSpace; 

public class AttackerAIBehaviorTree : MonoBehaviour {
    public Transform wander; //The route we wish to wander
    public GameObject attackAgent; //The attacker agent
    public GameObject gameInfo; // The object holding global info variables
    public Transform chair; // Optional chair to sit on before leaving
    public int chairInd;
    
    private BehaviorAgent behaviorAgent; // private scope behavior agent
    private myNameSpace.StoryArcs currarc; // the current story arc, updated every frame
    private GameObject[] exits; // All exits in the world, for agents to flee towards

    // In response to RUN arc, find the closest exit point
    private GameObject nearestExit;

	/* This is the agents list of all rooms, upon spawn the agent will find the
		closest room to it and build a tree to load the room with attackers
	*/
	public GameObject[] rooms;

    // Attacker agent's current destination (current room)
    public GameObject currRoom;

    // Bomb agent will drop when finalized room is deduced
    public GameObject bombAsset;

    // Use this for initialization
	void Start () {
		// Picks the room nearest the attacker as its first target; with no objects tagged "room",
		// currRoom keeps its Inspector value.
		rooms = GameObject.FindGameObjectsWithTag("room");
		float min=float.PositiveInfinity;
		foreach (GameObject r in rooms) {
			float dist = Vector3.Distance(attackAgent.transform.position,r.transform.position);
			if (dist < min) {
				min = dist;
				currRoom = r;
			}
		}

        // An empty scene object that FindNearestExit moves onto the chosen exit; the flee branch
        // holds its transform, so it follows the exit without rebuilding the tree.
        nearestExit = new GameObject();
        behaviorAgent = new BehaviorAgent(this.BuildTreeRoot());
        BehaviorManager.Instance.Register(behaviorAgent);
        behaviorAgent.StartBehavior();
        exits = GameObject.FindGameObjectsWithTag("wanderpoint");
    }

    // Upon each call, update the agents current story arc
    void Update() {
        currarc = gameInfo.GetComponent<InfoScript>().currArc;
    }

    // Node to walk to the target destination and wait
    protected Node ST_ApproachAndWait(Transform target) {
		Val<Vector3> position = Val.V (() => target.position);
		return new Sequence( attackAgent.GetComponent<BehaviorMecanim> ().Node_GoTo (position), new LeafWait (1000));
	}

    // Remove the agent from the map once it has reached its destination
    protected RunStatus ExitMap() {
        Destroy(attackAgent);
        Destroy(this);
        return RunStatus.Success;
    }

    // Attacker agent walks to the target, sitting on the chair first if there is one, then leaves the map
    protected Node attackNormal(Transform target) {
        Val<Vector3> position = Val.V(() => target.position);
        Val<float> distRad = Val.V(() => 2.0f);
        // These lambdas are read only when a node runs, so chair.position is never read when chair
        // is null.
        Val<Vector3> chairPos = Val.V(() => chair.position);

		// Without a chair the agent walks to within 2 units of the target and is removed; with one
		// it first sits for 2000 ms.
		if (chair == null) {
			return new Sequence( attackAgent.GetComponent<BehaviorMecanim>().Node_GoToUpToRadius(position, distRad), new LeafInvoke(() => ExitMap()));
		}
		return new Sequence( attackAgent.GetComponent<BehaviorMecanim>().Node_GoTo(chairPos), mySitDown(), new LeafWait(2000), myStandUp(), attackAgent.GetComponent<BehaviorMecanim>().Node_GoToUpToRadius(position, distRad), new LeafInvoke(() => ExitMap()));
    }

	// Attacker agent drops its bomb at its current position
	protected RunStatus DropBomb ()
	{
		Debug.Log ("Dropping bomb...");
		// Spawned one unit above the agent and activated explicitly, so an inactive bombAsset
		// still shows.
		GameObject myBomb = Instantiate(bombAsset, attackAgent.transform.position + Vector3.up, Quaternion.identity);
		myBomb.SetActive (true);
		return RunStatus.Success;
	}

	// Success node to check adjecents for population of pepole
	protected RunStatus ExistsBetterTarg()
	{
		Debug.Log ("Looking for other room...");
		RoomInfo roomInfo = currRoom.GetComponent<RoomInfo> ();
		// Takes the first adjacent room with strictly more people, not the most crowded one; ties
		// keep the current room, and an empty adjacent list always fails.
		for (int i = 0; i < roomInfo.adjacent.Length; i ++) {
			if (roomInfo.adjacent[i].GetComponent<RoomInfo>().roomPopulation > roomInfo.roomPopulation) {
				currRoom = roomInfo.adjacent [i];
				Debug.Log ("Better ROom Found...");
				return RunStatus.Success;
			}
		}
		Debug.Log ("No better room found...");
		return RunStatus.Failure;
	}

	// Node for deciding which room to drop the bomb in
	protected Node ChooseBombRoom()
	{
		Debug.Log ("building choosebombroom node...");
		// currRoom is read each time the node runs, so every loop pass walks to the room
		// ExistsBetterTarg last chose.
		Val<Vector3> position = Val.V(() => currRoom.transform.position);
		// Walk-then-check repeats until no better room is found; that failure ends the loop and
		// the selector falls through to dropping the bomb.
		return new Selector(
			new DecoratorLoop(new Sequence(attackAgent.GetComponent<BehaviorMecanim>().Node_GoTo(position), new LeafInvoke(() => ExistsBetterTarg()))),
			new LeafInvoke(() => DropBomb())
		);
	}

    // Communicating worker sub-node for attackNormal function
    protected Node mySitDown() {
        return new LeafInvoke(() => attackAgent.GetComponent<CharacterMecanim>().SitDown());
    }
    
    // Communicating worker sub-node for attackNormal function
    protected Node myStandUp() {
        return new LeafInvoke(() => attackAgent.GetComponent<CharacterMecanim>().StandUp());
    }

    // Success node to find the nearest exit and speed the agent up
    protected RunStatus FindNearestExit() {
        // Find nearest exit point
        float min = float.PositiveInfinity;
        foreach(GameObject i in exits) {
            float dist = Vector3.Distance(attackAgent.transform.position, i.transform.position);
            if (dist < min) {
                min = dist;
                // Only the position is copied; nearestExit stays the single object the flee walk
                // targets.
                nearestExit.transform.position = i.transform.position;
            }
        }
        Debug.Log(nearestExit);
        // With no exits nearestExit never moves, and the flee sequence stops here.
        if (exits.Length == 0) {
            Debug.Log("no exits???");
            return RunStatus.Failure;
        }
        
        // Flee speed; nothing in this class sets it back.
        attackAgent.GetComponent<UnitySteeringController>().maxSpeed = 6.6f;
        return RunStatus.Success;
    }
    
    // Attacker agent behavior for building tree in response to flee arc
    protected Node attackFlee() {
        return new Sequence(new LeafInvoke(() => FindNearestExit()), attackNormal(nearestExit.transform));
    }
    
    // Story Arc looper controlling story arcs via a selector to switch to in event of Story Arc
    protected Node BuildStoryLoop() {
        // Each branch runs its behaviour alongside a looped arc check; once currarc changes, the
        // check fails, the branch is aborted and the selector tries the next arc.
        return new Selector(
            new SequenceParallel(
                new DecoratorLoop(new LeafAssert(() => currarc == myNameSpace.StoryArcs.CROWDNORMAL)),
                ChooseBombRoom()),
            new SequenceParallel(
                new DecoratorLoop(new LeafAssert(() => currarc == myNameSpace.StoryArcs.CROWDFLEE)),
                attackFlee()));
    }

    // Attacker agent build tree root
    protected Node BuildTreeRoot()
    {
        // Forcing success keeps the outer loop running, re-entering the story selector after every
        // branch ends.
        Node root = new DecoratorLoop(new DecoratorForceStatus(RunStatus.Success, new SequenceParallel( BuildStoryLoop() )));
        return root;
    }
}
