using UnityEngine;
using UnityEngine.AI;

public class AgentScript : MonoBehaviour
{
    public int aindex = 0;

    public Vector3 target;
    public NavMeshAgent agent;
	private Animator anim;
	public float movespeed;
	public bool destChange = false;
    // Use this for initialization
	void Start () 
	{
		anim=GetComponent<Animator>();
        agent = GetComponent<NavMeshAgent>();

		//reset destChange
		destChange = false;
	}
	
	/// <summary>
	/// Drives the animator "vel" from NavMesh speed divided by 7. A train-bound agent with
	/// destChange set is shown standing once it is within 1.5 units.
	/// </summary>
	void speedSet()
	{
		//if this agent is going to the train station
		if (GetComponent<CrowdAgentNonBT>().goingTrain)
		{
            //if it is within a certain distance to train station
			if(destChange && agent.remainingDistance < 1.5f)
			{
                anim.SetFloat("vel", 0);
			}
			else
			{
				// Example: a speed of 3.5 gives vel 0.5.
				anim.SetFloat("vel",GetComponent<NavMeshAgent>().velocity.magnitude / 7);
			}
		}
		//if it is not going to train station
		else 
		{
			anim.SetFloat("vel",GetComponent<NavMeshAgent>().velocity.magnitude / 7);
		}
	}
	
	void Update()
	{
		 
        speedSet();
		
	}
    Vector2 smoothDeltaPos = Vector2.zero;
    Vector2 velocity = Vector2.zero;
    void OnAnimatorMove()
    {
    }
}
