/*
 * Drives the menu scenes end to end through a Station. A Station starts the game server on a
 * loopback port, points GAME_SERVER at it and wraps a Host. Tests load scenes, type into named
 * fields, click named buttons and read UI Text by object name, while Reach and RunUntil step
 * frames until a scene or label shows up. A Peer plays a second client by writing raw JSON to the
 * server. Disposing the Station stops the server and resets Engine, so each using declaration ends
 * its test cleanly.
 */
using System;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void LogInAfterAWrongPasswordOnTheSameConnection()
    {
        using var s = new Station();
        s.Host.Load("LoginUP");
        s.Host.Frame();
        s.Host.Type("Name", "ada");
        s.Host.Type("Password", "wrong");
        s.Host.Click("Connect");
        Assert.True(s.Host.RunUntil(() => Station.Text("Status").Contains("Invalid")));
        // The client object is kept so the retry can be shown to reuse it, not replace it.
        var client = GameObject.Find("GameSessionClient");

        s.Host.Type("Password", "station");
        s.Host.Click("Connect");
        Assert.True(s.Reach("MainMenu"));
        s.Host.Frame();
        Assert.Same(client, GameObject.Find("GameSessionClient"));
        Assert.Equal("Welcome, ada !", Station.Text("Welcome"));
        Assert.Equal("Your Total Score Is: 12", Station.Text("HighScore"));
    }

    [Fact]
    public void ServerThatCannotBeReached()
    {
        // The server is started and then stopped, so the port refuses the connection.
        using var s = new Station(serverUp: false);
        s.Host.Load("LoginUP");
        s.Host.Frame();
        s.Host.Click("Connect");
        Assert.True(s.Host.RunUntil(() => Station.Text("Status") == "Error connecting to server. Please try again."));
    }

    [Fact]
    public void DisabledGameShowsItsCommentsAndNoDownload()
    {
        var settings = new Settings { GameEnabled = false };
        using var s = new Station(settings);
        s.LogIn(scene: "BadLogin");
        s.Host.Frame();
        Assert.Equal(settings.NotEnabledComments, Station.Text("Comment"));
        Assert.Equal("", Station.Text("DownloadURL"));
        // Click returns false when there is no Download button to press.
        Assert.False(s.Host.Click("Download"));
    }

    [Fact]
    public void OldVersionOffersTheDownload()
    {
        var settings = new Settings { GameVersion = 2 };
        using var s = new Station(settings);
        s.LogIn(scene: "BadLogin");
        s.Host.Frame();
        Assert.Equal(settings.Comments, Station.Text("Comment"));
        Assert.Equal(settings.DownloadUrl, Station.Text("DownloadURL"));
        // Console output is captured to catch the "OpenURL: " line. finally restores it even if
        // the assertion throws.
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { Assert.True(s.Host.Click("Download")); }
        finally { Console.SetOut(console); }
        Assert.Contains("OpenURL: " + settings.DownloadUrl, printed.ToString());
    }

    [Fact]
    public void MainMenuReachesEveryScene()
    {
        using var s = new Station();
        s.LogIn();
        // Each button leads to the scene paired with it.
        foreach (var (button, scene) in new[] { ("About", "AboutGrist"), ("HowToPlay", "HowToPlay"), ("PlayLive", "LiveWaiting"), ("PlayAI", "AIWaiting") })
        {
            s.Host.Frame();
            Assert.True(s.Host.Click(button));
            Assert.True(s.Reach(scene));
            s.Host.Frame();
            // Only the About and HowToPlay scenes have a Home button; the waiting rooms are left
            // by loading MainMenu directly.
            if (scene == "AboutGrist" || scene == "HowToPlay") Assert.True(s.Host.Click("Home"));
            else s.Host.Load("MainMenu");
            Assert.True(s.Reach("MainMenu"));
        }
    }

    [Fact]
    public void MainMenuMakesAFreshSessionClient()
    {
        using var s = new Station();
        s.Host.Load("MainMenu");
        // Loading MainMenu alone, without logging in, must create a GameSessionClient within half
        // a second.
        s.Host.Run(0.5f);
        Assert.NotNull(GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>());
    }

    [Fact]
    public void DebugGameStartsWithAnotherDebugLogin()
    {
        using var s = new Station();
        s.LogIn();
        s.Host.Frame();
        s.Host.Click("Debug");
        using var peer = new Peer(s.Server);
        // A second debug login pairs with ada. The start_game message names ada, the first to log
        // in, as playerOne.
        peer.Send("{\"type\":\"LOGIN\",\"name\":\"bob\",\"desiredPlayMode\":\"EITHER\",\"playingAgainstAi\":false,\"isDebug\":true}");
        Assert.True(s.Reach("Train Station"));
        Assert.Equal(GameType.DEBUG, GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>().currentGameType);
        Assert.Contains("\"playerOne\":\"ada\"", peer.Await("start_game"));
    }

    [Fact]
    public void LiveWaitingRoomSeesTheOtherPlayerAndStarts()
    {
        using var s = new Station();
        s.LogIn();
        s.Host.Frame();
        s.Host.Click("PlayLive");
        Assert.True(s.Reach("LiveWaiting"));
        using var peer = new Peer(s.Server);
        // A waiting defender shows up on the attackers' label, after which only the Attacker
        // button can be clicked.
        peer.Send("{\"type\":\"LOGIN\",\"name\":\"bob\",\"desiredPlayMode\":\"DEFENDER\",\"playingAgainstAi\":false,\"isDebug\":false}");
        // The attacker's label shows the defenders waiting, as the room's code crosses them.
        Assert.True(s.Host.RunUntil(() => Station.Text("AttackersWaiting") == "1 sessions open "));
        Assert.True(s.Host.Click("Attacker"));
        Assert.False(s.Host.Click("Defender"));
        Assert.True(s.Reach("Train Station"));
        var client = GameObject.Find("GameSessionClient").GetComponent<GameSessionClient>();
        Assert.Equal(GameType.MULTIPLAYER, client.currentGameType);
        // The two players get consecutive ids, with the enemy's one higher.
        Assert.Equal(client.PlayerID + 1, client.EnemyID);
        Assert.Contains("\"playerTwo\":\"bob\"", peer.Await("start_game"));
    }

    [Fact]
    public void AIWaitingRoomStartsAgainstTheAI()
    {
        using var s = new Station();
        s.PlayAgainstAI("Defender");
        // Screen holds what Host wrote out, including the start line naming the AI.
        Assert.Contains("Starting game with " + Server.AiName, s.Screen.ToString());
    }

    [Fact]
    public void LobbyConnectsWaitsAndCancels()
    {
        using var s = new Station();
        // The plain Login scene takes only a name. Its Connect button turns into Cancel while
        // waiting, and clicking it again drops the client and clears the status.
        s.Host.Load("Login");
        s.Host.Frame();
        s.Host.Type("Name", "ada");
        s.Host.Click("Connect");
        Assert.True(s.Host.RunUntil(() => Station.Text("Status") == "Connected! Waiting for another player ..."));
        Assert.Equal("Cancel", Station.Text("Connect"));
        s.Host.Click("Connect");
        s.Host.Frame();
        Assert.Null(GameObject.Find("GameSessionClient"));
        Assert.Equal("Connect", Station.Text("Connect"));
        Assert.Equal("", Station.Text("Status"));
    }
}
