/*
 * Drives a sniper character with a TreeSharpPlus behavior tree that picks its actions from the
 * current story arc held by an InfoScript. Start builds the tree, registers it with
 * BehaviorManager and starts it, then creates a hidden black LineRenderer that serves as the
 * visible shot trace. Update copies the arc into currarc every frame, and the tree's condition
 * delegates read that field. During patrol the sniper idles. During chase or seek it turns to the
 * player, aims, shows the line briefly, then linecasts and sets the arc to PLAYERDEAD on a hit;
 * once dead it keeps facing the player.
 */
using UnityEngine;
using TreeSharpPlus;
using System;
using myNameSpace;
public class SniperBehaviorTree : MonoBehaviour {
	public Transform wander;
	public Transform wander1;
	public Transform wander2;
	public Transform wander3;
	public Transform wander4;

	public GameObject player;
	public GameObject sniper;

	private RaycastHit hit;
	/// <summary>
	/// Seconds the shot line has been shown in the current shot; reset to 0 when the shot fires.
	/// </summary>
	private float lineLife;
	/// <summary>
	/// Raises both ends of the hit linecast by half a unit above the two transforms' positions.
	/// </summary>
	private Vector3 hitDetectOffset;

	public GameObject gameInfo;
	public AudioClip shotSound;

	private BehaviorAgent behaviorAgent;
	/// <summary>
	/// Refreshed by Update each frame; the assert delegates in the tree read it, so arc changes
	/// reach the running tree through this field.
	/// </summary>
	private StoryArcs currarc;

	private GameObject shootLine;
	private LineRenderer lr;

	private AudioSource audiothing;
	// Use this for initialization
	void Start () {
		hitDetectOffset = new Vector3 (0, 0.5f, 0);
		audiothing = sniper.GetComponent<AudioSource> ();
		// The condition delegates capture this instance, so they see later values of currarc
		// rather than the value at build time.
		behaviorAgent = new BehaviorAgent (this.BuildTreeRoot ());
		BehaviorManager.Instance.Register (behaviorAgent);
		behaviorAgent.StartBehavior ();

		lineLife = 0;
		// The line object is created once and toggled on and off by LineManage instead of being
		// recreated for each shot.
		shootLine = new GameObject();
		shootLine.AddComponent<LineRenderer>();
		lr = shootLine.GetComponent<LineRenderer>();
		Color c = Color.black;
		lr.SetWidth(0.1f, 0.1f);
		lr.SetColors(c, c);
		shootLine.SetActive(false);

	}
	
	// Update is called once per frame
	void Update () {
		currarc = gameInfo.GetComponent<InfoScript>().currArc;
	}
	/// <summary>
	/// Val.V defers reading target.position until the node runs, so a moved target is still
	/// reached; the walk is followed by a 1000 ms wait.
	/// </summary>
	protected Node ST_ApproachAndWait(Transform target) {
		Val<Vector3> position = Val.V (() => target.position);
		
		return new Sequence( sniper.GetComponent<BehaviorMecanim>().Node_GoTo(position), new LeafWait(1000));
	}

	protected Node ST_ApproachTowardsAndWait(Transform target, Transform start) {
		// Goes toward the midpoint of the two transforms, e.g. target (10,0,0) and start (0,0,0)
		// give (5,0,0), stops within 5 units, then waits 2000 ms.
		Val<Vector3> position = Val.V (() => (target.position+start.position)/2);
		Val<float> radius = Val.V (() => 5f);
		
		return new Sequence( sniper.GetComponent<BehaviorMecanim>().Node_GoToUpToRadius(position, radius), new LeafWait(2000));
	}

	protected Node BuildPatrolLoop() {
		// An endless loop of 20 ms waits, so the patrol branch ends only when its paired arc
		// assert fails.
		Node wait = new DecoratorLoop (new LeafWait (20));
		return wait;
	}
	
	protected Node BuildAimNode(){
		Val<Vector3> playerPos = Val.V (() => player.transform.position); 
		Val<string> playerAnim = Val.V (() => "PISTOLAIM");
		Val<long> playerTime = Val.V (() => 1100L);
		// Turning to face and the 1100 ms PISTOLAIM gesture run side by side.
		return new SequenceParallel(sniper.GetComponent<BehaviorMecanim>().ST_TurnToFace(playerPos), sniper.GetComponent<BehaviorMecanim>().ST_PlayHandGesture(playerAnim, playerTime));
	}

