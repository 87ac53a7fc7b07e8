/*
 * Tests single station scripts on bare GameObjects in an engine that is reset before and after
 * each test. Each frame is stepped at 0.05 s. At creates a named object at a position with the
 * given components. Walker builds a tagged crowd agent whose goal is its own transform. Keys,
 * mouse buttons and axes are set through Input before frames are stepped, so the scripts read them
 * on their next update.
 */
using myNameSpace;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

/// <summary>Rooms, the old spawners and line places, cameras and effects, in the stand-in engine's frames.</summary>
public class StationScriptTests : System.IDisposable
{
    public StationScriptTests() => Engine.Reset();
    public void Dispose() => Engine.Reset();

    /// <summary>
    /// Each frame is 0.05 s, so Frames(20) is one second of game time.
    /// </summary>
    static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(0.05f); }

    static GameObject At(string name, Vector3 at, params System.Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.position = at;
        return go;
    }

    [Fact]
    public void RoomCountsTheUntaggedCollidersThatComeAndGo()
    {
        // The room's collider is a 4×4×4 box at the origin. Both the person at x=1 and the guard
        // at x=-1 are inside it, but only the untagged person is counted.
        GameObject roomObject = At("Room", Vector3.zero, typeof(Collider));
        roomObject.GetComponent<Collider>().size = new Vector3(4, 4, 4);
        RoomInfo room = roomObject.AddComponent<RoomInfo>();
        GameObject person = At("Person", new Vector3(1, 0, 0), typeof(Collider));
        At("Guard", new Vector3(-1, 0, 0), typeof(Collider)).tag = "guard";
        Frames(2);
        Assert.Equal(1, room.roomPopulation);
        // At x=10 the person is outside the box, and one frame later the count drops to 0.
        person.transform.position = new Vector3(10, 0, 0);
        Frames(1);
        Assert.Equal(0, room.roomPopulation);
    }

    [Fact]
    public void OldSpawnerMirrorsTheTrainsAndClaimsChairs()
    {
        new GameObject("Chair1").tag = "chair";
        new GameObject("Chair2").tag = "chair";
        var spawner = new GameObject("Spawner").AddComponent<SpawnerScriptNonBT>();
        TrainScript[] trains = { new GameObject("T1").AddComponent<TrainScript>(), new GameObject("T2").AddComponent<TrainScript>(), new GameObject("T3").AddComponent<TrainScript>() };
        spawner.train1 = trains[0].gameObject; spawner.train2 = trains[1].gameObject; spawner.train3 = trains[2].gameObject;
        spawner.gameInfo = new GameObject("Info").AddComponent<InfoScript>().gameObject;
        GameObject agent = Engine.Prefab("Agent", typeof(NavMeshAgent), typeof(CrowdAgentNonBT));
        agent.GetComponent<CrowdAgentNonBT>().goal = new GameObject("Goal").transform;
        spawner.agentPrefab = agent;
        spawner.wanderpoints = new[] { At("W0", new Vector3(5, 0, 0)), At("W1", new Vector3(6, 0, 0)) };
        spawner.train1doors = spawner.train2doors = spawner.train3doors = new[] { At("Door0", new Vector3(0, 0, 9)), At("Door1", new Vector3(1, 0, 9)) };
        spawner.crowdDesiredSize = 1;
        Frames(1);
        // Only the second train arrives, and after three frames the spawner reports train 2 in the
        // station and train 1 not.
        trains[1].isAtStation = true;
        Frames(3);
        Assert.True(spawner.train2InStation);
        Assert.False(spawner.train1InStation);
        // The stepped frames leave both chairs free. Only the explicit OldFixedUpdate call claims
        // the first chair and spawns one agent, which reaches the desired crowd size of 1.
        Assert.Equal(new[] { false, false }, spawner.chairocc);
        spawner.OldFixedUpdate();
        Assert.Equal(new[] { true, false }, spawner.chairocc);
        Assert.Equal(1, spawner.crowdActualSize);
        Assert.NotNull(GameObject.Find("Agent(Clone)"));
    }

    [Fact]
    public void LineSpawnerMakesALineBoundAgentOnSpace()
    {
        var spawner = At("LineSpawner", new Vector3(2, 0, 2)).AddComponent<CrowdLineSpawner>();
        spawner.lineGoals = At("LineGoals", new Vector3(9, 0, 9));
        spawner.crowdPrefab = Engine.Prefab("Boy", typeof(NavMeshAgent), typeof(CrowdAgentNonBT));
        Frames(1);
        // On Space the spawner places one line-bound agent at its own position, (2,0,2), with
        // lineGoals as its goal.
        Input.PressKey(KeyCode.Space);
        Frames(1);
        CrowdAgentNonBT boy = GameObject.Find("Boy(Clone)").GetComponent<CrowdAgentNonBT>();
        Assert.True(boy.goingToLine);
        Assert.Same(spawner.lineGoals.transform, boy.goal);
        Assert.Equal(new Vector3(2, 0, 2), boy.transform.position);
    }

    static CrowdAgentNonBT Walker(Vector3 at)
    {
        GameObject go = At("Walker", at, typeof(NavMeshAgent), typeof(Collider));
        go.tag = "crowdagent";
        var agent = go.AddComponent<CrowdAgentNonBT>();
        agent.goal = go.transform;
        return agent;
    }

    [Fact]
    public void LinePlacesPassTheAgentOnAndToAFreeTicketPlace()
    {
        GameObject ticket = At("Ticket1", new Vector3(0, 0, 10), typeof(Collider));
        ticket.AddComponent<LineUp>().taken = false;
        // Line places are named "33" and "34"; "34" is the end of the line and knows the free
        // ticket place.
        LineUp first = At("33", new Vector3(0, 0, 0), typeof(Collider)).AddComponent<LineUp>();
        LineUp end = At("34", new Vector3(0, 0, 4), typeof(Collider)).AddComponent<LineUp>();
        end.end = true;
        end.tickets = new[] { ticket };
        At("GettingTicket", new Vector3(0, 0, 8)).AddComponent<LineUp>();
        CrowdAgentNonBT walker = Walker(Vector3.zero);
        Frames(2);
        // The walker starts on place "33", which points on to "34" and sends the walker there.
        Assert.Same(end.gameObject, first.next);
        Assert.Same(walker, first.guy);
        Assert.Equal(end.transform.position, walker.agent.destination);
        // The loop allows up to 200 frames (10 s) for the walker to reach the line's end and start
        // waiting for a ticket.
        for (int i = 0; i < 200 && !walker.waitingTicket; i++) Engine.Step(0.05f);
        Assert.True(ticket.GetComponent<LineUp>().taken);
        Assert.Equal(ticket.transform.position, walker.agent.destination);
        // Once the walker moves on, the ticket place is marked taken and the first line place is
        // free again.
        Assert.False(first.taken);
    }

    [Fact]
    public void TicketPlaceFollowsTheAgentInIt()
    {
        Ticket place = At("Ticket", Vector3.zero, typeof(Collider)).AddComponent<Ticket>();
        CrowdAgentNonBT walker = Walker(Vector3.zero);
        Frames(2);
        Assert.True(place.taken);
        Assert.Same(walker, place.guy);
        // Moving the walker 5 units away empties the place: taken is false and guy is null.
        walker.transform.position = new Vector3(5, 0, 0);
        Frames(1);
        Assert.False(place.taken);
        Assert.Null(place.guy);
    }

    [Fact]
    public void OrbitGlidesPausedToANewTargetAndOrbitsOnARightDrag()
    {
        Transform a = At("A", Vector3.zero).transform, b = At("B", new Vector3(10, 0, 0)).transform;
        Orbit orbit = new GameObject("Camera").AddComponent<Orbit>();
        orbit.player = a;
        // With dist -5 the camera sits 4 above and 5 behind its target: (0,4,-5) for A at the
        // origin.
        orbit.dist = -5;
        Frames(1);
        Assert.Equal(new Vector3(0, 4, -5), orbit.transform.position);
        orbit.player = b;
        Frames(2);
        // Switching targets sets timeScale to 0 while the camera glides. The loop allows up to 60
        // frames (3 s) for time to resume.
        Assert.Equal(0f, Time.timeScale);
        for (int i = 0; i < 60 && Time.timeScale == 0; i++) Engine.Step(0.05f);
        Assert.Equal(1f, Time.timeScale);
        Frames(1);
        // After the glide the camera keeps the same offset from B at (10,0,0).
        Assert.Equal(new Vector3(10, 4, -5), orbit.transform.position);
        Input.HoldMouseButton(1, true);
        // An axis of 90/turnSpeed turns the camera 90° in one frame. The offset (0,0,-5) around B
        // becomes (-5,0,0), which puts the camera at (5,4,0).
        Input.SetAxis("Mouse X", 90f / orbit.turnSpeed);
        Frames(1);
        Assert.True(Vector3.Distance(new Vector3(5, 4, 0), orbit.transform.position) < 0.01f);
    }

    [Fact]
    public void FreeCameraFliesOnF()
    {
        CameraControllerA cam = new GameObject("Cam").AddComponent<CameraControllerA>();
        Frames(1);
        Input.HoldKey(KeyCode.W, true);
        Frames(1);
        // While W is held but flying is off, the camera does not move.
        Assert.Equal(Vector3.zero, cam.transform.position);
        Input.PressKey(KeyCode.F);
        Frames(10);
        // The frame that takes F turns flying on; each of the nine after it moves a tenth.
        Assert.True(Vector3.Distance(new Vector3(0, 0, 0.9f), cam.transform.position) < 0.01f);
    }

    [Fact]
    public void MainCameraLinesIKAndRadar()
    {
        var info = new GameObject("LocalGameInfo").AddComponent<LocalGameInfo>();
        info.camPrefab = Engine.Prefab("MainCamera", typeof(Camera));
        // CreateMainCam returns an active instance of the camera prefab.
        GameObject cam = info.CreateMainCam();
        Assert.True(cam.activeInHierarchy);
        Assert.NotNull(cam.GetComponent<Camera>());

        GameObject lineObject = new GameObject("Line", typeof(LineRenderer));
        LinePosScript line = lineObject.AddComponent<LinePosScript>();
        line.startpos = At("Start", new Vector3(1, 0, 0)).transform;
        line.endpos = At("End", new Vector3(0, 0, 7)).transform;
        GameObject sniper = At("Sniper", Vector3.zero, typeof(Animator));
        MySniperIK ik = sniper.AddComponent<MySniperIK>();
        ik.reportGuy = true;
        ik.lookObj = At("Look", new Vector3(1, 0, 0)).transform;
        ik.rightHandObj = At("Hand", Vector3.zero).transform;
        var movie = new MovieTexture();
        GameObject screen = new GameObject("Radar", typeof(RawImage));
        screen.GetComponent<RawImage>().texture = movie;
        screen.AddComponent<Radar>();
        Frames(11);
        // The line renderer's second point follows endpos, at (0,0,7).
        Assert.Equal(new Vector3(0, 0, 7), lineObject.GetComponent<LineRenderer>().GetPosition(1));
        Animator anim = sniper.GetComponent<Animator>();
        // One IK pass a frame, from the frame it starts: 0.001 each near the look target.
        Assert.Equal(0.011f, anim.GetIKPositionWeight(AvatarIKGoal.RightHand), 4);
        // The look-at weight is a third of the hand's IK weight.
        Assert.Equal(0.011f / 3, anim.lookAtWeight, 4);
        ik.lookObj.position = new Vector3(5, 0, 0);
        // Once the look target is 5 units away, five frames bring the hand weight from 0.011 down
        // to 0.006, which is 0.001 less each frame.
        Frames(5);
        Assert.Equal(0.006f, anim.GetIKPositionWeight(AvatarIKGoal.RightHand), 4);

        // E toggles the radar's movie: the first press plays it and the second stops it.
        Input.PressKey(KeyCode.E);
        Frames(1);
        Assert.True(movie.isPlaying);
        Input.PressKey(KeyCode.E);
        Frames(1);
        Assert.False(movie.isPlaying);
    }
}
