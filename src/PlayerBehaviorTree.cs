using UnityEngine;
using TreeSharpPlus;
using myNameSpace; 

public class PlayerBehaviorTree : MonoBehaviour {
	// Information on where we clicked
	public Vector3 click;
    public GameObject player;
	private RaycastHit hit = new RaycastHit();

	// Our camera
	public Camera thecamera;
	private BehaviorAgent behaviorAgent;

    // Where we store our info
    public GameObject gameInfo;
    private myNameSpace.StoryArcs currarc;

	// Use this for initialization
	void Start () {
		behaviorAgent = new BehaviorAgent(this.BuildTreeRoot());
		BehaviorManager.Instance.Register (behaviorAgent);
		behaviorAgent.StartBehavior ();

		// Initially we have not clicked, set our position to the player
		click = player.transform.position;
	}

	void Update () {
        // Get our current Story Arc
        currarc = gameInfo.GetComponent<InfoScript>().currArc;

		// If a mouse click occurs, we need to update our target
		if (Input.GetMouseButtonDown (1)) {
			// Right mouse button; a ray that hits nothing keeps the previous target.
			Ray ray = thecamera.ScreenPointToRay (Input.mousePosition);
			if (Physics.Raycast (ray, out hit)) {
				click = hit.point;
			}
		}
	}

	// Node to walk to the clicked point and wait
	protected Node ST_ApproachAndWait() {
		// Read each time the node runs, so a new click redirects the next loop pass; before any
		// click it holds the player's start position.
		Val<Vector3> position = Val.V (() => click);
		return new Sequence( player.GetComponent<BehaviorMecanim>().Node_GoTo (position), new LeafWait(10));
	}

	// Node for looping walking to the clicked point
	protected Node BuildPatrolLoop() {
		Node root = new DecoratorLoop(ST_ApproachAndWait());
		return root;
	}

    // Similar to ExitMap() function in CrowdAgentBehaviorTree, just keep arguments consistent
    protected RunStatus removePlayer() {
        player.SetActive(false);
        return RunStatus.Success;
    }

    // Node for when the story arc deems it the players turn to die, slow animation that calls removePlayer()
	protected Node BuildDeadLoop() {
        Val<string> emotion = Val.V( () => "DYING" );
		// The DYING gesture runs for 77000 ms before the player object is deactivated.
		Val<long> animationlength = Val.V (() => 77000L);
        Node act = player.GetComponent<BehaviorMecanim>().ST_PlayBodyGesture(emotion, animationlength);
        System.Func<RunStatus> removePlayer_ptr = new System.Func<RunStatus>(() => this.removePlayer());
        Node im_dead = new Sequence( act, new LeafInvoke( removePlayer_ptr ));
        return new DecoratorLoop( im_dead );
	}
    
	// Story Arc looper controlling story arcs via a selector to switch to in event of Story Arc
	protected Node BuildStoryLoop() {
		// SEEK and CHASE share the patrol branch with CROWDNORMAL; a failing arc check aborts a
		// branch so the selector moves on.
		return new Selector(
			new SequenceParallel(
				new DecoratorLoop(new LeafAssert(() => currarc == myNameSpace.StoryArcs.CROWDNORMAL || currarc == StoryArcs.SEEK || currarc == StoryArcs.CHASE)),
				BuildPatrolLoop()
			),
			new SequenceParallel(
				new DecoratorLoop(new LeafAssert(() => currarc == myNameSpace.StoryArcs.PLAYERDEAD)),
				BuildDeadLoop()
			)
		);
	}

	// Player agent build tree root
	protected Node BuildTreeRoot()
	{
		// Forced success keeps the root looping indefinitely.
		Node root = new DecoratorLoop( new DecoratorForceStatus(RunStatus.Success, BuildStoryLoop()));
		return root;
	}
} 
