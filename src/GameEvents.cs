/*
 * Drives the game scene from the server's messages. Start finds the session client, subscribes
 * OnNetworkMessage, announces the scene has loaded and starts the three train animators.
 * OnNetworkMessage routes each message type. Game data creates both players, turn messages reset
 * per-turn state in the static TurnState, and move and bomb messages set the player fields that
 * Player.Update acts on. Train and ticket-booth messages drive animators and the line manager.
 * Update keeps crowd walk animations in step with their agents and reports node populations every
 * ten seconds.
 */
using UnityEngine;
using Assets.Scripts.Network.Messages;
using UnityEngine.AI;
using Assets.Scripts.Player;
using Position = Assets.Scripts.Player.Position;
using System;


/// <summary>
/// Deals with network communication and relations of game events.
/// </summary>
public class GameEvents : MonoBehaviour {

  /// <summary>
  /// Size of trains; Start fills its three slots from Train1 to Train3.
  /// </summary>
  public const int
    MAX_TRAINS = 3;

  public GameObject playerAvatar;
  public GameObject policeAvatar;

  public GameObject[] potentialAttackerAvatars;
  public bool bombTrig;

  public bool serverStarted;

  GameObject ragdoll;
  Vector3 loc;

  private GameSessionClient sessionClient;

  private GameObject crowdSpawner;

  private Player player1, player2;

  private GameObject[] trains;

  public float timeOnThisTurn;

  bool isRecordingTime;

  float timeSinceLastPopulationNotification;

  // Use this for initialization
  void Start() {
    // Store and subscribe to session client messages.
    sessionClient = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();
    // The handler is attached before GameLoadedMessage goes out, so it is in place for whatever
    // the session sends in reply.
    sessionClient.OnMessage += OnNetworkMessage;
    sessionClient.Send(new GameLoadedMessage());

    crowdSpawner= GameObject.Find("CrowdSpawner");

    // Scene objects Train1 to Train3 must exist; a missing one makes the GetComponent calls below
    // throw.
    trains = new GameObject[MAX_TRAINS];
    trains[0] = GameObject.Find("Train1");
    trains[1] = GameObject.Find("Train2");
    trains[2] = GameObject.Find("Train3");

    //Starting train loop
    Animator train_anim1, train_anim2, train_anim3;
    train_anim1 = trains[0].GetComponent<Animator>();
    train_anim2 = trains[1].GetComponent<Animator>();
    train_anim3 = trains[2].GetComponent<Animator>();

    train_anim1.speed = 1f;
    train_anim1.SetInteger("delay",1);

    train_anim2.speed = 1f;
    train_anim2.SetInteger("delay",1);

    train_anim3.speed = 1f;
    train_anim3.SetInteger("delay",1);

    timeOnThisTurn = 0;

    timeSinceLastPopulationNotification = 0;
  }

  void Update() {

    GameObject[] crowds = GameObject.FindGameObjectsWithTag("crowdagent");
    foreach(GameObject cr in crowds){
      NavMeshAgent ag = cr.GetComponent<NavMeshAgent>();

      if(ag.isOnNavMesh){
        // Animator speed comes from acceleration, not current velocity: acceleration 8 gives vel
        // 0.125, and a stopped agent gets 0.
        cr.GetComponent<Animator>().SetFloat("vel", ag.isStopped ? 0:(ag.acceleration/64)); //constantly set right speed of agent
      }
    }

    // Counts only once a GameDataMessage has started the game; TurnStateMessage zeroes it each
    // turn.
    if(isRecordingTime){
      timeOnThisTurn += Time.deltaTime;
    }

    timeSinceLastPopulationNotification += Time.deltaTime;
    // The counter is reset to zero rather than reduced by ten, so time past ten seconds is dropped
    // and reports come slightly over ten seconds apart.
    if(timeSinceLastPopulationNotification > 10f){
      timeSinceLastPopulationNotification = 0f;
      sendCrowdPopulationUpdate();
    }
  }

  public void resetTimeLogger(){
    timeOnThisTurn = 0f;
  }

  private void UpdateNodePopulation() {
    // Compose player arrival message and send.
    GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
    NodePopulation[] population = new NodePopulation[nodes.Length];
    foreach (GameObject node in nodes) {
      NodeCounter counter = node.GetComponent<NodeCounter>();
      // Node indices are 1-based, so a node with index 3 fills slot 2; indices must run 1..N
      // without gaps for N tagged nodes.
      population[counter.index - 1] = new NodePopulation(counter.index, counter.totalnum);
    }

    sessionClient.Send(new PlayerArrivalMessage(population));
  }

