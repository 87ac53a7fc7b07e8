using Assets.Scripts.Network.Messages;
using Assets.Scripts.AI.Controllers;
using System;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// State object for receiving data from remote device.
public class ReceiveState
{
    /// <summary>
    /// Collects the text of one message across several reads until "&lt;EOF&gt;" appears.
    /// </summary>
    public StringBuilder response = new StringBuilder();
}
/// <summary>
/// Handles network communication with the game server.
/// </summary>
public class GameSessionClient : MonoBehaviour
{
  public long GAME_VERSION_NUMBER = 1;
    private Socket client;
    /// <summary>
    /// Size of the read buffer.
    /// </summary>
    private const int BufferSize = 512;
    /// <summary>
    /// Buffer for incoming packets.
    /// </summary>
    private byte[] buffer = new byte[BufferSize];
    /// <summary>
    /// Buffer for incoming messages.
    /// </summary>
    private readonly Queue<IGameMessage> messageQueue = new Queue<IGameMessage>();
    /// <summary>
    /// Both events are raised only from Update on the main thread, never from the socket callbacks.
    /// </summary>
    public event OnConnectEvent OnConnect;
    public event OnMessageEvent OnMessage;
    public string PlayerName { get; set; }
    public int PlayerID { get; set; }
    public int playerHighScore;
    public int EnemyID { get; set; }
    public GameType currentGameType;
  public float gameTime;
    /// <summary>
    /// Set on the socket thread and read in Update, so OnConnect fires on the main thread.
    /// </summary>
    private bool callOnConnect;
    private bool connectError;
    private static Dictionary<string, int> pk;
    private int newValue = 10;


    void Start()
    {
        // The client outlives scene loads. Screens find it by the name "GameSessionClient".
        DontDestroyOnLoad(gameObject);
        try
        {
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // The connect is asynchronous. Start returns at once, and ConnectCallback reports the
            // result through Update.
            // GAME_SERVER ("host:port") points the client at another server.
            string[] server = (Environment.GetEnvironmentVariable("GAME_SERVER") ?? "203.0.113.10:53195").Split(':');
            client.BeginConnect(server[0], int.Parse(server[1]), ConnectCallback, this);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
        }
    }

