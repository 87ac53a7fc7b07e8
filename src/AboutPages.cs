/*
 * Shows the about page, whose only action is the home button that loads the MainMenu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AboutPages : MonoBehaviour {

    public InputField nameInput;
    public InputField passwordInput;
    public Text highScoreText;
    public Text welcomeText;
    public Button goHomeButton;

    GameObject sessionObj;
    GameSessionClient sessionClient;

    string playerName;
    string playerPassword;

    // Use this for initialization
	void Start () {
		
	}
	
    public void onClickGoHome()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
