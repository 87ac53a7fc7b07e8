/*
 * Moves and animates one player avatar on the NavMesh. GameEvents creates it and sets its role, id
 * and Destination, and Start links the local player to the P1Camera orbit and node picker. Each
 * Update turns a non-zero Destination into a path and watches the agent until arrival. On arrival
 * it zeroes Destination and sends an arrival message, and it backs away for two seconds whenever
 * it stalls far from its goal.
 */
using UnityEngine.AI;
using UnityEngine;
using Assets.Scripts.Network.Messages;
using Assets.Scripts.Player;
using System;


public class Player : MonoBehaviour {

  public static int MyPlayerId;

  public bool LocalPlayer { get; set; }
  public bool Attacker { get; set; }
  public LocalGameInfo localGameInfo;
  public string DisplayName { get; set; }
  public Player Enemy { get; set; }

  public int PlayerID { get; set; }

  public GameObject mycam;
  public NavMeshAgent agent;

  public Vector3 Destination { get; set; }
  public Animator anim;
  public NodeCounter currentPositionNode;

  public bool moved;
  public bool arrived;

  public bool walking;
  public bool bombing;
  public float walkingSpeed;

  public bool isAIControlled;

  /// <summary>
  /// Stall recovery state: seconds stalled far from the goal, and seconds spent backing away.
  /// </summary>
  public bool isEncounteringMoonwalkBug;
  public float howLongHasVelocityBeenZero;
  public float timeSpentHandlingMoonwalkBug;

  public GameObject currentLoc; //set in GameEvents

  private GameSessionClient sessionClient; //not really local but used in multiplayer to send messages for multiplayer animations and local single player for knowing the right camera

  private System.Diagnostics.Stopwatch timer;

  void Start() {
    Debug.Log("Player initialized!");
    anim = GetComponent<Animator>();
    anim.applyRootMotion = false;
    agent = GetComponent<NavMeshAgent> ();

    //multiplayer because we always send a message in multiplayer and for table camera
    sessionClient = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();
    if (LocalPlayer == true) {
      Debug.Log("Initing a player local");
      localGameInfo = GameObject.Find("LocalGameInfo").GetComponent<LocalGameInfo>();
      localGameInfo.isDefender = !Attacker;
      localGameInfo.CreateInfoPanel();

      mycam = GameObject.Find("P1Camera"); //local means youre not an agent
      mycam.GetComponent<Orbit>().player = this.transform;
      mycam.GetComponent<PlayerScriptNoMouse>().InitNodes();

    }

    // In single player every player, AI included, keeps a handle on P1Camera, whose node picker
    // also holds the AI's target.
    if (sessionClient.currentGameType == GameType.SINGLEPLAYER) { //only for singleplayer table camera
      mycam = GameObject.Find("P1Camera");
    }

    timer = new System.Diagnostics.Stopwatch();

  }

  /// <summary>
  /// Spins the main thread for 10 to 49 ms, since Random.Range with ints excludes the maximum,
  /// stalling the frame by that much.
  /// </summary>
  private void delay() { //complex delay for ai to seem like it's loading choices
    try{
      long elapsedTime = UnityEngine.Random.Range(10, 50);
      this.timer.Reset();
      this.timer.Start();
      while (this.timer.ElapsedMilliseconds < elapsedTime) { }
      this.timer.Stop();
    }catch(System.NullReferenceException){

    }


  }

  void Update() {
    // walkingSpeed is acceleration/8, so vel is acceleration/64, matching the crowd: acceleration
    // 8 gives 0.125.
    anim.SetFloat("vel", walking ? walkingSpeed/8 : 0); //walking animation
    if(LocalPlayer && this.ReceiveUserCommand()) {
      this.currentLoc = mycam.GetComponent<PlayerScriptNoMouse>().targetNode.transform.parent.gameObject;
    }

    if (!this.LocalPlayer && sessionClient.currentGameType == GameType.SINGLEPLAYER) {
      this.delay();
      this.currentLoc = mycam.GetComponent<PlayerScriptNoMouse>().aiTargetNode.transform.parent.gameObject;
    }

    if (walking == true) { //for animation changes
      // && binds tighter than ||, so the player has arrived when there is no path, or when within
      // 1 unit and fully stopped.
      this.arrived = !this.agent.hasPath || this.agent.remainingDistance <= 1f && this.agent.velocity.sqrMagnitude == 0f;
      walking = !this.arrived;
      if (this.arrived) {
        // Zero means no goal; walks start only on a non-zero Destination, so zeroing stops
        // re-pathing to the same spot.
        this.Destination = Vector3.zero;

        if (PlayerID == MyPlayerId) { //local animation
          mycam.GetComponent<PlayerScriptNoMouse>().iMoved = false;
          // The local player reports arrival with current node populations; in single player the
          // AI's arrival goes through sendAiArrivalMessage instead.
          sessionClient.Send(new PlayerArrivalMessage(PlayerArrivalMessage.BuildPopulation()));
        }

        else if (sessionClient.currentGameType == GameType.SINGLEPLAYER) { //for single player figure out which ones arrived for the singleplayer game
          sessionClient.Send(PlayerArrivalMessage.sendAiArrivalMessage(PlayerArrivalMessage.BuildPopulation())); // separates the ai trigger from regular triggers
        }
      }

      if(isEncounteringMoonwalkBug == false){
        // Stall test: more than 1 unit left and speed below 0.1 (squared under 0.01) for over 2
        // seconds; any movement resets the count.
        if(agent.remainingDistance > 1f) {
          if (agent.velocity.sqrMagnitude < 0.01f) {
            howLongHasVelocityBeenZero += Time.deltaTime;
            Debug.Log("moonnwwalllkin now for " + howLongHasVelocityBeenZero);
            if (howLongHasVelocityBeenZero > 2.0f) {
              isEncounteringMoonwalkBug = true;
            }
          } else {
            howLongHasVelocityBeenZero = 0f;
          }
        }
      } else {
        handleMoonwalkBug();
      }
    }

    if (this.Destination != Vector3.zero && !this.walking) {
      this.walking = true;
      this.arrived = false;
      NavMeshPath navMeshPath = new NavMeshPath();
        // Runs once per goal; walking stays true until arrival, so a new path is built only after
        // Destination is zeroed and set again.
        this.agent.CalculatePath(this.Destination, navMeshPath);
        this.agent.SetPath(navMeshPath);
        this.walkingSpeed = this.agent.acceleration/8;
    }

  }

  public bool ReceiveUserCommand() {
    return mycam.GetComponent<PlayerScriptNoMouse>().iMoved;
  }

  private void handleMoonwalkBug() {
    // Backs the avatar along its facing at 2 units per second; after 2 seconds, about 4 units, the
    // counters reset and the path to Destination is rebuilt.
    this.gameObject.transform.Translate(this.gameObject.transform.forward * (-2) * Time.deltaTime, Space.World);
    this.timeSpentHandlingMoonwalkBug += Time.deltaTime;

    if (this.timeSpentHandlingMoonwalkBug >= 2.0f) {
      isEncounteringMoonwalkBug = false;
      timeSpentHandlingMoonwalkBug = 0f;
      howLongHasVelocityBeenZero = 0f;
      NavMeshPath navMeshPath = new NavMeshPath();
        this.agent.CalculatePath(this.Destination, navMeshPath);
        this.agent.SetPath(navMeshPath);
        this.walkingSpeed = this.agent.acceleration/8;
    }
  }
}
