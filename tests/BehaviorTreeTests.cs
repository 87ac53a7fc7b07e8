/*
 * Runs the behaviour-tree agents frame by frame on objects built in code. Each test makes
 * characters with navigation, animator and steering components and attaches one tree with its
 * fields set. It then steps Engine in tenth-second frames until an outcome can be seen. The shared
 * InfoScript on "GameInfo" carries the story arc, and tests change currArc mid-run to switch the
 * tree into fleeing, chasing or dying. Engine.Reset runs in both the constructor and Dispose, so
 * no scene object outlives a test.
 */
using System.Linq;
using myNameSpace;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>The behaviour-tree agents on objects made as a scene would hold them, in the stand-in engine's frames.</summary>
public class BehaviorTreeTests : System.IDisposable
{
    /// <summary>
    /// Every tree gets this object as gameInfo; tests write currArc on it to steer the trees.
    /// </summary>
    readonly InfoScript info;

    public BehaviorTreeTests()
    {
        Engine.Reset();
        info = new GameObject("GameInfo").AddComponent<InfoScript>();
    }

    public void Dispose() => Engine.Reset();

    static GameObject Character(string name, Vector3 at)
    {
        var go = new GameObject(name, typeof(NavMeshAgent), typeof(Animator), typeof(BehaviorMecanim), typeof(CharacterMecanim), typeof(UnitySteeringController));
        go.transform.position = at;
        return go;
    }

    static Transform Point(string name, Vector3 at, string tag = "Untagged")
    {
        // Flee targets are found by the "wanderpoint" tag, so plain points keep "Untagged".
        var go = new GameObject(name) { tag = tag };
        go.transform.position = at;
        return go.transform;
    }

    /// <summary>Frames of a tenth of a second until done, at most the seconds given.</summary>
    static bool Run(System.Func<bool> done, float seconds = 60f)
    {
        // done is checked before each frame, so a 60-second limit allows about 600 frames. The
        // final call reports false on timeout.
        for (float t = 0; t < seconds && !done(); t += 0.1f) Engine.Step(0.1f);
        return done();
    }

    CrowdAgentBehaviorTree CrowdTree(GameObject agent, Vector3 wander)
    {
        var tree = agent.AddComponent<CrowdAgentBehaviorTree>();
        tree.crowdAgent = agent;
        tree.gameInfo = info.gameObject;
        tree.wander = Point("Wander", wander);
        return tree;
    }

    [Fact]
    public void CrowdAgentWalksToItsTargetAndLeaves()
    {
        GameObject agent = Character("Agent", Vector3.zero);
        CrowdAgentBehaviorTree tree = CrowdTree(agent, new Vector3(10, 0, 0));
        // One frame runs first so the tree can start before motion is awaited.
        Engine.Step(0.1f);
        Assert.True(Run(() => agent.GetComponent<NavMeshAgent>().velocity.magnitude > 0));
        Vector3 last = Vector3.zero;
        // The Unity-style null test turns true once the agent is destroyed, so last keeps its
        // final position.
        Assert.True(Run(() => { if (agent) last = agent.transform.position; return agent == null; }));
        // The agent leaves within 2.1 units of its wander point.
        Assert.True(Vector3.Distance(last, new Vector3(10, 0, 0)) <= 2.1f);
    }

    [Fact]
    public void CrowdAgentSitsOnItsChairFirst()
    {
        GameObject agent = Character("Agent", Vector3.zero);
        CrowdAgentBehaviorTree tree = CrowdTree(agent, new Vector3(10, 0, 0));
        tree.chair = Point("Chair", new Vector3(0, 0, 4));
        Animator anim = agent.GetComponent<Animator>();
        // The agent must sit first, end up within 0.1 of the chair, stand again within 11 seconds,
        // and only then leave.
        Assert.True(Run(() => anim.GetBool("Sitting")));
        Assert.True(Vector3.Distance(agent.transform.position, tree.chair.position) < 0.1f);
        Assert.True(Run(() => !anim.GetBool("Sitting"), 11f));
        Assert.True(Run(() => agent == null));
    }

    [Fact]
    public void CrowdAgentFleesToTheNearestExit()
    {
        // Two tagged exits, 30 and 8 units from the start. The agent must pick the nearer one, not
        // its wander point at x = 40.
        Point("FarExit", new Vector3(-30, 0, 0), "wanderpoint");
        Transform exit = Point("NearExit", new Vector3(0, 0, -8), "wanderpoint");
        GameObject agent = Character("Agent", Vector3.zero);
        CrowdTree(agent, new Vector3(40, 0, 0));
        // The wait only lets the agent get moving before the arc changes; its result is not
        // asserted.
        Run(() => agent.transform.position.x > 2);
        info.currArc = StoryArcs.CROWDFLEE;
        // Speed 6.6 is taken as the sign that the flee branch has begun.
        Assert.True(Run(() => agent.GetComponent<NavMeshAgent>().speed == 6.6f));
        Vector3 last = Vector3.zero;
        Assert.True(Run(() => { if (agent) last = agent.transform.position; return agent == null; }));
        Assert.True(Vector3.Distance(last, exit.position) <= 2.1f);
    }

    static RoomInfo Room(string name, Vector3 at, int people)
    {
        // Rooms are found by the "room" tag. Each person is a collider object at the room's
        // centre, inside its 4-unit box, so the counts here are 1, 3 and 0.
        var room = new GameObject(name, typeof(Collider)) { tag = "room" };
        room.transform.position = at;
        room.GetComponent<Collider>().size = new Vector3(4, 4, 4);
        var info = room.AddComponent<RoomInfo>();
        for (int i = 0; i < people; i++) new GameObject("Person", typeof(Collider)).transform.position = at;
        return info;
    }

