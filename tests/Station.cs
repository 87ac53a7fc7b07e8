using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using GameServer;
using UnityEngine;

/// <summary>The stand-in server on a free port of 127.0.0.1, and the example pointed at it.</summary>
public sealed class Station : IDisposable
{
    public readonly Server Server;
    public readonly Host Host;
    public readonly StringWriter Screen = new StringWriter();

    public Station(Settings settings = null, bool serverUp = true)
    {
        settings ??= new Settings();
        settings.Port = 0;
        settings.Seed ??= 7;
        Server = new Server(settings);
        Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + Server.Port);
        if (!serverUp) Server.Stop();
        TurnState.reset();
        Host = new Host(Screen);
    }

    public string Scene => Engine.ActiveScene;

    public bool Reach(string scene, float seconds = 10f) => Host.RunUntil(() => Engine.ActiveScene == scene, seconds);

    public static string Text(string name) => Engine.SceneComponents<UnityEngine.UI.Text>().FirstOrDefault(t => t.name == name)?.text;

    /// <summary>From LoginUP to MainMenu with a sample account.</summary>
    public void LogIn(string name = "ada", string password = "station", string scene = "MainMenu")
    {
        Host.Load("LoginUP");
        Host.Frame();
        Host.Type("Name", name);
        Host.Type("Password", password);
        Host.Click("Connect");
        if (!Reach(scene)) throw new Exception("no " + scene + ": " + Screen);
    }

    /// <summary>From MainMenu through AIWaiting to the Train Station, playing the side given.</summary>
    public void PlayAgainstAI(string side)
    {
        LogIn();
        Host.Frame();
        Host.Click("PlayAI");
        if (!Reach("AIWaiting")) throw new Exception("no AIWaiting: " + Screen);
        Host.Frame();
        Host.Click(side);
        if (!Reach("Train Station")) throw new Exception("no Train Station: " + Screen);
    }

    public void Dispose()
    {
        // A game that has ended closes its session on a timer: let it fire before the next test.
        if (TurnState.winner != null) Reach("LoginUP", 5f);
        Server.Stop();
        Engine.Reset();
    }
}

/// <summary>A second client, speaking the protocol by hand.</summary>
public sealed class Peer : IDisposable
{
    readonly TcpClient tcp = new TcpClient();
    readonly StringBuilder received = new StringBuilder();

    public Peer(Server server) => tcp.Connect(IPAddress.Loopback, server.Port);

    public void Send(string json)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(json);
        tcp.GetStream().Write(bytes, 0, bytes.Length);
    }

    /// <summary>What the server has sent so far, once it holds the text.</summary>
    public string Await(string text, float seconds = 10f)
    {
        tcp.ReceiveTimeout = 200;
        var buffer = new byte[4096];
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!received.ToString().Contains(text) && DateTime.Now < end)
        {
            try { received.Append(Encoding.ASCII.GetString(buffer, 0, tcp.GetStream().Read(buffer, 0, buffer.Length))); }
            catch (IOException) { }
        }
        return received.ToString();
    }

    public void Dispose() => tcp.Close();
}
