/*
 * Tests how GameSessionClient splits and decodes what a raw server socket sends. The constructor
 * listens on a free loopback port, points GAME_SERVER at it, adds the client, steps a frame and
 * accepts the socket, then waits for OnConnect to report no error. Tests write text in which
 * messages are separated by "\r\n" and a batch ends with "<EOF>". received gathers the messages
 * from OnMessage in the order they arrive. Frames alternates engine steps with 10 ms sleeps, so
 * reads on the socket have time to land.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Scripts.Network.Messages;
using UnityEngine;
using Xunit;

/// <summary>GameSessionClient against a server that writes the test's bytes.</summary>
public class SessionClientTests : System.IDisposable
{
    /// <summary>
    /// Port 0 lets the system choose a free port; the chosen one is read back for GAME_SERVER.
    /// </summary>
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    readonly List<IGameMessage> received = new List<IGameMessage>();
    readonly GameSessionClient client;
    readonly Socket server;

    public SessionClientTests()
    {
        Engine.Reset();
        listener.Start();
        System.Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        client = new GameObject("GameSessionClient").AddComponent<GameSessionClient>();
        bool connected = false;
        client.OnConnect += error => connected = !error;
        client.OnMessage += received.Add;
        Engine.Step(0.02f);
        // AcceptSocket blocks until a connection arrives; Frames then waits for OnConnect.
        server = listener.AcceptSocket();
        Frames(() => connected);
    }

    public void Dispose()
    {
        server.Close();
        listener.Stop();
        Engine.Reset();
    }

    static void Frames(System.Func<bool> done)
    {
        // Up to 200 frames with 10 ms sleeps, about two seconds or more. The final assertion fails
        // the test on timeout.
        for (int i = 0; i < 200 && !done(); i++)
        {
            Engine.Step(0.02f);
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    void Write(string text) => server.Send(Encoding.ASCII.GetBytes(text));

    const string Turn = "{\"type\":\"turn_state\",\"turn\":3,\"countdown\":2,\"attackerTurn\":true}";
    const string Bomb = "{\"type\":\"player_bomb\",\"id\":5}";

    [Fact]
    public void BatchSplitOverSeveralReads()
    {
        // The writes are spaced in time to aim at separate reads. The message and the "<EOF>"
        // marker are both cut across writes.
        Write(Turn.Substring(0, 20));
        Thread.Sleep(100);
        Write(Turn.Substring(20) + "\r\n<E");
        Thread.Sleep(100);
        // The next batch starts in the read that ends this one.
        Write("OF>" + Bomb.Substring(0, 10));
        Thread.Sleep(100);
        Write(Bomb.Substring(10) + "\r\n<EOF>");
        Frames(() => received.Count >= 2);
        // One more frame shows that no extra message follows the two expected.
        Engine.Step(0.02f);
        Assert.Equal(new[] { typeof(TurnStateMessage), typeof(PlayerBombingMessage) }, received.Select(m => m.GetType()));
        Assert.Equal(3, ((TurnStateMessage)received[0]).turn);
    }

    [Fact]
    public void EveryMessageTypeOfOneBatchInOrder()
    {
        var types = new Dictionary<string, System.Type>
        {
            ["train"] = typeof(TrainDispatchMessage), ["trainInit"] = typeof(TrainInitMessage),
            ["trainPullInto"] = typeof(TrainArriveMessage), ["trainPullOutOf"] = typeof(TrainDepartMessage),
            ["spawn_agent"] = typeof(CreateAgentMessage), ["spawn_train_agent"] = typeof(CreateTrainAgentMessage),
            ["start_game"] = typeof(StartGameMessage), ["player_move"] = typeof(PlayerMoveMessage),
            ["player_bomb"] = typeof(PlayerBombingMessage), ["game_data"] = typeof(GameDataMessage),
            ["players_waiting"] = typeof(PlayerDataResponse), ["turn_state"] = typeof(TurnStateMessage),
            ["ticket_booth_send"] = typeof(TicketBoothSend), ["ticket_booth_next_customer"] = typeof(TicketBoothGoTo),
            ["game_over"] = typeof(GameOverMessage), ["login_result"] = typeof(LoginResMessage),
        };
        // Each known type is sent with the same "train":2 field. The trailing unknown type must
        // yield nothing, so the count stays at 16.
        Write(string.Concat(types.Keys.Select(t => "{\"type\":\"" + t + "\",\"train\":2}\r\n")) + "{\"type\":\"unknown\"}\r\n<EOF>");
        Frames(() => received.Count == types.Count);
        Assert.Equal(types.Values, received.Select(m => m.GetType()));
        // The second message is the TrainInitMessage and must carry the train field.
        Assert.Equal(2, ((TrainInitMessage)received[1]).train);
    }

    [Fact]
    public void BadMessageAmongGoodOnes()
    {
        // Neither JSON nor a known message's fields: "turn" is not a number.
        Write(Turn + "\r\nnot a message\r\n{\"type\":\"turn_state\",\"turn\":\"x\"}\r\n" + Bomb + "\r\n<EOF>");
        Frames(() => received.Count >= 2);
        Engine.Step(0.02f);
        Assert.Equal(new[] { typeof(TurnStateMessage), typeof(PlayerBombingMessage) }, received.Select(m => m.GetType()));
    }

    [Fact]
    public void TwoBatchesInOneRead()
    {
        // Two complete batches in one write must both be delivered, in order.
        Write(Turn + "\r\n<EOF>" + Bomb + "\r\n<EOF>");
        Frames(() => received.Count >= 2);
        Engine.Step(0.02f);
        Assert.Equal(new[] { typeof(TurnStateMessage), typeof(PlayerBombingMessage) }, received.Select(m => m.GetType()));
    }

    [Fact]
    public void SendsJsonAndCloses()
    {
        client.Send(new LoginCredentialsMessage("ada", "hash"));
        var buffer = new byte[512];
        // The two-second timeout makes a missing send fail instead of hanging.
        server.ReceiveTimeout = 2000;
        int n = server.Receive(buffer);
        Assert.Equal("{\"username\":\"ada\",\"password\":\"hash\",\"type\":\"LOGINUP\"}", Encoding.ASCII.GetString(buffer, 0, n));
        // Once the client closes, Receive returns 0, the sign the peer has shut down.
        client.Close();
        Assert.Equal(0, server.Receive(buffer));
    }
}
