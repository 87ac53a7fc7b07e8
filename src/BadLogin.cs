/*
 * Shows why a login was refused. The login page fills the static fields and then loads this scene,
 * and Start reads the stored cause and shows the matching text. The download button is revealed
 * only for an old game version, and it opens the stored download link.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BadLogin : MonoBehaviour {

    public enum FailureCause
    {
        OLD_VERSION,
        GRIST_NOT_ENABLED
    }

    public Text commentText;
    public Text downloadURL;

    public static FailureCause causeOfBadLogin;
    public static string gristNotEnabledComments;
    public static string oldVersionComments;
    public static string gameDownloadURL;

    public Button downloadButton;

    GameObject sessionObj;
    GameSessionClient sessionClient;

    string playerName;
    string playerPassword;

    bool multipleLoginAttempts;

    // Use this for initialization
    void Start () {
        // The button starts hidden and disabled, so any cause other than OLD_VERSION leaves it
        // off.
        downloadButton.enabled = false;
        downloadButton.gameObject.SetActive(false);

        sessionClient = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();
        switch (causeOfBadLogin)
        {
            case FailureCause.OLD_VERSION:
                {
                    downloadButton.gameObject.SetActive(true);
                    downloadButton.enabled = true;
                    showOldVersionError();
                }
                break;
            case FailureCause.GRIST_NOT_ENABLED:
                {
                    showGameDisabledError();
                }
                break;
        }
    }

    private void showOldVersionError()
    {
        commentText.text = oldVersionComments;
        downloadURL.text = gameDownloadURL;        
    }

    private void showGameDisabledError()
    {
        commentText.text = gristNotEnabledComments;
        // No download applies to a disabled game, so the link text is emptied.
        downloadURL.text = string.Empty;        
    }

    public void onDownloadClick()
    {
        Application.OpenURL(gameDownloadURL);
    }

}
