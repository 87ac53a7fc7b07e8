/*
 * Lets a logged-in player pick attacker or defender for a single-player game, then waits for the
 * server's start message. Start finds the shared GameSessionClient by name, subscribes to its
 * messages and asks for player data. Each button sends a single-player login with its role. On a
 * StartGameMessage, the handler works out which side this player is, stores both IDs on the client
 * and loads the train station scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Network;
using Assets.Scripts.Network.Messages;
using UnityEngine.SceneManagement;

public class AIWaitingRoom : MonoBehaviour
{
    public static int highScore;

    public Text statusText;
    GameObject sessionObj;
    GameSessionClient sessionClient;
    private static string playerName;
    private static int playerID;
    string playerPassword;
    float timeCount = 0.0f;

	// Use this for initialization
	void Start ()
    {
        // Needs a GameObject named GameSessionClient from an earlier scene; if none exists, Find
        // returns null and this line throws before the try is reached.
        sessionClient = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();
       
        // A null reference in these steps is swallowed and the steps after it are skipped; with
        // statusText unset, for example, no handler is added and no request is sent.
        try
        {
            statusText.text = "Please choose a play mode: ";
            sessionClient.OnMessage += OnNetworkMessage;
            sessionClient.Send(new PlayerDataRequest(sessionClient.PlayerName));
        }
        catch (System.NullReferenceException)
        {

        }
    }

    public void onClickPlayAsAttacker()
    {    
            sessionClient.Send(LoginMessage.LoginMessageSinglePlayerMode(sessionClient.PlayerName, LoginMessage.RequestedPlayerMode.ATTACKER));
            statusText.text = "Connected! Waiting for another player ...";
    }

    public void onClickPlayAsDefender()
    {
        sessionClient.Send(LoginMessage.LoginMessageSinglePlayerMode(sessionClient.PlayerName, LoginMessage.RequestedPlayerMode.DEFENDER));
        statusText.text = "Connected! Waiting for another player ...";
    }

    public void OnNetworkMessage(IGameMessage message)
    {
        if (message is StartGameMessage)
        {
            StartGameMessage startMessage = message as StartGameMessage;

            string self = sessionClient.PlayerName;
            // The start message lists both players in either order, so the own name is matched
            // against playerOne; on a match the enemy name and ID come from the playerTwo slot,
            // otherwise from playerOne.
            string enemy = (startMessage.playerOne == self) ? startMessage.playerTwo : startMessage.playerOne;

            int myID = (startMessage.playerOne == self) ? startMessage.playerOneID : startMessage.playerTwoID;
            int enemyID = (startMessage.playerOne == self) ? startMessage.playerTwoID : startMessage.playerOneID;

            sessionClient.PlayerID = myID;
            sessionClient.EnemyID = enemyID;

            Debug.Log("Got start message " + sessionClient.PlayerID + " " + sessionClient.EnemyID);

            statusText.text = "Starting game with " + enemy + "...";
            SceneManager.LoadScene("Train Station");
        }
    }

    // The session client outlives this scene, so the handler leaves it with the scene.
    void OnDestroy()
    {
        if (sessionClient != null)
            sessionClient.OnMessage -= OnNetworkMessage;
    }

}
