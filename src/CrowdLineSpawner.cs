/*
 * Spawns a crowd agent at this object's position each time Space is pressed and sends it toward
 * the line start, which Start reads from lineGoals.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CrowdLineSpawner : NetworkBehaviour {

	public GameObject crowdPrefab;
	public GameObject lineGoals;
	public Transform lineStart;
    //Start is called before the first frame update
    public void Start () 
	{
		lineStart = lineGoals.GetComponent<Transform>();
	}

	void Update () 
	{
		 if(Input.GetKeyDown(KeyCode.Space))
        {
            print("Key hit");
            CreateBoy();
        }
	}
	
	void CreateBoy()
	{
		GameObject boy=Instantiate(crowdPrefab,transform.position,Quaternion.identity);
		// These fields are set before the new agent's own Start runs, and that Start reads goal to
		// pick its first destination.
		boy.GetComponent<CrowdAgentNonBT>().goingToLine=true;
		boy.GetComponent<CrowdAgentNonBT>().goal=lineStart;

	}
}
