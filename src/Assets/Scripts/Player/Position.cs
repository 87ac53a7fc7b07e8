/*
 * Static helpers find a node's attacker or defender child by index and pick random reachable
 * points near a node. NodeForIndex searches objects tagged Node for a matching NodeCounter index
 * and falls back to the object named Outside. LocationForNode returns that child's position.
 * RandomPointOnNode samples points inside the collider bounds of the node's parent. It keeps
 * sampling until the NavMeshAgent has a complete path to the point and the point lies outside the
 * TicketingArea collider on the x-z plane.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

namespace Assets.Scripts.Player {
  public class Position {

    // this gets the dfender or attacker child of of the node with the argument identifier
    // returns null if no matching child is found
    public static GameObject NodeForIndex(bool attacker, int nodeIndex) {      
      
      GameObject[] nodes = GameObject.FindGameObjectsWithTag ("Node");
      GameObject correctNode = GameObject.Find("Outside");
      
      Debug.Log("player birthplace: "+nodeIndex);
      for (int i = 0; i < nodes.Length; ++i) {
        // The first node with a matching index wins, and any later duplicates are ignored.
        if (nodes [i].GetComponent<NodeCounter>().index == nodeIndex) {
          correctNode = nodes[i];
          break;
        }
      }
      
      // find correct child (attacker or defender) in correct node
      string search = attacker ? "Atk" : "Df";

      // Returns the first child whose name contains the search text, so child order decides any
      // ties.
      foreach (Transform child in correctNode.transform) {
        if (child.name.Contains (search)) {
          return child.gameObject;
        }
      }
      return null;
    }
    
    public static Vector3 RandomPointOnNode(NavMeshAgent player, GameObject node) {

      Transform parent = node.transform.parent;

      Bounds parentBounds = parent.GetComponent<Collider>().bounds;
      Collider ticketBox = GameObject.Find ("TicketingArea").GetComponent <Collider>();
      Bounds boundary = ticketBox.bounds;

      Vector3 parentMax = parentBounds.max;
      Vector3 parentMin = parentBounds.min;

      // x and y are sampled from the bounds, and z is fixed to the node's own z.
      Vector3 point = new Vector3 (Random.Range(parentMin.x, parentMax.x), 
        Random.Range(parentMax.y, parentMin.y), node.transform.position.z);

      // Resamples until both checks pass, with no limit on attempts.
      while (!Position.PathAvailable (player, point) || isPointInsideTicketBox(point.x, point.z, boundary)) {
        point =  new Vector3 (Random.Range(parentMin.x, parentMax.x), Random.Range(parentMax.y, parentMin.y), node.transform.position.z);
      }

      return point;
      
    }

    
    public static Vector3 LocationForNode(bool attacker, int nodeIndex) {
      return NodeForIndex (attacker, nodeIndex).transform.position;
    }

    public static bool isPointInsideTicketBox(float xPoint, float zPoint, Bounds boundary) {
      // The comparisons are strict, so a point exactly on an edge counts as outside, and y is
      // ignored.
      if (xPoint > boundary.min.x) {
        if (xPoint < boundary.max.x) {
          if (zPoint > boundary.min.z) {
            if (zPoint < boundary.max.z) {
              return true;
            }
          }
        }
      }

      return false;
    }

    public static bool PathAvailable(NavMeshAgent player, Vector3 point) {
      UnityEngine.AI.NavMeshPath path = new UnityEngine.AI.NavMeshPath ();

      player.CalculatePath (point, path);

      // Partial or invalid paths count as unavailable.
      return (path.status==UnityEngine.AI.NavMeshPathStatus.PathComplete);
    }

  }
}
