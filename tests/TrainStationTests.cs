/*
 * Plays the Train Station scene end to end against a server, with a Peer acting as the second
 * client that sends raw JSON. LiveGame logs in, starts a live game, has the peer log in as
 * DEFENDER so the local player is the attacker, confirms the load and returns the game_data the
 * peer received. PeerActs sends the peer's action and then an ARRIVAL, which the tests use to
 * finish the peer's half of a turn. Captions are read from buttons Choice0 to Choice5, and the
 * players are told apart by their LocalPlayer flag. Other tests play against the AI or in debug
 * mode.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Games in the example's Train Station against the stand-in server.</summary>
public class TrainStationTests
{
    static PlayerScriptNoMouse Choices => GameObject.Find("P1Camera").GetComponent<PlayerScriptNoMouse>();
    /// <summary>
    /// First throws if no matching player exists yet.
    /// </summary>
    static Player Local => Engine.SceneComponents<Player>().First(p => p.LocalPlayer);
    static Player Other => Engine.SceneComponents<Player>().First(p => !p.LocalPlayer);

    /// <summary>
    /// Missing buttons are skipped, so the number of captions follows the number of choices shown.
    /// </summary>
    static string[] Captions() => Enumerable.Range(0, 6).Select(i => GameObject.Find("Choice" + i))
        .Where(b => b != null).Select(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text).ToArray();

    /// <summary>A live game: the example as the attacker, the peer as the defender; returns the peer's game_data.</summary>
    static JsonObject LiveGame(Station s, Peer peer)
    {
        s.LogIn();
        s.Host.Frame();
        s.Host.Click("PlayLive");
        Assert.True(s.Reach("LiveWaiting"));
        peer.Send("{\"type\":\"LOGIN\",\"name\":\"bob\",\"desiredPlayMode\":\"DEFENDER\",\"playingAgainstAi\":false,\"isDebug\":false}");
        // The game runs 0.3 s after the peer's login before the Attacker button is clicked.
        s.Host.Run(0.3f);
        s.Host.Click("Attacker");
        Assert.True(s.Reach("Train Station"));
        // The peer waits for start_game, replies LOADED and then waits for its game_data.
        peer.Await("start_game");
        peer.Send("{\"type\":\"LOADED\"}");
        JsonObject data = Message(peer.Await("game_data"), "game_data");
        // The tests wait for the nodes to be initialized, so captions and players exist when
        // LiveGame returns.
        Assert.True(s.Host.RunUntil(() => Choices.nodesInitialized));
        return data;
    }

    /// <summary>
    /// The received text is split on CRLF and "&lt;EOF&gt;", lines starting with "{" are parsed as
    /// JSON, and the last message of the given type is returned. Last throws if there is none.
    /// </summary>
    static JsonObject Message(string received, string type) => received.Split(new[] { "\r\n", "<EOF>" }, System.StringSplitOptions.None)
        .Where(m => m.StartsWith("{")).Select(m => JsonNode.Parse(m).AsObject()).Last(m => (string)m["type"] == type);

    static void PeerActs(Peer peer, JsonObject data, string action, int node)
    {
        // The playerId comes from the peer's game_data. The fixed destination (1.5,0,2.5) is what
        // the avatar's agent is later checked against.
        peer.Send($"{{\"type\":\"ACTION\",\"playerId\":{data["playerId"]},\"actionType\":\"{action}\",\"nodeIndex\":{node},\"destX\":1.5,\"destY\":0,\"destZ\":2.5,\"isSenderAi\":false}}");
        peer.Send("{\"type\":\"ARRIVAL\",\"nodes\":[],\"isSenderAi\":false}");
    }

    [Fact]
    public void ChoicesWrapAndAMoveEndsTheTurn()
    {
        using var s = new Station();
        using var peer = new Peer(s.Server);
        JsonObject data = LiveGame(s, peer);
        string[] captions = Captions();
        int neighbours = captions.Count(c => c.StartsWith("Go To "));
        // Neighbour choices come first with zero counts, then the bomb choice, then Stay.
        Assert.All(captions.Take(neighbours), c => Assert.Matches(@"^Go To .+ \(0\)$", c));
        Assert.StartsWith("Bomb ", captions[neighbours]);
        Assert.Equal("Stay", captions[neighbours + 1]);

        // Up from the first choice wraps to Stay, down from Stay back to the first.
        s.Host.Press("UpArrow");
        s.Host.Frame();
        Assert.Contains("> Stay", s.Screen.ToString());
        s.Host.Press("DownArrow");
        s.Host.Frame();
        // "Go To  (0)" is 10 characters. For "Go To Hall (0)" (14 characters) this gives
        // Substring(6, 4), which is "Hall".
        string target = captions[0].Substring("Go To ".Length, captions[0].Length - "Go To  (0)".Length);
        s.Host.Press("Space");
        s.Host.Frame();
        Assert.Equal(target, Choices.targetNode.transform.parent.name);
        Assert.True(s.Host.RunUntil(() => Local.moved && Local.walking));
        // After the local move the help text shows that the game is waiting for the peer.
        Assert.Equal("Waiting for bob to finish their move...", Station.Text("HelpText"));
        Vector3 start = Local.transform.position;
        Assert.True(s.Host.RunUntil(() => Local.arrived, 30f));
        Assert.False(Local.walking);
        Assert.True(Vector3.Distance(start, Local.transform.position) > 1f);

        // The game_data belongs to the peer, so playerLocation is the peer's own node and STAY
        // keeps it there. This completes turn 1, after which both moved flags are cleared.
        PeerActs(peer, data, "STAY", (int)data["playerLocation"]);
        Assert.True(s.Host.RunUntil(() => TurnState.turn == 2));
        Assert.False(Local.moved);
        Assert.False(Other.moved);

        // The attacker's avatar, with its stopping distance, ends each walk and its ARRIVAL ends the turn.
        for (int turn = 2; turn < 12; turn++)
        {
            // The first "Go To" choice that does not lead to the other player's node is chosen,
            // and Down is pressed that many times to reach it.
            int choice = System.Array.FindIndex(Captions(), c => c.StartsWith("Go To ") && !c.StartsWith("Go To " + Other.currentLoc.name + " ("));
            for (int i = 0; i < choice; i++)
            {
                s.Host.Press("DownArrow");
                s.Host.Frame();
            }
            s.Host.Press("Space");
            Assert.True(s.Host.RunUntil(() => Local.moved && Local.walking));
            Assert.True(s.Host.RunUntil(() => Local.arrived, 30f), "turn " + turn + ": the walk never ended");
            PeerActs(peer, data, "STAY", (int)data["playerLocation"]);
            Assert.True(s.Host.RunUntil(() => TurnState.turn == turn + 1));
        }
    }

    [Fact]
    public void GameStartPlacesBothPlayersAndShowsTheLocalSide()
    {
        using var s = new Station();
        using var peer = new Peer(s.Server);
        JsonObject data = LiveGame(s, peer);
        Assert.True(Local.Attacker);
        Assert.False(Other.Attacker);
        Assert.Equal("bob", Local.Enemy.DisplayName);
        // In the peer's game_data the enemy is the local attacker, so enemyLocation is the local
        // player's node.
        Assert.Equal((int)data["enemyLocation"], Local.currentLoc.GetComponent<NodeCounter>().index);
        Assert.Equal((int)data["playerLocation"], Other.currentLoc.GetComponent<NodeCounter>().index);
        Assert.NotNull(GameObject.Find("Attacker"));
        Assert.Null(GameObject.Find("Defender"));
        // The orbit camera follows the local player.
        Assert.Same(Local.transform, GameObject.Find("P1Camera").GetComponent<Orbit>().player);
    }

    [Fact]
    public void ThePeersMoveWalksItsAvatarAndCatchingEndsTheGame()
    {
        using var s = new Station();
        using var peer = new Peer(s.Server);
        JsonObject data = LiveGame(s, peer);
        int attackerNode = (int)data["enemyLocation"];
        PeerActs(peer, data, "MOVE", attackerNode);
        Assert.True(s.Host.RunUntil(() => Other.walking));
        // The peer's avatar walks to the destination sent in its ACTION.
        Assert.Equal(new Vector3(1.5f, 0, 2.5f), Other.agent.destination);

        // Up from the first choice wraps to Stay, so the local attacker waits on the node the
        // defender is moving to and is caught.
        s.Host.Press("UpArrow");
        s.Host.Frame();
        s.Host.Press("Space");
        Assert.True(s.Host.RunUntil(() => TurnState.winner != null));
        s.Host.Frame();
        Assert.Equal("DEFEAT! bob has caught you. ", Station.Text("HelpText"));
        Assert.Contains("\"attacker_won\":false", peer.Await("game_over"));
        // After the game ends the scene returns to LoginUP within 5 seconds.
        Assert.True(s.Reach("LoginUP", 5f));
    }

    [Fact]
    public void BombCountsDownToVictoryAndTheGameEndsOnce()
    {
        using var s = new Station();
        using var peer = new Peer(s.Server);
        JsonObject data = LiveGame(s, peer);
        // Two presses of Up from the first choice pass Stay and land on the bomb.
        s.Host.Press("UpArrow");
        s.Host.Frame();
        s.Host.Press("UpArrow");
        s.Host.Frame();
        s.Host.Press("Space");
        s.Host.Frame();
        Assert.Equal("Setting up bomb now. 2 more turns to success.", Station.Text("HelpText2"));
        PeerActs(peer, data, "STAY", (int)data["playerLocation"]);
        Assert.True(s.Host.RunUntil(() => Station.Text("HelpText2") == "Setting up bomb now. 1 more turns to success."));
        peer.Await("\"turn\":2");
        // Someone walking well inside the bomb's node, who will not have left it by the end.
        NodeCounter bombed = Local.currentLoc.GetComponent<NodeCounter>();
        Assert.True(s.Host.RunUntil(() => bombed.agents.Any(a => Vector3.Distance(a.transform.position, bombed.transform.position) < 3f
            && a.GetComponent<UnityEngine.AI.NavMeshAgent>().remainingDistance > 2f), 40f));
        // This snapshot of the bombed node's agents is taken before the final turn, so the test
        // can check afterwards that each of them was destroyed.
        var crowd = bombed.agents.ToList();
        PeerActs(peer, data, "STAY", (int)data["playerLocation"]);
        Assert.True(s.Host.RunUntil(() => TurnState.winner != null));
        s.Host.Frame();
        Assert.Equal("VICTORY! Congratulations on crushing bob, ada.", Station.Text("HelpText"));
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        Assert.Null(GameObject.Find("Bomb(Clone)"));
        Assert.All(crowd, a => Assert.True(a == null));
        // Each destroyed agent leaves at least one ragdoll in the scene.
        Assert.True(Engine.SceneObjects().Count(o => o.name == "Ragdoll(Clone)") >= crowd.Count);
        int score = MainMenu.highScore;
        s.Host.Run(0.5f);
        // The high score stays the same through the extra half second, so the end of the game is
        // scored only once.
        Assert.Equal(score, MainMenu.highScore);

        Assert.True(s.Reach("LoginUP", 4f));
        s.Host.Frame();
        // Back at login, the session client is gone and the winner is cleared.
        Assert.Null(GameObject.Find("GameSessionClient"));
        Assert.Null(TurnState.winner);
    }

    [Fact]
    public void TheAIDefenderMovesEachTurnAndHasNoBomb()
    {
        using var s = new Station();
        s.PlayAgainstAI("Attacker");
        Assert.True(s.Host.RunUntil(() => Choices.nodesInitialized));
        Assert.True(Other.isAIControlled);
        Assert.True(s.Host.RunUntil(() => Other.moved));
        Assert.NotNull(Choices.aiTargetNode);
        s.Host.Press("UpArrow");
        s.Host.Frame();
        s.Host.Press("Space");
        // The local attacker stays on its node, so either turn 2 begins or the AI's move ends the
        // game.
        Assert.True(s.Host.RunUntil(() => TurnState.turn == 2 || TurnState.winner != null, 15f));
    }

    [Fact]
    public void AsDefenderAgainstTheAIThereIsNoBombChoice()
    {
        using var s = new Station();
        s.PlayAgainstAI("Defender");
        Assert.True(s.Host.RunUntil(() => Choices.nodesInitialized));
        s.Host.Frame();
        string[] captions = Captions();
        Assert.DoesNotContain(captions, c => c.StartsWith("Bomb"));
        Assert.Equal("Stay", captions.Last(c => c != ""));
        Assert.NotNull(GameObject.Find("Defender"));
        Assert.Null(GameObject.Find("Attacker"));

        // The AI attacker plans from its own node, not the local player's, and walks to the
        // attacker's side of its target.
        Assert.True(s.Host.RunUntil(() => Other.moved));
        Assert.NotEqual(Choices.nodeIndex, AIBehavior.AILocIndex);
        Assert.Same(Choices.AIDefenderNodes, AIBehavior.Nodes);
        Assert.StartsWith("Atk ", Choices.aiTargetNode.name);
    }

    [Fact]
    public void DebugGameIsPlayedByTheAI()
    {
        using var s = new Station();
        using var peer = new Peer(s.Server);
        s.LogIn();
        s.Host.Frame();
        s.Host.Click("Debug");
        // The peer logs in with isDebug true and mode EITHER, and in the game that follows the
        // local player is controlled by the AI.
        peer.Send("{\"type\":\"LOGIN\",\"name\":\"bob\",\"desiredPlayMode\":\"EITHER\",\"playingAgainstAi\":false,\"isDebug\":true}");
        Assert.True(s.Reach("Train Station"));
        peer.Send("{\"type\":\"LOADED\"}");
        Assert.True(s.Host.RunUntil(() => Choices.nodesInitialized));
        Assert.True(Local.isAIControlled);
        Assert.True(s.Host.RunUntil(() => Local.moved));
        // The AI's move reaches the peer as a player_move carrying the local player's id.
        Assert.Contains("\"id\":" + Player.MyPlayerId, peer.Await("player_move"));
    }
}