    [Fact]
    public void AttackerGoesToTheFullerRoomAndDropsItsBomb()
    {
        // The attacker starts nearest to Near, 5 units away. From there it must choose Full (3
        // people) over Empty (0).
        RoomInfo near = Room("Near", new Vector3(5, 0, 0), 1), full = Room("Full", new Vector3(20, 0, 0), 3), empty = Room("Empty", new Vector3(-20, 0, 0), 0);
        near.adjacent = new[] { empty.gameObject, full.gameObject };
        full.adjacent = new[] { near.gameObject };
        GameObject bomb = Engine.Prefab("Bomb");
        // The prefab stays inactive, so only the dropped copy, "Bomb(Clone)", can be found by
        // name.
        bomb.SetActive(false);
        GameObject attacker = Character("Attacker", Vector3.zero);
        var tree = attacker.AddComponent<AttackerAIBehaviorTree>();
        tree.attackAgent = attacker;
        tree.gameInfo = info.gameObject;
        tree.bombAsset = bomb;
        Engine.Step(0.1f);
        Assert.Same(near.gameObject, tree.currRoom);
        Assert.True(Run(() => GameObject.Find("Bomb(Clone)") != null));
        Assert.Equal(3, full.roomPopulation);
        Assert.Same(full.gameObject, tree.currRoom);
        // The bomb lies one unit above the chosen room's centre.
        Assert.True(Vector3.Distance(GameObject.Find("Bomb(Clone)").transform.position, full.transform.position + Vector3.up) < 0.1f);
    }

    [Fact]
    public void SniperAimsShootsAndKillsThePlayer()
    {
        var player = new GameObject("Player", typeof(Collider)) { tag = "player" };
        player.transform.position = new Vector3(0, 0, 15);
        GameObject sniper = Character("Sniper", Vector3.zero);
        sniper.AddComponent<AudioSource>();
        var tree = sniper.AddComponent<SniperBehaviorTree>();
        tree.sniper = sniper;
        tree.player = player;
        tree.gameInfo = info.gameObject;
        tree.shotSound = new AudioClip();
        // Under PATROL the sniper must not aim during a second of frames.
        info.currArc = StoryArcs.PATROL;
        Run(() => false, 1f);
        Animator anim = sniper.GetComponent<Animator>();
        Assert.False(anim.GetBool("PISTOLAIM"));

        player.transform.position = new Vector3(15, 0, 0);
        info.currArc = StoryArcs.CHASE;
        // Switching to CHASE with the player at +x makes the sniper aim and turn to face +x.
        Assert.True(Run(() => anim.GetBool("PISTOLAIM"), 1f));
        Assert.True(Vector3.Distance(sniper.transform.forward, Vector3.right) < 0.01f);
        // Exactly one LineRenderer exists in the scene, taken as the shot's line.
        LineRenderer line = Engine.SceneObjects().Select(g => g.GetComponent<LineRenderer>()).Single(l => l != null);
        Assert.True(Run(() => line.gameObject.activeSelf, 2f));
        // The shot ends the game, hides the line again and plays the clip exactly once.
        Assert.True(Run(() => info.currArc == StoryArcs.PLAYERDEAD, 1f));
        Assert.False(line.gameObject.activeSelf);
        Assert.Same(tree.shotSound, sniper.GetComponent<AudioSource>().played.Single());

        player.transform.position = new Vector3(0, 0, -15);
        // The sniper keeps turning toward the player after the kill.
        Assert.True(Run(() => Vector3.Distance(sniper.transform.forward, -Vector3.forward) < 0.01f, 2f));
    }

    [Fact]
    public void PlayerWalksToARightClickAndDies()
    {
        var floor = new GameObject("Floor", typeof(Collider));
        floor.transform.position = new Vector3(3, 0, 4);
        floor.GetComponent<Collider>().size = new Vector3(2, 0.2f, 2);
        var cam = new GameObject("Camera", typeof(Camera));
        cam.transform.position = new Vector3(0, 10, 0);
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        GameObject player = Character("Player", Vector3.zero);
        var tree = player.AddComponent<PlayerBehaviorTree>();
        tree.player = player;
        tree.gameInfo = info.gameObject;
        tree.thecamera = cam.GetComponent<Camera>();
        Engine.Step(0.1f);

        // The camera is 10 units above a floor whose top is at 0.1, so the distance is 9.9. With
        // (512, 384) as the centre and 384 pixels spanning tan 30°, the point (3, 4) maps to about
        // (713.6, 652.7).
        float t = (float)System.Math.Tan(30 * Mathf.Deg2Rad);
        Input.mousePosition = new Vector3(512 + 3 / 9.9f / t * 384, 384 + 4 / 9.9f / t * 384, 0);
        // Button 1 is the right click the player follows.
        Input.ClickMouse(1);
        Engine.Step(0.1f);
        // The ray hits the top of the floor's collider, at y = 0.1.
        Assert.True(Vector3.Distance(tree.click, new Vector3(3, 0.1f, 4)) < 0.05f);
        Assert.True(Run(() => Vector3.Distance(player.transform.position, tree.click) < 0.06f));

        info.currArc = StoryArcs.PLAYERDEAD;
        Assert.True(Run(() => player.GetComponent<Animator>().GetBool("DYING"), 1f));
        // After dying starts, the player object is deactivated within 80 seconds.
        Assert.True(Run(() => !player.activeSelf, 80f));
    }
}
