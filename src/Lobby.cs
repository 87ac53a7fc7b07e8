/*
 * Connects a player to the game server by name and waits to be paired. The connect button creates
 * a GameSessionClient and waits for its OnConnect callback; on success it subscribes to messages
 * and sends a login with the typed name. A StartGameMessage then decides which slot is this
 * player, stores both IDs on the client and loads the train station scene. While a client exists,
 * the same button acts as cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Network;
using Assets.Scripts.Network.Messages;
using UnityEngine.SceneManagement;

public class Lobby : MonoBehaviour {

    public InputField nameInput;
    public Text statusText;
    public Button connectButton;

    GameObject sessionObj;
    GameSessionClient sessionClient;

    string playerName;

    public void OnClickConnect()
    {
        // A client already exists, so this click is a cancel: destroying its object removes the
        // client and the button label returns to Connect.
        if (sessionClient != null)
        {
            Destroy(sessionObj);
            connectButton.GetComponentInChildren<Text>().text = "Connect";
            statusText.text = string.Empty;
            return;
        }

        sessionObj = new GameObject("GameSessionClient");
        sessionClient = sessionObj.AddComponent<GameSessionClient>();
        sessionClient.OnConnect += OnConnect;

        connectButton.GetComponentInChildren<Text>().text = "Cancel";
        statusText.gameObject.SetActive(true);
        statusText.text = "Connecting ...";
    }

    public void OnConnect(bool error)
    {
        if (error)
        {
            // The failed client goes, so the next click connects again instead of cancelling.
            Destroy(sessionObj);
            connectButton.GetComponentInChildren<Text>().text = "Connect";
            statusText.text = "Error connecting to server. Please try again.";
            return;
        }

        // The name is read when the connection succeeds rather than when the button is clicked,
        // and it is kept so the start message can be matched against it.
        playerName = nameInput.text;
        sessionClient.OnMessage += OnNetworkMessage;
        sessionClient.Send(new LoginMessage(playerName));

        statusText.text = "Connected! Waiting for another player ...";
    }

    public void OnNetworkMessage(IGameMessage message)
    {
        if (message is StartGameMessage)
        {
            StartGameMessage startMessage = message as StartGameMessage;

            sessionClient.PlayerName = playerName;

            // If playerOne equals the name sent at login, this player takes playerOneID and the
            // enemy takes playerTwoID; otherwise the two slots swap.
            string enemy = (startMessage.playerOne == playerName) ? startMessage.playerTwo : startMessage.playerOne;
            int myID = (startMessage.playerOne == playerName) ? startMessage.playerOneID : startMessage.playerTwoID;
            int enemyID = (startMessage.playerOne == playerName) ? startMessage.playerTwoID : startMessage.playerOneID;

            sessionClient.PlayerID = myID;
            sessionClient.EnemyID = enemyID;

            connectButton.gameObject.SetActive(false);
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
