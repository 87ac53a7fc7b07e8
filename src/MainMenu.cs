/*
 * Drives the main menu. It finds the persistent session client or builds a new one, shows the
 * player's name and score, and sends each button to another scene or to a debug login. Player name
 * and id sit in static fields, so they survive a reload of the menu and can be copied into a
 * rebuilt client. Only the debug path waits here for a start message; the live and AI paths set
 * the game type and go to their waiting scenes.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts.Network.Messages;

public class MainMenu : MonoBehaviour
{
    public InputField nameInput;
    public InputField passwordInput;
    public Text highScoreText;
    public Text welcomeText;
    public Button connectButton;

    private GameObject sessionObj;
    private GameSessionClient sessionClient;
    /// <summary>
    /// Static, so the value outlives this component and a later menu can put it back into a newly
    /// created client.
    /// </summary>
    private static String playerName;
    private static int playerID;
    private String playerPassword;
    public static int highScore;
    public bool playingWithAI;
    // Start is called before the first frame update
    void Start()
    {
      playingWithAI = false;
      var sessionClientObj = GameObject.Find("GameSessionClient");
      // The client object persists across scenes; if none is found, or it lacks the component, a
      // new one is built.
      sessionClient = sessionClientObj != null ? sessionClientObj.GetComponent<GameSessionClient>() : null;
      if(sessionClient == null) {
       reinitializeSessionClient();
      }

      // A null reference anywhere in this block stops it at that point, so later lines, including
      // the OnMessage subscription, are skipped.
      try{ 

        welcomeText.text = "Welcome, " + sessionClient.PlayerName + " !";
        // On a rebuilt client these values came from the statics, so copying them back keeps them
        // unchanged.
        playerName = sessionClient.PlayerName;
        playerID = sessionClient.PlayerID;
        highScoreText.text = "Your Total Score Is: " + sessionClient.playerHighScore;
        sessionClient.OnMessage += OnNetworkMessage;
      }catch (NullReferenceException e){
      }
      
    }

    /// <summary>
    /// The new object gets a GameSessionClient, whose Start marks it to persist and opens its own
    /// server connection; name, id and score are filled in from the statics.
    /// </summary>
    private void reinitializeSessionClient(){
      sessionObj = new GameObject("GameSessionClient");
      sessionClient = sessionObj.AddComponent<GameSessionClient>();
      sessionClient.playerHighScore = highScore;
      sessionClient.PlayerName = playerName;
      sessionClient.PlayerID = playerID;
    }

    public void onClickAboutGrist(){
      Debug.Log("about grist");
      SceneManager.LoadScene("AboutGrist");

    }

    public void onClickDebug(){
      playingWithAI = true;
      // Start has subscribed already, unless it failed; the handler is attached once.
      sessionClient.OnMessage -= OnNetworkMessage;
      sessionClient.OnMessage += OnNetworkMessage;
      // A plain LoginMessage asks for any role against a live player; isDebug is what marks the
      // debug request.
      var message = new LoginMessage(sessionClient.PlayerName);
      message.isDebug = true;
      sessionClient.currentGameType = GameType.DEBUG;
      sessionClient.Send(message);
      welcomeText.text = "Connected! Waiting for another player ...";
    }

    public void onClickHowToPlay() {
      Debug.Log("how play");
      SceneManager.LoadScene("HowToPlay");
    }

    public void onClickPlayLive() {
      // Stored on the client, which persists across scene loads, so the choice outlives this menu.
      sessionClient.currentGameType = GameType.MULTIPLAYER;
      welcomeText.text = "One Moment...";
      SceneManager.LoadScene("LiveWaiting");
    }

    public void onClickPlayAI (){
      sessionClient.currentGameType = GameType.SINGLEPLAYER;
      SceneManager.LoadScene("AIWaiting");
    }

    public void OnNetworkMessage(IGameMessage message){
     // Acts only while playingWithAI is true, and only onClickDebug sets it; on the other paths,
     // start messages are ignored here.
     if (message is StartGameMessage && playingWithAI){
      var m = message as StartGameMessage;
      sessionClient.PlayerName = playerName;
      // The local slot is found by matching names. If playerOne is "X" and playerName is "X", the
      // ids become playerOneID for self and playerTwoID for the enemy. If neither name matches,
      // self gets playerTwoID.
      var otherPlayerName = m.playerOne == playerName ? m.playerTwo : m.playerOne;
      var playerId = m.playerOne == playerName ? m.playerOneID : m.playerTwoID;
      var otherPlayerId = m.playerOne == playerName ? m.playerTwoID : m.playerOneID;
      sessionClient.PlayerID = playerId;
      sessionClient.EnemyID = otherPlayerId;
      welcomeText.text = $"Starting game with {otherPlayerName}...";
      SceneManager.LoadScene("Train Station");
     }
    }

    // The session client outlives this scene, so the handler leaves it with the scene.
    void OnDestroy(){
      if (sessionClient != null)
        sessionClient.OnMessage -= OnNetworkMessage;
    }
}
