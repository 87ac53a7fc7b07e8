/*
 * Drives the Train Station game through a Station host and checks the crowd by polling scene state
 * every frame until a condition holds or a time limit runs out. Watch remembers each agent's goal
 * and position from the frame before, so an agent destroyed between frames can still be judged by
 * where it vanished. Track turns a boolean flag's history into a string of 0 and 1.
 * StationLifeTests dispose their Station at the end of each test. LineManagerTests reset the
 * engine before and after each test, and spawn commuters by hand so that line positions can be
 * checked exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The station's crowd, node counts, ticket line and trains, in games against the stand-in server's AI.</summary>
public class StationLifeTests
{
    /// <summary>
    /// Only agents tagged "crowdagent" count, so any other CrowdAgentNonBT in the scene is left
    /// out.
    /// </summary>
    static List<CrowdAgentNonBT> Crowd() => Engine.SceneComponents<CrowdAgentNonBT>().Where(a => a.CompareTag("crowdagent")).ToList();

    /// <summary>Runs until done says so, calling it with the agents that have gone since the last frame and where they were.</summary>
    static bool Watch(Station s, Func<List<(CrowdAgentNonBT agent, Transform goal, Vector3 at)>, bool> done, float seconds)
    {
        // Keys are compared by reference, so an agent that has been destroyed, and so compares
        // equal to null, still matches its own entry and can be removed.
        var seen = new Dictionary<CrowdAgentNonBT, (Transform goal, Vector3 at)>(ReferenceEqualityComparer.Instance);
        return s.Host.RunUntil(() =>
        {
            // Destroyed agents test equal to null here, and their goal and position are the ones
            // recorded on the previous call.
            var gone = seen.Where(a => a.Key == null).Select(a => (a.Key, a.Value.goal, a.Value.at)).ToList();
            // Removing them means each agent is reported as gone only once, so callers must latch
            // anything they learn from gone.
            gone.ForEach(g => seen.Remove(g.Key));
            // This runs after gone is collected, so the values stored now are the ones reported if
            // the agent disappears before the next call. It also adds newly spawned agents.
            Crowd().ForEach(a => seen[a] = (a.goal, a.transform.position));
            return done(gone);
        }, seconds);
    }

    [Fact]
    public void AgentsWalkToWanderPointsTheLineOrTheTrainAndLeaveOnArrival()
    {
        using var s = new Station();
        // All three behaviours must appear within 40 seconds of a game against the AI with the
        // local side as Defender.
        s.PlayAgainstAI("Defender");
        Transform lineStart = GameObject.Find("LineManager").transform, trainPoint = GameObject.Find("Platform1").transform;
        bool toLine = false, toTrain = false, leftAtWanderPoint = false;
        Assert.True(Watch(s, gone =>
        {
            // An agent counts as having left at a wander point if its last goal's name starts with
            // "Wander" and it was within 1.5 units of that goal when it vanished.
            leftAtWanderPoint |= gone.Any(g => g.goal.name.StartsWith("Wander") && Vector3.Distance(g.at, g.goal.position) < 1.5f);
            // Both flags read the live crowd, and the |= keeps them true once seen.
            toLine |= Crowd().Any(a => a.goingToLine && a.goal == lineStart);
            toTrain |= Crowd().Any(a => a.goingTrain && a.goal == trainPoint && a.train == GameObject.Find("Train1"));
            return toLine && toTrain && leftAtWanderPoint;
        }, 40f));
    }

    [Fact]
    public void NodesNeighboursAndChoicesCountTheCrowdAndTheServerHearsTheCounts()
    {
        var printed = new StringWriter();
        // Console output is captured through a TextWriter.Synchronized wrapper, and the poll at 65
        // locks on that wrapper while it reads the buffer.
        TextWriter console = Console.Out, log = TextWriter.Synchronized(printed);
        Console.SetOut(log);
        try
        {
            using var s = new Station();
            s.PlayAgainstAI("Attacker");
            // The start time is checked at 66. The poll at 65 stops on the first frame where the
            // message appears, so the check shows the update was not printed before about ten
            // seconds of game time.
            float start = Time.time;
            List<NodeCounter> nodes = Engine.SceneComponents<NodeCounter>().ToList();
            // A node's count is the size of its NodeCounter's agent list.
            static int Count(GameObject node) => node.GetComponent<NodeCounter>().agents.Count;
            Assert.True(s.Host.RunUntil(() =>
            {
                NodeCounter here = AdjNodes.loc;
                // The check waits until the player has a node and at least one neighbour holds
                // agents, so that labels showing only zeros cannot pass.
                if (here == null || here.adj.All(n => Count(n) == 0)) return false;
                // The captions come from buttons Choice0 to Choice5. A missing button gives null
                // through the ?. chain.
                string[] captions = Enumerable.Range(0, 6).Select(i => GameObject.Find("Choice" + i)?.GetComponentInChildren<UnityEngine.UI.Text>().text).ToArray();
                // A neighbour "Hall" holding 3 agents must appear in three places: its own label
                // "Hall: 3", the line "Hall: 3\n" in AdjNodes ahead of the current node's label,
                // and a "Go To Hall (3)" caption.
                return nodes.All(n => n.text.text == n.name + ": " + n.agents.Count)
                    && Station.Text("AdjNodes") == string.Concat(here.adj.Select(n => n.name + ": " + Count(n) + "\n")) + here.text.text
                    && here.adj.All(n => captions.Contains("Go To " + n.name + " (" + Count(n) + ")"));
            }, 30f));
            Assert.True(s.Host.RunUntil(() => { lock (log) return printed.ToString().Contains("POPULATION_UPDATE"); }, 15f));
            Assert.True(Time.time - start > 9.9f);
        }
        finally { Console.SetOut(console); }
    }

    [Fact]
    public void ACustomerQueuesReachesTheHeadGetsATicketAtABoothAndWalksToAPlatform()
    {
        using var s = new Station();
        s.PlayAgainstAI("Defender");
        LineManager line = GameObject.Find("LineManager").GetComponent<LineManager>();
        TicketBooth[] booths = Engine.SceneComponents<TicketBooth>().ToArray();
        // Each stage is seen in a different frame, so identities are collected across frames and
        // one agent must show up in all three sets.
        var queued = new HashSet<long>();
        var atHead = new HashSet<long>();
        var atBooth = new HashSet<long>();
        Assert.True(s.Host.RunUntil(() =>
        {
            // An agent counts as queued only while an object named after its assignedLinePosition
            // exists.
            Crowd().Where(a => a.inLineForTicket && GameObject.Find(a.assignedLinePosition.ToString()) != null).ToList().ForEach(a => queued.Add(a.identity));
            if (line.lineHead.guy != null) atHead.Add(line.lineHead.guy.identity);
            booths.Where(b => b.currentCustomer != null).ToList().ForEach(b => atBooth.Add(b.currentCustomer.identity));
            // The test ends when a customer who passed through all three stages is heading for one
            // of the line's platforms and no longer waits for a ticket.
            return Crowd().Any(a => a.goingTrain && !a.waitingTicket && line.platform.Any(p => p.transform == a.goal)
                && queued.Contains(a.identity) && atHead.Contains(a.identity) && atBooth.Contains(a.identity));
        }, 60f));
    }

    [Fact]
    public void TrainsStopAndGoInALoopAndThoseOnThePlatformBoardThroughOpeningDoors()
    {
        using var s = new Station();
        s.PlayAgainstAI("Defender");
        // Each train's stands at the platform and each door's openings, as they change: "0101" is a
        // train that has stood, left and come back, "010" a door that has opened and closed again.
        var stands = Engine.SceneComponents<TrainScript>().Select(t => new Track(() => t.isAtStation)).ToList();
        // Each door is tracked through its animator's "shouldBeOpen" bool.
        var openings = Engine.SceneComponents<doorScript>().Select(d => new Track(() => d.doorlanim.GetBool("shouldBeOpen"))).ToList();
        bool boarded = false;
        Assert.True(Watch(s, gone =>
        {
            stands.Concat(openings).ToList().ForEach(t => t.Note());
            // Boarding means an agent vanished within 1.5 units of a goal whose name contains
            // "Door".
            boarded |= gone.Any(g => g.goal.name.Contains("Door") && Vector3.Distance(g.at, g.goal.position) < 1.5f);
            // Contains is used rather than equality, so a train first seen at the platform
            // ("10101") also passes.
            return boarded && stands.Any(t => t.Changes.Contains("0101")) && openings.Any(t => t.Changes.Contains("010"));
        }, 60f));
    }

    /// <summary>A flag's values as it changes, as a string of 0 and 1.</summary>
    sealed class Track(Func<bool> flag)
    {
        /// <summary>
        /// The history starts empty, so the first Note always appends.
        /// </summary>
        public string Changes = "";
        /// <summary>
        /// A value is appended only when it differs from the last character: readings false, false,
        /// true, true, false give "010".
        /// </summary>
        public void Note() { if (!Changes.EndsWith(flag() ? "1" : "0")) Changes += flag() ? "1" : "0"; }
    }
}

/// <summary>The ticket line's places as it fills and advances, in the example's Train Station without a server.</summary>
public class LineManagerTests : IDisposable
{
    readonly LineManager line;
    readonly CrowdSpawner spawner;

    public LineManagerTests()
    {
        Engine.Reset();
        // The scene is built with a GameSessionClient object present whose component is disabled.
        new GameObject("GameSessionClient").AddComponent<GameSessionClient>().enabled = false;
        Scenes.Build("Train Station");
        // One 0.05 s frame runs before LineManager and CrowdSpawner are looked up.
        Engine.Step(0.05f);
        line = GameObject.Find("LineManager").GetComponent<LineManager>();
        spawner = GameObject.Find("CrowdSpawner").GetComponent<CrowdSpawner>();
    }

    public void Dispose() => Engine.Reset();

    /// <summary>A commuter bound for the line, arriving at its start.</summary>
    CrowdAgentNonBT Arrive(long identity)
    {
        // Each commuter uses the first crowd prefab and is placed on lineStart, which is also its
        // goal.
        var agent = UnityEngine.Object.Instantiate(spawner.crowdPrefabs[0], spawner.lineStart.position, Quaternion.identity).GetComponent<CrowdAgentNonBT>();
        agent.identity = identity;
        agent.goal = spawner.lineStart;
        agent.goingToLine = true;
        // One frame is stepped so the line can take the arrival before the caller inspects it.
        Engine.Step(0.05f);
        return agent;
    }

    [Fact]
    public void ArrivalsTakeThePlacesFromTheHeadBackAndTheFirstIsExpectedAtTheHead()
    {
        CrowdAgentNonBT[] agents = { Arrive(7), Arrive(8), Arrive(9) };
        // Places are handed out from 32 downward, so three arrivals take 32, 31 and 30 and leave
        // 29 as the next open place.
        Assert.Equal(new[] { 32, 31, 30 }, agents.Select(a => a.assignedLinePosition));
        Assert.All(agents, a => Assert.True(a.inLineForTicket && a.waitingTicket));
        Assert.Equal(agents, line.crowdAgentsAtLinePositions.Take(3));
        Assert.Equal(29, line.nextOpenPosition);
        Assert.Equal(7, line.lineHead.customerShouldHaveThisId);
    }

    [Fact]
    public void AdvancingSendsTheHeadToItsBoothAndMovesTheRestUp()
    {
        CrowdAgentNonBT[] agents = { Arrive(7), Arrive(8), Arrive(9) };
        // Here advanceLine(1) sends the head to boothTwo.
        line.advanceLine(1);
        Assert.False(agents[0].inLineForTicket);
        Assert.Equal(line.boothTwo.transform.position, agents[0].agent.destination);
        Assert.Equal(7, line.boothTwo.customerShouldHaveThisId);
        // The two remaining agents move up one place each, from 31 and 30 to 32 and 31, and the
        // next open place goes back up to 30.
        Assert.Equal(new[] { 32, 31 }, agents.Skip(1).Select(a => a.assignedLinePosition));
        Assert.Equal(agents.Skip(1), line.crowdAgentsAtLinePositions.Take(2));
        Assert.DoesNotContain(agents[0], line.crowdAgents);
        Assert.Equal(8, line.lineHead.customerShouldHaveThisId);
        Assert.Equal(30, line.nextOpenPosition);
    }

    [Fact]
    public void AnEmptyLineAdvancesInPlaceAndAFullOneTakesNoOneMore()
    {
        // Advancing an empty line changes nothing: the first arrival afterwards still gets place
        // 32 at index 0.
        line.advanceLine(0);
        CrowdAgentNonBT first = Arrive(1);
        Assert.Equal(32, first.assignedLinePosition);
        Assert.Same(first, line.crowdAgentsAtLinePositions[0]);
        Assert.Equal(1, line.lineHead.customerShouldHaveThisId);

        // Ids 1 to 32 fill places 32 down to 1, which leaves nextOpenPosition at 0, so the 33rd
        // arrival is turned away.
        for (int i = 2; i <= 32; i++) Arrive(i);
        CrowdAgentNonBT extra = Arrive(33);
        Assert.False(extra.inLineForTicket);
        Assert.DoesNotContain(extra, line.crowdAgents);
        Assert.Equal(0, line.nextOpenPosition);
        line.advanceLine(0);
        CrowdAgentNonBT late = Arrive(34);
        // A place's index is 32 minus the place: place 32 is at index 0 and place 1 at index 31.
        Assert.Equal(1, late.assignedLinePosition);
        Assert.Same(late, line.crowdAgentsAtLinePositions[31]);
    }
}