	/// <summary>
	/// Called on every tick of the shoot leaf; it returns Running while lineLife is under 0.1 s,
	/// adding deltaTime each tick (about 6 ticks at 60 fps), then fires once and returns Success
	/// whether or not anything was hit.
	/// </summary>
	protected RunStatus LineManage(){
		shootLine.SetActive(true);
		// Endpoints are reset on every tick, so the line follows a moving player, starting one
		// unit above the sniper.
		shootLine.transform.position = sniper.transform.position;
		lr.SetPosition(0, sniper.transform.position+Vector3.up);
		lr.SetPosition(1, player.transform.position);

		if (lineLife < 0.1f) {
			lineLife+=Time.deltaTime;
			return RunStatus.Running;
		}
		lineLife = 0;
		shootLine.SetActive(false);
		audiothing.PlayOneShot(shotSound);
		RaycastHit hit;
		// The linecast reports the first collider on the segment, so any object in between takes
		// the shot instead of the player.
		if(Physics.Linecast(sniper.transform.position+hitDetectOffset, player.transform.position+hitDetectOffset, out hit)){
			if(hit.collider.gameObject.CompareTag("player")){
				// Only a collider tagged "player" counts; the new arc reaches currarc on the next
				// Update, which lets the dead branch's assert hold.
				gameInfo.GetComponent<InfoScript>().currArc = StoryArcs.PLAYERDEAD;
			}
			Debug.Log("snipershot: "+hit.collider.gameObject.tag);
		}
		return RunStatus.Success;
	}
	
	protected Node BuildShootNode(){
		return new LeafInvoke(() => LineManage());
	}
	
	protected Node BuildChaseLoop() {
		Node aim = BuildAimNode ();
		Node shoot = BuildShootNode ();
			// One volley is aim, shoot, then a 5000 ms pause; the decorator reports success
			// whatever the volley returned.
			Node sequence = new Sequence (aim, shoot, new LeafWait (5000));
			return new DecoratorForceStatus (RunStatus.Success, sequence);
		
	}

	protected Node BuildDeadLoop() {
		Val<Vector3> playerPos = Val.V (() => player.transform.position); 

		return new DecoratorForceStatus (RunStatus.Success, new Sequence(sniper.GetComponent<BehaviorMecanim>().ST_TurnToFace(playerPos), new LeafWait(1000)));

	}


	protected Node BuildStoryLoop() {
		Func<bool> cond = delegate(){ return currarc == StoryArcs.PATROL;};
		Func<bool> condchase = delegate(){ return currarc == StoryArcs.CHASE || currarc == StoryArcs.SEEK;};
		Func<bool> conddead = delegate(){ return currarc == StoryArcs.PLAYERDEAD;};
		// The Selector tries patrol, then dead, then chase; each branch runs its behaviour beside
		// a looping assert on the arc, so the branch fails once the arc no longer matches.
		return new Selector(new SequenceParallel(new DecoratorLoop(new LeafAssert(cond)), BuildPatrolLoop() ),
		                    new SequenceParallel(new DecoratorLoop(new LeafAssert(conddead)), BuildDeadLoop() ),
		                    new SequenceParallel(new DecoratorLoop(new LeafAssert(condchase)), BuildChaseLoop() )
		                    );
	}
	protected Node BuildInputLoop() {

		return null;
	}
	protected Node CheckLineOfSight() {
		
		// The condition is the constant true, so this assert succeeds every time it runs.
		Func<bool> cond = delegate(){ return true;} ;
		return new LeafAssert (cond);
	}

	protected Node CheckTimeA() {
		Func<bool> cond = delegate(){ return true;} ;
		return new LeafAssert (cond);
	}
	
	protected Node CheckTimeB() {
		Func<bool> cond = delegate(){ return true;} ;
		return new LeafAssert (cond);
	}


	protected Node BuildSwitchLoop() {
		Func<bool> cond1 = delegate(){ return (currarc == StoryArcs.PATROL);};
		Func<bool> cond2 = delegate(){ return (currarc == StoryArcs.CHASE);};
		Func<bool> cond3 = delegate(){ return (currarc == StoryArcs.SEEK);};

		// Each branch requires its arc to match; the chase and seek branches add a time check next
		// to the line-of-sight check.
		Node ret = new Selector (new SequenceParallel(new LeafAssert(cond1), CheckLineOfSight() ),
		                         new SequenceParallel(new LeafAssert(cond2), CheckLineOfSight(), CheckTimeA() ),
		                         new SequenceParallel(new LeafAssert(cond3), CheckLineOfSight(), CheckTimeB() )
		                         );
		
		return ret;
	}
	protected Node BuildTreeRoot() {
		
		// The outer loop with forced success restarts the story selector after every pass, so the
		// arc is checked again from the first branch.
		Node myroot = new DecoratorLoop (new DecoratorForceStatus (RunStatus.Success, new SequenceParallel(this.BuildStoryLoop()))
		                                 );
		return myroot;
	}


	protected Node BuildDummy() {
		// Walks to wander, waits, then walks to wander1 and waits.
		return new Sequence(ST_ApproachAndWait(wander), ST_ApproachAndWait(wander1));
	}
}