  private void SetTrainState(bool active) {
    for (int i = 0, j = trains.Length; i < j; i++) {
      trains[i].GetComponent<Animator>().speed = active ? 1:0;
    }
  }

  private void OnNetworkMessage(IGameMessage message) {
    switch (message) {
    case GameDataMessage gameData:
        isRecordingTime = true;
        GameObject nodes = GameObject.Find("Nodes");
        Debug.Log("enemy ID is: " + gameData.enemyId);
        // Player1 is always the local player; player2 takes the opposite role because its node
        // lookup uses the negated attacker flag.
        Player.MyPlayerId = gameData.playerId;
        player1 = this.CreatePlayer(Player.MyPlayerId, Position.NodeForIndex(gameData.attacker, gameData.playerLocation), gameData.attackerType);
        player2 = this.CreatePlayer(gameData.enemyId, Position.NodeForIndex(!gameData.attacker, gameData.enemyLocation), gameData.attackerType);

        Player me = player1;

        if (sessionClient.currentGameType == GameType.MULTIPLAYER) {
          // In multiplayer the local player is AI-controlled when its session name matches the
          // server's AI name; player2's flag is left as it is.
          if( sessionClient.PlayerName == gameData.aiName) player1.isAIControlled = true;
        } else if (sessionClient.currentGameType == GameType.SINGLEPLAYER) {
          player2.isAIControlled = true;
          player1.isAIControlled = false;
          me = player1;
        }

        me.DisplayName = gameData.playerName; me.Enemy = player2;
        me.Enemy.DisplayName = gameData.enemyName; me.LocalPlayer = true;
        // AdjNodes learns the player only when the local one is the attacker.
        if (me.Attacker) AdjNodes.player = player1;
        foreach (GameObject node in GameObject.FindGameObjectsWithTag("Node")) {
          node.GetComponent<NodeCounter>().InitPlayer(player1);
        }

        break;

    case TurnStateMessage turnState:
      // Shared statics read by other scripts such as BombScript; the resets below need both
      // players from an earlier GameDataMessage.
      TurnState.turn = turnState.turn; TurnState.countdown = turnState.countdown;
      TurnState.attackerTurn = turnState.attackerTurn; Debug.Log("countdown:" + turnState.countdown);


      // stopped is set here and cleared by the next move or bomb message.
      TurnState.stopped = true;
      Debug.Log("Now on turn " + TurnState.turn);

      player1.moved = false;
      player2.moved = false;

      resetTimeLogger();

      break;

    case TrainDispatchMessage train:

      break;


    case CreateAgentMessage createMessage:
      // Create agent.
      this.crowdSpawner.GetComponent<CrowdSpawner>().SpawnAgent(createMessage);
      break;

    case CreateTrainAgentMessage createTrainMessage:
      // Create agent.
      this.crowdSpawner.GetComponent<CrowdSpawner>().SpawnTrainAgent(createTrainMessage);
      break;

    case PlayerMoveMessage moveMessage:
      // Get relevant player and move it to destination.
      Player mover = (player1.PlayerID == moveMessage.id) ? player1 : player2;
      Debug.Log("Recieved a move command for " + mover.name + " " + moveMessage.id);
      TurnState.stopped = false;
      // A non-zero Destination is what starts the walk in Player.Update.
      mover.Destination = new Vector3(moveMessage.destX, moveMessage.destY, moveMessage.destZ);
      mover.moved = true;
      break;

    case PlayerBombingMessage bombMessage:
      // Bomb.
      Player bomber = (player1.PlayerID == bombMessage.id) ? player1 : player2;
      TurnState.stopped = false;
      // moved marks the player as having acted this turn; the next TurnStateMessage clears it.
      bomber.bombing = true;
      bomber.moved = true;
      Debug.Log("Reveive PlayerBombingMessage");
      break;

    case GameOverMessage gameOver:
      // MyPlayerId is player1's id, so a match names the local player as winner; BombScript reacts
      // once this winner is an attacker.
      TurnState.winner = (Player.MyPlayerId == gameOver.winnerID) ? player1 : player2;
      TurnState.didAttackerWin = gameOver.attacker_won;

      break;

    case TrainInitMessage initTrain:
      int trainNumber = initTrain.train;

      // Train number 2 looks up the object named Train2; each of the three train messages only
      // sets that animator's speed back to 1.
      GameObject thisTrain =  GameObject.Find("Train"+trainNumber);

      thisTrain.GetComponent<Animator>().speed = 1;

      break;

    case TrainArriveMessage trainArrive:

      int arriveTrainNumber = trainArrive.train;
      GameObject thisTrainA =  GameObject.Find("Train"+arriveTrainNumber);
      Debug.Log("Found Train: " + thisTrainA.name);
      thisTrainA.GetComponent<Animator>().speed = 1;

      break;

    case TrainDepartMessage trainDepart:

      int departTrainNumber = trainDepart.train;
      GameObject thisTrainD =  GameObject.Find("Train"+departTrainNumber);
      thisTrainD.GetComponent<Animator>().speed = 1;

      break;

    case TicketBoothGoTo advanceLineMsg:
      GameObject.Find("LineManager").GetComponent<LineManager>().advanceLine(advanceLineMsg.booth_number);

      break;

    case TicketBoothSend send:
      GameObject.Find("LineManager").GetComponent<LineManager>().sendCustomerToTrain(send.booth_number,send.customer_platform_destination);
      break;
    }
  }

