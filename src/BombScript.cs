/*
 * Plays the attacker-win ending: every frame it checks TurnState, and once the winner is an
 * attacker it spawns the blast, halts crowd spawning and kills the bombed node's crowd.
 */
using UnityEngine;

public class BombScript : MonoBehaviour {
  public GameObject eventMan;
  public GameObject explosion;
  Vector3 dropLoc;

  public GameObject crowdSpawn;
  public int timer = 3;
  public int startTime;

  public bool isVisible;

  // Use this for initialization
  void Start () {
    startTime = TurnState.turn;
  }

  public void makeBombInvisible(){
    gameObject.GetComponent<Renderer>().enabled = false;
  }

  // Update is called once per frame
  void Update () {
    explode();
  }

  void explode(){
    if(TurnState.winner !=null && TurnState.winner.Attacker){ //if attacker wins
      dropLoc = transform.position;
      Instantiate(explosion,dropLoc, Quaternion.identity);
      crowdSpawn.GetComponent<CrowdSpawner>().gameOver = true;
      // Destroy is deferred to frame end, so peopleDrop below still runs.
      Destroy(gameObject);
      eventMan.GetComponent<GameEvents>().peopleDrop();
    }
  }
}
