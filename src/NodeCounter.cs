/*
 * Counts the crowd agents standing inside a node's trigger volume and shows the total on a UI
 * label. Start stamps the node's index onto each NodeScript beneath it, and InitPlayer rebuilds
 * those scripts' adjacency lists from the nodes in adj, using the viewpoint tag chosen by the
 * player's side. Trigger callbacks keep the agents list and each agent's currentLocation in step,
 * and record the node a player stands in. Every frame, a node that is not a child adds its
 * children's counts to its own before writing the label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class NodeCounter : MonoBehaviour {

    public int index;
    public List<GameObject> agents;
    public Text text;
    public bool isChild;
    public List<NodeCounter> children;
    public int totalnum;
    public List<GameObject> adj;
    public bool attacker;
    public float probability;

    private void Start() {
        
        agents = new List<GameObject>();
        // GetComponentsInChildren also returns this object's own Transform, so a NodeScript on the
        // node itself gets the index too.
        Transform[] all = GetComponentsInChildren<Transform>();
        foreach (Transform thing in all) {
            NodeScript sp = thing.GetComponent<NodeScript>();
            if(sp != null) {
                sp.num = index;
            }
        }

    }

    public void InitPlayer(Player player) {
        Transform[] all = GetComponentsInChildren<Transform>();
        foreach (Transform thing in all) {
            NodeScript sp = thing.GetComponent<NodeScript>();
            //Assign nodes to the adjacent nodes.
            if (sp != null) {
                string viewpoint;
                if (player.Attacker) {
                    viewpoint = "ViewpointAttacker";
                } else {
                    viewpoint = "ViewpointDefender";
                }
                // Every NodeScript is cleared, so scripts without the chosen tag are left with no
                // neighbours, and a repeat call replaces rather than appends.
                sp.adjacentNodes.Clear();
                if (thing.gameObject.tag.Equals(viewpoint)) {
                    foreach (GameObject obj in adj) {
                        Transform[] adjTransforms = obj.GetComponentsInChildren<Transform>();
                        foreach (Transform ts in adjTransforms) {
                            if (ts.gameObject.tag.Equals(viewpoint)) {
                                sp.adjacentNodes.Add(ts.gameObject);
                            }
                        }
                    }
                }
            }
        }
    }

    void OnTriggerStay(Collider other) {
        // OnTriggerStay fires each physics step, so the Contains check keeps an agent listed only
        // once.
        if (other.gameObject.tag == "crowdagent" && !agents.Contains(other.gameObject)){
            agents.Add(other.gameObject);

            agents[agents.Count-1].GetComponent<CrowdAgentNonBT>().currentLocation = this;
        }
        // An agent listed here that has left an overlapping node is placed here again.
        if (other.gameObject.tag == "crowdagent" && other.GetComponent<CrowdAgentNonBT>().currentLocation == null) {
            other.GetComponent<CrowdAgentNonBT>().currentLocation = this;
        }

        // Any Player updates its currentPositionNode, but only the local player moves the shared
        // AdjNodes.loc.
        if (other.gameObject.tag == "Player") {
            if (other.gameObject.GetComponent<Player>().LocalPlayer) {
                AdjNodes.loc = this;
            }

            other.gameObject.GetComponent<Player>().currentPositionNode = this;

            Debug.Log(other.gameObject.GetComponent<Player>().name + " is inside node " + gameObject.name);
        }
    }

    void Update()
    {
        // Example: 2 agents here and children holding 3 and 1 gives 6; a child's own children are
        // not added.
        totalnum = agents.Count;
        if (!isChild)
        {
            for (int x = 0; x < children.Count; x++)
            {
                totalnum += children[x].agents.Count;
            }

            // An exception while setting the label is caught and ignored.
            try
            {
                if(text.text != null && gameObject != null)
                {
                    text.text = gameObject.name + ": " + totalnum;
                }
                
            }
            catch (Exception)
            {
            }

        }
    }

    void OnTriggerExit (Collider other)
    {
        if (other.gameObject.tag == "crowdagent"){
            agents.Remove(other.gameObject);
            other.GetComponent<CrowdAgentNonBT>().currentLocation = null;
        }
    }
}
