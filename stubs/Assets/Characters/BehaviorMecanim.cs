// Stand-in for the character-control asset that the behaviour trees call: walking through the
// object's NavMeshAgent and gestures through its Animator, written from the trees' calls.
using TreeSharpPlus;
using UnityEngine;
using UnityEngine.AI;

public class BehaviorMecanim : MonoBehaviour
{
    NavMeshAgent Agent => GetComponent<NavMeshAgent>();

    /// <summary>Running until arrived.</summary>
    public Node Node_GoTo(Val<Vector3> target) => Node_GoToUpToRadius(target, Val.V(() => 0f));

    /// <summary>Running until within the radius, at the walking speed of the steering controller.</summary>
    public Node Node_GoToUpToRadius(Val<Vector3> target, Val<float> radius) => new LeafInvoke(() =>
    {
        NavMeshAgent agent = Agent;
        UnitySteeringController steering = GetComponent<UnitySteeringController>();
        if (steering != null) agent.speed = steering.maxSpeed;
        Vector3 goal = target.Value;
        if (Vector3.Distance(transform.position, goal) <= Mathf.Max(radius.Value, agent.stoppingDistance + 0.05f))
        {
            agent.ResetPath();
            return RunStatus.Success;
        }
        agent.isStopped = false;
        agent.destination = goal;
        return RunStatus.Running;
    });

    public Node ST_TurnToFace(Val<Vector3> target) => new LeafInvoke(() =>
    {
        Vector3 to = target.Value - transform.position;
        transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z));
        return RunStatus.Success;
    });

    public Node ST_PlayHandGesture(Val<string> gesture, Val<long> milliseconds) => Gesture(gesture, milliseconds);
    public Node ST_PlayBodyGesture(Val<string> gesture, Val<long> milliseconds) => Gesture(gesture, milliseconds);

    /// <summary>The gesture's Animator flag is on for the given milliseconds.</summary>
    Node Gesture(Val<string> gesture, Val<long> milliseconds) => new Sequence(
        new LeafInvoke(() => GetComponent<Animator>().SetBool(gesture.Value, true)),
        new LeafWait(milliseconds),
        new LeafInvoke(() => GetComponent<Animator>().SetBool(gesture.Value, false)));
}

public class CharacterMecanim : MonoBehaviour
{
    public RunStatus SitDown()
    {
        GetComponent<Animator>().SetBool("Sitting", true);
        return RunStatus.Success;
    }

    public RunStatus StandUp()
    {
        GetComponent<Animator>().SetBool("Sitting", false);
        return RunStatus.Success;
    }
}

public class UnitySteeringController : MonoBehaviour
{
    /// <summary>The walking speed.</summary>
    public float maxSpeed = 2.5f;
}
