/*
 * Chooses the next map node for the AI by weighting the node it currently sits under, and that
 * node's neighbours, by their population counts. getNextNode drives the process. sortNodes builds
 * and orders the candidates, zero-population nodes are dropped, and phiIndex and findK decide how
 * many top nodes get any weight. defAtt or defDef then turns that cut into a probability per node,
 * and one random draw picks the winner. The static Nodes array and AILocIndex must be set before
 * the first call, because sortNodes reads the AI's location from them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


public class AIBehavior : NetworkBehaviour {

    /// <summary>
    /// Shared by every instance; sortNodes takes Nodes[AILocIndex].transform.parent as the AI's
    /// current node.
    /// </summary>
    public static GameObject[] Nodes = null;
    public UnityEngine.AI.NavMeshAgent navMeshAgent;
    public Animator anim;
    public static int AILocIndex;

    public bool arrived = false;
    public static bool hasDoneTest = false;
    /// <summary>
    /// Counts getNextNode calls. Together with hasDoneTest it makes the third call return 4 once,
    /// without sampling, while hasDoneTest is still false.
    /// </summary>
    public static int count = 0;
    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void AIMove()
    {
    }

    public static int getNextNode(bool isAttack)
    {
        count++;
        float getANumber;
        // Unity's float Random.Range can return its upper bound, so 1 is redrawn to keep the draw
        // in [0, 1) for the cumulative pick below.
        do
        {
             getANumber = Random.Range(0f, 1f);
        }
        while (getANumber == 1f);
        
        if (!hasDoneTest && count == 3)
        {
            hasDoneTest = true;
            return 4;
        }
        List<GameObject> sortedNodes = sortNodes();
        Debug.Log("show sortedNodes: ");
        for (int i = 0; i < sortedNodes.Count; i ++)
        {
            Debug.Log("sorted node: " + sortedNodes[i].name);
        }

        float[] probDensity;
        // The list is sorted by descending totalnum, so a zero at the front means no candidate has
        // a larger count. Every node then gets an equal share; for example, 4 nodes get 0.25 each.
        bool allPopAreZero = sortedNodes[0].GetComponent<NodeCounter>().totalnum == 0;
        if (allPopAreZero)
        {
            probDensity = new float[sortedNodes.Count];
            for (int i = 0; i < sortedNodes.Count; i++)
            {
                probDensity[i] = 1f / sortedNodes.Count;
            }
        }
        else
        {
            // Walking backwards keeps the indexes of unvisited entries valid while removing.
            // Removal also keeps a zero totalnum out of the denominators in phiIndex, defAtt and
            // defDef.
            for (int i = sortedNodes.Count - 1; i >= 0; i--)
            {
                if (sortedNodes[i].GetComponent<NodeCounter>().totalnum == 0)
                {
                    sortedNodes.RemoveAt(i);
                    Debug.Log("Remove index : " + i);
                }
            }
            Debug.Log("show sortedNodes: ");
            for (int i = 0; i < sortedNodes.Count; i++)
            {
                Debug.Log("sorted node with pop > 0: " + sortedNodes[i].name);
            }
            Hashtable phiTable = phiIndex(sortedNodes);
            foreach (GameObject obj in phiTable.Keys)
            {
                Debug.Log("Key: " + obj + " phi: " + phiTable[obj]);
            }
            int k = findK(phiTable, sortedNodes);
            Debug.Log("k: " + k);
            // Entries after index k keep their default 0, so only the first k+1 nodes can be
            // picked.
            if (isAttack)
                probDensity = defAtt(sortedNodes, k);
            else
                probDensity = defDef(sortedNodes, k);
        }
        Debug.Log("show probability density: ");
        for (int i = 0; i < probDensity.Length; i++)
        {
            Debug.Log("sorted index: " + i + " probability density: " + probDensity[i]);
        }
        
        Debug.Log("AI random number is: " + getANumber);
        float temp = 0f;
        int indexAI = -1;
        // Cumulative pick: with densities 0.5, 0.3, 0.2 and a draw of 0.6, the running sum first
        // exceeds the draw at index 1 (0.8), so index 1 wins.
        for (int i = 0; i < probDensity.Length; i++)
        {
            temp = temp + probDensity[i];
            Debug.Log("data data data i: " + i + "den: " + probDensity[i] + "i: " + temp);
            if (getANumber < temp)
            {
                indexAI = i;
                break;
            }
            else if (probDensity.Length == 1)
                indexAI = i;
        }

        // Returns the chosen node's NodeCounter.index, not its position in the sorted list.
        Debug.Log("new node is: " + sortedNodes[indexAI].gameObject.GetComponent<NodeCounter>().index);
        return sortedNodes[indexAI].gameObject.GetComponent<NodeCounter>().index;
    }

    /// <summary>
    /// Candidates are the current node's adj list plus the node itself. A selection sort then
    /// orders them by totalnum, largest first; because the comparison is a strict &gt;, the
    /// earliest of equal counts is kept. For example, counts 3, 7, 5 become 7, 5, 3.
    /// </summary>
    public static List<GameObject> sortNodes()
    {
        NodeCounter nodeCounter = Nodes[AILocIndex].transform.parent.GetComponent<NodeCounter>();
        List<GameObject> nodesS = new List<GameObject>(nodeCounter.adj);
        nodesS.Add(Nodes[AILocIndex].transform.parent.gameObject);
        if (nodesS.Count == 1)
            return nodesS;

        //debug print
        Debug.Log("show nodesS: ");
        for (int i = 0; i < nodesS.Count; i++)
        {
            Debug.Log("nodesS: " + nodesS[i].name);
        }
        int maxPop = 0;
        int maxIndex = 0;
        GameObject tempNode = null;
        //sorted nodesS
        for (int i = 0; i < nodesS.Count - 1; i++)
        {
            maxPop = nodesS[i].GetComponent<NodeCounter>().totalnum;
            maxIndex = i;
            for (int j = i + 1; j < nodesS.Count; j++)
            {
                if (nodesS[j].GetComponent<NodeCounter>().totalnum > maxPop)
                {
                    maxPop = nodesS[j].GetComponent<NodeCounter>().totalnum;
                    maxIndex = j;
                }
            }
            if (maxIndex != i)
            {
                tempNode = nodesS[i];
                nodesS[i] = nodesS[maxIndex];
                nodesS[maxIndex] = tempNode;
            }
        }
        return nodesS;
    }

    /// <summary>
    /// phi for position i sums (n_j - n_i) / (p_j * n_j) over every earlier position j, where n is
    /// totalnum and p is probability, so position 0 always gets 0. For example, counts 10 then 5
    /// with p = 0.5 on the first give phi 0 and (10 - 5) / (0.5 * 10) = 1.
    /// </summary>
    public static Hashtable phiIndex(List<GameObject> nodesList)
    {
        Hashtable returnTable = new Hashtable();
        float phi = 0;
        for (int i = 0; i < nodesList.Count; i++)
        {
            phi = 0;
            for (int j = 0; j < i; j++)
            {
                phi = phi + 
                    ((nodesList[j].GetComponent<NodeCounter>().totalnum - nodesList[i].GetComponent<NodeCounter>().totalnum) 
                    / (nodesList[j].GetComponent<NodeCounter>().probability * nodesList[j].GetComponent<NodeCounter>().totalnum));
            }
            returnTable.Add(nodesList[i], phi);
        }
        return returnTable;
    }

    /// <summary>
    /// Returns the first index whose phi is at most 1 while the next one's exceeds 1, or the last
    /// index when no such pair exists. For example, phi 0, 0.4, 1.5 gives k = 1, and a single node
    /// gives 0.
    /// </summary>
    public static int findK(Hashtable nodePhi, List<GameObject> sortedNodes)
    {
        for (int i = 0; i < sortedNodes.Count - 1; i++)
        {
            Debug.Log("key sortednode[i]: " + sortedNodes[i] + " nodePhi: " + nodePhi[sortedNodes[i]]);
            if ((float)nodePhi[sortedNodes[i]] <= 1 && (float)nodePhi[sortedNodes[i + 1]] > 1)
            {
                return i;
            }
        }
        return sortedNodes.Count - 1;
    }

    /// <summary>
    /// For each j up to k, the weight is (1 / p_j n_j) divided by the sum of 1 / p_i n_i over
    /// indexes up to k. That ratio is then scaled by 1 minus the sum of (n_i - n_j) / (p_i n_i). c2
    /// and c3 are reset for every j, so each node's terms are computed on their own.
    /// </summary>
    public static float[] defDef(List<GameObject> sortedNodes, int k)
    {
        float[] ret = new float[sortedNodes.Count];
        float c1, c2, c3;
        for (int j = 0; j <= k; j++)
        {
            c1 = 0;
            c2 = 0;
            c3 = 0;
            c1 = 1 / (sortedNodes[j].GetComponent<NodeCounter>().probability * sortedNodes[j].GetComponent<NodeCounter>().totalnum);
            for (int i = 0; i <= k; i++)
            {
                c2 = c2 + 1 / (sortedNodes[i].GetComponent<NodeCounter>().probability * sortedNodes[i].GetComponent<NodeCounter>().totalnum);
                c3 = c3 + ((sortedNodes[i].GetComponent<NodeCounter>().totalnum - sortedNodes[j].GetComponent<NodeCounter>().totalnum) /
                    (sortedNodes[i].GetComponent<NodeCounter>().probability * sortedNodes[i].GetComponent<NodeCounter>().totalnum));
            }
            c3 = 1 - c3;
            ret[j] = c1 / c2 * c3;
        }
        return ret;
    }

    /// <summary>
    /// Each of the first k+1 nodes gets a weight inversely proportional to p * n, normalised so the
    /// weights sum to 1. For example, products 5 and 10 give 0.2 and 0.1, hence 2/3 and 1/3.
    /// </summary>
    public static float[] defAtt(List<GameObject> sortedNodes, int k)
    {
        float[] ret = new float[sortedNodes.Count];
        float c1, c2;
        for (int j = 0; j <= k; j++)
        {
            c2 = 0;
            c1 = 1 / (sortedNodes[j].GetComponent<NodeCounter>().probability * sortedNodes[j].GetComponent<NodeCounter>().totalnum);

            for (int i = 0; i <= k; i++)
            {
                c2 = c2 + (1 / (sortedNodes[i].GetComponent<NodeCounter>().probability * sortedNodes[i].GetComponent<NodeCounter>().totalnum));
            }

            ret[j] = c1 / c2;
        }
        return ret;
    }

    /// <summary>
    /// Returning false tells UNet that nothing was written, so this behaviour sends no synchronised
    /// state.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
