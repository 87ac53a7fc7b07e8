// Plays Unity's part: the Train Station scene, built in code from the objects that the station's
// scripts look up by name, tag and field, with blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The station's walkways between nodes, by index into Names.NODES.</summary>
    public static readonly int[][] Walkways =
    {
        new[] { 1, 2 }, new[] { 1, 4 }, new[] { 1, 8 }, new[] { 2, 3 }, new[] { 2, 5 }, new[] { 2, 10 }, new[] { 3, 5 },
        new[] { 4, 9 }, new[] { 5, 6 }, new[] { 6, 7 }, new[] { 6, 10 }, new[] { 7, 10 }, new[] { 8, 9 }, new[] { 8, 10 },
    };

    /// <summary>
    /// Side of each node's square collider; nodes stand 14 apart (see NodePosition), so two
    /// neighbouring colliders leave a gap of 4 between them.
    /// </summary>
    public const float NodeSize = 10f;

    /// <summary>
    /// Lays nodes out on a grid four columns wide, 14 apart in both directions: index 6 gives x = 6
    /// % 4 * 14 = 28 and z = 6 / 4 * 14 = 14.
    /// </summary>
    public static Vector3 NodePosition(int index) => new Vector3(index % 4 * 14f, 0, index / 4 * 14f);

    /// <summary>
    /// A new object with the given components, tag and parent; a null parent leaves it at the
    /// scene's root.
    /// </summary>
    static GameObject Tagged(string name, string tag, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.tag = tag;
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Builds, in order, the nodes and their walkways, the connecting lines, the camera with its
    /// choice buttons, the game's info texts, the avatars, then the crowd and trains; Walkways
    /// index counters up to 10, so Names.NODES needs at least 11 entries or that loop throws.
    /// </summary>
    static partial void TrainStation()
    {
        var nodes = new GameObject(Names.NODES_CONTAINER);
        var counters = new List<NodeCounter>();
        for (int i = 0; i < Names.NODES.Length; i++)
        {
            // Node 0 is left Untagged rather than tagged Node, and no walkway touches it, so it
            // stands apart from the network that the other nodes form.
            GameObject node = Tagged(Names.NODES[i], i == 0 ? "Untagged" : "Node", nodes.transform, typeof(Collider));
            node.transform.position = NodePosition(i);
            node.GetComponent<Collider>().size = new Vector3(NodeSize, 4, NodeSize);
            NodeCounter counter = node.AddComponent<NodeCounter>();
            counter.index = i;
            counter.text = Label("Node", "", node.transform);
            // Each node gets two viewpoints, the attacker's 2 to its left and the defender's 2 to
            // its right, each tagged for its side and carrying NodeScript, a renderer and an
            // outline.
            foreach (var (side, tag, x) in new[] { ("Atk", "ViewpointAttacker", -2f), ("Df", "ViewpointDefender", 2f) })
            {
                GameObject viewpoint = Tagged(side + " " + Names.NODES[i], tag, node.transform, typeof(NodeScript), typeof(MeshRenderer), typeof(cakeslice.Outline));
                viewpoint.transform.localPosition = new Vector3(x, 0, 0);
            }
            counters.Add(counter);
        }
        // Walkways run both ways: each pair adds each end to the other's adj list.
        foreach (int[] w in Walkways)
        {
            counters[w[0]].adj.Add(counters[w[1]].gameObject);
            counters[w[1]].adj.Add(counters[w[0]].gameObject);
        }
        // A node's probability is one over its neighbours plus itself: node 2, with walkways to 1,
        // 3, 5 and 10, gets 1/5 = 0.2, and node 0, with none, gets 1.
        foreach (NodeCounter c in counters) c.probability = 1f / Math.Max(1, c.adj.Count + 1);
        // With these walkways nodes 2 and 10 have the most neighbours, four each, so this is 4; it
        // sizes the lines and choice buttons below.
        int mostNeighbours = counters.Max(c => c.adj.Count);

        // The ticketing area shares node 2's spot, (28, 0, 0), with a smaller 3 by 3 collider.
        At("TicketingArea", NodePosition(2), new Vector3(3, 4, 3));

        // One Line object for each neighbour the best-connected node has, four here, each starting
        // and ending at its own transform.
        for (int i = 0; i < mostNeighbours; i++)
        {
            GameObject line = Tagged("Line" + i, "Line", null, typeof(LineRenderer));
            LinePosScript pos = line.AddComponent<LinePosScript>();
            pos.startpos = pos.endpos = line.transform;
        }

        // The player's camera, its choices and texts.
        var cameraTarget = new GameObject("CameraTarget");
        GameObject cam = new GameObject(Names.CAMERA, typeof(Camera));
        Orbit orbit = cam.AddComponent<Orbit>();
        // The camera orbits the empty CameraTarget object at the distance set next.
        orbit.player = cameraTarget.transform;
        orbit.dist = -12f;
        PlayerScriptNoMouse choices = cam.AddComponent<PlayerScriptNoMouse>();
        choices.mycam = cam.GetComponent<Camera>();
        var panel = new GameObject("ChoicePanel", typeof(RectTransform));
        // Six buttons here: two more than the most neighbours any node has.
        choices.b = new Button[mostNeighbours + 2];
        for (int i = 0; i < choices.b.Length; i++)
        {
            choices.b[i] = Button("Choice" + i, "", null, panel.transform);
            // Buttons stack downwards 40 apart from y 400, so button 0 is at 400 and button 5 at
            // 200, each 160 by 30.
            choices.b[i].transform.position = new Vector3(100, 400 - 40 * i, 0);
            ((RectTransform)choices.b[i].transform).sizeDelta = new Vector2(160, 30);
        }
        choices.GUIArrow = new GameObject("GUIArrow", typeof(RectTransform)).AddComponent<Image>();
        choices.helpText = Label("HelpText");
        choices.helpText2 = Label("HelpText2");
        // The bomb prefab carries the explosion prefab, and the choices script holds the bomb
        // prefab.
        GameObject explosion = Engine.Prefab("Explosion", typeof(MeshRenderer));
        GameObject bomb = Engine.Prefab("Bomb", typeof(MeshRenderer), typeof(BombScript));
        bomb.GetComponent<BombScript>().explosion = explosion;
        choices.bombPrefab = bomb;

        var info = new GameObject("LocalGameInfo").AddComponent<LocalGameInfo>();
        // The info object keeps a camera prefab of its own, apart from the camera built above.
        info.camPrefab = Engine.Prefab("MainCamera", typeof(Camera));
        // The two sides' texts hang under the info object; the AdjNodes text sits under the
        // attacker's text with a script of its own.
        Label("Defender", "Catch the attacker before the bomb goes off.", info.transform);
        Text attackerPanel = Label("Attacker", "Set off the bomb where the crowd is.", info.transform);
        Text adjacent = Label("AdjNodes", "", attackerPanel.transform);
        adjacent.gameObject.AddComponent<AdjNodes>();

        // The players' avatars, as the prefabs hold them: played by the AI until a game says otherwise.
        GameEvents events = new GameObject("EventManager").AddComponent<GameEvents>();
        // One police avatar and two possible attacker avatars, all AI-controlled as built.
        events.policeAvatar = Avatar("Police", false);
        events.potentialAttackerAvatars = new[] { Avatar("Attacker0", true), Avatar("Attacker1", true) };

        // The event manager's object is handed on so the crowd spawner holds it.
        StationLife(events.gameObject);
    }

    static GameObject Avatar(string name, bool attacker)
    {
        // Avatars are prefabs tagged Player with a 1 by 2 by 1 collider; only attacker avatars
        // also get CrowdAgentNonBT.
        GameObject avatar = Engine.Prefab(name, typeof(Player), typeof(NavMeshAgent), typeof(Animator), typeof(Collider));
        avatar.tag = "Player";
        avatar.GetComponent<Collider>().size = new Vector3(1, 2, 1);
        avatar.GetComponent<Player>().isAIControlled = true;
        if (attacker) avatar.AddComponent<CrowdAgentNonBT>();
        return avatar;
    }

    /// <summary>How many kinds of commuter the crowd's spawner holds, as its array is sized.</summary>
    public const int CrowdTypes = 14;
    /// <summary>
    /// Distance along x between trains: train t stands at x = (t - 1) * 14, so 0, 14 and 28 for
    /// three trains.
    /// </summary>
    public const float PlatformSpacing = 14f;

    /// <summary>
    /// An empty object at the given position, returned as its transform.
    /// </summary>
    static Transform Point(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        return go.transform;
    }

    /// <summary>
    /// Every object made here has a Collider, put ahead of any other components asked for; its size
    /// is set once the object exists.
    /// </summary>
    static GameObject At(string name, Vector3 position, Vector3 size, params Type[] components)
    {
        var go = new GameObject(name, components.Prepend(typeof(Collider)).ToArray());
        go.transform.position = position;
        go.GetComponent<Collider>().size = size;
        return go;
    }

    /// <summary>
    /// The crowd's spawner, the ticket line and the trains. A wander point stands in each node;
    /// the line runs west from its start, along the nodes' southern edge, to its head by the
    /// booths; the three platforms lie south of them, each beside its train's doors.
    /// </summary>
    static void StationLife(GameObject eventManager)
    {
        var spawner = new GameObject("CrowdSpawner").AddComponent<CrowdSpawner>();
        spawner.eventManager = eventManager;
        GameObject ragdoll = Engine.Prefab("Ragdoll", typeof(MeshRenderer));
        // Fills crowdPrefabs at indexes 0 to 13, so the spawner's array needs at least CrowdTypes
        // slots; every commuter shares the one ragdoll prefab.
        for (int i = 0; i < CrowdTypes; i++)
        {
            GameObject commuter = Engine.Prefab("Commuter" + i, typeof(NavMeshAgent), typeof(Animator), typeof(Collider), typeof(CrowdAgentNonBT), typeof(AgentScript));
            commuter.tag = "crowdagent";
            commuter.GetComponent<Collider>().size = new Vector3(1, 2, 1);
            commuter.GetComponent<CrowdAgentNonBT>().ragver = ragdoll;
            spawner.crowdPrefabs[i] = commuter;
        }
        // One wander point per node, node 0 included, 2 east and 2 north of the node's centre.
        spawner.wanderPoints = Enumerable.Range(0, Names.NODES.Length)
            .Select(i => Point("Wander" + i, NodePosition(i) + new Vector3(2, 0, 2)).gameObject).ToArray();

        // The line manager stands 2 east of the line's first place, and the spawner takes its
        // transform as the start of the line.
        GameObject lineManager = At("LineManager", new Vector3(41.5f, 0, -3), new Vector3(2, 4, 2));
        LineManager line = lineManager.AddComponent<LineManager>();
        spawner.lineStart = lineManager.transform;
        // Places step 0.5 west, from x = 24 + 31 * 0.5 = 39.5 for place 1 to x = 24 for place 32,
        // the head and the only place with LineHead.
        for (int n = 1; n <= 32; n++)
        {
            GameObject place = At(n.ToString(), new Vector3(24 + (32 - n) * 0.5f, 0, -3), new Vector3(0.5f, 4, 0.5f));
            if (n == 32) place.AddComponent<LineHead>();
        }
        // Booths stand at x 21, 24 and 27, south of the line at z -7, numbered 0 to 2.
        string[] booths = { "TicketBoothOne", "TicketBoothTwo", "TicketBoothThree" };
        for (int i = 0; i < booths.Length; i++)
            At(booths[i], new Vector3(21 + 3 * i, 0, -7), new Vector3(2, 4, 2), typeof(TicketBooth)).GetComponent<TicketBooth>().boothNumber = i;

        var doors = new GameObject[GameEvents.MAX_TRAINS][];
        line.platform = new GameObject[GameEvents.MAX_TRAINS];
        // Trains are numbered from 1 in names and animation events, but stored from index 0 in
        // doors and line.platform.
        for (int t = 1; t <= GameEvents.MAX_TRAINS; t++)
        {
            float x = (t - 1) * PlatformSpacing;
            GameObject train = new GameObject("Train" + t, typeof(Animator), typeof(TrainScript));
            train.transform.position = new Vector3(x, 0, -9);
            train.GetComponent<Animator>().clip = TrainRun(t);
            // Door A is 2 west and door B 2 east of the train's x, at z -10; each door's left and
            // right panels become children at its origin, since SetParent with false keeps their
            // zero local position.
            doors[t - 1] = new[] { -2f, 2f }.Select(dx =>
            {
                doorScript door = At("Train" + t + "Door" + (dx < 0 ? "A" : "B"), new Vector3(x + dx, 0, -10), new Vector3(3, 4, 3), typeof(doorScript)).GetComponent<doorScript>();
                door.doorl = new GameObject("DoorL", typeof(Animator));
                door.doorr = new GameObject("DoorR", typeof(Animator));
                door.doorl.transform.SetParent(door.transform, false);
                door.doorr.transform.SetParent(door.transform, false);
                return door.gameObject;
            }).ToArray();
            // Platform at z -14; its script gets the train, both doors and three wait points 2
            // apart at z -15, all three named "Wait" plus the train's number.
            GameObject platform = At("Platform" + t, new Vector3(x, 0, -14), new Vector3(6, 4, 4));
            StationCrowdManagerScript boarding = platform.AddComponent<StationCrowdManagerScript>();
            boarding.train = train;
            boarding.traindoors = doors[t - 1].Select(d => d.transform).ToArray();
            boarding.waitpoints = new[] { -2f, 0f, 2f }.Select(dx => Point("Wait" + t, new Vector3(x + dx, 0, -15))).ToArray();
            line.platform[t - 1] = platform;
        }
        // The spawner takes train 1 and its platform directly and the doors of trains 1 to 3 by
        // index, so GameEvents.MAX_TRAINS must be at least 3 or doors[1] or doors[2] throws.
        spawner.train1 = line.platform[0].GetComponent<StationCrowdManagerScript>().train;
        spawner.trainPoint = line.platform[0];
        spawner.train1Doors = doors[0];
        spawner.train2Doors = doors[1];
        spawner.train3Doors = doors[2];
    }

    /// <summary>
    /// What Unity's animation of a train does: from the start of its line to the platform, where
    /// it stands (isAtStation), then on to the end of its line, calling TrainScript as it goes.
    /// </summary>
    static AnimationClip TrainRun(int train)
    {
        // A 10-second run: trainIsInitialized at 0.5 s, holdAtStation at 4 s and atEndOfLine at 8
        // s, each passed the train's number, with isAtStation animated from 4 to 5 s.
        var clip = new AnimationClip { length = 10f };
        foreach (var (time, call) in new[] { (0.5f, "trainIsInitialized"), (4f, "holdAtStation"), (8f, "atEndOfLine") })
            clip.AddEvent(new AnimationEvent { time = time, functionName = call, intParameter = train });
        clip.curves.Add(new AnimationCurve { type = typeof(TrainScript), field = "isAtStation", from = 4f, to = 5f });
        return clip;
    }
}
