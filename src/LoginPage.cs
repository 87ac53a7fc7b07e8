/*
 * Logs a player in with name and password and sends them on according to the server's reply. The
 * first click creates a GameSessionClient and waits for its OnConnect; after a rejected password,
 * later clicks reuse that client and call OnConnect directly. The reply is checked in order for a
 * disabled game, then a version mismatch, then the credentials. The first two cases fill
 * BadLogin's static fields and load that scene whatever the credentials are, and a valid login
 * stores the high score and name before loading the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Network;
using Assets.Scripts.Network.Messages;
using UnityEngine.SceneManagement;

public class LoginPage : MonoBehaviour {

    public InputField nameInput;
    public InputField passwordInput;
    public Text statusText;
    public Button connectButton;

    GameObject sessionObj;
    GameSessionClient sessionClient;

    string playerName;
    string playerPassword;

    bool multipleLoginAttempts;

	// Use this for initialization
	void Start () {
        multipleLoginAttempts = false;
	}

    public void OnClickConnect()
    {
        // This is set only after the server rejects the credentials, when the client is still
        // connected and subscribed, so no new client is created.
        if (!multipleLoginAttempts)
        {
            sessionObj = new GameObject("GameSessionClient");
            sessionClient = sessionObj.AddComponent<GameSessionClient>();
            sessionClient.OnConnect += OnConnect;


            statusText.gameObject.SetActive(true);
            statusText.text = "Connecting ...";
        }
        else
        {
            OnConnect(false);
            statusText.text = "Connecting ...";
        }      
    }

    public void OnConnect(bool error)
    {
        if (error)
        {
            // The failed client goes; the next click makes a new one.
            Destroy(sessionObj);
            connectButton.GetComponentInChildren<Text>().text = "Connect";
            statusText.text = "Error connecting to server. Please try again.";
            return;
        }       

        playerName = nameInput.text;
        playerPassword = passwordInput.text;

        // On a retry the handler is already attached, and adding it again would run each reply
        // twice.
        if (!multipleLoginAttempts)
        {
            sessionClient.OnMessage += OnNetworkMessage;
        }
        // Only a hash of the password leaves the client.
        sessionClient.Send(new LoginCredentialsMessage(playerName, sha256Hash(playerPassword)));        
    }

    public void OnNetworkMessage(IGameMessage message)
    {
        if (message is LoginResMessage)
        {
            LoginResMessage loginRes = message as LoginResMessage;
            if (!loginRes.gameEnabled)
            {
                Debug.Log(loginRes.gameEnabled);
                BadLogin.causeOfBadLogin = BadLogin.FailureCause.GRIST_NOT_ENABLED;
                BadLogin.gristNotEnabledComments = loginRes.notEnabledComments;
                SceneManager.LoadScene("BadLogin");
            }
            else if(loginRes.currentGameVersion != sessionClient.GAME_VERSION_NUMBER)
            {
                BadLogin.causeOfBadLogin = BadLogin.FailureCause.OLD_VERSION;
                BadLogin.oldVersionComments = loginRes.comments;
                BadLogin.gameDownloadURL = loginRes.updateDownloadURL;
                SceneManager.LoadScene("BadLogin");
            }
            else if (loginRes.succesfulLogin)
            {
                statusText.text = "Logging In, Please Wait ...";
                sessionClient.playerHighScore = loginRes.highScore;
                MainMenu.highScore = loginRes.highScore;
                sessionClient.PlayerName = playerName;
                SceneManager.LoadScene("MainMenu");             
            }
            else
            {
                statusText.text = "That Username / Password Combo is Invalid, Please Try Again.";
                multipleLoginAttempts = true;
            }
        }
    }

    /// <summary>
    /// Returns the SHA-256 of the UTF-8 bytes as lowercase hex with two characters per byte, so the
    /// result is always 64 characters long; a byte of 10 becomes 0a.
    /// </summary>
    string sha256Hash(string passwordString)
    {
        System.Security.Cryptography.SHA256Managed crypt = new System.Security.Cryptography.SHA256Managed();
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        byte[] crypto = crypt.ComputeHash(System.Text.Encoding.UTF8.GetBytes(passwordString));
        foreach (byte theByte in crypto)
        {
            sb.Append(theByte.ToString("x2"));
        }
        return sb.ToString();
    }

    // The session client outlives this scene, so the handler leaves it with the scene.
    void OnDestroy()
    {
        if (sessionClient != null)
            sessionClient.OnMessage -= OnNetworkMessage;
    }

}