    public void Close()
    {
        // Shutting down ends the pending read, whose callback may close the socket before the
        // disconnect starts; that is logged, as in the other socket calls.
        try
        {
            client.Shutdown(SocketShutdown.Both);
            client.BeginDisconnect(false, DisconnectCallback, null);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    private void Update()
    {
        // OnConnect is raised without a null check, so raising it with no subscriber throws
        // NullReferenceException.
        if (callOnConnect)
        {
            callOnConnect = false;
            OnConnect(connectError);
        }

        // Dispatches every queued message on the main thread, so handlers may touch Unity objects.
        // OnMessage needs a subscriber once messages arrive.
        lock (messageQueue)
            while (messageQueue.Count > 0)
            {
                var message = messageQueue.Dequeue();
                OnMessage(message);
            }
    }

    private void OnDestroy()
    {
        // A socket that is not connected, still connecting or failed, is closed at once.
        if (client == null || !client.Connected)
        {
            client?.Close();
            return;
        }
        Close();
    }

    private void ConnectCallback(IAsyncResult ar)
    {
        try
        {
            // Finishes the connection first; a failed connect throws here.
            client.EndConnect(ar);
            Debug.Log("Socket connected to " + client.RemoteEndPoint);
            // Starts the read loop. Receive returns without reading if the socket is not
            // connected.
            Receive(new ReceiveState());
            connectError = false;
            callOnConnect = true;
        }
        catch (Exception e)
        {
            connectError = true;
            callOnConnect = true;
            Debug.Log(e.ToString());
        }

    }

    private void DisconnectCallback(IAsyncResult ar)
    {
        try
        {
            client.EndDisconnect(ar);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    private void Receive(ReceiveState rs)
    {
        try
        {
            if (client == null || !client.Connected)
                return;

            client.BeginReceive(buffer, 0, BufferSize, SocketFlags.None, ReceiveCallback, rs);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
        }
    }

    private void ReceiveCallback(IAsyncResult ar)
    {
      string contentString = string.Empty;
        try
        {
            // Read data from the remote device.
            int bytesRead = client.EndReceive(ar);
            ReceiveState rs = (ReceiveState)ar.AsyncState;
            // Zero bytes means the peer closed the connection. The read loop ends here, because
            // Receive is not called again.
            if (bytesRead <= 0)
            {
                client.Close();
                return;
            }

            // Text is decoded as ASCII. A read holds at most 512 bytes, so one message may span
            // several callbacks.
            rs.response.Append(Encoding.ASCII.GetString(buffer, 0, bytesRead));
            contentString = rs.response.ToString();

            // No terminator yet, so reading continues into the same state and the partial data
            // keeps accumulating.
            if (contentString.IndexOf("<EOF>") == -1)
            {
                // Get the rest of the data.
                client.BeginReceive(buffer, 0, BufferSize, SocketFlags.None, ReceiveCallback, rs);
                return;
            }
            else
            {
                // Decodes up to the last terminator; the start of a message after it stays in rs
                // for the next read.
                contentString = contentString.Substring(0, contentString.LastIndexOf("<EOF>") + "<EOF>".Length);
                rs.response.Remove(0, contentString.Length);
                // Update reads the queue under the same lock on the main thread.
                lock (messageQueue)
                    decodeMessage(contentString);
            }


        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            Debug.Log("Failed to read message. Message: " + contentString);
            // If decoding the whole batch failed, this splits it on "<EOF>" and decodes each piece
            // on its own, so one bad message does not drop the others.
            if(contentString.Contains("EOF")){
                 Debug.Log("END OF FILE PARSEING ERRRRRORRR");
                 string pattern = "<EOF>";
                 string[] messages = System.Text.RegularExpressions.Regex.Split(contentString, pattern);
                 foreach(var m in messages){
                    try {
                        lock (messageQueue)
                            decodeMessage(m);
                    } catch (Exception a){
                        Debug.Log("Failed to read the split split split message. Message: " + m);
                    }

                 }
            }
        }

        // Starts the next read with the same ReceiveState, which keeps an unfinished message, after
        // a complete message or a failure.
        Receive((ReceiveState)ar.AsyncState);
    }

    /// <summary>
    /// Converts a given message to a C# object and then puts that object into the queue. Note that messages might come in
    /// a batch. It automatically splits the messages and converts them.
    /// </summary>
    /// <param name="response"></param>
    private void decodeMessage(string response) {
        // Messages in a batch are separated by CRLF, and batches that arrive together by "<EOF>".
        // Each one is parsed first as GameReceiveMessage to read "type", then again as its
        // concrete class. Unknown types are dropped without notice, and a message that is not
        // JSON is logged and skipped.
        String pattern = "\r\n|<EOF>";


        String[] jsonMessages = System.Text.RegularExpressions.Regex.Split(response, pattern);

        foreach (var message in jsonMessages)
        {

            // Skips the empty pieces left by a trailing CRLF and the bare terminator.
            if (message == string.Empty || message == "<EOF>")
                continue;

            GameReceiveMessage genericGameRecieve;
            try
            {
                genericGameRecieve = JsonUtility.FromJson<GameReceiveMessage>(message);
            }
            catch (Exception e)
            {
                Debug.Log("Failed to read message: " + message);
                continue;
            }

            

            // A message whose fields do not fit its type is logged and skipped, so the rest of
            // the batch is still queued, each message once.
            try
            {
                switch (genericGameRecieve.type)
                {
                    case "train":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<TrainDispatchMessage>(message));
                            break;
                        }
                    case "trainInit":
                    {
                          messageQueue.Enqueue(JsonUtility.FromJson<TrainInitMessage>(message));
                          Debug.Log("Init recieived: " + JsonUtility.FromJson<TrainInitMessage>(message).train);
                          break;
                    }
                    case "trainPullInto":
                    {
                          messageQueue.Enqueue(JsonUtility.FromJson<TrainArriveMessage>(message));
                          Debug.Log("Pull in recieived: " + JsonUtility.FromJson<TrainInitMessage>(message).train);
                          break;
                    }
                    case "trainPullOutOf":
                    {
                          messageQueue.Enqueue(JsonUtility.FromJson<TrainDepartMessage>(message));
                          Debug.Log("Pull Out recieved: " + JsonUtility.FromJson<TrainInitMessage>(message).train);
                          break;
                    }

                    case "spawn_agent":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<CreateAgentMessage>(message));
                            break;
                        }
                    case "spawn_train_agent":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<CreateTrainAgentMessage>(message));
                            break;
                        }
                    case "start_game":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<StartGameMessage>(message));
                            break;
                        }
                    case "player_move":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<PlayerMoveMessage>(message));
                            break;
                        }
                    case "player_bomb":
                    {
                            messageQueue.Enqueue(JsonUtility.FromJson<PlayerBombingMessage>(message));
                            break;
                    }
                    case "game_data":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<GameDataMessage>(message));
                            break;
                        }
                     case "players_waiting":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<PlayerDataResponse>(message));
                            break;
                        }
                    case "turn_state":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<TurnStateMessage>(message));
                            break;
                        }
                    case "ticket_booth_send":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<TicketBoothSend>(message));
                            break;
                        }
                    case "ticket_booth_next_customer":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<TicketBoothGoTo>(message));
                            break;
                        }
                    case "game_over":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<GameOverMessage>(message));
                            break;
                        }
                    case "login_result":
                        {
                            messageQueue.Enqueue(JsonUtility.FromJson<LoginResMessage>(message));
                            break;
                        }


                }
            }
            catch (Exception e)
            {
                Debug.Log("Failed to read message: " + message);
            }
        }
    }

    /// <summary>
    /// JsonUtility writes only serialisable fields, not properties. No terminator or separator is
    /// appended.
    /// </summary>
    public void Send(IGameMessage message)
    {
        Send(JsonUtility.ToJson(message));
    }
    private void Send(string data)
    {
        // Messages sent before the connection is made or after it is closed are dropped without
        // notice.
        if (client == null || !client.Connected)
            return;

        // ASCII encoding turns any non-ASCII character, for example in a name, into '?'.
        byte[] byteData = Encoding.ASCII.GetBytes(data);
        client.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, SendCallback, this);
    }

    private void SendCallback(IAsyncResult ar)
    {
        try
        {
            var bytesSent = client.EndSend(ar);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }

    }
}
