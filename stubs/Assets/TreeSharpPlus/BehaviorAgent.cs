// Stand-in for the TreeSharpPlus behaviour agent and manager: an agent ticks its root once a frame
// while started; the manager is a scene object that updates every registered agent.
using System.Collections.Generic;
using TreeSharpPlus;
using UnityEngine;

public class BehaviorAgent : IBehaviorUpdate
{
    readonly Node root;
    public BehaviorStatus Status { get; private set; } = BehaviorStatus.Idle;

    public BehaviorAgent(Node root) { this.root = root; }

    public void StartBehavior() { Status = BehaviorStatus.Running; }

    public void StopBehavior()
    {
        root.Stop();
        Status = BehaviorStatus.Idle;
    }

    public RunStatus BehaviorUpdate(float deltaTime)
    {
        if (Status != BehaviorStatus.Running) return RunStatus.Running;
        RunStatus result = root.Tick();
        if (result != RunStatus.Running) Status = BehaviorStatus.Idle;
        return result;
    }
}

public class BehaviorManager : MonoBehaviour
{
    static BehaviorManager instance;
    readonly List<IBehaviorUpdate> agents = new List<IBehaviorUpdate>();

    public static BehaviorManager Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("BehaviorManager").AddComponent<BehaviorManager>();
            return instance;
        }
    }

    public void Register(IBehaviorUpdate agent) => agents.Add(agent);

    public void Deregister(IBehaviorUpdate agent) => agents.Remove(agent);

    /// <summary>An agent whose tree throws is logged and dropped, so a removed character stops ticking.</summary>
    void Update()
    {
        foreach (IBehaviorUpdate agent in agents.ToArray())
        {
            try { agent.BehaviorUpdate(Time.deltaTime); }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                agents.Remove(agent);
            }
        }
    }
}
