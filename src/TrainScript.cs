/*
 * Stops and restarts the train animation and reports the train's position to the server. Each of
 * the three stop methods freezes the animator, records the state and hands a TrainMessage to a
 * SessionMessenger, which sends it from a one-shot thread-pool timer after a delay taken from
 * Random.Range in milliseconds. resumeMotion sets the speed back. The messenger holds only one
 * message, so if a second stop comes before the first timer fires, both sends carry the later
 * message.
 */
using UnityEngine;
using System.Threading;
using Assets.Scripts.Network.Messages;
using Assets.Scripts.Network;

public class TrainScript : MonoBehaviour {

    private enum TrainState
    {
        INIT,
        PULLING_IN,
        HOLDING,
        PULLING_OUT,
        END_OF_LINE
    };

	/// <summary>
	/// The station crowd manager reads this every frame to send waiting agents to the train doors.
	/// </summary>
	public bool isAtStation;
    public bool endOfLoop;
    public bool peopleLeft;
	public int topRange;
	public GameObject cSpawn;

	private Animator anim;
	private int newNum;
    private GameSessionClient sessionClient;
    private TrainState currentTrainState;
    private SessionMessenger sessionMessenger;
    // Held here, so that a timer is not collected before it fires.
    private Timer messageTimer;

    // Use this for initialization
    void Start () {
        anim = GetComponent<Animator> ();
        sessionClient = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();
        endOfLoop = false;
        sessionMessenger = new SessionMessenger(sessionClient);

	}

	//Update is called once per frame
	void Update () {
        if (endOfLoop)
        {
        }
    }

    public void holdAtStation(int trainNumber)
    {
        anim.speed = 0;
        currentTrainState = TrainState.HOLDING;        
        TrainMessage myMessage = new TrainMessage(sessionClient.PlayerID, "ARRIVED_AT_STATION", trainNumber);        
        sessionMessenger.setMessage(myMessage);
        // The send runs on a thread-pool timer thread, not the main thread; a period of -1 makes
        // it fire once. The timer is its own state object, so sendMessage disposes it.
        messageTimer = new Timer(sessionMessenger.sendMessage);
        messageTimer.Change(Random.Range(400, 100), -1);
    }

    public void trainIsInitialized(int trainNumber)
    {
        // Speed 0 pauses the animator where it is, and resumeMotion continues from that same
        // point.
        anim.speed = 0;
        currentTrainState = TrainState.INIT;        
        TrainMessage myMessage = new TrainMessage(sessionClient.PlayerID, "INIT", trainNumber);        
        sessionMessenger.setMessage(myMessage);
        messageTimer = new Timer(sessionMessenger.sendMessage);
        messageTimer.Change(Random.Range(400, 100), -1);
    }    

    public void atEndOfLine(int trainNumber)
    {
        anim.speed = 0;
        currentTrainState = TrainState.END_OF_LINE;        
        TrainMessage myMessage = new TrainMessage(sessionClient.PlayerID, "END_OF_LINE", trainNumber);        
        sessionMessenger.setMessage(myMessage);
        messageTimer = new Timer(sessionMessenger.sendMessage);
        messageTimer.Change(Random.Range(400, 100), -1);
    }

    public void resumeMotion()
    {
        anim.speed = 1;
    }
}

class SessionMessenger{
    private GameSessionClient sessionClient;
    private TrainMessage message;

    public SessionMessenger(GameSessionClient client)
    {
        this.sessionClient = client;
    }  

     public void setMessage(TrainMessage myMessage)
    {
        this.message = myMessage;
    } 

    /// <summary>
    /// This runs on a thread-pool thread, so sessionClient.Send is called off the Unity main thread
    /// with whichever message was set last.
    /// </summary>
    public void sendMessage(System.Object stateInfo)
    {
        sessionClient.Send(message);
        Timer messageTimer = stateInfo as Timer;
        if (messageTimer != null)
        {
            messageTimer.Dispose();
        }
    }
}