  private void handleTrainCommandMessage(TrainCommanMessage command){
    int trainNum = command.train;
    string cmd_type = command.type;

    if(cmd_type.Equals("trainInit")){


    }else if(cmd_type.Equals("trainPullInt")){


    }else if(cmd_type.Equals("trainPullOutO")){

    }
  }

  /// <summary>
  /// Role comes from the node name: a node containing "Atk" yields an attacker built from
  /// potentialAttackerAvatars[attackerType], and any other node yields the police avatar.
  /// </summary>
  private Player CreatePlayer(int id, GameObject node, int attackerType) {
    // Create player, set correct PlayerID, and position.
    Player player;

    if (node.name.Contains("Atk")) {
      GameObject realPlayer = Instantiate(this.potentialAttackerAvatars[attackerType], node.transform.position, Quaternion.identity);
      player = realPlayer.GetComponent<Player>();

      // Turn off for now.
      realPlayer.GetComponent<CrowdAgentNonBT>().enabled = false;
      realPlayer.GetComponent<Player>().enabled = true;
      realPlayer.gameObject.tag = "Player";
      realPlayer.GetComponent<NavMeshAgent>().speed = 2f;
      realPlayer.GetComponent<NavMeshAgent>().stoppingDistance = 1.4f;
    } else {
      player = Instantiate(this.policeAvatar, node.transform.position, Quaternion.identity).GetComponent<Player>();
    }

    // currentLoc is the node's parent, the same level that Player.Update assigns from the camera's
    // target nodes.
    player.currentLoc = node.transform.parent.gameObject;
    player.Attacker = node.name.Contains("Atk");
    player.PlayerID = id;
    return player;
  }

  public void peopleDrop(){ //When attackers bomb, people die

    NodeCounter bombedNode = null;
    if(player1.Attacker){
      bombedNode = player1.currentLoc.GetComponent<NodeCounter>();

    }else{
      bombedNode = player2.currentLoc.GetComponent<NodeCounter>();
    }

    var toDestroy = bombedNode.agents;
    foreach(GameObject s in toDestroy)
    {
      // Position and ragdoll prefab are read before Destroy so the ragdoll replaces the agent
      // where it stood.
      if(!s.tag.Equals("Player")) {
        loc = s.GetComponent<Transform>().position;
        ragdoll = s.GetComponent<CrowdAgentNonBT>().ragver;
        Destroy(s);
        Instantiate(ragdoll, loc, Quaternion.identity);
      }
    }
  }

  /// <summary>
  /// Same 1-based layout as UpdateNodePopulation, but sent as a PopulationUpdateMessage from
  /// Update's ten-second timer.
  /// </summary>
  public void sendCrowdPopulationUpdate(){
    GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
    NodePopulation[] population = new NodePopulation[nodes.Length];
    foreach (GameObject node in nodes) {
      NodeCounter counter = node.GetComponent<NodeCounter>();
      population[counter.index - 1] = new NodePopulation(counter.index, counter.totalnum);
    }

    sessionClient.Send(new PopulationUpdateMessage(population));
  }

}
