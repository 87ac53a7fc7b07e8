/*
 * Keeps both door animators open for 3 seconds after a crowd agent enters the trigger, then closes
 * them. closeTime counts seconds since the last entry, and OnTriggerEnter resets it to zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class doorScript : MonoBehaviour{
	public GameObject doorl;
	public Animator doorlanim;
	public GameObject doorr;
	public Animator doorranim;
	public float closeTime;
	// Use this for initialization
	void Start () {

		doorlanim = doorl.GetComponent<Animator>();
		doorranim = doorr.GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		this.closeTime += Time.deltaTime;
		if(this.closeTime > 3.0f) 
		{
			doorlanim.SetBool("shouldBeOpen", false);
			doorranim.SetBool("shouldBeOpen", false);
		}
		else
		{
			doorlanim.SetBool("shouldBeOpen", true);
			doorranim.SetBool("shouldBeOpen", true);
		}
	}
	void OnTriggerEnter(Collider other){
	if(other.gameObject.CompareTag("crowdagent"))
	{
		this.closeTime = 0.0f;
	}
		
	}
}
