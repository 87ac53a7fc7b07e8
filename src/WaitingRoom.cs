/*
 * Runs the live-play waiting room. It polls the server about once a second for how many players
 * wait in each role, shows those counts, and sends a live LOGIN with the chosen role when a button
 * is pressed. When a start message arrives, it works out which player is local, stores both ids on
 * the session client and loads the station scene. The persistent client and its OnMessage event
 * connect this scene to the network; the handler is removed when the scene is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts.Network.Messages;

public class WaitingRoom : MonoBehaviour
{
    public Text attackerWaitingText;
    public Text defenderWaitingText;
    public Text eitherWaitingText;
    public Text statusText;
    public Button attackerButton;
    public Button defenderButton;
    public Button eitherButton;

    private GameObject sessionObj;
    private GameSessionClient sessionClient;
    private static String playerName;
    private static int playerID;
    private String playerPassword;
    public static int highScore;
    private float timeCount;

    // Start is called before the first frame update
    void Start()
    {
      // Needs a persistent object named "GameSessionClient"; without one, Find returns null and
      // this line throws.
      sessionClient = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();
      // The first request goes out at once, so counts can show before the first poll in Update.
      try{ 
        statusText.text = "Welcome, " + sessionClient.PlayerName + " !";
        sessionClient.OnMessage += OnNetworkMessage;
        sessionClient.Send(new PlayerDataRequest(sessionClient.PlayerName));
      }catch (NullReferenceException e){
      }
      
    }

    // Update is called once per frame
    void Update()
    {

        // Frame time adds up until it passes one second; then a request is sent and the timer
        // restarts at zero, dropping the overshoot. At 60 frames per second, that is 61 frames,
        // about 1.017 seconds.
        timeCount += Time.deltaTime;
        if (timeCount > 1.0f){
            // Polling goes on after a role is chosen, until the scene changes.
            sessionClient.Send(new PlayerDataRequest(sessionClient.PlayerName));
            timeCount = 0;
        }

    }

    /// <summary>
    /// The buttons are disabled before sending, so a second click cannot send another LOGIN;
    /// nothing here enables them again.
    /// </summary>
    private void disableButtons(){
      attackerButton.interactable = false;
      defenderButton.interactable = false;
      eitherButton.interactable = false;
    }

    public void onClickPlayAsAttacker() {
      disableButtons();
      sessionClient.Send(LoginMessage.LoginMessageLivePlay(sessionClient.PlayerName, LoginMessage.RequestedPlayerMode.ATTACKER));
      statusText.text = "Connected! Waiting for another player ...";
    }

    public void onClickPlayAsDefender (){
      disableButtons();
      sessionClient.Send(LoginMessage.LoginMessageLivePlay(sessionClient.PlayerName, LoginMessage.RequestedPlayerMode.DEFENDER));
      statusText.text = "Connected! Waiting for another player ...";
    }

    public void onClickEither(){
      disableButtons();
      sessionClient.Send(LoginMessage.LoginMessageLivePlay(sessionClient.PlayerName, LoginMessage.RequestedPlayerMode.EITHER));
      statusText.text = "Connected! Waiting for another player ...";
    }

    public void OnNetworkMessage(IGameMessage message){
     if (message is PlayerDataResponse){
       var m = message as PlayerDataResponse;
       // Each label shows the count for the opposite role: if defenderWaiting is 2, the attacker
       // label reads "2 sessions open ".
       attackerWaitingText.text = m.defenderWaiting + " sessions open ";
       defenderWaitingText.text = m.attackerWaiting + " sessions open ";
     }

     if (message is StartGameMessage){
      var m = message as StartGameMessage;
      Debug.Log("Got start message");
      var playerName = sessionClient.PlayerName;
      // The slot is chosen by matching names: if playerTwo equals this name, self gets playerTwoID
      // and the enemy playerOneID. If neither name matches, self also gets playerTwoID.
      var otherPlayerName = m.playerOne == playerName ? m.playerTwo : m.playerOne;
      var playerId = m.playerOne == playerName ? m.playerOneID : m.playerTwoID;
      var otherPlayerId = m.playerOne == playerName ? m.playerTwoID : m.playerOneID;

      sessionClient.PlayerID = playerId;
      sessionClient.EnemyID = otherPlayerId;
      statusText.text = $"Starting game with {otherPlayerName}...";
      // Loads the scene by name; as this scene unloads, OnDestroy removes the handler.
      SceneManager.LoadScene("Train Station");
     }
    }

    // The session client outlives this scene, so the handler leaves it with the scene.
    void OnDestroy(){
      if (sessionClient != null)
        sessionClient.OnMessage -= OnNetworkMessage;
    }

}
